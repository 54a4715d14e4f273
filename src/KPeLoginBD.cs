/*
 * Exposes a COM class that forwards each call over a sessionful WCF channel to the remote service
 * and turns most failures into a COMException for the COM caller. Set_Appserver must run first to
 * build the channel, and ProgramLogin next to open the session; each keeps its arguments in
 * fields. When some calls hit a CommunicationException, InicializaServer reuses the stored host,
 * port and login payload to rebuild the channel and log in again, then repeats the call once.
 * Variant inputs arrive as object and are cast or wrapped into object[] before crossing the wire,
 * because the contract takes arrays.
 */
using System;
using KactusDiscovery;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KPeLoginBD
{

    /// <summary>
    /// COM clients bind to this interface by its fixed GUID, so changing the GUID or the order or
    /// signatures of its members breaks clients built against the registered type library.
    /// </summary>
    [ComVisible(true)]
    [Guid("5E6C4461-09B6-4A1D-86EE-456EA03ABFAB")]
    public interface IKPeLogin
    {

        void Set_Appserver(string host, string port);
        /// <summary>
        /// Returns 1 on failure with the reason in p_txtError; InicializaServer treats a 1 as a
        /// failed reconnect.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }


    /// <summary>
    /// AutoDual gives COM clients both early-bound and late-bound (IDispatch) access to the class,
    /// and the ProgId lets them create it by name; the GUID must stay stable for the same reason as
    /// the interface's.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("FF4182FC-AE3A-4486-B0B5-9B293CBDB6A8")]
    [ProgId("KPeLoginBD.KPeLogin")]
    public class KPeLogin : IKPeLogin, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Session channel to the service. It is null until Set_Appserver runs, and each later call
        /// to Set_Appserver closes or aborts it before replacing it.
        /// </summary>
        private ServiceReference.IKPeLoginWCF com;
        /// <summary>
        /// Login payload kept by ProgramLogin so InicializaServer can replay the same login on a
        /// new channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output of the login replayed by InicializaServer.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Receives the error text of the login replayed by InicializaServer; it becomes the
        /// COMException text when that replay returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Host and port from the last Set_Appserver call, reused when reconnecting.
        /// </summary>
        private string g_host;
        private string g_port;
        /// <summary>
        /// Appended to the exception type name for timeouts and for most communication failures; it
        /// tells the user the session expired through inactivity and asks them to log in again.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Creates no channel. Until Set_Appserver runs, com is null, so a forwarded call raises
        /// NullReferenceException, which the general catch turns into a COMException.
        /// </summary>
        public KPeLogin()
        {
        }

        /// <summary>
        /// Rebuilds the channel from g_host and g_port, then repeats the login with g_data_in, so
        /// Set_Appserver and ProgramLogin must both have run earlier. ProgramLogin returns 1
        /// instead of throwing on transport errors or timeouts, so a failed reconnect surfaces here
        /// as a COMException carrying that error text.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(this.g_data_in, out this.g_data_out, out this.g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string host, string port)
        {
            this.g_host = host;
            this.g_port = port;
            // Closes or aborts the previous channel before replacing it; on the first call com is
            // null and nothing happens.
            Dispose();

            // Only the channel is kept; the wrapper object itself is not stored.
            ServiceWrapper<ServiceReference.IKPeLoginWCF> _ServiceClient = new ServiceWrapper<ServiceReference.IKPeLoginWCF>(host, port);
            this.com = _ServiceClient.Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object a, b;
            try
            {
                a = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, so the COM caller receives a null
                // variant instead of an empty one.
                if (a == null) { return DBNull.Value; }
                else { return a; };
            }
            catch (FaultException fe)
            {
                // FaultException derives from CommunicationException, so it must be caught first.
                // Server-side faults pass their message through and do not trigger a reconnect.
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ex)
            {
                // A transport failure is taken to mean the session channel is gone, so the code
                // reconnects, logs in again and repeats the call once. The retry sits outside the
                // try, so a second failure reaches the caller as the raw exception, not as a
                // COMException.
                InicializaServer();
                b = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (b == null) { return DBNull.Value; }
                else { return b; };
            }
            catch (TimeoutException ex)
            {
                // A timeout reconnects so the next call starts on a fresh session, but this call
                // is not repeated; the caller gets the type name followed directly by the
                // inactivity message.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {

                // The full type name runs straight into the text, for example
                // System.InvalidCastException immediately followed by the cast message.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // Null command text is sent as an empty string.
            if (CommandText == null) { CommandText = ""; };
            // A DBNull is replaced by "" so that the wrapping below turns it into the one-element
            // array {""}.
            if (Params is System.DBNull) { Params = ""; };

            object[] arrParams;
            // An array is sent as is; any single value, such as 5, is wrapped as {5}, because the
            // contract takes ref object[].
            if (Params is object[])
            {
                arrParams = (object[])Params;
            }
            else
            {
                arrParams = new object[1];
                arrParams[0] = Params;
            }

            object a, b, c;
            try
            {
                a = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                // Params is reset to "" for the caller; the array the server returns through ref
                // arrParams is not copied back into it.
                Params = "";
                return a;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                b = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return b;
            }
            catch (TimeoutException ex)
            {
                // Unlike most methods, a timeout here reconnects and repeats the read once instead
                // of failing.
                InicializaServer();
                c = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return c;

            }
            catch (Exception ex)
            {

                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrParams;
            // Any value other than DBNull must already be an object[]. Other types fail this cast
            // before the try, so the caller gets an InvalidCastException rather than a
            // COMException.
            if (!(Data is DBNull))
            {
                arrParams = (object[])Data;
            }
            else
            {
                arrParams = new object[1];
                arrParams[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, arrParams);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrParams);
            }
            catch (TimeoutException ex)
            {
                // Timeouts do not reconnect here; only CommunicationException does.
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ex)
            {
                // The same reconnect and single retry as the other AS_ reads; a second failure is
                // not wrapped.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication failures are not retried here. The caller gets a COMException with
                // only the transport message, and the channel is left as it is.
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast, so InicializaServer replays exactly what the caller
                // passed, even if that cast then fails.
                this.g_data_in = p_data_in;
                // A non-array input throws InvalidCastException, which the last catch turns into a
                // COMException.
                object[] Params = (object[])p_data_in;
                object[] ParamsOut;
                int lastInt = com.ProgramLogin(Params, out ParamsOut, out p_txtError);
                p_data_out = ParamsOut;
                return lastInt;
            }

            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ex)
            {
                // Transport errors and timeouts are reported through the return code 1, with
                // p_data_out set to 0, instead of an exception, so InicializaServer can raise its
                // own COMException.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                
                throw new COMException(ex.Message);
            }



        }
                 
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrParams;
            // DBNull input is sent as the one-element array {""}. Anything else must be an
            // object[], and this cast is outside the try.
            if (pDataIN is System.DBNull)
            {
                arrParams = new object[1];
                arrParams[0] = "";
            }
            else
            {
                arrParams = (object[])pDataIN;
            }
            try
            {
                object[] ParamsOut;
                int lastInt = com.Generic(arrParams, out ParamsOut);
                pDataOUT = ParamsOut;
                return lastInt;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ex)
            {
                // There is no reconnect here: every transport failure is reported as the
                // expired-session message, and the caller must log in again.
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public DateTime BuscarFechaServidor()
        {
            try
            {                
                return com.BuscarFechaServidor();
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ex)
            {
                // Here and in the methods that follow, the type name and the message are separated
                // by two spaces. Except in EjecutarSQL, transport failures and timeouts become the
                // expired-session message without a reconnect.
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);                
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] ParamsSalida;
                // pArrPrograma must be an object[]; otherwise the cast fails inside the try, and
                // the caller gets a COMException naming InvalidCastException.
                object[] arrPrograma = (object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua,out ParamsSalida);
                pDataOUT = ParamsSalida;

            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The cast is inside the try, so non-array input is reported as a COMException.
                object[] Params = (object[])pDataIN;
                return com.GenerarRMT(Params);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] Params = (object[])pDataIN;
                com.AsignaEmpresa(Params);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] DataIN,DataOut;
            int lastInt;

            try
            {
                // The cast is inside the try, so non-array input falls to the general catch.
                DataIN = (object[])pDataIN;
                lastInt = com.EjecutarSQL(DataIN, out DataOut, out pStError);
                pDataOUT = DataOut;
                return lastInt;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ex)
            {
                // The same reconnect and single retry as the AS_ reads. pDataIN is cast again
                // because DataIN is not definitely assigned inside the catch block.
                InicializaServer();
                DataIN = (object[])pDataIN;
                lastInt = com.EjecutarSQL(DataIN, out DataOut, out pStError);
                pDataOUT = DataOut;
                return lastInt;
            }
            catch (TimeoutException ex)
            {
                // A timeout reconnects for the next call but does not send the statement again.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel cannot be closed gracefully, because Close would throw, so it
                // is aborted; otherwise Close ends the session normally. The cast relies on com
                // being a WCF channel proxy.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
    }
}
