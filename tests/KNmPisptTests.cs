using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KNmPisptBD;
using Xunit;

// Each test gets its own stand-in app server on a free localhost port, reached through
// Set_Appserver as a COM client reaches it.
public class KNmPisptTests : IDisposable
{
    readonly int port;
    ServiceHost host;
    readonly KNmPispt server = new KNmPispt();

    public KNmPisptTests()
    {
        // Port 0 makes the system pick a free port; the listener is stopped at once so the host
        // can bind that port itself.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        // The port is kept in a field so RestartHost can open a new host on the same address the
        // client already uses.
        host = AppServerService.Start(port);
        server.Set_Appserver("localhost", port.ToString());
    }

    public void Dispose()
    {
        server.Dispose();
        host.Close();
    }

    int Login(string user, out object dataOut, out string error)
    {
        return server.ProgramLogin(new object[] { user, "x" }, out dataOut, out error);
    }

    void Login()
    {
        object dataOut;
        string error;
        Assert.Equal(0, Login("ana", out dataOut, out error));
    }

    void RestartHost()
    {
        // The new host keeps nothing from the old one: a fresh per-session instance has no user,
        // so a call without a new login faults.
        host.Close();
        host = AppServerService.Start(port);
    }

    // What the stand-in writes to its console while the call runs.
    static string ConsoleOutput(Action call)
    {
        var before = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { call(); }
        finally { Console.SetOut(before); }
        return output.ToString();
    }

    [Fact]
    public void ConnectsAndLogsIn()
    {
        object dataOut;
        string error;
        Assert.Equal(0, Login("ana", out dataOut, out error));
        Assert.Equal(new object[] { "Welcome ana", "x" }, (object[])dataOut);
        Assert.Equal("", error);

        Assert.Equal(1, Login("", out dataOut, out error));
        Assert.Equal("User missing", error);
    }

    [Fact]
    public void LoginReportsALostConnectionAsZeroWithTheErrorText()
    {
        Login();
        RestartHost();
        object dataOut;
        string error;
        Assert.Equal(0, Login("ana", out dataOut, out error));
        // dataOut comes back as the number 0, not the greeting array.
        Assert.Equal(0, dataOut);
        Assert.False(string.IsNullOrEmpty(error));
    }

    [Fact]
    public void ReadsThroughADataProvider()
    {
        Login();
        int recsOut;
        object parameters = new object[] { "a", "b" }, ownerData = "owner";
        Assert.Equal("orders:select:a,b", server.AS_GetRecords("orders", -1, out recsOut, 0, "select", ref parameters, ref ownerData));
        Assert.Equal(2, recsOut);
        Assert.Equal("", parameters);
        Assert.Equal("items:owner", server.AS_GetParams("items", ref ownerData));
        Assert.Equal("items:row:3", server.AS_RowRequest("items", "row", 3, ref ownerData));
        Assert.Equal("lines:x,y", server.AS_DataRequest("lines", new object[] { "x", "y" }));
        // Names appear in first-use order and only once: items, used twice above, is listed once.
        Assert.Equal("orders,items,lines", server.AS_GetProviderNames());
    }

    [Fact]
    public void ShapesTheArgumentsTheContractTakesAsArrays()
    {
        Login();
        int recsOut;
        object ownerData = null;
        object parameters = DBNull.Value;
        // DBNull goes out as a one-item array, so RecsOut is 1, and the null CommandText and that
        // item join as empty text: orders::.
        Assert.Equal("orders::", server.AS_GetRecords("orders", -1, out recsOut, 0, null, ref parameters, ref ownerData));
        Assert.Equal(1, recsOut);
        parameters = 7;
        Assert.Equal("orders:select:7", server.AS_GetRecords("orders", -1, out recsOut, 0, "select", ref parameters, ref ownerData));
        Assert.Equal("", parameters);

        Assert.Equal("lines:", server.AS_DataRequest("lines", DBNull.Value));
        object dataOut;
        Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
        Assert.Equal(new object[] { "" }, (object[])dataOut);
    }

