// Does what a COM client does: mono Example.exe HOST PORT USER
using System;
using KNmPisptBD;

class Example
{
    static void Main(string[] args)
    {
        using (var server = new KNmPispt())
        {
            // Host and port are passed as text, as a COM client passes them.
            server.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            int result = server.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + result + (result == 0 ? "" : " " + error));
            // The calls below need a logged-in session, so a failed login ends the run.
            if (result != 0)
                return;

            int recsOut;
            object parameters = "param", ownerData = null;
            object records = server.AS_GetRecords("provider", -1, out recsOut, 0, "select 1", ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + records + "; RecsOut " + recsOut);
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
        }
    }
}
