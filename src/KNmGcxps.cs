/*
 * Exposes a remote service to COM clients. Each public method casts its variant arguments to the
 * array types the service contract expects, forwards the call through the channel held in com, and
 * turns service errors into COMException. Set_Appserver must run before any other call, since it
 * creates that channel and records the server and port. ProgramLogin keeps its input, so on a
 * communication failure or timeout several methods can rebuild the channel, replay the login and
 * retry the call once. Dispose closes or aborts the channel depending on its state.
 */
using System;
using System.Runtime.InteropServices;
using KNmGcxpsBD.ServiceReference;
using KactusDiscovery;
using System.ServiceModel;
using Midas;


namespace KNmGcxpsBD
{
    [ComVisible (true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmGcxpsBD.KNmGcxps")]
    [Guid("6DC28C81-3D3A-4EA0-8509-97ABDBCF303E")]
    public class KNmGcxps : IAppServerProxy, IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the remote service, and null until Set_Appserver runs. Any earlier call fails
        /// with a NullReferenceException, which most methods report as a COMException whose text
        /// begins with that type name.
        /// </summary>
        private IKNmGcxpsWCF com = null;

        /// <summary>
        /// Last login input, saved by ProgramLogin and replayed by InicializaServer. g_data_out and
        /// g_Txterror only receive the outputs of that replay.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        private string g_Servidor;
        private string g_Puerto;
        /// <summary>
        /// Fixed text saying the idle time was exceeded and asking the user to log in again. It is
        /// appended after the exception type name for communication failures and timeouts that a
        /// method does not retry.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";



        public KNmGcxps()
        {}

        /// <summary>
        /// Reconnects after a channel failure by recreating the channel from the saved server and
        /// port, then repeating ProgramLogin with the saved input. A login result of 1 raises a
        /// COMException with the server's error text. ProgramLogin returns 0 when the channel
        /// itself fails, so such a failure does not throw here and the caller's retry runs on the
        /// new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_Servidor, g_Puerto);

            if (this.ProgramLogin(this.g_data_in, out this.g_data_out, out this.g_Txterror) == 1) //fijo
                throw new COMException(g_Txterror);
        }
        
        #region IAppServer Members
        /// <summary>
        /// Sends an update delta to a provider. A null reply becomes DBNull.Value, so the COM
        /// caller receives a null variant rather than a null object reference.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object lObjResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (lObjResult == null)
                    return DBNull.Value;
                else
                    return lObjResult;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so it must be caught first.
                // A fault reported by the service is passed on with its message and never triggers
                // a reconnect.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Rebuilds the channel and retries once. An exception thrown by the retry is not
                // handled by the sibling catch clauses and reaches the caller unwrapped.
                // TimeoutException is not a CommunicationException, so the next clause repeats the
                // same retry.
                InicializaServer();
                object lObjResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (lObjResult == null)
                    return DBNull.Value;
                else
                    return lObjResult;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object lObjResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (lObjResult == null)
                    return DBNull.Value;
                else
                    return lObjResult;

            }
            catch (Exception ex)
            {
                // Any other error is reported with its type name placed directly before the
                // message, with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Reads records from a provider. The inputs are normalized first because the contract
        /// needs a string command and an object array of parameters.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";

            // Worked cases: DBNull becomes "" and then the one-element array {""}. A single value
            // such as 5 becomes {5}. An object array is passed unchanged.
            if (Params is DBNull)
                Params = "";

            object[] lObjParams;

            if (Params is object[] && !(Params is DBNull))
                lObjParams = (object[])Params;
            else
            {
                lObjParams = new object[1];
                lObjParams[0] = Params;
            }

            try 
            {
                object obj_getRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lObjParams, ref OwnerData);
                // The caller's Params is reset to an empty string, so parameter values the service
                // returns in lObjParams are not handed back.
                Params = "";
                return obj_getRecords;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Reconnects and retries once with the same normalized arguments.
                InicializaServer();
                object obj_getRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lObjParams, ref OwnerData);
                Params = "";
                return obj_getRecords;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object obj_getRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lObjParams, ref OwnerData);
                Params = "";
                return obj_getRecords;

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Forwards a data request to a provider. A DBNull argument becomes the one-element array
        /// {""}, and any other value must already be an object array.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] lObjData;

            // This cast runs before the try block, so a non-array argument raises
            // InvalidCastException directly instead of a COMException.
            if (!(Data is DBNull))
                lObjData = (object[])Data;
            else
            {
                lObjData = new object[1];
                lObjData[0] = "";
            }

            
            try
            {
                return com.AS_DataRequest(ProviderName, lObjData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, lObjData);
            }
            catch (TimeoutException ex)
            {
                // Timeouts are not retried here. The caller gets the exception type name followed
                // directly by the inactivity text.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Lists provider names. Only a communication failure triggers a reconnect and a single
        /// retry.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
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

        /// <summary>
        /// Uses the same error pattern as AS_GetProviderNames. OwnerData is passed by reference on
        /// both the first call and the retry.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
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

        /// <summary>
        /// Forwards a row request without converting Row or RequestType, and reconnects only on a
        /// communication failure.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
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

        /// <summary>
        /// Executes a provider command. Unlike the other provider calls it never reconnects, and a
        /// communication failure is reported with its message only.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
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

        /// <summary>
        /// Logs in to the service and returns its integer result. InicializaServer treats a result
        /// of 1 as failure.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast, so a later reconnect replays exactly this input even when
                // this call fails.
                g_data_in = p_data_in;
                object[] lObjdataIN = (object[])p_data_in;
                object[] lObjdataOUT;
                int result = com.ProgramLogin(lObjdataIN, out lObjdataOUT, out p_txtError);
                p_data_out = lObjdataOUT;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Channel failures do not throw. The method returns 0, sets the output to the
                // boxed integer 0, and puts the exception text in p_txtError for the caller to
                // inspect.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                // Other errors, including a p_data_in that is not an object array, are reported
                // with the message only and no type name.
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// Generic call with an integer result, where a DBNull input becomes {""}. Communication
        /// failures and timeouts are not retried, and both are reported as the type name plus the
        /// inactivity text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] lObjDataIN;
            if (pDataIN is DBNull)
            {
                lObjDataIN = new object[1];
                lObjDataIN[0] = "";
            }
            else
                lObjDataIN = (object[])pDataIN;
            // A non-array input fails in the cast above, outside this try block, so it reaches the
            // caller as InvalidCastException rather than COMException.
            try
            {
                object[] lObjDataOUT;
                int lIntResult = com.Generic(lObjDataIN, out lObjDataOUT);
                pDataOUT = lObjDataOUT;
                return lIntResult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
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
        /// Reads the server's date and time with no retry on any failure. From here on, messages
        /// separate the type name from the text with two spaces.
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

        /// <summary>
        /// Sends a program code to the service, with the same no-retry error handling as
        /// BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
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

        /// <summary>
        /// Passes the program array and user details to the service and returns its output array,
        /// as an object, through pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                 // An argument that is not an object array fails this cast inside the try block,
                 // so it is reported as a COMException starting with the InvalidCastException type
                 // name.
                 object[] lObjPrograma = (object[])pArrPrograma;
                 object[] lObjRes;
                 com.BuscarPathProgramaArreglo(lObjPrograma, pStParams, pStTipUsua, pStCodUsua, out lObjRes);
                 pDataOUT = lObjRes;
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

        /// <summary>
        /// Casts the input to an object array and returns the service's integer result, with no
        /// reconnect on failure.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] lObjData = (object[])pDataIN;
                return com.GenerarRMT(lObjData);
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

        /// <summary>
        /// Sends an object array to the service. It returns nothing and does not reconnect on
        /// failure.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] lObjdataIN = (object[])pDataIN;
                com.AsignaEmpresa(lObjdataIN);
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

        /// <summary>
        /// Runs a request through the service and returns its integer result, error text and output
        /// array. Communication failures and timeouts both trigger a reconnect and one retry.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] lObjData = (object[])pDataIN;
                object[] lObjDataOut;
                int lIntResult = com.EjecutarSQL(lObjData, out lObjDataOut, out pStError);
                pDataOUT = lObjDataOut;
                return lIntResult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                // The input is cast again because lObjData from the try block is out of scope
                // here. A cast failure inside the try block goes to the general clause, not to
                // this one.
                object[] lObjData = (object[])pDataIN;
                object[] lObjDataOut;
                int lIntResult = com.EjecutarSQL(lObjData, out lObjDataOut, out pStError);
                pDataOUT = lObjDataOut;
                return lIntResult;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object[] lObjData = (object[])pDataIN;
                object[] lObjDataOut;
                int lIntResult = com.EjecutarSQL(lObjData, out lObjDataOut, out pStError);
                pDataOUT = lObjDataOut;
                return lIntResult;

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }   
        }

        /// <summary>
        /// Same shape as EjecutarSQL but with no retry. Channel failures and timeouts end in a
        /// COMException carrying the inactivity text.
        /// </summary>
        public int GenericMethod(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] lObjDataIN = (object[])pDataIn;
                object[] lObjDataOUT;
                int lIntResult = com.GenericMethod(lObjDataIN, out lObjDataOUT, out pStError);
                pDataOut = lObjDataOUT;
                return lIntResult;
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
        
        #region IAppServerProxy Members

        /// <summary>
        /// Este metodo se debe ejecutar despues de crear la instancia del BD, sin este proceso el BD no funciona!
        /// </summary>
        /// <param name="pStServidor"></param>
        /// <param name="pStPuerto"></param>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            //se guardan por si se vence el tiempo entonces reconectar automaticamente
            g_Servidor = pStServidor;
            g_Puerto = pStPuerto;  
            
            // Replaces the channel on every call. Each method reads com at call time, so after a
            // reconnect all later calls use the new channel.
            com = new ServiceWrapper<IKNmGcxpsWCF>(pStServidor, pStPuerto).Channel;
        }

        #endregion

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Releases the channel. A faulted WCF channel is aborted because Close throws on it, and a
        /// channel in any other state is closed normally.
        /// </summary>
        public void Dispose()
        {
                if (this.com != null)
                {
                    // The channel is cast to IClientChannel to reach its state and its Close and
                    // Abort methods, which the service contract interface does not declare.
                    if (((IClientChannel)this.com).State == CommunicationState.Faulted)
                    {
                        ((IClientChannel)this.com).Abort();
                    }
                    else
                    {
                        ((IClientChannel)this.com).Close();
                    }
                }

        }
 
    }    
}
