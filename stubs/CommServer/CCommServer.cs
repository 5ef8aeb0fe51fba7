// Plain stand-in for the communication server of the program and its devices. Line protocol:
// "READ port bus address" -> "OK value", "WRITE port bus address value" -> "OK", else "ERR text"
// (port, bus, value percent-encoded). One device per port and bus address keeps the values as written
// ("0" if never written). Usage: CommServer <tcp port> [<module xml>]; with the module XML only the
// addresses of its Node rows exist, and its bus address parameter (Main addressParameterId) reads as
// the device's bus address until written; writing another one moves the device there.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace IXRIRIO.CommServer
{
    /// <summary>The server: answers each connection on its own thread, keeps the device values.</summary>
    public class CCommServer
    {
        private readonly TcpListener m_listener;
        private readonly HashSet<int> m_addresses;
        private readonly Dictionary<string, string> m_values = new Dictionary<string, string>();
        private readonly List<TcpClient> m_clients = new List<TcpClient>();
        private readonly string m_strBusAddress;

        /// <summary>Starts listening on 127.0.0.1; port 0 takes a free port. Without module XML every address exists.</summary>
        public CCommServer(int a_nPort, string a_strModuleXml)
        {
            if (a_strModuleXml != null)
            {
                XElement[] tmpRows = XDocument.Load(a_strModuleXml).Root.Elements().ToArray();
                m_addresses = new HashSet<int>(tmpRows.Where(e => e.Name.LocalName == "Node")
                    .Select(e => e.Elements().Where(c => c.Name.LocalName == "address").Select(c => c.Value.Trim()).FirstOrDefault())
                    .Where(s => !string.IsNullOrEmpty(s)).Select(s => int.Parse(s, CultureInfo.InvariantCulture)));
                string strId = tmpRows.Where(e => e.Name.LocalName == "Main").Select(e => ((string)e.Element("addressParameterId") ?? "").Trim()).FirstOrDefault();
                m_strBusAddress = tmpRows.Where(e => e.Name.LocalName == "Node" && ((string)e.Element("id") ?? "").Trim() == strId)
                    .Select(e => ((string)e.Element("address") ?? "").Trim()).FirstOrDefault();
            }
            m_listener = new TcpListener(IPAddress.Loopback, a_nPort);
            m_listener.Start();
            new Thread(accept) { IsBackground = true }.Start();
        }

        /// <summary>The port listened on.</summary>
        public int port
        {
            get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; }
        }

        /// <summary>Stops listening and drops every connection.</summary>
        public void stop()
        {
            m_listener.Stop();
            lock (m_clients)
            {
                m_clients.ForEach(c => c.Dispose());
            }
        }

        /// <summary>The answer to one request line.</summary>
        public string answer(string a_strLine)
        {
            string[] tmpFields = a_strLine.Split(' ');
            bool bRead = tmpFields[0] == "READ" && tmpFields.Length == 4;
            if (!bRead && !(tmpFields[0] == "WRITE" && tmpFields.Length == 5))
            {
                return "ERR Unknown request: " + a_strLine;
            }
            int nAddress;
            if (!int.TryParse(tmpFields[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out nAddress) || (m_addresses != null && !m_addresses.Contains(nAddress)))
            {
                return "ERR Unknown parameter address " + tmpFields[3];
            }
            string strKey = tmpFields[1] + " " + tmpFields[2] + " " + nAddress;
            lock (m_values)
            {
                string strValue;
                bool bBusAddress = nAddress.ToString(CultureInfo.InvariantCulture) == m_strBusAddress;
                if (bRead)
                {
                    return "OK " + (m_values.TryGetValue(strKey, out strValue) ? strValue : bBusAddress ? tmpFields[2] : "0");
                }
                m_values[strKey] = tmpFields[4];
                string strDevice = tmpFields[1] + " " + tmpFields[2] + " ";
                foreach (string strOld in m_values.Keys.Where(k => bBusAddress && tmpFields[4] != tmpFields[2] && k.StartsWith(strDevice, StringComparison.Ordinal)).ToList())
                {
                    m_values[tmpFields[1] + " " + tmpFields[4] + " " + strOld.Substring(strDevice.Length)] = m_values[strOld];
                    m_values.Remove(strOld);
                }
                return "OK";
            }
        }

        private void accept()
        {
            while (true)
            {
                TcpClient tmpClient;
                try
                {
                    tmpClient = m_listener.AcceptTcpClient();
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                lock (m_clients)
                {
                    m_clients.Add(tmpClient);
                }
                new Thread(() => serve(tmpClient)) { IsBackground = true }.Start();
            }
        }

        private void serve(TcpClient a_client)
        {
            try
            {
                StreamReader tmpReader = new StreamReader(a_client.GetStream(), new UTF8Encoding(false));
                StreamWriter tmpWriter = new StreamWriter(a_client.GetStream(), new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
                string strLine;
                while ((strLine = tmpReader.ReadLine()) != null)
                {
                    tmpWriter.WriteLine(answer(strLine));
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                Console.WriteLine("Connection closed: " + e.Message);
            }
            finally
            {
                a_client.Dispose();
                lock (m_clients)
                {
                    m_clients.Remove(a_client);
                }
            }
        }

        /// <summary>Starts the server and runs until the process is ended.</summary>
        public static int Main(string[] a_args)
        {
            if (a_args.Length < 1)
            {
                Console.Error.WriteLine("Usage: CommServer <tcp port> [<module xml>]");
                return 1;
            }
            CCommServer tmpServer = new CCommServer(int.Parse(a_args[0], CultureInfo.InvariantCulture), a_args.Length > 1 ? a_args[1] : null);
            Console.WriteLine("CommServer listening on 127.0.0.1:" + tmpServer.port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
