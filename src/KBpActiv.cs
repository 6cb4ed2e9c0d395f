/*
 * Exposes service operations to COM clients by forwarding calls over a WCF channel held in com,
 * casting variant arguments to the object arrays the contract expects. Set_Appserver has to run
 * first to create the channel, and ProgramLogin next; an accepted login is kept so the session can
 * be rebuilt. When a forwarding method other than ProgramLogin hits a CommunicationException,
 * InicializaServer recreates the channel from the stored Set_Appserver arguments, logs in again
 * with the stored login input and repeats the call once. Faults, timeouts and other errors caught
 * in the try blocks are rethrown as COMException, and Dispose closes or aborts the channel
 * depending on its state.
 */
using System;
using System.Runtime.InteropServices;

namespace KBpActivBD
{
    /// <summary>
    /// AutoDual makes the public members callable from COM through both early and late binding, and
    /// the fixed Guid and ProgId are what COM clients use to find and create the class, so changing
    /// them breaks registered clients.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("691A2681-44A6-4B3C-97B1-F75CE3143084"),
    ProgId("KBpActivBD.KBpActiv")]
    public class KBpActiv:IKBpActiv,Midas.IAppServer,IDisposable
    {
        /// <summary>
        /// Proxy to the sessionful service contract, replaced by Set_Appserver; the code casts it
        /// to IClientChannel to read its state and to abort or close it.
        /// </summary>
        private ServiceReference.IKBpActivWCF com;
        /// <summary>
        /// Input of the last login that returned 0, replayed by InicializaServer to open a new
        /// session on a fresh channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Output and error text of a replayed login; g_Txterror becomes the COMException message
        /// when that login is rejected.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Last arguments given to Set_Appserver, reused by InicializaServer to build a new
        /// channel.
        /// </summary>
        private string g_valueA;
        private string g_valueB;

        /// <summary>
        /// Appended directly after the exception type name, with no separator, in the COMException
        /// raised on timeouts by the methods other than ProgramLogin.
        /// </summary>
        private string Message = "Su Sesión ha expirado, por favor ingrese nuevamente";

        #region interfaz IAppServer
        /// <summary>
        /// Forwards the update packet; a null result is replaced by DBNull.Value, which COM interop
        /// hands back as a null variant rather than an empty one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object d_data_out;

            try
            {
                d_data_out = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (d_data_out == null) return DBNull.Value;
                return d_data_out;

            }
            catch (System.ServiceModel.FaultException e)
            {
                // FaultException derives from CommunicationException, so this clause must stay
                // above the reconnect clause; moved below it, a service-side fault would trigger a
                // reconnect and a second attempt instead of reaching the caller.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // The dropped channel is replaced and the session logged in again before the
                // single retry; an exception thrown here or by the retry leaves the method as it
                // is, because sibling catch clauses do not handle exceptions raised inside a catch
                // block.
                InicializaServer();
                d_data_out = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (d_data_out == null) return DBNull.Value;
                return d_data_out;
            }
            catch (System.TimeoutException e)
            {
                // For example, a timeout reaches the caller as "System.TimeoutException" followed
                // at once by Message; the exception's own text is dropped.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                // Any other error keeps its type name in front of its message, for example a
                // NullReferenceException when Set_Appserver was never called and com is still
                // null.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalizes the arguments for the contract, which takes the parameters as an object
        /// array: a null CommandText becomes an empty string, an object array passes through, and
        /// any other value, DBNull included, is wrapped in a one-element array. For example, Params
        /// = 5 gives {5} and DBNull gives {""}.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object[] p_Parms;
            object d_recibido;

            if (CommandText == null) { CommandText = ""; }
            if (Params is DBNull) { Params = ""; }
            if (Params is object[] && !(Params is DBNull)) { p_Parms = (object[])Params; }
            else { p_Parms = new object[1]; p_Parms[0] = Params; }

            try
            {
                d_recibido = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p_Parms, ref OwnerData);
                // The caller's Params comes back as an empty string; whatever the service returns
                // through p_Parms is not copied back.
                Params = "";
                return d_recibido;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                d_recibido = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p_Parms, ref OwnerData);
                Params = "";
                return d_recibido;
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Data must be DBNull or an object array; the cast runs before the try, so any other
        /// value, null excepted, raises InvalidCastException to the caller instead of a
        /// COMException. DBNull is sent as {""}.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] parametro;

            if (!(Data is DBNull)) { parametro = (object[])Data; }
            else { parametro = new object[1]; parametro[0] = ""; }

            try
            {
                return com.AS_DataRequest(ProviderName, parametro);
            }
            catch (System.ServiceModel.FaultException e )
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, parametro);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Plain forward of the provider list request, with the same reconnect-and-retry-once and
        /// exception mapping as AS_ApplyUpdates.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Forwards unchanged; the service's value for OwnerData is written back to the caller
        /// through the ref parameter.
        /// </summary>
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
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Row and RequestType are passed through untouched; unlike AS_ApplyUpdates, a null result
        /// is returned as is.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Params and OwnerData return to the caller whatever the service writes back, unlike
        /// AS_GetRecords, which blanks Params.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        #endregion

        #region interfaz IKBpActiv
        /// <summary>
        /// Sends the login and, when it is accepted, stores its input for later re-logins. This
        /// method does not reconnect and does not retry. Every failure becomes a COMException that
        /// carries only the message.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // A p_data_in that is not an object array fails this cast inside the try, so it
                // surfaces as a COMException carrying the cast message.
                object[] p_datain = (object[])p_data_in;
                object[] p_dataout;
                int Retorno;
                Retorno = com.ProgramLogin(p_datain, out p_dataout, out p_txtError);
                // Only an accepted login replaces the data used by later re-logins.
                if (Retorno == 0) g_data_in = p_data_in;
                p_data_out = p_dataout;
                return (Retorno);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);

            }
            catch (System.ServiceModel.CommunicationException e)
            {
                if (((System.ServiceModel.IClientChannel)com).State != System.ServiceModel.CommunicationState.Opened) { throw new System.Runtime.InteropServices.COMException(e.Message); }
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }

        }

        /// <summary>
        /// DBNull is sent as the one-element array {""}; other values must be object arrays, and
        /// since the cast precedes the try a mismatch raises InvalidCastException rather than a
        /// COMException.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] p_datain;
            object[] p_dataout;
            int Retorno;
            if (pDataIN is DBNull) { p_datain = new object[1]; p_datain[0] = ""; }
            else { p_datain = (object[])pDataIN; }
            try
            {
                Retorno = com.Generic(p_datain, out p_dataout);
                pDataOUT = p_dataout;
                return (Retorno);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);

            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                Retorno = com.Generic(p_datain, out p_dataout);
                pDataOUT = p_dataout;
                return (Retorno);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Returns the service's DateTime as is, with no conversion on this side.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();

            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);

            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.BuscarFechaServidor();
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Nothing is returned, so the caller learns of a failure only through the COMException.
        /// </summary>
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
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// The cast sits inside the try, so a pArrPrograma that is not an object array becomes a
        /// COMException with the cast exception's type name; the retry path repeats the cast after
        /// the reconnect.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            object[] p_arrprograma, p_dataout;
            try
            {
                p_arrprograma = (object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(p_arrprograma, pStParams, pStTipUsua, pStCodUsua, out p_dataout);
                pDataOUT = p_dataout;

            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                p_arrprograma = (object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(p_arrprograma, pStParams, pStTipUsua, pStCodUsua, out p_dataout);
                pDataOUT = p_dataout;
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result unchanged; pDataIN must be an object array, checked
        /// by the cast inside the try.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            object[] p_datain;
            try
            {
                p_datain = (object[])pDataIN;
                return com.GenerarRMT(p_datain);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                p_datain = (object[])pDataIN;
                return com.GenerarRMT(p_datain);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Sends the object array and returns nothing; on a dropped connection the whole call, cast
        /// included, is repeated after the session is rebuilt.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            object[] p_datain;
            try
            {
                p_datain = (object[])pDataIN;
                com.AsignaEmpresa(p_datain);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                p_datain = (object[])pDataIN;
                com.AsignaEmpresa(p_datain);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Both outputs come from the service: pStError carries its error text and pDataOUT its
        /// output array, alongside the integer result.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] p_datain, p_dataout;
            int Retorno;
            try
            {
                p_datain = (object[])pDataIN;
                Retorno = com.EjecutarSQL(p_datain, out p_dataout, out pStError);
                pDataOUT = p_dataout;
                return (Retorno);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                p_datain = (object[])pDataIN; Retorno = com.EjecutarSQL(p_datain, out p_dataout, out pStError); pDataOUT = p_dataout;
                return (Retorno);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        #endregion

        /// <summary>
        /// Restores a usable session after a dropped connection: the stored Set_Appserver arguments
        /// build a fresh channel and the stored login input opens a new session on it, since the
        /// contract requires a session and the old one is gone with the old channel.
        /// </summary>
        private void InicializaServer()
        {
            // Must come before the login, which runs on com and would otherwise go to the aborted
            // channel.
            Set_Appserver(g_valueA, g_valueB);
            // A nonzero result means the login was rejected, and the service's error text becomes
            // the COMException. Errors inside ProgramLogin are raised by it as COMException and
            // are not retried.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 0)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Stores the arguments for later reconnects and opens a new channel. The old channel is
        /// aborted first, which releases it at once even when its connection has dropped.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // The first call finds com null and only creates the channel.
            if (com != null) ((System.ServiceModel.IClientChannel)com).Abort();


            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKBpActivWCF>(valueA, valueB).Channel;


        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Close on a faulted channel throws, so a faulted channel is aborted instead; a channel in
        /// any other state is closed normally.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {

                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)com).Close();
                }
            }
        }

    }

}
