/*
 * Exposes a COM-visible object that passes each call from a COM client on to a session-based WCF
 * service channel. On the way it turns variant-style arguments into the object arrays the service
 * contract expects, and turns service errors into COMException. Callers must call Set_Appserver to
 * build the channel and then ProgramLogin before anything else; both save their arguments in
 * fields so InicializaServer can rebuild the channel and log in again. After a communication
 * failure, AS_GetRecords, AS_DataRequest, AS_GetProviderNames, AS_GetParams and AS_RowRequest
 * reconnect and repeat the request once. AS_ApplyUpdates and EjecutarSQL reconnect and then raise
 * an error, and the rest only raise. Dispose closes the channel, or aborts it if it has faulted.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using KNmMcetiBD.ServiceReference;



namespace KNmMcetiBD
{
    /// <summary>
    /// The fixed GUID keeps the COM interface identity stable for registered clients; it declares
    /// the members that are not part of IAppServer.
    /// </summary>
    [ComVisible(true), Guid("FC42208F-BB83-4B4B-B26B-8B6B0823E868")]
    public interface IKNmMceti
    {

        /// <summary>
        /// Must be called first, because every other member calls through the channel it creates.
        /// </summary>
        void Set_Appserver(string host, string port);



        /// <summary>
        /// A return of 1 means login failed, and InicializaServer treats it that way; p_data_in
        /// must be an object array.
        /// </summary>
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);


    }



    /// <summary>
    /// AutoDual produces a dual class interface, so COM clients can bind early or late to every
    /// public member, including the IAppServer methods; the ProgId is the name COM clients use to
    /// create the object.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("DBA1742F-C012-4302-861A-862F58E0B758"), ProgId("KNmMcetiBD.KNmMceti")]
    public class KNmMceti : IKNmMceti, IAppServer, IDisposable                   
    {

        /// <summary>
        /// Stays null until Set_Appserver runs; a call made before then throws
        /// NullReferenceException inside the try block, and the general catch turns it into a
        /// COMException.
        /// </summary>
        private KNmMcetiBD.ServiceReference.IDataService com = null;

        #region variables globales del objeto

        /// <summary>
        /// The login input from the last ProgramLogin call, saved so InicializaServer can log in
        /// again with the same data; g_data_out and g_Txterror are overwritten on each reconnect.
        /// </summary>
        Object g_data_in;
        Object g_data_out;
        String g_Txterror;
        String g_host;
        String g_port;
        #endregion

        /// <summary>
        /// Added to the exception type name in timeout and communication errors, sometimes with no
        /// separator, so the text reads like "System.TimeoutException" followed directly by this
        /// message.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        #region implementacion de la interface IAppServer 

        #region  ApplyUpdates

        public Object AS_ApplyUpdates(string ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref Object OwnerData)
        {
            Object data = null;

            try
            {
                data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result from the service becomes DBNull.Value, so the COM caller gets a
                // database-null variant instead of an empty reference.
                return ((data == null) ? DBNull.Value  : data);
            }
            catch (System.ServiceModel.FaultException e)
            {
                // FaultException derives from CommunicationException, so this catch has to come
                // before the CommunicationException one; otherwise service-side faults would set
                // off a reconnect.
                throw new System.Runtime.InteropServices.COMException(e.Message);

            }
            catch (System.ServiceModel.CommunicationException coe)
            {
                // The server may already have applied the delta, so it is not sent again.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(coe.GetType().FullName + Message);
            }
            catch (System.TimeoutException toe)
            {
                InicializaServer();
                // The timeout path also rebuilds the session but does not resend the delta; the
                // caller gets the error and decides whether to try again.
                throw new System.Runtime.InteropServices.COMException(toe.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }


        #endregion


        #region GetRecords

        public Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref Object Params, ref Object OwnerData)
        {

            // A null command text is sent as an empty string.
            if (CommandText == null)
                CommandText = "";

            // The contract takes Params as object[], so every shape is normalised: DBNull becomes
            // "" and then {""}, a scalar such as 5 becomes {5}, and an existing object[] is passed
            // through as it is.
            if (Params is DBNull)
                    Params = "";

                Object[] pArrParams;
                if (Params is Object[] && !(Params is DBNull))
                    pArrParams = (Object[])Params;
                else
                {
                    pArrParams = new Object[1];
                    pArrParams[0] = Params;
                }

                Object data;
                try
                {
                    data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pArrParams, ref OwnerData);
                    // On success the caller's Params is replaced by an empty string, so any values
                    // the service writes back into pArrParams are not returned to the COM client.
                    Params = "";
                    return data;
                }
                catch (System.ServiceModel.FaultException e)
                {
                    throw new System.Runtime.InteropServices.COMException(e.Message);
                }
                catch (System.ServiceModel.CommunicationException)
                {
                    InicializaServer();
                    // The request is repeated once on the new session. This retry is outside any
                    // try, so its exceptions reach the caller unwrapped; a failed login inside
                    // InicializaServer raises its COMException before the retry runs.
                    data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pArrParams, ref OwnerData);
                    Params = "";
                    return data;
                }
                catch (System.TimeoutException)
                {
                    InicializaServer();
                    // Unlike most methods, a timeout here also leads to a reconnect and one repeat
                    // of the request.
                    data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pArrParams, ref OwnerData);
                    Params = "";
                    return data;
                }
                catch (Exception ex)
                {
                    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
                }
        }
        #endregion


        #region DataRequest
        public Object AS_DataRequest(string ProviderName, object Data)
        {
            // DBNull becomes {""}; any other value is cast to object[] before the try, so a
            // non-array argument throws InvalidCastException unwrapped, and null is passed on as a
            // null array.
            Object[] pData = new object[1];
            if (!(Data is DBNull))
                pData = (Object[])Data;
            else
            {
                pData[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, pData);
                
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // The repeat runs outside the try, so a second failure reaches the caller as the
                // original exception type.
                return com.AS_DataRequest(ProviderName, pData);

            }
            catch (System.TimeoutException toe)
            {
                // Timeouts here raise an error without reconnecting, unlike communication
                // failures.
                throw new System.Runtime.InteropServices.COMException(toe.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion
        #region GetProviderNames
        public Object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
                
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // One repeat on the rebuilt session; a failure here is not wrapped in a
                // COMException.
                return com.AS_GetProviderNames();
                
            }
            catch (System.TimeoutException toe)
            {
                throw new System.Runtime.InteropServices.COMException(toe.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion
        #region GetParams

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
                
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // One repeat on the rebuilt session with the same OwnerData reference; a failure
                // here is not wrapped.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException toe)
            {
                throw new System.Runtime.InteropServices.COMException(toe.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        #region RowRequest

        public Object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // One repeat on the rebuilt session; a failure here is not wrapped.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException toe)
            {
                throw new System.Runtime.InteropServices.COMException(toe.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion
        #region Execute

        public void AS_Execute(string ProviderName, string CommandText, ref Object Params, ref Object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException coe)
            {
                // No reconnect happens here, and only the exception message goes to the caller,
                // without the type name or session message.
                throw new System.Runtime.InteropServices.COMException(coe.Message);
            }
            catch (System.TimeoutException toe)
            {
                throw new System.Runtime.InteropServices.COMException(toe.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion
        #endregion


        #region "Metodos de Reflexion"
        /// <summary>
        /// Rebuilds the channel and logs in again, using the server values and login data saved by
        /// the last Set_Appserver and ProgramLogin calls. Both must have run at least once, or this
        /// reconnects with null values. A login result of 1 is raised as a COM error carrying the
        /// login's error text, so the retrying caller never repeats its request on a session that
        /// failed to log in.
        /// </summary>
        void InicializaServer()
        {
            // Uses the host and port saved by the last Set_Appserver; calling Set_Appserver also
            // writes the same values back into the fields.
            Set_Appserver(g_host, g_port);
            // The saved login input goes through ProgramLogin again, which also saves it again as
            // g_data_in.
            int ret = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
            if (ret == 1) 
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
                

        }

        public void Set_Appserver(String host, String port)
        {
         
            g_host = host;
            g_port = port;

            // The values are kept in g_host and g_port before the channel is replaced, so a
            // later InicializaServer can rebuild an identical channel. The previous channel is not
            // closed here.
            com = new KactusDiscovery.ServiceWrapper<IDataService>(host, port).Channel;

        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {

                // The input is saved before the call, so a failed login still replaces the data
                // that later reconnects will use.
                g_data_in = p_data_in;
                Object[] pDataOUT;

                // The cast sits inside the try, so a non-array argument ends up in the general
                // catch and reaches the caller as a COMException carrying only the message.
                int pLResult = com.ProgramLogin((Object[])p_data_in, out pDataOUT, out p_txtError);

                p_data_out = pDataOUT;

                return pLResult;

            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException coe)
            {
                // Communication and timeout failures are reported as a login result of 1 with a
                // boxed 0 as output, not as exceptions, so InicializaServer can raise them with
                // the error text.
                p_data_out = 0;
                p_txtError = coe.Message;
                return 1;
            }
            catch
            (System.TimeoutException toe)
            {
                p_data_out = 0;
                p_txtError = toe.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }
        
        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            Object[] p_data_in;
            // DBNull input is sent as {""}; any other value is cast before the try, so a non-array
            // argument throws InvalidCastException unwrapped.
            if (pDataIN is DBNull)
            {
                p_data_in = new Object[1];
                p_data_in[0] = "";
            }
            else
                p_data_in = (Object[])pDataIN;

            try
            {
                Object[] pDataOUT2;
                
                int pLResult = com.Generic(
                                    p_data_in, out pDataOUT2);

                pDataOUT = pDataOUT2;

                return pLResult;

            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException coe)
            {
                // No reconnect is tried; the caller gets the exception type name followed by the
                // session message.
                throw new System.Runtime.InteropServices.COMException(coe.GetType().FullName + Message);

            }
            catch
            (System.TimeoutException toe)
            {
                throw new System.Runtime.InteropServices.COMException(toe.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                
                // Returns the server's date and time; errors are not retried.
                return com.BuscarFechaServidor();

            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException coe)
            {
                // The rest of the file's methods put two spaces between the type name and the
                // message.
                throw new System.Runtime.InteropServices.COMException(coe.GetType().FullName + "  " + Message);
            }
            catch
            (System.TimeoutException toe)
            {
                throw new System.Runtime.InteropServices.COMException(toe.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {

                com.ActualizarSalidas(pStCodProg);

            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException coe)
            {
                throw new System.Runtime.InteropServices.COMException(coe.GetType().FullName + "  " + Message);
            }
            catch
            (System.TimeoutException toe)
            {
                throw new System.Runtime.InteropServices.COMException(toe.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT)
        {
            try
            {               
                Object[] pDataOUT2;
                                
                com.BuscarPathProgramaArreglo(
                 (Object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUT2);
                // pDataOUT is set only on success; on any failure a COMException is thrown
                // instead.
                pDataOUT = pDataOUT2;

            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException coe)
            {
                throw new System.Runtime.InteropServices.COMException(coe.GetType().FullName + "  " + Message);
            }
            catch
            (System.TimeoutException toe)
            {
                throw new System.Runtime.InteropServices.COMException(toe.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        
               
        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                // The cast to object[] is inside the try, so a wrong argument type comes back as a
                // COMException that names InvalidCastException.
                return com.GenerarRMT((Object[])pDataIN);
                
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException coe)
            {
                throw new System.Runtime.InteropServices.COMException(coe.GetType().FullName + "  " + Message);

            }
            catch
            (System.TimeoutException toe)
            {
                throw new System.Runtime.InteropServices.COMException(toe.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }            
        }



        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // No result is returned; a failure comes back only as a COMException.
                com.AsignaEmpresa((Object[])pDataIN);
                

            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException coe)
            {
                throw new System.Runtime.InteropServices.COMException(coe.GetType().FullName + "  " + Message);

            }
            catch
            (System.TimeoutException toe)
            {
                throw new System.Runtime.InteropServices.COMException(toe.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }




        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                Object[] pDataOUT2;

                int result = com.EjecutarSQL((Object[])pDataIN, out pDataOUT2, out pStError);

                // pDataOUT and pStError are meaningful only when the call returns normally.
                pDataOUT = pDataOUT2;


                return result;

            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException coe)
            {
                // The statement may already have run before the connection dropped, so it is
                // not run again on the new session.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(coe.GetType().FullName + "  " + Message);

            }
            catch (System.TimeoutException toe)
            {

                // As with communication failures, the session is rebuilt but the statement is not
                // resent.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(toe.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }           

        }
        #endregion

        public void Dispose()
        {
            // Nothing to release if Set_Appserver never ran.
            if (com != null)
            {
                // The cast requires the channel object to implement IClientChannel, which WCF
                // client channels do.
                switch (((System.ServiceModel.IClientChannel)com).State)
                {
                    // Close on a faulted WCF channel throws CommunicationObjectFaultedException,
                    // so a faulted channel is aborted instead.
                    case System.ServiceModel.CommunicationState.Faulted:
                        ((System.ServiceModel.IClientChannel)com).Abort();
                        break;
                    // Any other state, including Created or Opened, goes through a graceful Close.
                    default:
                        ((System.ServiceModel.IClientChannel)com).Close();
                        break;
                }
            }
        }
    }

		
		
    
}
