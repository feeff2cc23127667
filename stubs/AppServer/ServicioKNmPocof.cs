// Stand-in for the application server's service, which can't be had here: one object per
// connection, so its login lives as long as the session. It computes each answer from the request
// and hands back what it received, so that a round trip shows.
using System;
using KNmPocofBD.ServiceReference;

namespace AppServer
{
	public class ServicioKNmPocof : IKNmPocofWCF
	{
		private readonly string[] proveedores;
		private string usuario;

		public ServicioKNmPocof(string[] proveedores)
		{
			this.proveedores = proveedores;
		}

		private void Verificar()
		{
			if (usuario == null)
			{
				throw new Exception("Sesión no iniciada");
			}
		}

		private void Verificar(string proveedor)
		{
			Verificar();
			if (Array.IndexOf(proveedores, proveedor) < 0)
			{
				throw new Exception("Proveedor desconocido: " + proveedor);
			}
		}

		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			Verificar(ProviderName);
			ErrorCount = 0;
			return null;
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
		{
			Verificar(ProviderName);
			RecsOut = Params.Length;
			object[] registros = new object[Params.Length + 1];
			registros[0] = CommandText;
			Params.CopyTo(registros, 1);
			return registros;
		}

		public object AS_DataRequest(string ProviderName, object[] Data)
		{
			Verificar(ProviderName);
			return Data;
		}

		public object AS_GetProviderNames()
		{
			Verificar();
			return Array.ConvertAll(proveedores, p => (object)p);
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			Verificar(ProviderName);
			return OwnerData;
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			Verificar(ProviderName);
			return Row;
		}

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			Verificar(ProviderName);
			Console.WriteLine("AS_Execute: " + ProviderName + " " + CommandText);
		}

		public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			pDataOUT = null;
			pStError = "";
			if (pDataIN == null || pDataIN.Length < 2 || string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
			{
				pStError = "Usuario o clave vacíos";
				return 1;
			}
			usuario = (string)pDataIN[0];
			pDataOUT = new object[] { usuario };
			return 0;
		}

		public int Generic(object[] pDataIN, out object[] pDataOUT)
		{
			Verificar();
			pDataOUT = pDataIN;
			return 0;
		}

		public DateTime BuscarFechaServidor()
		{
			Verificar();
			return DateTime.Now;
		}

		public void ActualizarSalidas(string pStCodProg)
		{
			Verificar();
			Console.WriteLine("ActualizarSalidas: " + pStCodProg);
		}

		public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
		{
			Verificar();
			pDataOUT = new object[pArrPrograma.Length + 3];
			pArrPrograma.CopyTo(pDataOUT, 0);
			pDataOUT[pArrPrograma.Length] = pStParams;
			pDataOUT[pArrPrograma.Length + 1] = pStTipUsua;
			pDataOUT[pArrPrograma.Length + 2] = pStCodUsua;
		}

		public int GenerarRMT(object[] pDataIN)
		{
			Verificar();
			return pDataIN.Length;
		}

		public void AsignaEmpresa(object[] pDataIN)
		{
			Verificar();
			Console.WriteLine("AsignaEmpresa: " + string.Join(", ", pDataIN));
		}

		public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			Verificar();
			pDataOUT = pDataIN;
			pStError = "";
			return 0;
		}
	}
}
