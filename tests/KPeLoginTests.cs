using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KPeLoginBD;
using Xunit;

namespace Tests
{
    public class KPeLoginTests : IDisposable
    {
        private int port;
        private ServiceHost host;
        private KPeLogin login = new KPeLogin();

        public KPeLoginTests()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = KPeLoginWCF.KPeLoginWCF.Open(port);
            login.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            login.Dispose();
            host.Abort();
        }

        private void Login(string user)
        {
            object dataOut;
            string error;
            Assert.Equal(0, login.ProgramLogin(new object[] { user }, out dataOut, out error));
        }

        [Fact]
        public void ProgramLoginReturnsTheServersCodeDataAndError()
        {
            object dataOut;
            string error;
            Assert.Equal(1, login.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Usuario no valido", error);

            Assert.Equal(0, login.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
        }
    }
}
