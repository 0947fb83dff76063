/*
 * Lets COM clients call a sessionful WCF service: each IAppServer and data method passes its
 * arguments to the channel in com and hands back the results. Set_Appserver must run first to
 * build that channel. ProgramLogin stores its input so that InicializaServer can later rebuild the
 * channel and log in again with the same values. Service faults become COMExceptions that carry
 * the fault message. On a lost connection some methods reconnect and retry once, while others only
 * report it. Most timeouts are reported with the text in Message. Dispose closes the channel, or
 * aborts it if it is faulted.
 */
using System;


using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;

namespace KNmPisptBD
{
    /// <summary>
    /// AutoDual generates a dual class interface holding every public member, so COM clients see
    /// the members of both IKNmPispt and IAppServer through the ProgId.
    /// </summary>
    [ComVisible(true)]
    [Guid("9BF4544D-47D6-49F0-87E7-B5A30A727CAF")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmPisptBD.KNmPispt")]
    public class KNmPispt : IKNmPispt, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Stays null until Set_Appserver runs. A call made before that throws
        /// NullReferenceException inside the try, and the general catch turns it into a
        /// COMException named after that type.
        /// </summary>
        ServiceReference.IAppServerService com = null;

        /// <summary>
        /// The last login input passed to ProgramLogin. InicializaServer replays it to open a new
        /// session after reconnecting.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output of the replayed login in InicializaServer. No method shown here
        /// reads it.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Receives the error text of the replayed login. It becomes the COMException message when
        /// that login returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Kept together with g_valueB so InicializaServer can rebuild the channel with the same
        /// two values last passed to Set_Appserver.
        /// </summary>
        private string g_valueA;
        private string g_valueB;

        /// <summary>
        /// Holds no state until Set_Appserver and ProgramLogin are called, in that order, before
        /// any other method.
        /// </summary>
        public KNmPispt()
        {

        }


        /// <summary>
        /// Appended to the exception type name in timeout and lost-connection reports. For example,
        /// an AS_ method reports "System.TimeoutException" followed directly by this text, while
        /// the data methods insert two spaces between them.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente"; 


        #region MIDAS.DLL

        /// <summary>
        /// On a communication failure this reconnects, logs in again and repeats the call once; a
        /// second failure escapes the handler without being wrapped as a COMException. A timeout
        /// reconnects and logs in again too, but is reported, since the server may have applied it.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its clause must come first.
            // In the other order a service fault would trigger a reconnect and retry instead of
            // being reported.
            try
            {
                object Data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM receives as a Null variant
                // rather than an Empty one.
                if (Data == null)
                {
                    return DBNull.Value;
                }
                else { return Data; }
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                object Data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (Data == null)
                {
                    return DBNull.Value;
                }
                else { return Data; }
            }
            catch (TimeoutException ex2)
            {
                InicializaServer();

                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The service receives an empty string instead of null when the client passes no
            // command text.
            if (CommandText == null)
                CommandText = "";

            // A DBNull from COM becomes "", which the next step wraps as the one-element array
            // {""}.
            if (Params is DBNull)
                Params = "";

            object[] dataIN;

            // Arrays are passed through as they are, and any single value is wrapped. For example,
            // Params = 7 gives {7}, and a null Params gives {null}.
            if (Params is object[] && !(Params is DBNull))
                dataIN = (object[])Params;
            else
            {
                dataIN = new object[1];
                dataIN[0] = Params;
            }

            try
            {
                object Data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref dataIN, ref OwnerData);

                // The caller's ref Params always comes back as "". Anything the service writes
                // into dataIN is not copied back to the caller.
                Params = "";
                return Data;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object Data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref dataIN, ref OwnerData);

                Params = "";
                return Data;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here also reconnects, logs in again and
                // repeats the read once. A failure in that retry escapes without being wrapped.
                InicializaServer();
                object Data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref dataIN, ref OwnerData);

