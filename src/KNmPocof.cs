/*
 * Exposes a WCF service client to COM callers through both the Midas.IAppServer members and the
 * IKNmPocof members, and every member forwards to the one channel held in com. Set_Appserver must
 * run first to build that channel, and ProgramLogin next, because it records the login input that
 * InicializaServer later replays. On a CommunicationException several members call
 * InicializaServer, which rebuilds the channel from the saved server and service values, logs in
 * again and retries the call once. Most other failures are rethrown as COMException, so the COM
 * caller gets an error HRESULT carrying a message.
 */
using System;
using KNmPocofBD.ServiceReference;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;

namespace KNmPocofBD
{    
    /// <summary>
    /// The fixed Guid is the interface identity COM clients bind to, so changing it or reordering
    /// members breaks already-compiled callers.
    /// </summary>
    [ComVisible(true), Guid("B1165756-95E0-4A68-AC63-5E33D1AD0894")]
    public interface IKNmPocof
    {
        void Set_Appserver(string pStServidor, string pStServicio);
        int ProgramLogin([In] object p_data_in, out object p_data_out, out string p_txtError);
        int Generic([In] object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas([In] string pStCodProg);
		void BuscarPathProgramaArreglo([In] object pArrPrograma, [In] string pStParams, [In] string pStTipUsua, [In] string pStCodUsua, out object pDataOUT);
		int GenerarRMT([In] object pDataIN);
		void AsignaEmpresa([In] object pDataIN);
		int EjecutarSQL([In] object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual gives late-bound and early-bound COM clients a class interface, and the ProgId is
    /// the name clients use to create the object.
    /// </summary>
    [ComVisible(true), Guid("29EAC65A-7D11-4F0A-A05B-D02949369B8B"), ClassInterface(ClassInterfaceType.AutoDual), ProgId("KNmPocofBD.KNmPocof")]
    public class KNmPocof : IKNmPocof, Midas.IAppServer, IDisposable
    {
		/// <summary>
		/// Proxy channel shared by every member; it is replaced, not repaired, whenever
		/// Set_Appserver or InicializaServer runs.
		/// </summary>
		private IKNmPocofWCF com;
		/// <summary>
		/// Last login input, kept so a reconnect can send the same login again on the new channel.
		/// </summary>
		private object g_data_in;
		/// <summary>
		/// Receives the output of the replayed login in InicializaServer; nothing else reads it.
		/// </summary>
		private object g_data_out;
		/// <summary>
		/// Error text from the replayed login; it becomes the COMException message when that login
		/// fails.
		/// </summary>
		private string g_Txterror;
		private string g_servidor;
		private string g_servicio;
		/// <summary>
		/// Text appended to the exception type name when a call times out or, in some members,
		/// loses its connection.
		/// </summary>
		private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

		/// <summary>
		/// COM activation needs a public parameterless constructor, so no channel exists yet and
		/// Set_Appserver must be called before anything else.
		/// </summary>
		public KNmPocof()
		{
		}

		/// <summary>
		/// The contract requires a session, so a new channel is a new server session; the saved
		/// login is replayed on it before the failed call is retried.
		/// </summary>
		private void InicializaServer()
		{
			this.Set_Appserver(g_servidor, g_servicio);
			int Result = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
			// ProgramLogin returns 1 when the connection or the login fails, and that is turned
			// into an exception so the retry never runs on a channel without a login.
			if (Result == 1)
			{
				throw new COMException(g_Txterror);
			}
		}

		/// <summary>
		/// Until this runs com is null, and any other member then fails with a wrapped
		/// NullReferenceException.
		/// </summary>
		public void Set_Appserver(string pStServidor, string pStServicio)
		{
			g_servidor = pStServidor;
			g_servicio = pStServicio;
			// Each call aborts the previous channel, often faulted, and builds a fresh one. Saving
			// the two values first is what lets InicializaServer rebuild the channel later.
			if (com != null)
			{
				((IClientChannel)com).Abort();
			}
			com = new ServiceWrapper<IKNmPocofWCF>(pStServidor, pStServicio).Channel;
		}

		#region "Midas.IAppServer IMPLEMENTATION"

		/// <summary>
		/// Exceptions are turned into COMException so COM callers see an HRESULT failure rather
		/// than a managed crash. A dropped connection triggers one reconnect and one retry; a timeout
		/// is not retried, as the server may already have applied the delta. An exception from the
		/// retry escapes unwrapped.
		/// </summary>
		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			object data;

			try
			{
				data = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				// A null return would reach COM as an empty variant; DBNull.Value marshals as a
				// Null variant instead.
				if (data == null)
				{
					return DBNull.Value;
				}
				return data;
			}
			catch (FaultException ex)
			{
				// Faults raised by the server already carry a meaningful message, so only that
				// message is passed on, with no type name.
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				this.InicializaServer();
				data = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				if (data == null)
				{
					return DBNull.Value;
				}
				return data;
			}
			catch (TimeoutException ex)
			{
				// Produces, for example, "System.TimeoutException" immediately followed by the
				// inactivity text, with no separator.
				throw new COMException(ex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
		{
			// The contract expects a string, so a null command text is sent as an empty one.
			if (CommandText == null)
			{
				CommandText = "";
			}
			// A Null variant from COM becomes an empty string, which is then wrapped below; DBNull
			// becomes [""].
			if (Params is DBNull)
			{
				Params = "";
			}
			object[] parameters;
			// The contract takes object[]; a single non-array value such as 5 is sent as a
			// one-element array [5].
			if (Params is object[])
			{
				parameters = (object[])Params;
			}
			else
			{
				parameters = new object[1];
				parameters[0] = Params;
			}
			object data;
			try
			{
				data = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parameters, ref OwnerData);
				// The caller always gets an empty string back in Params; any changes the server
				// makes to parameters are not copied back.
				Params = "";
				return data;
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				this.InicializaServer();
				data = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parameters, ref OwnerData);
				Params = "";
				return data;
			}
			catch (TimeoutException)
			{
				// Unlike the other members, a timeout here also reconnects and retries once.
				this.InicializaServer();
				data = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parameters, ref OwnerData);
				Params = "";
				return data;
			}
			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_DataRequest(string ProviderName, object Data)
		{
			object[] parameters;
			// Anything other than a Null variant must already be an object array; Null is sent as
			// [""].
			if (!(Data is DBNull))
			{
				parameters = (object[])Data;
			}
			else
			{
				parameters = new object[1];
				parameters[0] = "";
			}

			try
			{
				return this.com.AS_DataRequest(ProviderName, parameters);
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				this.InicializaServer();
				return this.com.AS_DataRequest(ProviderName, parameters);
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

		public object AS_GetProviderNames()
		{
			try
			{
				// Same retry-once pattern as the other reads: a failure during the retry escapes
				// without being wrapped.
				return this.com.AS_GetProviderNames();
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				this.InicializaServer();
				return this.com.AS_GetProviderNames();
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
				return this.com.AS_GetParams(ProviderName, ref OwnerData);
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				this.InicializaServer();
				return this.com.AS_GetParams(ProviderName, ref OwnerData);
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
				return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				this.InicializaServer();
				return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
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
				this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				// A lost connection is not retried here; only its message is passed on, without
				// the type name.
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

		#region "IKNmPocof IMPLEMENTATION"

		/// <summary>
		/// Returns the server's result code, or 1 with the exception message in p_txtError when the
		/// connection fails or times out.
		/// </summary>
		public int ProgramLogin([In] object p_data_in, out object p_data_out, out string p_txtError)
		{
			try
			{
				// Saved before the cast, so the input is kept even if this login attempt fails.
				g_data_in = p_data_in;
				object[] arrDataIN = (object[])p_data_in;
				object[] arrDataOUT;
				int resp = com.ProgramLogin(arrDataIN, out arrDataOUT, out p_txtError);
				p_data_out = arrDataOUT;
				return resp;
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				// The out parameters must be assigned before returning; 0 is sent back as the
				// output placeholder.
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

		public int Generic([In] object pDataIN, out object pDataOUT)
		{
			object[] arrDataIN;
			// A Null variant becomes the one-element array [""], the same as in AS_DataRequest.
			if (pDataIN is DBNull)
			{
				arrDataIN = new object[1];
				arrDataIN[0] = "";
			}
			else
			{
				arrDataIN = (object[])pDataIN;
			}
			try
			{
				object[] arrDataOUT;
				int resp = com.Generic(arrDataIN, out arrDataOUT);
				pDataOUT = arrDataOUT;
				return resp;
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				// Connection failures are not retried here; the caller gets the type name followed
				// by the inactivity text.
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
				// From here on, messages put two spaces between the type name and the text.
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

		public void ActualizarSalidas([In] string pStCodProg)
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

		public void BuscarPathProgramaArreglo([In] object pArrPrograma, [In] string pStParams, [In] string pStTipUsua, [In] string pStCodUsua, out object pDataOUT)
		{
			try
			{
				// A value that is not an object array fails this cast and reaches COM through the
				// generic catch.
				object[] arrPrograma = (object[])pArrPrograma;
				object[] arrDataOUT;
				com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out arrDataOUT);
				pDataOUT = arrDataOUT;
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

		public int GenerarRMT([In] object pDataIN)
		{
			try
			{
				// The cast is inside the try, so a wrong input type is reported as a COMException
				// with the type name InvalidCastException.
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

		public void AsignaEmpresa([In] object pDataIN)
		{
			try
			{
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

		public int EjecutarSQL([In] object pDataIN, out object pDataOUT, out string pStError)
		{
			try
			{
				// The array is cast again inside the retry branch because variables declared in
				// the try block are not in scope in the catch blocks. A timeout is not retried, as
				// the server may already have run the SQL.
				object[] arrDataIN = (object[])pDataIN;
				object[] arrDataOUT;
				int resp = com.EjecutarSQL(arrDataIN, out arrDataOUT, out pStError);
				pDataOUT = arrDataOUT;
				return resp;
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				this.InicializaServer();
				object[] arrDataIN = (object[])pDataIN;
				object[] arrDataOUT;
				int resp = com.EjecutarSQL(arrDataIN, out arrDataOUT, out pStError);
				pDataOUT = arrDataOUT;
				return resp;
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

		void OnChannelFaulted(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// A faulted channel can only be aborted, because Close would throw on it. The earlier
		/// channels were already aborted by Set_Appserver.
		/// </summary>
		public void Dispose()
		{
			if (com != null)
			{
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
