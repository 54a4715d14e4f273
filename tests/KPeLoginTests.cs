/*
 * xUnit tests that run KPeLogin against a KPeLoginWCF service host opened in the same process on a
 * free loopback port. xUnit builds a new instance for each test, so each test gets its own host
 * and client, and Dispose releases both. Tests that call methods the service guards with
 * CheckLogin first log in through the Login helper. Some tests shorten the client's operation
 * timeout through reflection, to check that slow or blocked server calls surface as COMException.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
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
            // Port 0 lets the OS choose a free port. The listener is stopped at once so that the
            // service host can bind that same port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = KPeLoginWCF.KPeLoginWCF.Open(port);
            login.Set_Appserver("localhost", port.ToString());
        }

        /// <summary>
        /// The client is disposed before the host is aborted. Abort tears the host down at once
        /// instead of waiting for open sessions, as Close would.
        /// </summary>
        public void Dispose()
        {
            login.Dispose();
            host.Abort();
        }

        /// <summary>
        /// The service keeps the user on the session's service object, so this login holds only for
        /// later calls made over the same session.
        /// </summary>
        private void Login(string user)
        {
            object dataOut;
            string error;
            Assert.Equal(0, login.ProgramLogin(new object[] { user }, out dataOut, out error));
        }

        private void SetOperationTimeout(TimeSpan timeout)
        {
            // Reads KPeLogin's private field com and casts it to IContextChannel. A call that runs
            // longer than the given timeout then fails on the client instead of waiting.
            object channel = typeof(KPeLogin).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(login);
            ((IContextChannel)channel).OperationTimeout = timeout;
        }

        [Fact]
        public void ProgramLoginReturnsTheServersCodeDataAndError()
        {
            object dataOut;
            string error;
            // An empty user name makes the service return 1 with its error text. The test expects
            // KPeLogin to pass both through unchanged.
            Assert.Equal(1, login.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Usuario no valido", error);

            Assert.Equal(0, login.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
        }

        [Fact]
        public void GenericSendsDBNullAsOneEmptyString()
        {
            Login("ana");
            object dataOut;
            Assert.Equal(2, login.Generic(new object[] { "a", 5 }, out dataOut));
            Assert.Equal(new object[] { "a", 5 }, (object[])dataOut);

            // The service echoes what it receives. This checks that a DBNull.Value argument
            // arrives as a one-element array holding an empty string, which is why the length is
            // 1.
            Assert.Equal(1, login.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServersDate()
        {
            // The service answers with its own DateTime.Now on this same machine, so a one-minute
            // margin on each side absorbs call latency.
            Assert.InRange(login.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasReachesTheServer()
        {
            Login("ana");
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // The service writes the exit line to Console from inside this process, so redirecting
            // Console.Out captures it. The finally block restores the original writer even if the
            // call throws.
            Console.SetOut(output);
            try
            {
                login.ActualizarSalidas("NM001");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("ana", output.ToString());
            Assert.Contains("NM001", output.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArregloReturnsAPathForEachProgram()
        {
            Login("ana");
            object dataOut;
            login.BuscarPathProgramaArreglo(new object[] { "NM001", "RH002" }, "-x", "A", "ana", out dataOut);
            // The service builds each entry as program + ".exe " + params, so "NM001" with "-x"
            // gives "NM001.exe -x".
            Assert.Equal(new object[] { "NM001.exe -x", "RH002.exe -x" }, (object[])dataOut);
        }

        [Fact]
        public void GenerarRMTReturnsTheServersCode()
        {
            Login("ana");
            // The service returns the length of the array it is sent, 3 here.
            Assert.Equal(3, login.GenerarRMT(new object[] { "1", "2", "3" }));
        }

        [Fact]
        public void EjecutarSQLRunsForTheAssignedCompany()
        {
            Login("ana");
            // The company is stored on the session's service object, and EjecutarSQL returns it
            // first in dataOut, followed by the statement.
            login.AsignaEmpresa(new object[] { "420" });
            object dataOut;
            string error;
            Assert.Equal(0, login.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "420", "SELECT 1" }, (object[])dataOut);

            Assert.Equal(1, login.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Sentencia SQL vacia", error);

            SetOperationTimeout(TimeSpan.FromSeconds(1));
            // The service sleeps for the WAITFOR DELAY time of 2 s, which exceeds the 1 s timeout,
            // so the call is expected to fail with COMException.
            Assert.Throws<COMException>(() => login.EjecutarSQL(new object[] { "WAITFOR DELAY '00:00:02'" }, out dataOut, out error));
            // The test expects the next call, which also needs the session's login, to succeed
            // after the timeout.
            Assert.Equal(0, login.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
        }

        [Fact]
        public void DataSnapCallsReachTheProvider()
        {
            Login("ana");
            byte[] packet = { 1, 2, 3 };
            object ownerData = "owner";
            object parameters = DBNull.Value;
            int count;
            // The service stores the packet under the provider name and returns null. The test
            // expects KPeLogin to hand that null back as DBNull.Value.
            Assert.Equal(DBNull.Value, login.AS_ApplyUpdates("dspClientes", packet, -1, out count, ref ownerData));
            Assert.Equal(0, count);
            Assert.Equal(packet, login.AS_GetRecords("dspClientes", -1, out count, 0, null, ref parameters, ref ownerData));
            Assert.Equal(1, count);
            // The service does not change Params, so this empty string shows how a DBNull.Value
            // Params is carried to the server and back.
            Assert.Equal("", parameters);
            Assert.Contains("dspClientes", (string)login.AS_GetProviderNames());
            Assert.Equal("owner", login.AS_GetParams("dspClientes", ref ownerData));
            Assert.Equal("fila", login.AS_RowRequest("dspClientes", "fila", 0, ref ownerData));
            // The service returns the first element of what it receives, so DBNull.Value coming
            // back as "" reflects the same one-empty-string array seen with Generic.
            Assert.Equal("", login.AS_DataRequest("dspClientes", DBNull.Value));
            Assert.Equal("dato", login.AS_DataRequest("dspClientes", new object[] { "dato" }));
            login.AS_Execute("dspClientes", "DELETE FROM X", ref parameters, ref ownerData);
            Assert.Equal("DELETE FROM X", parameters);

            // Holding the service's static providers lock on another thread blocks the next
            // AS_ApplyUpdates inside the service. The event is set only after the lock is held, so
            // the 1 s timeout runs against an already blocked service.
            object providers = typeof(KPeLoginWCF.KPeLoginWCF).GetField("providers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            ManualResetEvent locked = new ManualResetEvent(false);
            Thread busy = new Thread(() => { lock (providers) { locked.Set(); Thread.Sleep(2000); } });
            busy.Start();
            locked.WaitOne();
            SetOperationTimeout(TimeSpan.FromSeconds(1));
            Assert.Throws<COMException>(() => login.AS_ApplyUpdates("dspClientes", packet, -1, out count, ref ownerData));
            // Joining waits out the 2 s sleep, so the lock is released before Dispose runs.
            busy.Join();
        }

        [Fact]
        public void AServerFaultBecomesACOMException()
        {
            object dataOut;
            // There is no login first, so CheckLogin throws a FaultException. The test expects
            // KPeLogin to raise it as a COMException carrying the fault's text.
            COMException error = Assert.Throws<COMException>(() => login.Generic(new object[] { "a" }, out dataOut));
            Assert.Equal("No hay un usuario conectado en esta sesion", error.Message);
        }

        [Fact]
        public void ALostConnectionLogsInAgainAndRetries()
        {
            Login("ana");
            object ownerData = "";
            int count;
            login.AS_ApplyUpdates("dspReconexion", new byte[] { 9 }, -1, out count, ref ownerData);
            // The packet sits in the service's static dictionary, so it survives replacing the
            // host on the same port, while the session's user does not.
            host.Abort();
            host = KPeLoginWCF.KPeLoginWCF.Open(port);
            object parameters = DBNull.Value;
            // The new session has no user, so returning the packet here shows that KPeLogin is
            // expected to log in again and retry the call.
            Assert.Equal(new byte[] { 9 }, login.AS_GetRecords("dspReconexion", -1, out count, 0, "", ref parameters, ref ownerData));
        }

        [Fact]
        public void ALostConnectionBeforeProgramLoginReturnsOneWithTheError()
        {
            // A first call that needs no login makes a connection to the host before the host is
            // aborted.
            login.BuscarFechaServidor();
            host.Abort();
            object dataOut;
            string error;
            // The test expects a failure during login to come back as return code 1 with an error
            // text, not as an exception.
            Assert.Equal(1, login.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.False(string.IsNullOrEmpty(error));
        }

        [Fact]
        public void AfterDisposeACallFails()
        {
            Login("ana");
            login.Dispose();
            // The test expects any call made after Dispose to throw COMException.
            Assert.Throws<COMException>(() => login.BuscarFechaServidor());
        }
    }
}
