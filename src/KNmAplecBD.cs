/*
 * Exposes to COM callers a class that forwards Midas IAppServer calls and a set of extra
 * operations to a session-based WCF channel held in com. Set_Appserver must run first, because com
 * stays null until it builds the channel; any call made earlier hits a NullReferenceException.
 * Set_Appserver keeps its two strings and ProgramLogin keeps its input, so InicializaServer can
 * rebuild the channel and replay the login. Some methods do this once after a
 * CommunicationException and then retry the call. Every other failure reaches the caller as a
 * COMException, whose text differs by exception kind and by method group.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;

namespace KNmAplecBD
{
    #region INTERFAZ

    /// <summary>
    /// COM-facing contract; parameters typed object carry arrays or DBNull from the COM caller and
    /// are cast to object[] before being forwarded.
    /// </summary>
    [ComVisible(true)]
    [Guid("461D271A-8DE2-4C88-8A3E-2C0CF6246A99")]
    public interface IKNmAplec
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
    #endregion

    #region IMPLEMENTACION

    [ComVisible(true)]
    [Guid("2B7599B1-69BD-4FD8-AFA8-809A55BAA33D")]
    [ProgId("KNmAplecBD.KNmAplec")]
    [ClassInterface(ClassInterfaceType.AutoDual)]

    public class KNmAplec : IKNmAplec, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs; it is replaced, not reused, on every reconnect.
        /// </summary>
        private ServiceReference.IAppServerWcf com;
        //------------------------------------------------------
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Last input passed to ProgramLogin, kept so InicializaServer can replay the same login on
        /// a fresh channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the replayed login's output; nothing here reads it back.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// This and g_valueB are the last values given to Set_Appserver, reused verbatim by
        /// InicializaServer.
        /// </summary>
        private string g_valueA;
        private string g_valueB;

        /// <summary>
        /// Leaves com null, so Set_Appserver is the required first call.
        /// </summary>
        public KNmAplec()
        {
        }
        /// <summary>
        /// Rebuilds the channel from the stored values, then repeats the stored login so the new
        /// session is authenticated before a retried call.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            // Only a return of 1 counts as failure. ProgramLogin returns 0 on communication or
            // timeout errors, so those do not stop the retry that follows.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        #region IMPLEMENTACION MIDAS

        /// <summary>
        /// Each forwarding method orders its catches with FaultException before
        /// CommunicationException, because FaultException derives from it; reversing them would
        /// send service faults into the reconnect path.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                // A null reply is replaced by DBNull.Value, so the COM caller receives a database
                // null rather than an empty reference.
                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value;
            }
            catch (FaultException ex)
            {
                // Service faults pass through with their message only, without the exception type
                // name.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and retries once. An exception thrown inside this catch block is not
                // handled by the sibling catch clauses, so a second failure leaves the method
                // unwrapped.
                InicializaServer();
                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value;
            }
            catch (TimeoutException ex)
            {
                // The server may have applied the updates before the reply was lost, so a timeout
                // is not retried.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // Type name and message are joined with no separator, e.g.
                // "System.InvalidCastException" directly followed by the message text.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null command text is sent as an empty string.
            if (CommandText == null)
                CommandText = "";
            // A DBNull Params becomes "" and is then wrapped below, so the service receives { ""
            // }; Params = 5 becomes { 5 }; an object[] is passed unchanged.
            if (Params is DBNull)
                Params = "";
            object[] paramList;
            if (Params is object[])
                paramList = (object[])Params;
            else
                paramList = new object[] { Params };
            try
            {
                // paramList goes by ref, but any array the service hands back is not copied into
                // Params.
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramList, ref OwnerData);
                // After a successful call the caller's Params is always reset to "".
                Params = "";
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramList, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                // Timeouts are retried here after reconnecting, the same way communication errors
                // are.
                InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramList, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] data;
            // A null Data is not DBNull, so it is cast and forwarded as a null array.
            if (!(Data is DBNull))
            {
                // This cast runs before the try block, so a non-array Data escapes as
                // InvalidCastException rather than COMException.
                data = (object[])Data;
            }
            else
            {
                // DBNull becomes the one-element array { "" }.
                data = new object[] { "" };
            }
            try
            {
                return com.AS_DataRequest(ProviderName, data);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, data);
            }
            catch (TimeoutException ex)
            {
                // Unlike AS_GetRecords, a timeout here is not retried; the
                // caller gets the inactivity message prefixed by the exception type name.
                throw new COMException(ex.GetType().FullName + Message);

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
                // Same reconnect-once pattern as AS_ApplyUpdates, with no arguments to normalise.
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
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
                // OwnerData is forwarded by ref, so any value the service writes back reaches the
                // COM caller.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);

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
                // Row is forwarded as received, without the array normalisation used in
                // AS_DataRequest.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);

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
                // Unlike the other Midas methods, a communication error here is not retried; only
                // its message is reported.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        #region IMPLEMENTACION KACTUS

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so the input is kept for replay even if this login
                // fails.
                g_data_in = p_data_in;
                object[] resultado;
                // A non-array input fails this cast inside the try block and is reported through
                // the general catch as a COMException carrying the message only.
                int result = com.ProgramLogin((object[])p_data_in, out resultado, out p_txtError);
                p_data_out = resultado;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                // Communication and timeout failures are not thrown. The method returns 0, sets
                // p_data_out to the boxed integer 0 and puts the exception text in p_txtError.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            // DBNull becomes { "" }. This cast sits outside the try block, so a non-array input
            // escapes as InvalidCastException.
            object[] parametros = pDataIN is DBNull ? new object[] { "" } : (object[])pDataIN;
            try
            {
                object[] resultado;
                int result = com.Generic(parametros, out resultado);
                pDataOUT = resultado;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication errors are not retried here; they are reported with the inactivity
                // message instead of the exception text.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The methods from here on put two spaces between the type name and the message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);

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
                // Forwarded unchanged. Communication errors are reported, not retried.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);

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
                object[] resultado;
                // The cast happens inside the try block, so a non-array pArrPrograma comes back as
                // a COMException naming InvalidCastException.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out resultado);
                pDataOUT = resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);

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
                // Returns the service's integer as is; the value is not interpreted here.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);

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
                // The service returns nothing, so success is signalled only by the absence of an
                // exception.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] resultado;
                var result = com.EjecutarSQL((object[])pDataIN, out resultado, out pStError);
                pDataOUT = resultado;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and replays the login, then runs the statement once more. A failure
                // in this retry leaves the catch block unwrapped.
                InicializaServer();
                object[] resultado;
                var result = com.EjecutarSQL((object[])pDataIN, out resultado, out pStError);
                pDataOUT = resultado;
                return result;
            }
            catch (TimeoutException ex)
            {
                // The server may have run the statement before the reply was lost, so a timeout
                // is not retried.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #endregion

        #region CONEXION

        /// <summary>
        /// Stores both values so a later reconnect can rebuild an identical channel; the previous
        /// channel is aborted before it is replaced.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // On the first call com is null and nothing is aborted.
            if (com != null)
                ((IClientChannel)com).Abort();
            // Only the Channel of the wrapper is kept; the wrapper object itself is not stored.
            com = new ServiceWrapper<ServiceReference.IAppServerWcf>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// Does nothing if the channel was never created.
        /// </summary>
        public void Dispose()
        {
            // A faulted WCF channel throws if closed, so it is aborted instead; any other state
            // gets an orderly Close.
            if (com != null)
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
        }
    }

    #endregion

}