    [Fact]
    public void WritesThroughADataProvider()
    {
        Login();
        int errorCount;
        object ownerData = null, parameters = "p1";
        Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("orders", new byte[] { 1, 2 }, 0, out errorCount, ref ownerData));
        Assert.Equal(0, errorCount);
        Assert.Contains("ana: AS_Execute(orders:delete:p1)", ConsoleOutput(() => server.AS_Execute("orders", "delete", ref parameters, ref ownerData)));
    }

    [Fact]
    public void MakesTheServerCalls()
    {
        Login();
        object dataOut;
        string error;
        Assert.Equal(2, server.Generic(new object[] { "a", 1 }, out dataOut));
        Assert.Equal(new object[] { "a", 1 }, (object[])dataOut);
        Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        Assert.Contains("ana: ActualizarSalidas(P01)", ConsoleOutput(() => server.ActualizarSalidas("P01")));
        // Each program gives Text(user, type, program, params), so P01 becomes ana:A:P01:q.
        server.BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "q", "A", "ana", out dataOut);
        Assert.Equal(new object[] { "ana:A:P01:q", "ana:A:P02:q" }, (object[])dataOut);
        Assert.Equal(3, server.GenerarRMT(new object[] { 1, 2, 3 }));
        Assert.Contains("ana: AsignaEmpresa(E1)", ConsoleOutput(() => server.AsignaEmpresa(new object[] { "E1" })));
        Assert.Equal(1, server.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
        Assert.Equal(new object[] { "select 1" }, (object[])dataOut);
        Assert.Equal("", error);
    }

    [Fact]
    public void ReportsAServiceFaultWithTheServersText()
    {
        var e = Assert.Throws<COMException>(() => server.BuscarFechaServidor());
        Assert.Equal("Session not logged in", e.Message);
    }

    [Fact]
    public void RecoversALostConnectionByLoggingInAgain()
    {
        Login();
        RestartHost();
        int recsOut;
        object parameters = "a", ownerData = null;
        // Reads are retried after the new login, so the first call already returns
        // orders:select:a.
        Assert.Equal("orders:select:a", server.AS_GetRecords("orders", -1, out recsOut, 0, "select", ref parameters, ref ownerData));

        // Mono reports the first call after a restart as a timeout. A write that times out may
        // have reached the server: it logs in again but is reported, not sent twice.
        RestartHost();
        int errorCount;
        Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => server.AS_ApplyUpdates("orders", new byte[] { 1 }, 0, out errorCount, ref ownerData)).Message);
        Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("orders", new byte[] { 1 }, 0, out errorCount, ref ownerData));
        object dataOut;
        string error;
        RestartHost();
        Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error)).Message);
        // EjecutarSQL behaves like the write: the failed first call logs in again, and the next
        // returns 1, the count of its one input item.
        Assert.Equal(1, server.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
    }

    [Fact]
    public void ThrowsTheLoginErrorWhenTheReconnectLoginFails()
    {
        Login();
        object dataOut;
        string error;
        Assert.Equal(1, Login("", out dataOut, out error));
        RestartHost();
        Assert.Equal("User missing", Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error)).Message);
    }

    [Fact]
    public void ReportsALostConnectionOnCallsThatDoNotRetry()
    {
        Login();
        RestartHost();
        object dataOut;
        // Generic and AS_Execute get no new login, so each one raises the loss as a COMException.
        Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => server.Generic(new object[] { "a" }, out dataOut)).Message);
        object parameters = "a", ownerData = null;
        Assert.Throws<COMException>(() => server.AS_Execute("orders", "delete", ref parameters, ref ownerData));
        // Disposing here and again in the class's Dispose checks that a second Dispose is
        // accepted.
        server.Dispose();
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        Login();
        server.Dispose();
        Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => server.GenerarRMT(new object[] { 1 })).Message);
    }
}
