using System;
using System.IO;
using IXRIRIO.CommServer;
using IXRIRIO.TrovisView4Logic;
using Xunit;

namespace IXRIRIO.View4.Tests
{
    /// <summary>
    /// The line protocol of CServerConnection against the CommServer stand-in, started in-process on a free port.
    /// </summary>
    public class CCommunicationTests : IDisposable
    {
        private const int TIMEOUT = 5000;
        private CCommServer m_server;
        private string m_strXml;

        private CServerConnection start(string a_strModuleXml)
        {
            // Port 0 lets the server pick a free port, which is read back through port. With no
            // module XML, the first test shows any address accepting a write and returning it on
            // read.
            m_server = new CCommServer(0, a_strModuleXml);
            return new CServerConnection("localhost:" + m_server.port, TIMEOUT);
        }

        [Fact]
        public void readAndWriteRoundTrip()
        {
            using (CServerConnection tmpConnection = start(null))
            {
                tmpConnection.write("COM1", "3", 10, "12.5");
                // Spaces, '%', a non-ASCII letter and a trailing "OK" must all cross the line
                // protocol unchanged.
                tmpConnection.write("COM1", "3", 11, "a b%c\u00e4 OK");
                // A port name with a space and an empty ID and value must also round-trip.
                tmpConnection.write("COM 2", "", 11, "");
                Assert.Equal("12.5", tmpConnection.read("COM1", "3", 10));
                Assert.Equal("a b%c\u00e4 OK", tmpConnection.read("COM1", "3", 11));
                Assert.Equal("", tmpConnection.read("COM 2", "", 11));
            }
        }

        [Fact]
        public void unknownAddressIsAnError()
        {
            m_strXml = Path.GetTempFileName();
            // Only addresses 10 and 12 are defined, so 11 is unknown for both reading and writing.
            File.WriteAllText(m_strXml, "<Db><Module><key>M</key></Module><Node><id>1</id></Node><Node><id>2</id><address>10</address></Node>"
                + "<Node><id>3</id><address>12</address></Node></Db>");
            using (CServerConnection tmpConnection = start(m_strXml))
            {
                tmpConnection.write("COM1", "0", 12, "7");
                Assert.Equal("7", tmpConnection.read("COM1", "0", 12));
                CDeviceErrorException tmpError = Assert.Throws<CDeviceErrorException>(() => tmpConnection.read("COM1", "0", 11));
                // The error text has to name the address that failed.
                Assert.Contains("11", tmpError.Message);
                Assert.Throws<CDeviceErrorException>(() => tmpConnection.write("COM1", "0", 11, "1"));
            }
        }

        [Fact]
        public void lostServerIsAnIOException()
        {
            using (CServerConnection tmpConnection = start(null))
            {
                tmpConnection.write("COM1", "1", 5, "1");
                int nPort = m_server.port;
                m_server.stop();
                // Once the server is stopped, both the open connection and a new connection to the
                // same port fail with IOException.
                Assert.Throws<IOException>(() => tmpConnection.read("COM1", "1", 5));
                Assert.Throws<IOException>(() => new CServerConnection("127.0.0.1:" + nPort, TIMEOUT));
            }
            // A host name that cannot be resolved is also reported as IOException.
            Assert.Throws<IOException>(() => new CServerConnection("no server name", TIMEOUT));
        }

        public void Dispose()
        {
            // Stopping the server here frees the port even when an assertion failed.
            if (m_server != null)
            {
                m_server.stop();
            }
            if (m_strXml != null)
            {
                File.Delete(m_strXml);
            }
        }
    }
}
