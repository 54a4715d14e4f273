// Stand-in for the application server, which is not in this repo: it hosts ServiceReference.IKPeLoginWCF
// over net.tcp, one service object per session, and answers from what each call sends.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using KPeLoginBD.ServiceReference;

namespace KPeLoginWCF
{
    // Mono sends a FaultException's own text to the client only with IncludeExceptionDetailInFaults.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KPeLoginWCF : IKPeLoginWCF
    {
        private static Dictionary<string, object> providers = new Dictionary<string, object>();
        private string user;
        private object company;

        public static void Main(string[] args)
        {
            ServiceHost host = Open(args.Length > 0 ? int.Parse(args[0]) : 8090);
            Console.WriteLine("KPeLoginWCF listening on " + host.Description.Endpoints[0].Address);
            Console.ReadLine();
            host.Close();
        }

        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KPeLoginWCF));
            host.AddServiceEndpoint(typeof(IKPeLoginWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/IKPeLoginWCF");
            host.Open();
            return host;
        }

        private void CheckLogin()
        {
            if (user == null)
            {
                throw new FaultException("No hay un usuario conectado en esta sesion");
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = "";
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Usuario no valido";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { user };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
            Console.WriteLine("Salida de " + user + " del programa " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
            {
                pDataOUT[i] = pArrPrograma[i] + ".exe " + pStParams;
            }
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Sentencia SQL vacia";
                return 1;
            }
            TimeSpan delay;
            if (((string)pDataIN[0]).StartsWith("WAITFOR DELAY '") && TimeSpan.TryParse(((string)pDataIN[0]).Substring(15).TrimEnd('\''), out delay))
            {
                Thread.Sleep(delay);
            }
            pDataOUT = new object[] { company, pDataIN[0] };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            CheckLogin();
            lock (providers)
            {
                providers[ProviderName] = Delta;
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            CheckLogin();
            object packet;
            lock (providers)
            {
                providers.TryGetValue(ProviderName, out packet);
            }
            RecsOut = packet == null ? 0 : 1;
            return packet;
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            lock (providers)
            {
                return string.Join(",", providers.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            CheckLogin();
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            CheckLogin();
            return Row;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckLogin();
            return Data[0];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            CheckLogin();
            Params = CommandText;
        }
    }
}
