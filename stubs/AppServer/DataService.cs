// Plain stand-in for the WCF app server behind IDataService, which is not available here. It
// keeps no data: every answer is computed from what the call receives, and each call is written
// to standard output with the values received.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Text;
using KNmMcetiBD.ServiceReference;



namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class DataService : IDataService
    {
        #region variables de la sesion

        string user;
        List<string> providers = new List<string>();
        #endregion

        #region arranque

        static void Main(string[] args)
        {
            Open(int.Parse(args[0]));
            Console.WriteLine("Servidor de aplicaciones escuchando en net.tcp://127.0.0.1:" + args[0] + "/");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Hosts the service at net.tcp://127.0.0.1:{port}/ (loopback only) and returns the open host.
        /// </summary>
        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(DataService));
            host.AddServiceEndpoint(typeof(IDataService), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + port + "/");
            host.Open();
            return host;
        }
        #endregion

        #region ayudas

        static string Text(object value)
        {
            if (value is object[])
                return string.Join("|", Array.ConvertAll((object[])value, Text));
            if (value is byte[])
                return Encoding.UTF8.GetString((byte[])value);
            return Convert.ToString(value);
        }

        /// <summary>
        /// Writes the call's log line, notes the provider it names, and refuses it with a fault
        /// when the session has not logged in.
        /// </summary>
        void Call(string operation, string providerName, params object[] values)
        {
            Console.WriteLine(operation + ": " + (providerName == null ? "" : providerName + " ") + string.Join(" ", Array.ConvertAll(values, Text)));
            if (user == null)
                throw new FaultException("No se ha iniciado sesión en el servidor de aplicaciones");
            if (providerName != null && !providers.Contains(providerName))
                providers.Add(providerName);
        }
        #endregion

        #region IDataService

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin: " + Text(pDataIN));
            string name = (pDataIN == null || pDataIN.Length == 0) ? "" : Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { name };
            if (name == "")
            {
                pStError = "Debe indicar el usuario";
                return 1;
            }
            user = name;
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", null, pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor", null);
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", null, pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", null, pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            List<object> items = new List<object>(pArrPrograma);
            items.AddRange(new object[] { pStParams, pStTipUsua, pStCodUsua });
            pDataOUT = items.ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", null, pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", null, pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", null, pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Count;
            return Encoding.UTF8.GetBytes(ProviderName + "|" + CommandText + "|" + Text(Params));
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName, Data);
            return Text(Data);
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames", null);
            return string.Join("|", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName, OwnerData);
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            OwnerData = CommandText;
        }
        #endregion
    }
}