                Params = "";
                return Data;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] dataIN;

            // Anything other than DBNull is cast to object[] outside the try. A non-array value
            // therefore throws InvalidCastException directly, not a COMException built here.
            if (!(Data is DBNull))
                dataIN = (object[])Data;
            else
            {
                dataIN = new object[1];
                dataIN[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, dataIN);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Retries once after reconnecting. A second failure propagates as the raw WCF
                // exception.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, dataIN);
            }
            catch (TimeoutException ex2)
            {
                // A timeout does not reconnect here, so the next call uses the same channel.
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Same reconnect-and-retry-once pattern as AS_DataRequest.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex2)
            {
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex2)
            {
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Same reconnect-and-retry-once pattern as AS_DataRequest.
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex2)
            {
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // A lost connection is reported rather than retried, so the command is not sent a
                // second time after a reconnect.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (TimeoutException ex2)
            {
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        #region DATA METHODS

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so even an input whose login fails is the
                // one InicializaServer replays later.
                g_data_in = p_data_in;
                object[] dataIn = (object[])p_data_in;
                object[] dataOut;
                // The boxed object[] from COM must be cast to object[], and the out array is
                // returned as object so COM gets a variant array.
                int Data = com.ProgramLogin(dataIn, out dataOut, out p_txtError);
                p_data_out = dataOut;
                return Data;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Reports connection problems through the return value instead of throwing.
                // p_data_out becomes the boxed int 0 rather than an array, and the function
                // returns 0. Because of this, a reconnect login that cannot reach the server does
                // not make InicializaServer throw.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException ex2)
            {
                p_data_out = 0;
                p_txtError = ex2.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dataIN;

            // A DBNull input is sent as {""}. Any other value must be an object[], or the cast
            // throws InvalidCastException outside the try.
            if (pDataIN is DBNull)
            {
                dataIN = new object[1];
                dataIN[0] = "";
            }
            else
                dataIN = (object[])pDataIN;

            try
            {
                object[] dataOut;
                int Data = com.Generic(dataIN, out dataOut);
                pDataOUT = dataOut;
                return Data;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Generic does not reconnect. Lost connections and timeouts are both reported with
                // the type name followed by Message.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException ex2)
            {
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + Message);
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
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // The data methods put two spaces between the exception type name and the message.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex2)
            {
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + "  " + Message);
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
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex2)
            {
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument surfaces as a COMException
                // naming InvalidCastException.
                object[] dataIn = (object[])pArrPrograma;
                object[] dataOut;
                com.BuscarPathProgramaArreglo(dataIn, pStParams, pStTipUsua, pStCodUsua, out dataOut);
                pDataOUT = dataOut;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex2)
            {
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] dataIn = (object[])pDataIN;
                return com.GenerarRMT(dataIn);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex2)
            {
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + "  " + Message);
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
                object[] dataIn = (object[])pDataIN;
                com.AsignaEmpresa(dataIn);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex2)
            {
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Retried once after reconnecting on a lost connection, like AS_ApplyUpdates; a timeout
        /// reconnects too but is reported, since the server may already have run the SQL.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] dataIn = (object[])pDataIN;
                object[] dataOut;
                int Data = com.EjecutarSQL(dataIn, out dataOut, out pStError);
                pDataOUT = dataOut;
                return Data;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                // The array is cast again because the try block's locals are out of scope inside
                // the catch.
                object[] dataIn = (object[])pDataIN;
                object[] dataOut;
                int Data = com.EjecutarSQL(dataIn, out dataOut, out pStError);
                pDataOUT = dataOut;
                return Data;
            }
            catch (TimeoutException ex2)
            {
                InicializaServer();

                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion

        #region SERVER

        private void InicializaServer()
        {
            // Rebuilds the channel from the stored values, then logs in again, because the service
            // contract requires a session and a new channel starts without one.
            Set_Appserver(g_valueA, g_valueB);

            // Only a return of 1 counts as a failed login, and it raises the error text from the
            // server. Any other value lets the caller go on to its retry.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }

        public void Set_Appserver(string valueA, string valueB)
        {
            // Saved before the channel is built, so a later reconnect reuses exactly these values.
            g_valueA = valueA;
            g_valueB = valueB;

            // Always builds a new channel; the previous one is aborted, since it may be faulted.
            if (com != null)
                ((IClientChannel)com).Abort();
            // Only the channel is kept from the wrapper. Every method then calls the service
            // through com.
            com = new ServiceWrapper<ServiceReference.IAppServerService>(valueA, valueB).Channel;
        }

        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel cannot be closed gracefully in WCF, so it is aborted instead.
                // A healthy channel is closed so the server session ends normally.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                    return;
                }
                ((IClientChannel)com).Close();
            }
        }
        #endregion
    }
}
