/*
 * Exposes a COM-visible object that passes each call from a COM client on to a WCF service
 * channel. It turns COM variants into the object arrays the service contract expects, and it wraps
 * service errors into COMException. Set_Appserver must run first: it records the server and port
 * and builds the channel held in com, which the other methods call through. ProgramLogin saves its
 * input. When a Midas.IAppServer call other than AS_Execute hits a CommunicationException,
 * InicializaServer rebuilds the channel, logs in again with that same input, and the call is
 * retried once. Dispose closes the channel, or aborts it if it has faulted.
 */
using KactusDiscovery;
using System;
using System.ServiceModel;
using KSoNivelBD.ServiceReference;
using System.Runtime.InteropServices;

namespace KSoNivelBD
{
    /// <summary>
    /// COM clients find and create this class through the fixed Guid and ProgId, so changing either
    /// breaks existing registrations. AutoDual lets clients bind to its members both early and
    /// late.
    /// </summary>
    [Guid("9E9E6D7F-C995-421C-B9CF-94E445AB6974")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KSoNivelBD.KSoNivel")]
    [ComVisible(true)]

    public class KSoNivel : IKSoNivel, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Service channel created by Set_Appserver and replaced on each reconnect. It is null
        /// until Set_Appserver runs, so a call made before that fails inside its try block and
        /// reaches the caller as a COMException.
        /// </summary>
        private IKSoNivelWCF com;
        /// <summary>
        /// Last login input given to ProgramLogin, kept so InicializaServer can repeat the same
        /// login after reconnecting. It is stored before the service call, so it holds the input
        /// even when that login failed.
        /// </summary>
        private Object g_data_in;
        /// <summary>
        /// Only the repeated login in InicializaServer fills this field and g_Txterror. The error
        /// text becomes the COMException message when that login returns nonzero.
        /// </summary>
        private Object g_data_out;
        private String g_Txterror;

        /// <summary>
        /// Server and port from the last Set_Appserver call, reused by InicializaServer to build a
        /// fresh channel.
        /// </summary>
        private String g_Servidor;
        private String g_Puerto;

        /// <summary>
        /// Says the inactivity time was exceeded and asks the user to sign in again. It is appended
        /// to the exception type name on timeouts and on some communication failures.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// FaultException derives from CommunicationException, so it must be caught first; that way
        /// the server's fault text is reported as is and no reconnect is triggered. On
        /// CommunicationException the channel is rebuilt, the login is repeated and the call runs
        /// once more. An exception thrown by that retry, or by InicializaServer, is not handled by
        /// the later catch clauses and goes straight to the caller.
        /// </summary>
        public Object AS_ApplyUpdates(String ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref Object OwnerData)
        {
            try
            {
                //Extrae información del servidor
                Object response = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is turned into DBNull.Value, so the COM caller receives a null
                // variant rather than an empty one.
                if (response == null) return DBNull.Value;
                return response;
            }
            catch (System.ServiceModel.FaultException fault_error)
            { throw new System.Runtime.InteropServices.COMException(fault_error.Message); }
            catch (System.ServiceModel.CommunicationException communication_error)
            {
                //Inicializa conexion y vuelve a llamar la funcion
                InicializaServer();
                //Extrae información del servidor
                Object response = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // Same null mapping as the first attempt, so both paths return the same kind of
                // value.
                if (response == null) return DBNull.Value;
                return response;
            }
            catch (System.TimeoutException timeout_error) { throw new System.Runtime.InteropServices.COMException(timeout_error.GetType().FullName + "  " + Message); }
            catch (System.Exception exception_error) { throw new System.Runtime.InteropServices.COMException(exception_error.GetType().FullName + exception_error.Message); }
        }

        /// <summary>
        /// Normalizes the COM arguments before calling the service. A null CommandText becomes an
        /// empty string, and Params is always sent as an object array. For example, Params = 5 goes
        /// out as { 5 }, and an existing object array is passed unchanged.
        /// </summary>
        public Object AS_GetRecords(String ProviderName, int Count, out int RecsOut, int Options, String CommandText, ref Object Params, ref Object OwnerData)
        {
            if (CommandText == null) CommandText = "";

            // A DBNull first becomes an empty string, which the next step wraps, so the service
            // receives the one-element array { "" }.
            if (Params is DBNull) Params = "";

            object[] vParams;

            if ((Params is object[]) && (!(Params is DBNull)))
                vParams = (object[])Params;
            else
            {
                // Any non-array value, including null, is sent as the single element of a new
                // array.
                vParams = new object[1];
                vParams[0] = Params;
            }

            try
            {
                //Extrae información del servidor
                Object response = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParams, ref OwnerData);
                // The caller always gets an empty string back in Params; whatever the service
                // returned through vParams is not copied back.
                Params = "";
                return response;
            }
            catch (System.ServiceModel.FaultException fault_error)
            { throw new System.Runtime.InteropServices.COMException(fault_error.Message); }
            catch (System.ServiceModel.CommunicationException communication_error)
            {
                //Inicializa conexion y vuelve a llamar la funcion
                InicializaServer();
                //Extrae información del servidor
                Object response = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParams, ref OwnerData);
                Params = "";
                return response;
            }
            catch (System.TimeoutException timeout_error) { throw new System.Runtime.InteropServices.COMException(timeout_error.GetType().FullName + Message); }
            catch (System.Exception exception_error) { throw new System.Runtime.InteropServices.COMException(exception_error.GetType().FullName + exception_error.Message); }
        }

        
        /// <summary>
        /// Data must be DBNull or an object array. DBNull becomes { "" } and anything else is cast.
        /// The cast runs outside the try, so a non-array value fails with InvalidCastException
        /// instead of being wrapped in a COMException.
        /// </summary>
        public Object AS_DataRequest(string ProviderName, object Data)
        {
            object[] vData;

            if (!(Data is DBNull))
                vData = (object[])Data;
            else
            {
                vData = new object[1];
                vData[0] = "";
            }

            // Retries once after reconnecting, in the same way as AS_ApplyUpdates.
            try
            {
                //Extrae información del servidor
                return com.AS_DataRequest(ProviderName, vData);
            }
            catch (System.ServiceModel.FaultException fault_error)
            { throw new System.Runtime.InteropServices.COMException(fault_error.Message); }
            catch (System.ServiceModel.CommunicationException communication_error)
            {
                //Inicializa conexion y vuelve a llamar la funcion
                InicializaServer();
                //Extrae información del servidor
                return com.AS_DataRequest(ProviderName, vData);
            }
            catch (System.TimeoutException timeout_error) { throw new System.Runtime.InteropServices.COMException(timeout_error.GetType().FullName + Message); }
            catch (System.Exception exception_error) { throw new System.Runtime.InteropServices.COMException(exception_error.GetType().FullName + exception_error.Message); }
        }

        /// <summary>
        /// Takes no arguments to convert and follows the same reconnect-and-retry-once path on a
        /// communication failure.
        /// </summary>
        public Object AS_GetProviderNames()
        {
            try
            {
                //Extrae información del servidor
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException fault_error)
            { throw new System.Runtime.InteropServices.COMException(fault_error.Message); }
            catch (System.ServiceModel.CommunicationException communication_error)
            {
                //Inicializa conexion y vuelve a llamar la funcion
                InicializaServer();
                //Extrae información del servidor
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException timeout_error) { throw new System.Runtime.InteropServices.COMException(timeout_error.GetType().FullName + Message); }
            catch (System.Exception exception_error) { throw new System.Runtime.InteropServices.COMException(exception_error.GetType().FullName + exception_error.Message); }
        }

        /// <summary>
        /// OwnerData is passed by reference, so whatever the service sends back in it reaches the
        /// COM caller, including on the retried call.
        /// </summary>
        public Object AS_GetParams(String ProviderName, ref Object OwnerData)
        {
            try
            {
                //Extrae información del servidor
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fault_error)
            { throw new System.Runtime.InteropServices.COMException(fault_error.Message); }
            catch (System.ServiceModel.CommunicationException communication_error)
            {
                //Inicializa conexion y vuelve a llamar la funcion
                InicializaServer();
                //Extrae información del servidor
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException timeout_error) { throw new System.Runtime.InteropServices.COMException(timeout_error.GetType().FullName + Message); }
            catch (System.Exception exception_error) { throw new System.Runtime.InteropServices.COMException(exception_error.GetType().FullName + exception_error.Message); }
        }

        /// <summary>
        /// Row is passed as received, without array conversion. A communication failure reconnects
        /// and retries once.
        /// </summary>
        public Object AS_RowRequest(String ProviderName, object Row, int RequestType, ref Object OwnerData)
        {
            try
            {
                //Extrae información del servidor
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fault_error)
            { throw new System.Runtime.InteropServices.COMException(fault_error.Message); }
            catch (System.ServiceModel.CommunicationException communication_error)
            {
                //Inicializa conexion y vuelve a llamar la funcion
                InicializaServer();
                //Extrae información del servidor
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException timeout_error) { throw new System.Runtime.InteropServices.COMException(timeout_error.GetType().FullName + Message); }
            catch (System.Exception exception_error) { throw new System.Runtime.InteropServices.COMException(exception_error.GetType().FullName + exception_error.Message); }
        }
        
        /// <summary>
        /// Unlike the other Midas.IAppServer methods, a CommunicationException here does not
        /// reconnect. Its message is handed to the caller as a COMException and the command is not
        /// repeated.
        /// </summary>
        public void AS_Execute(String ProviderName, String CommandText, ref Object Params, ref Object OwnerData)
        {
            try
            {
                //Extrae información del servidor
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);                
            }
            catch (System.ServiceModel.FaultException fault_error)
            { throw new System.Runtime.InteropServices.COMException(fault_error.Message); }
            catch (System.ServiceModel.CommunicationException communication_error)
            { throw new System.Runtime.InteropServices.COMException(communication_error.Message); }
            catch (System.TimeoutException timeout_error) { throw new System.Runtime.InteropServices.COMException(timeout_error.GetType().FullName + Message); }
            catch (System.Exception exception_error) { throw new System.Runtime.InteropServices.COMException(exception_error.GetType().FullName + exception_error.Message); }
        }
        
        /// <summary>
        /// Logs in on the current channel and remembers the input for later reconnects. The return
        /// code comes from the service, and InicializaServer treats any nonzero value as a failed
        /// login.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                
                // p_data_in must be an object array or null. Any other value fails the cast and
                // reaches the caller as a COMException carrying only the cast error's message.
                object[] vDataIN = (object[])p_data_in;
                object[] vDataOUT;

                int iResp = com.ProgramLogin(vDataIN, out vDataOUT, out p_txtError);
                p_data_out = vDataOUT;
                return iResp;
            }
            catch (System.ServiceModel.FaultException fault_error)
            { throw new System.Runtime.InteropServices.COMException(fault_error.Message); }
            catch (System.ServiceModel.CommunicationException communication_error)
            {
                // No reconnect is attempted here; whatever the channel state, the communication
                // error's message is passed on as a COMException.
                if (((System.ServiceModel.IClientChannel)com).State != System.ServiceModel.CommunicationState.Opened) 
                { throw new System.Runtime.InteropServices.COMException(communication_error.Message); }

                throw new System.Runtime.InteropServices.COMException(communication_error.Message); }
            catch (System.TimeoutException timeout_error) { 
                // A timeout is reported as a result instead of an exception. The method returns 1,
                // so callers, InicializaServer included, treat it as a failed login, and
                // p_txtError carries the timeout text.
                p_data_out = 0;
                p_txtError = timeout_error.Message;
                return 1; 
            }            
            catch (System.Exception exception_error) { throw new System.Runtime.InteropServices.COMException(exception_error.Message); }
        }
        
        /// <summary>
        /// As in AS_DataRequest, DBNull input is sent as { "" } and any other value is cast to an
        /// object array outside the try.
        /// </summary>
        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            object[] vDataIN;

            if (pDataIN is DBNull)
            {
                vDataIN = new object[1];
                vDataIN[0] = "";
            }
            else
            {
                vDataIN = (object[])pDataIN;
            }

            // A communication failure is not retried; the caller gets the exception type name
            // followed by the inactivity message.
            try
            {
                object[] vDataOUT;
                int iResp = com.Generic(vDataIN, out vDataOUT);

                pDataOUT = vDataOUT;
                return iResp;
            }
            catch (System.ServiceModel.FaultException fault_error)
            { throw new System.Runtime.InteropServices.COMException(fault_error.Message); }
            catch (System.ServiceModel.CommunicationException communication_error)
            { throw new System.Runtime.InteropServices.COMException(communication_error.GetType().FullName + Message); }
            catch (System.TimeoutException timeout_error) { throw new System.Runtime.InteropServices.COMException(timeout_error.GetType().FullName + Message); }
            catch (System.Exception exception_error) { throw new System.Runtime.InteropServices.COMException(exception_error.GetType().FullName + exception_error.Message); }
        }


        /// <summary>
        /// Returns the service's date as is. A communication failure is not retried and is reported
        /// with the inactivity message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException fault_error)
            { throw new System.Runtime.InteropServices.COMException(fault_error.Message); }
            catch (System.ServiceModel.CommunicationException communication_error)
            { throw new System.Runtime.InteropServices.COMException(communication_error.GetType().FullName + "  " + Message); }
            catch (System.TimeoutException timeout_error) { throw new System.Runtime.InteropServices.COMException(timeout_error.GetType().FullName + "  " + Message); }
            catch (System.Exception exception_error) { throw new System.Runtime.InteropServices.COMException(exception_error.GetType().FullName + "  " + exception_error.Message); }
        }


        /// <summary>
        /// Sends the code to the service; errors are wrapped the same way as in
        /// BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException fault_error)
            { throw new System.Runtime.InteropServices.COMException(fault_error.Message); }
            catch (System.ServiceModel.CommunicationException communication_error)
            { throw new System.Runtime.InteropServices.COMException(communication_error.GetType().FullName + "  " + Message); }
            catch (System.TimeoutException timeout_error) { throw new System.Runtime.InteropServices.COMException(timeout_error.GetType().FullName + "  " + Message); }
            catch (System.Exception exception_error) { throw new System.Runtime.InteropServices.COMException(exception_error.GetType().FullName + "  " + exception_error.Message); }
        }


        /// <summary>
        /// pArrPrograma must be an object array. The cast sits inside the try, so a wrong type
        /// reaches the caller as a COMException naming InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT)
        {
            try
            {
                object[] vArrPrograma = (object[])pArrPrograma;
                object[] vDataOUT;

                com.BuscarPathProgramaArreglo(vArrPrograma, pStParams, pStTipUsua, pStCodUsua, out vDataOUT);
                // The service's output array is handed back to the COM caller through pDataOUT.
                pDataOUT = vDataOUT;
            }
            catch (System.ServiceModel.FaultException fault_error)
            { throw new System.Runtime.InteropServices.COMException(fault_error.Message); }
            catch (System.ServiceModel.CommunicationException communication_error)
            { throw new System.Runtime.InteropServices.COMException(communication_error.GetType().FullName + "  " + Message); }
            catch (System.TimeoutException timeout_error) { throw new System.Runtime.InteropServices.COMException(timeout_error.GetType().FullName + "  " + Message); }
            catch (System.Exception exception_error) { throw new System.Runtime.InteropServices.COMException(exception_error.GetType().FullName + "  " + exception_error.Message); }
        }


        /// <summary>
        /// Casts the input to an object array and returns the service's result code unchanged.
        /// </summary>
        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                object[] vDataIN = (object[])pDataIN;

                return com.GenerarRMT(vDataIN);
            }
            catch (System.ServiceModel.FaultException fault_error)
            { throw new System.Runtime.InteropServices.COMException(fault_error.Message); }
            catch (System.ServiceModel.CommunicationException communication_error)
            { throw new System.Runtime.InteropServices.COMException(communication_error.GetType().FullName + "  " + Message); }
            catch (System.TimeoutException timeout_error) { throw new System.Runtime.InteropServices.COMException(timeout_error.GetType().FullName + "  " + Message); }
            catch (System.Exception exception_error) { throw new System.Runtime.InteropServices.COMException(exception_error.GetType().FullName + "  " + exception_error.Message); }
        }


        /// <summary>
        /// Passes the input array to the service; nothing is returned, so only an exception signals
        /// failure.
        /// </summary>
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                object[] vDataIN = (object[])pDataIN;
                com.AsignaEmpresa(vDataIN);
            }
            catch (System.ServiceModel.FaultException fault_error)
            { throw new System.Runtime.InteropServices.COMException(fault_error.Message); }
            catch (System.ServiceModel.CommunicationException communication_error)
            { throw new System.Runtime.InteropServices.COMException(communication_error.GetType().FullName + "  " + Message); }
            catch (System.TimeoutException timeout_error) { throw new System.Runtime.InteropServices.COMException(timeout_error.GetType().FullName + "  " + Message); }
            catch (System.Exception exception_error) { throw new System.Runtime.InteropServices.COMException(exception_error.GetType().FullName + "  " + exception_error.Message); }
        }


        /// <summary>
        /// Returns the service's code, with its error text passed straight through pStError and its
        /// output array through pDataOUT. A wrong pDataIN type ends as a COMException, as in
        /// BuscarPathProgramaArreglo.
        /// </summary>
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError)
        {
            try
            {

                object[] vDataIN = (object[])pDataIN;
                object[] vDataOUT;

                int iResp = com.EjecutarSQL(vDataIN, out vDataOUT, out pStError);
                pDataOUT = vDataOUT;

                return iResp;
            }
            
            catch (System.ServiceModel.FaultException fault_error)
            { throw new System.Runtime.InteropServices.COMException(fault_error.Message); }
            catch (System.ServiceModel.CommunicationException communication_error)
            { throw new System.Runtime.InteropServices.COMException(communication_error.GetType().FullName + "  " + Message); }
            catch (System.TimeoutException timeout_error) { throw new System.Runtime.InteropServices.COMException(timeout_error.GetType().FullName + "  " + Message); }
            catch (System.Exception exception_error) { throw new System.Runtime.InteropServices.COMException(exception_error.GetType().FullName + "  " + exception_error.Message); }
        }



        /// <summary>
        /// Rebuilds the channel with the saved server and port, then repeats whatever login input
        /// ProgramLogin last saved. A nonzero login result, including the 1 returned on timeout, is
        /// raised as a COMException with the login's error text, which ends the retry in the
        /// calling method.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_Servidor, g_Puerto);

            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 0)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Stores the address parts before building the channel, so InicializaServer can rebuild it
        /// later. Each call replaces com with a new channel from ServiceWrapper.
        /// </summary>
        public void Set_Appserver(String pServidor, String pPuerto)
        {
            
            g_Servidor = pServidor;
            g_Puerto = pPuerto;

            com = new ServiceWrapper<IKSoNivelWCF>(pServidor, pPuerto).Channel;
        }


        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Close on a faulted WCF channel throws, so a faulted channel is aborted and any other is
        /// closed. The channel is cast to IClientChannel to read its state. Nothing happens if
        /// Set_Appserver was never called.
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

    /// <summary>
    /// COM-visible contract for the login and business operations; the AS_ members come from
    /// Midas.IAppServer. Callers must invoke Set_Appserver before any other member, and
    /// ProgramLogin before relying on reconnects.
    /// </summary>
    [Guid("BBE0DA9F-5745-45F0-8974-A3E2214C3E0E")]
    [ComVisible(true)]
    public interface IKSoNivel
    {
        void Set_Appserver(String pServidor, String pPuerto);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);

        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError);
    }
}
