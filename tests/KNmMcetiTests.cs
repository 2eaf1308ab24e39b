using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using AppServer;
using KNmMcetiBD;
using Xunit;

// The tests read the stand-in server's log lines from Console.Out, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]



namespace KNmMcetiBD.Tests
{
    /// <summary>
    /// Each test opens the stand-in app server in-process on a free loopback port and joins
    /// KNmMceti to it as the COM client does, with Set_Appserver.
    /// </summary>
    public class KNmMcetiTests : IDisposable
    {
        /// <summary>
        /// AssertInactivity expects this text at the end of the COMException message, after
        /// "System.TimeoutException" and a separator that depends on the call.
        /// </summary>
        const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        int port;
        ServiceHost host;
        /// <summary>
        /// DataService runs in this process, so once Console.SetOut points here, every log line it
        /// writes ("operation: values") can be searched with log.ToString().
        /// </summary>
        StringWriter log = new StringWriter();
        KNmMceti server = new KNmMceti();

        public KNmMcetiTests()
        {
            // Binding to port 0 makes the system choose a free port; the listener is stopped so
            // that DataService.Open can bind the same port, which DropConnection reuses.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            host = DataService.Open(port);
            Console.SetOut(log);
            server.Set_Appserver("127.0.0.1", port.ToString());
        }

        public void Dispose()
        {
            // Abort ends the host at once and drops any open session without waiting for it to
            // close.
            host.Abort();
        }

        int Login(string user, out object dataOut, out string error)
        {
            return server.ProgramLogin(new object[] { user }, out dataOut, out error);
        }

        void Login()
        {
            object dataOut;
            string error;
            // Each successful call writes "ProgramLogin: ana" to the log, and that is the line
            // Logins counts.
            Assert.Equal(0, Login("ana", out dataOut, out error));
        }

        /// <summary>
        /// The server drops the connection: the host is aborted and a new one opens on the same port.
        /// </summary>
        void DropConnection()
        {
            // The new host starts with no sessions, and DataService is per session, so its user is
            // null until some client logs in again.
            host.Abort();
            host = DataService.Open(port);
        }

        int Logins()
        {
            // Splitting on the marker gives one more piece than it has occurrences: two login
            // lines give three pieces, so the count is 2.
            return log.ToString().Split(new[] { "ProgramLogin: ana" }, StringSplitOptions.None).Length - 1;
        }

        #region one test a call

        [Fact]
        public void ProgramLoginAcceptsAUserAndRefusesAnEmptyOne()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("ana", out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
            Assert.Equal("", error);

            Assert.Equal(1, Login("", out dataOut, out error));
            Assert.Equal("Debe indicar el usuario", error);
        }

