/*
 * Exposes a COM object that forwards each call, both the AS_ provider members and the business
 * operations, to a WCF channel typed as IKPePersoWCF, and turns service errors into COMException
 * for COM callers. Set_Appserver must run first: it stores the server and port and builds the
 * channel that every other member uses. ProgramLogin keeps its input so that InicializaServer can
 * rebuild the channel and log in again. Several members call InicializaServer after a lost
 * connection or a timeout and then retry once, while others report those failures with the
 * inactivity message. Dispose closes the channel, or aborts it if it is faulted.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using KactusDiscovery;
using KPePersoBD.ServiceReference;

namespace KPePersoBD
{
    /// <summary>
    /// AutoDual gives COM clients a dual class interface for both early and late binding, and the
    /// ProgId lets them create the object by name.
    /// </summary>
    [ComVisible(true),
        ClassInterface(ClassInterfaceType.AutoDual),
        Guid("F5FE29CA-11A5-4074-B6DE-90A30BC49DD8"),
        ProgId("KPePersoBD.KPePerso")]
    public class KPePerso : IKPePerso, IAppServer, IDisposable
    {
        /// <summary>
        /// Channel proxy created by Set_Appserver and replaced on each InicializaServer; it stays
        /// null until Set_Appserver runs.
        /// </summary>
        private IKPePersoWCF com;

        /// <summary>
        /// Appended to the exception type name when a lost connection or timeout is reported to COM
        /// instead of being retried.
        /// </summary>
        private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";


        /// <summary>
        /// Input of the last ProgramLogin call, replayed by InicializaServer to log in again on a
        /// rebuilt channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the output and error text of that replayed login; only g_Txterror is read, to
        /// build the exception when the re-login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint saved by Set_Appserver so InicializaServer can rebuild the channel against the
        /// same server and port.
        /// </summary>
        private string g_servidor;
        private string g_puerto;
        
        /// <summary>
        /// Sends a delta through the service; a null result is turned into DBNull.Value so COM
        /// callers get a database null instead of a null reference.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object loRetorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (loRetorno == null) return DBNull.Value;
                return loRetorno;
            }
            catch (System.ServiceModel.FaultException ex){
                // FaultException derives from CommunicationException, so this handler must stay
                // above that one; otherwise service faults would trigger a reconnect and retry
                // instead of reaching the caller.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Rebuilds the channel, logs in again and retries once; the retry runs inside the
                // catch, so a second failure propagates without conversion to COMException.
                InicializaServer();
                object loRetorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (loRetorno == null) return DBNull.Value;
                return loRetorno;
            }
            catch (System.TimeoutException)
            {
                // A timeout gets the same reconnect and single retry as a lost connection.
                InicializaServer();
                object loRetorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (loRetorno == null) return DBNull.Value;
                return loRetorno;
            }
            catch (System.Exception e)
            {
                // Any other error reaches COM with the exception type's full name placed directly
                // before its message, with no separator.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// The contract takes Params as object[], so the COM value is normalised first: DBNull
        /// becomes "", an array passes through, and any other value is wrapped in a one-element
        /// array. For example, Params = 5 is sent as [5], and DBNull is sent as [""].
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";
            object[] argumentos;
            
            if (Params is object[] && ! (Params is DBNull))
            {
                argumentos = ((object[]) Params);   
            } else
            {
                argumentos = new object[1];
                argumentos[0] = Params;
            }
            
            try
            {
                object loRetorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref argumentos, ref OwnerData);
                // The caller's Params is reset to "" after the call, so values the service writes
                // back into argumentos are not returned to COM.
                Params = "";
                return loRetorno;
            }
            catch(System.ServiceModel.FaultException ex){
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch(System.ServiceModel.CommunicationException)
            {
                // The retry reuses the argumentos array already built above, after
                // InicializaServer has replaced the channel.
                InicializaServer();
                object loRetorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref argumentos, ref OwnerData);
                Params = "";
                return loRetorno;
            }
            catch(System.TimeoutException)
            {
                InicializaServer();
                object loRetorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref argumentos, ref OwnerData);
                Params = "";
                return loRetorno;
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Any Data other than DBNull must be an object[]; the cast runs before the try, so another
        /// type raises InvalidCastException outside these handlers. DBNull is sent as [""].
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            
            object[] argumentos;
            
            if (!(Data is DBNull))
            {
                argumentos = (object[])Data;
            }else
            {
                argumentos = new object[1];
                argumentos[0] = "";
            }
            
            try
            {
                return com.AS_DataRequest(ProviderName, argumentos);
            }
            catch(System.ServiceModel.FaultException ex){
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch(System.ServiceModel.CommunicationException)
            {
                // Only a lost connection triggers reconnect and retry here; a timeout is reported
                // with the inactivity message instead.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, argumentos);
            }
            catch(System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.MensajeInactividad);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same error policy as AS_DataRequest: a lost connection retries once after
        /// InicializaServer, and a timeout becomes the inactivity message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex){
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch(System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch(System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.MensajeInactividad);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// OwnerData is passed by reference, so values the service writes back reach the COM
        /// caller; errors follow the AS_DataRequest policy.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex){
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch(System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch(System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.MensajeInactividad);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Row is forwarded unchanged; errors follow the AS_DataRequest policy.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex){
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch(System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch(System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.MensajeInactividad);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Nothing is retried here: a lost connection is rethrown with the channel's own message,
        /// and a timeout with the inactivity message. Params and OwnerData are by reference, so
        /// values written back by the service reach the caller.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            
            
          try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex){
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch(System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch(System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.MensajeInactividad);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// p_data_in must hold an object[]. It is stored before the call so InicializaServer can
        /// replay it, and the service's int result is returned unchanged.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] data_out;
                int ret = com.ProgramLogin((object[]) p_data_in, out data_out, out p_txtError);
                p_data_out = data_out;
                return ret;
            }
            catch (System.ServiceModel.FaultException ex){
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch(System.ServiceModel.CommunicationException ex)
            {
                // A lost connection or timeout does not throw here: it returns 0, with p_data_out
                // set to 0 and the error text set to the exception message. Because
                // InicializaServer throws only on 1, a re-login that hits this path lets the
                // caller's retry go ahead.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
                
            }
            catch(System.TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (System.Exception e)
            {
                // Unlike the other members, this message carries no exception type name.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
        }

        /// <summary>
        /// DBNull input is sent as [""]; any other value must be an object[], cast before the try.
        /// Lost connections and timeouts are both reported with the inactivity message, with no
        /// retry.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrDataIN;
            if (pDataIN is DBNull)
            {
                arrDataIN = new object[1];
                arrDataIN[0] = "";
            }
            else
            {
                arrDataIN = (object[]) pDataIN;
            }
            try
            {
                object[] arrDataOUT;
                int ret = com.Generic(arrDataIN, out arrDataOUT);
                pDataOUT = arrDataOUT;
                return ret;
            }
            catch (System.ServiceModel.FaultException ex){
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch(System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.MensajeInactividad);
            }
            catch(System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.MensajeInactividad);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// From here through AsignaEmpresa, a lost connection or timeout is reported as the type
        /// name, two spaces and the inactivity message, and other errors as the type name, two
        /// spaces and the message; none of these members retries.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor(); 
            }
            catch (System.ServiceModel.FaultException ex){
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch(System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.MensajeInactividad);
            }
            catch(System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.MensajeInactividad);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg); 
            }
            catch (System.ServiceModel.FaultException ex){
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch(System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.MensajeInactividad);
            }
            catch(System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.MensajeInactividad);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object[]; the cast sits inside the try, so a mismatch reaches
        /// COM through the last handler as a COMException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrDataOUT;
                com.BuscarPathProgramaArreglo((object[]) pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out arrDataOUT);
                pDataOUT = arrDataOUT;
            }
            catch (System.ServiceModel.FaultException ex){
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch(System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.MensajeInactividad);
            }
            catch(System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.MensajeInactividad);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The service's int result is returned unchanged; a non-array pDataIN fails inside the try
        /// and is reported through the last handler.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[]) pDataIN);
            }
            catch (System.ServiceModel.FaultException ex){
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch(System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.MensajeInactividad);
            }
            catch(System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.MensajeInactividad);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// pDataIN must be an object[]; the call returns nothing, so success is known only by the
        /// absence of an exception.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[]) pDataIN);
            }
            catch (System.ServiceModel.FaultException ex){
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch(System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.MensajeInactividad);
            }
            catch(System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.MensajeInactividad);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Lost connections and timeouts both trigger InicializaServer and one retry, as in
        /// AS_ApplyUpdates; the retried call is what assigns pDataOUT and pStError.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            
            try
            {
                object[] data_out;
                int ret = com.EjecutarSQL((object[]) pDataIN, out data_out, out pStError);
                pDataOUT = data_out;
                return ret;
            }
            catch (System.ServiceModel.FaultException ex){
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch(System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object[] data_out;
                int ret = com.EjecutarSQL((object[]) pDataIN, out data_out, out pStError);
                pDataOUT = data_out;
                return ret;
            }
            catch(System.TimeoutException)
            {
                InicializaServer();
                object[] data_out;
                int ret = com.EjecutarSQL((object[]) pDataIN, out data_out, out pStError);
                pDataOUT = data_out;
                return ret;
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Rebuilds the channel for the saved server and port, then replays the saved login. A
        /// return of 1 is raised as a COMException carrying the login's error text, which stops the
        /// retry the caller was about to make. Set_Appserver and ProgramLogin must have run earlier
        /// for the saved values to exist.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(this.g_servidor, g_puerto);
            int ret = this.ProgramLogin(g_data_in,out g_data_out,out g_Txterror);
            if (ret == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string servidor, string puerto)
        {
            g_servidor = servidor;
            g_puerto = puerto;
            // Each call builds a new channel through ServiceWrapper, which is why InicializaServer
            // follows it with a fresh ProgramLogin.
            com = new ServiceWrapper<IKPePersoWCF>(servidor, puerto).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// WCF proxies implement IClientChannel. Close on a faulted channel throws, so a faulted
        /// channel is aborted instead, and if Set_Appserver never ran there is nothing to release.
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
