using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>The answer ERR of the communication server: the device refused the request.</summary>
    public class CDeviceErrorException : Exception
    {
        /// <summary>Constructor.</summary>
        public CDeviceErrorException(string a_strMessage) : base(a_strMessage)
        {
        }
    }

    /// <summary>
    /// A TCP connection to the communication server with its line protocol: "READ port bus address" gives
    /// "OK value", "WRITE port bus address value" gives "OK"; a refusal is "ERR text". Port, bus and value
    /// are percent-encoded. An unreachable or lost server gives an IOException.
    /// </summary>
    public sealed class CServerConnection : IDisposable
    {
        private readonly TcpClient m_client = new TcpClient();
        private readonly StreamReader m_reader;
        private readonly StreamWriter m_writer;

        /// <summary>Connects to the server "host:port"; a_nTimeout (ms) also limits each answer.</summary>
        public CServerConnection(string a_strServerName, int a_nTimeout)
        {
            try
            {
                int nColon = a_strServerName.LastIndexOf(':');
                int nPort = int.Parse(a_strServerName.Substring(nColon + 1), CultureInfo.InvariantCulture);
                if (!m_client.ConnectAsync(a_strServerName.Substring(0, nColon), nPort).Wait(a_nTimeout))
                {
                    throw new TimeoutException("No answer.");
                }
                m_client.ReceiveTimeout = a_nTimeout;
                m_client.SendTimeout = a_nTimeout;
                m_reader = new StreamReader(m_client.GetStream(), new UTF8Encoding(false));
                m_writer = new StreamWriter(m_client.GetStream(), new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
            }
            catch (Exception e)
            {
                m_client.Dispose();
                throw new IOException("The communication server '" + a_strServerName + "' cannot be reached: " + e.GetBaseException().Message, e);
            }
        }

        /// <summary>Reads the invariant value of a parameter address of the device at port and bus address.</summary>
        public string read(string a_strPort, string a_strBus, int a_nAddress)
        {
            return request("READ " + encode(a_strPort) + " " + encode(a_strBus) + " " + a_nAddress.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>Writes the invariant value of a parameter address of the device at port and bus address.</summary>
        public void write(string a_strPort, string a_strBus, int a_nAddress, string a_strValue)
        {
            request("WRITE " + encode(a_strPort) + " " + encode(a_strBus) + " " + a_nAddress.ToString(CultureInfo.InvariantCulture) + " " + encode(a_strValue));
        }

        /// <summary>Closes the connection; a request waiting for its answer fails.</summary>
        public void Dispose()
        {
            m_client.Dispose();
        }

        private string request(string a_strLine)
        {
            string strAnswer;
            try
            {
                m_writer.WriteLine(a_strLine);
                strAnswer = m_reader.ReadLine();
            }
            catch (Exception e) when (e is ObjectDisposedException || e is InvalidOperationException || e is SocketException)
            {
                throw new IOException(e.Message, e);
            }
            if (strAnswer == null)
            {
                throw new IOException("The communication server closed the connection.");
            }
            if (strAnswer.StartsWith("ERR", StringComparison.Ordinal))
            {
                throw new CDeviceErrorException(strAnswer.Substring(3).Trim());
            }
            if (!strAnswer.StartsWith("OK", StringComparison.Ordinal))
            {
                throw new IOException("Unexpected answer of the communication server: " + strAnswer);
            }
            return Uri.UnescapeDataString(strAnswer.Substring(2).Trim());
        }

        private static string encode(string a_strText)
        {
            return Uri.EscapeDataString(a_strText ?? "");
        }
    }
}