        [Fact]
        public void Generic()
        {
            Login();
            object dataOut;
            Assert.Equal(2, server.Generic(new object[] { "a", "b" }, out dataOut));
            Assert.Equal(new object[] { "a", "b" }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            Login();
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasAndAsignaEmpresaReachTheServer()
        {
            Login();
            server.ActualizarSalidas("PROG1");
            server.AsignaEmpresa(new object[] { "01" });
            // These calls return nothing, so the log line is the only sign that they reached the
            // server.
            Assert.Contains("ActualizarSalidas: PROG1", log.ToString());
            Assert.Contains("AsignaEmpresa: 01", log.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            Login();
            object dataOut;
            server.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "x", "T", "U", out dataOut);
            Assert.Equal(new object[] { "P1", "P2", "x", "T", "U" }, (object[])dataOut);
        }

        [Fact]
        public void GenerarRMT()
        {
            Login();
            Assert.Equal(3, server.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void EjecutarSQL()
        {
            Login();
            object dataOut;
            string error;
            Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void AS_GetRecordsReturnsThePacketAndEmptiesParams()
        {
            Login();
            int recsOut;
            object parameters = new object[] { "p1", "p2" };
            object ownerData = null;
            object packet = server.AS_GetRecords("Clientes", 10, out recsOut, 0, "SELECT", ref parameters, ref ownerData);
            Assert.Equal("Clientes|SELECT|p1|p2", Encoding.UTF8.GetString((byte[])packet));
            Assert.Equal(10, recsOut);
            Assert.Equal("", parameters);
        }

        [Fact]
        public void AS_ApplyUpdatesReturnsNullAsDBNull()
        {
            Login();
            int errorCount;
            object ownerData = null;
            Assert.Same(DBNull.Value, server.AS_ApplyUpdates("Clientes", "delta", 5, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
        }

        [Fact]
        public void AS_DataRequest()
        {
            Login();
            Assert.Equal("a|b", server.AS_DataRequest("Clientes", new object[] { "a", "b" }));
        }

        [Fact]
        public void AS_GetParamsAndAS_GetProviderNames()
        {
            Login();
            object ownerData = null;
            // The session's provider list records names in order of first use, without duplicates:
            // "Pedidos" from AS_GetParams, then "Clientes" from AS_DataRequest. ProgramLogin adds
            // none.
            Assert.Equal("Pedidos", server.AS_GetParams("Pedidos", ref ownerData));
            server.AS_DataRequest("Clientes", new object[] { "a" });
            Assert.Equal("Pedidos|Clientes", server.AS_GetProviderNames());
        }

        [Fact]
        public void AS_RowRequest()
        {
            Login();
            object ownerData = null;
            Assert.Equal("fila", server.AS_RowRequest("Clientes", "fila", 1, ref ownerData));
        }

        [Fact]
        public void AS_ExecuteReturnsOwnerData()
        {
            Login();
            object parameters = null;
            object ownerData = null;
            server.AS_Execute("Clientes", "borrar", ref parameters, ref ownerData);
            Assert.Equal("borrar", ownerData);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            Login();
            // Reads the private field named "com" through reflection, so renaming that field
            // breaks this test.
            IClientChannel channel = (IClientChannel)typeof(KNmMceti).GetField("com", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(server);
            server.Dispose();
            Assert.Equal(CommunicationState.Closed, channel.State);
        }
        #endregion

        #region rules and error paths

        [Fact]
        public void DBNullBecomesAnEmptyItemAndASingleParamsValueBecomesItemZero()
        {
            Login();
            object dataOut;
            // DBNull.Value reaches the server as a one-item array holding "", so Generic counts 1
            // and echoes [""].
            Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
            Assert.Equal("", server.AS_DataRequest("Clientes", DBNull.Value));

            int recsOut;
            object ownerData = null;
            object parameters = DBNull.Value;
            // Params DBNull becomes [""], whose Text is "", and the null CommandText concatenates
            // as nothing, so the packet is "Clientes" + "|" + "" + "|" + "" = "Clientes||".
            object packet = server.AS_GetRecords("Clientes", 1, out recsOut, 0, null, ref parameters, ref ownerData);
            Assert.Equal("Clientes||", Encoding.UTF8.GetString((byte[])packet));
            parameters = "x";
            // The single value "x" is sent as ["x"], which gives "Clientes|SELECT|x".
            packet = server.AS_GetRecords("Clientes", 1, out recsOut, 0, "SELECT", ref parameters, ref ownerData);
            Assert.Equal("Clientes|SELECT|x", Encoding.UTF8.GetString((byte[])packet));
        }

        [Fact]
        public void ANonArrayArgumentIsRefused()
        {
            Login();
            object dataOut;
            // A string where an array belongs gives a bare InvalidCastException from these two
            // calls, but BuscarPathProgramaArreglo wraps it in a COMException whose message starts
            // with the exception's type name.
            Assert.Throws<InvalidCastException>(() => server.AS_DataRequest("Clientes", "x"));
            Assert.Throws<InvalidCastException>(() => server.Generic("x", out dataOut));
            var e = Assert.Throws<COMException>(() => server.BuscarPathProgramaArreglo("x", "", "", "", out dataOut));
            Assert.StartsWith("System.InvalidCastException", e.Message);
        }

        [Fact]
        public void AServerFaultBecomesACOMExceptionWithItsText()
        {
            var e = Assert.Throws<COMException>(() => server.BuscarFechaServidor());
            Assert.Equal("No se ha iniciado sesión en el servidor de aplicaciones", e.Message);
        }

        [Fact]
        public void AS_GetRecordsLogsInAgainAndRepeatsAfterADroppedConnection()
        {
            Login();
            int count;
            object parameters = new object[] { "p" };
            object ownerData = null;
            DropConnection();
            // The new session has no user, so a packet can come back only if KNmMceti logged in
            // again and repeated the call.
            object packet = server.AS_GetRecords("Clientes", 1, out count, 0, "SELECT", ref parameters, ref ownerData);
            Assert.Equal("Clientes|SELECT|p", Encoding.UTF8.GetString((byte[])packet));
            // One login from the test and one from the reconnect.
            Assert.Equal(2, Logins());
        }

        /// <summary>
        /// The server may already have applied a delta or run a statement when the connection
        /// drops, so these calls log in again but report the failure instead of sending it twice.
        /// </summary>
        [Fact]
        public void AS_ApplyUpdatesAndEjecutarSQLLogInAgainButDoNotResendAfterADroppedConnection()
        {
            int count;
            object ownerData = null;
            object dataOut;
            string error;
            // The separator that follows the exception type name is empty here and two spaces for
            // EjecutarSQL.
            AssertInactivity("", () => server.AS_ApplyUpdates("Clientes", "delta", 1, out count, ref ownerData));
            AssertInactivity("  ", () => server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            // Two logins of the test and one after each drop.
            Assert.Equal(4, Logins());
            // Neither operation name appears in the log, so neither call reached the new host.
            Assert.DoesNotContain("AS_ApplyUpdates", log.ToString());
            Assert.DoesNotContain("EjecutarSQL", log.ToString());
        }

        /// <summary>
        /// Under Mono a call on a channel whose server has dropped the connection ends in a
        /// TimeoutException, so these calls take their time-out branch.
        /// </summary>
        [Fact]
        public void CallsThatDoNotRetryReportInactivityAfterADroppedConnection()
        {
            object dataOut;
            object ownerData = null;
            // Each case runs through AssertInactivity, so each has its own login, drop and
            // reconnect.
            AssertInactivity("", () => server.Generic(new object[] { "a" }, out dataOut));
            // BuscarFechaServidor separates the type name from the text with two spaces, like
            // EjecutarSQL; the other calls here use none.
            AssertInactivity("  ", () => server.BuscarFechaServidor());
            AssertInactivity("", () => server.AS_GetProviderNames());
            AssertInactivity("", () => server.AS_GetParams("Pedidos", ref ownerData));
            AssertInactivity("", () => server.AS_DataRequest("Clientes", new object[] { "a" }));
            AssertInactivity("", () => server.AS_RowRequest("Clientes", "fila", 1, ref ownerData));
            AssertInactivity("", () => server.AS_Execute("Clientes", "borrar", ref ownerData, ref ownerData));
        }

        void AssertInactivity(string separator, Action call)
        {
            Login();
            DropConnection();
            var e = Assert.Throws<COMException>(call);
            Assert.Equal("System.TimeoutException" + separator + Inactivity, e.Message);
            // The failed call leaves the old channel unusable, so KNmMceti is joined again before
            // the next case.
            server.Set_Appserver("127.0.0.1", port.ToString());
        }

        [Fact]
        public void AReconnectWhoseLoginIsRefusedThrowsTheServerText()
        {
            Login();
            object dataOut;
            string error;
            // The latest ProgramLogin is now the refused one with an empty user.
            Assert.Equal(1, Login("", out dataOut, out error));
            DropConnection();
            object parameters = null;
            object ownerData = null;
            int recsOut;
            var e = Assert.Throws<COMException>(() => server.AS_GetRecords("Clientes", 1, out recsOut, 0, "", ref parameters, ref ownerData));
            Assert.Equal("Debe indicar el usuario", e.Message);
        }
        #endregion
    }
}
