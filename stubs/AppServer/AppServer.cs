// Stand-in for the application server: hosts the library's own ServiceReference.IAppServerService
// over net.tcp at net.tcp://localhost:PORT/, one instance per session. Every answer is computed
// from what the call receives; run as `mono AppServer.exe PORT`. Data come back as text, since
// Mono's WCF drops an operation's known types and so can't send an object[] where object is declared.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmPisptBD.ServiceReference;

namespace AppServer
{
    // Mono sends a fault's own text only with IncludeExceptionDetailInFaults.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        string user;
        readonly List<string> providers = new List<string>();

        public static ServiceHost Start(int port)
        {
            var host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(), "net.tcp://localhost:" + port + "/");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Start(int.Parse(args[0]));
            Console.WriteLine("Stand-in app server listening on net.tcp://localhost:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        // Faults a call made before ProgramLogin, and keeps the provider names the session used.
        void Check(string provider = null)
        {
            if (user == null)
                throw new FaultException("Session not logged in");
            if (provider != null && !providers.Contains(provider))
                providers.Add(provider);
        }

        // Joins the parts with ':', an array's items with ','.
        static string Text(params object[] parts)
        {
            return string.Join(":", parts.Select(p => p is object[] ? string.Join(",", (object[])p) : p));
        }

        void Log(string call, params object[] args)
        {
            Console.WriteLine(user + ": " + call + "(" + Text(args) + ")");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = pDataIN;
            pStError = "";
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "User missing";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { "Welcome " + user }.Concat(pDataIN.Skip(1)).ToArray();
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Check(ProviderName);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Check(ProviderName);
            RecsOut = Params.Length;
            return Text(ProviderName, CommandText, Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Check(ProviderName);
            return Text(ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            Check();
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Check(ProviderName);
            return Text(ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Check(ProviderName);
            return Text(ProviderName, Row, RequestType);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Check(ProviderName);
            Log("AS_Execute", ProviderName, CommandText, Params);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Check();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Check();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Check();
            Log("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Check();
            pDataOUT = pArrPrograma.Select(p => (object)Text(pStCodUsua, pStTipUsua, p, pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Check();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Check();
            Log("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Check();
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
