/*
 * Exposes a COM object that forwards each call of a provider-style data interface and of a set of
 * program operations to a sessioned WCF service channel, turning most failures into a COMException
 * for the COM client. Set_Appserver must run first, since it creates the channel in com from a
 * server and port. ProgramLogin should follow, since it keeps its input in g_data_in. When a call
 * fails with a lost connection or a timeout, some methods call InicializaServer, which rebuilds
 * the channel from the stored server and port, logs in again with the stored input, and may then
 * repeat the call once. Dispose closes or aborts the channel depending on its state.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;
using System.ServiceModel;

namespace KNmHocofBD
{
    /// <summary>
    /// COM contract for the program operations, which the class below implements by forwarding each
    /// one to the service channel.
    /// </summary>
    [Guid("C496938D-0B94-4711-82A1-DE58C995EF78")]
    [ComVisible(true)]
    public interface IKNmHocof
    {
        /// <summary>
        /// Must be called before any other member: until it runs the channel is null, so every
        /// forwarded call fails and is reported as a COMException.
        /// </summary>
        void Set_Appserver(String valueA, String valueB);
        Int32 ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError);
        Int32 Generic(Object pDataIN, out Object pDataOUT);
        DateTime  BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out  Object pDataOUT);
        Int32 GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        Int32 EjecutarSQL(Object pDataIN, out  Object pDataOUT, out String pStError);
        Int32 CrearTblTemporal(Object pDataIn, out object pDataOut, out String pError);       

    }

    /// <summary>
    /// Exposed to COM with a generated dual class interface under this ProgID; it also implements
    /// the Midas provider interface, whose AS_ methods come first, and owns one service channel
    /// that Dispose releases.
    /// </summary>
    [Guid("1F4AB37A-BF6A-42E1-B557-31B07BF3F10B")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("KNmHocofBD.KNmHocof")]
    public class KNmHocof : IKNmHocof, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// This is the user-facing text sent for dropped or timed-out connections in methods that
        /// do not repeat the call. It replaces the exception's own message, and only the exception type
        /// name is put in front of it.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Service channel created by Set_Appserver; it is null until then and is replaced each
        /// time InicializaServer reconnects.
        /// </summary>
        private KNmHocofBD.ServiceReference.IKNmHocofWCF com;
        /// <summary>
        /// g_data_in keeps the last login input so InicializaServer can log in again; g_data_out
        /// only receives the output of that re-login.
        /// </summary>
        private Object g_data_in, g_data_out;
        /// <summary>
        /// Error text of the last re-login, thrown by InicializaServer when that login returns 1.
        /// </summary>
        private String g_Txterror;
        /// <summary>
        /// Server and port kept by Set_Appserver so that a new channel can be built after the
        /// connection is lost.
        /// </summary>
        private String g_Servidor;
        private String g_Puerto;

        #region "Metodos AppServer"
        /// <summary>
        /// Sends a change set to the provider. A null result is turned into DBNull.Value, so the
        /// COM caller gets a Null variant rather than a null reference.
        /// </summary>
        public Object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Object Result;
            try
            {
                Result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (Result == null)
                    return DBNull.Value;
                else
                    return Result;

            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so it is caught first: a
                // fault sent back by the service keeps its own message and is never retried.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // The session is logged in again. The call is retried once on the fresh channel
                // only when the old one was already faulted, so the delta never reached the
                // server; else the server may have applied it, and the failure is reported. If the
                // retried call throws, the exception comes from inside this handler, so the
                // handlers below do not convert it.
                InicializaServer();
                if (!(ex is CommunicationObjectFaultedException))
                    throw new COMException(ex.GetType().FullName + Message);
                Result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (Result == null)
                    return DBNull.Value;
                else
                    return Result;
            }
            catch (TimeoutException ex)
            {
                // The server may have applied the delta before the reply was lost: it is not sent again.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // Any other exception keeps its own message, joined directly after the type name
                // with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }
        /// <summary>
        /// Fetches records from a provider. Params is turned into an object array before sending:
        /// DBNull becomes "" and then { "" }, a single value such as 7 becomes { 7 }, and an array
        /// such as { 1, 2 } is passed as it is.
        /// </summary>
        public Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            Object Result;
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";
            Object[] parametro;
            if (Params is object[] && Params is DBNull== false)
                parametro = (object[])Params;
            else
            {
                parametro = new Object[1] { Params };
            }
            try
            {
                Result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametro, ref OwnerData);
                // After the call the caller's Params is set to an empty string, so any values the
                // service wrote back into parametro are not handed to the caller.
                Params = "";
                return Result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Unlike AS_ApplyUpdates, both a lost connection and a timeout lead to a re-login
                // and one unconditional repeat of the read. If the repeat throws, that exception
                // leaves the handler without being converted.
                InicializaServer();
                Result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametro, ref OwnerData);
                Params = "";
                return Result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                Result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametro, ref OwnerData);
                Params = "";
                return Result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public Object AS_DataRequest(string ProviderName, Object Data)
        {
            Object[] arreglo;
            // Data must be DBNull or an object array. The cast runs before the try, so any other
            // type raises InvalidCastException without conversion, while a null passes through as
            // a null array.
            if (!(Data is DBNull))
                arreglo = (Object[])Data;
            else
            {
                arreglo = new Object[1] { "" };
            }
            try
            {
                return com.AS_DataRequest(ProviderName, arreglo);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // A lost connection is retried once after re-login; a timeout is only reported,
                // and the channel is not rebuilt.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arreglo);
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
        public Object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Same single repeat after re-login as in AS_DataRequest.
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
        public Object AS_GetParams(string ProviderName, ref object OwnerData)
        {

            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Same single repeat after re-login as in AS_DataRequest.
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
        public Object AS_RowRequest(string ProviderName, Object Row, int RequestType, ref Object OwnerData)
        {

            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Same single repeat after re-login as in AS_DataRequest.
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
        public void AS_Execute(string ProviderName, String CommandText, ref Object Params, ref object OwnerData)
        {

            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // AS_Execute never reconnects. A lost connection is reported with the exception's
                // own message, and the channel stays as it is until another method rebuilds it.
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
        #region "Métodos del programa"
        //Métodos de los programas
        private void InicializaServer()
        {
            // Rebuilds the channel and logs in again with the stored input. ProgramLogin reports a
            // lost connection or a timeout as return value 1, which becomes a COMException
            // carrying that text. A fault or any other error is already thrown as a COMException
            // from inside ProgramLogin. Only 1 is treated as failure here.
            Set_Appserver(g_Servidor, g_Puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        public void Set_Appserver(String valueA, String valueB)
        {
            //Guarda los valores de Servidor
            g_Servidor = valueA;
            g_Puerto = valueB;
            // El canal anterior, si lo hay, se libera antes de abrir el nuevo.
            if (com != null)
                ((IClientChannel)com).Abort();
            // The channel is later cast to IClientChannel for Abort, Close and the state check, so
            // the wrapper's Channel must implement it.
            com = new ServiceWrapper<KNmHocofBD.ServiceReference.IKNmHocofWCF>(valueA, valueB).Channel;
        }
        public Int32 ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError)
        {
            try
            {
                //Se guardan los variables para cuando se cierre la conexión, pueda continuar la ejecución del programa
                g_data_in = p_data_in;
                // g_data_in is stored before the cast, so even a non-array input is remembered,
                // and the cast failure goes to the last handler.
                Object[] pDataIN = (Object[])p_data_in;
                Object[] pDataOUT;
                Int32 arc = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return arc;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                // A lost connection or a timeout is returned as code 1 with the exception text,
                // and p_data_out is set to a boxed 0, rather than thrown. InicializaServer relies
                // on this code.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }


        }
        public Int32 Generic(Object pDataIN, out Object pDataOUT)
        {
            Object[] pDatIN;
            // DBNull input is sent as { "" }. Any other value must be an object array, and this
            // cast is outside the try, so a wrong type is not turned into a COMException.
            if (pDataIN is DBNull)
                pDatIN = new Object[1] { "" };
            else
                pDatIN = (Object[])pDataIN;
            try
            {
                Object[] pDatOUT;
                Int32 arc = com.Generic(pDatIN, out pDatOUT);
                pDataOUT = pDatOUT;
                return arc;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // No reconnect here: both a lost connection and a timeout are reported with the
                // fixed inactivity text.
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
                // These program methods put two spaces between the type name and the text, while
                // the AS_ methods join them directly.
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
        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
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
        public void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out  Object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument comes back as a COMException
                // naming InvalidCastException.
                Object[] pDataIN = (Object[])pArrPrograma;
                Object[] Datos;
                com.BuscarPathProgramaArreglo(pDataIN, pStParams, pStTipUsua, pStCodUsua, out Datos);
                pDataOUT = Datos;
                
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
        public Int32 GenerarRMT(Object pDataIN)
        {
            try
            {
                // The argument must be an object array; otherwise the last handler reports an
                // InvalidCastException.
                Object[] pData = (Object[])pDataIN;
                return com.GenerarRMT(pData);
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
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                // The argument must be an object array; otherwise the last handler reports an
                // InvalidCastException.
                Object[] piData = (Object[])pDataIN;
                com.AsignaEmpresa(piData);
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
        public Int32 EjecutarSQL(Object pDataIN, out  Object pDataOUT, out String pStError)
        {
            Object[] pDatIN;
            Object[] pDatOUT;
            Int32 arc;
            try
            {
                // A non-array input fails here and is reported by the last handler, not by the
                // reconnecting one.
                pDatIN = (Object[])pDataIN;
                arc = com.EjecutarSQL(pDatIN, out pDatOUT, out pStError);
                pDataOUT = pDatOUT;
                return arc;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // As in AS_ApplyUpdates, the statement is only sent again if it never left.
                InicializaServer();
                if (!(ex is CommunicationObjectFaultedException))
                    throw new COMException(ex.GetType().FullName + "  " + Message);
                pDatIN = (Object[])pDataIN;
                arc = com.EjecutarSQL(pDatIN, out pDatOUT, out pStError);
                pDataOUT = pDatOUT;
                return arc;
            }
            catch (TimeoutException ex)
            {
                // Reconnects so that later calls find a live session, then reports the timeout
                // without resending the statement.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public Int32 CrearTblTemporal(Object pDataIn, out Object pDataOut, out String pError)
        {
            try
            {
                // The argument must be an object array; otherwise the last handler reports an
                // InvalidCastException.
                Object[] piData = (Object[])pDataIn;
                Object[] poData;
                Int32 Result = com.CrearTblTemporal(piData, out poData, out pError);
                pDataOut = poData;
                return Result;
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
        #endregion

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }
        public void Dispose()
        {
            // Does nothing if Set_Appserver never created a channel.
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                // Close throws on a faulted WCF channel, so a faulted channel is aborted instead,
                // and any other channel is closed so its session can end normally.
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }
    }
}
