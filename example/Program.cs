/*
 * Logs in to the application server named on the command line. Only when ProgramLogin returns 0
 * with empty error text does it print the server date, the provider names, the first provider's
 * records, and what Generic and EjecutarSQL send back; the KNmPocof is disposed after either
 * branch.
 */
using System;
using KNmPocofBD;

namespace Ejemplo
{
	/// <summary>
	/// Hace la parte de un llamador COM: dotnet run --project example -- servidor:puerto usuario clave
	/// </summary>
	static class Program
	{
		static void Main(string[] args)
		{
			KNmPocof pocof = new KNmPocof();
			pocof.Set_Appserver(args[0], "KNmPocofWCF");
			object datos;
			string error;
			// A login counts as failed on a nonzero result or on any error text, so both are
			// checked.
			if (pocof.ProgramLogin(new object[] { args[1], args[2] }, out datos, out error) != 0 || !string.IsNullOrEmpty(error))
			{
				Console.WriteLine("No se pudo ingresar: " + error);
			}
			else
			{
				Console.WriteLine("Fecha del servidor: " + pocof.BuscarFechaServidor());
				object[] proveedores = (object[])pocof.AS_GetProviderNames();
				Console.WriteLine("Proveedores: " + string.Join(", ", proveedores));
				int registros;
				object parametros = "1001";
				object owner = null;
				// Uses the first provider name, so it needs at least one; parametros and owner go
				// by ref and may come back changed.
				object[] datosProveedor = (object[])pocof.AS_GetRecords((string)proveedores[0], -1, out registros, 0, "SELECT * FROM EMPLEADOS WHERE COD_EMPL = :COD_EMPL", ref parametros, ref owner);
				Console.WriteLine("Registros (" + registros + "): " + string.Join(", ", datosProveedor));
				pocof.Generic(new object[] { "CONSULTA", "1001" }, out datos);
				Console.WriteLine("Generic: " + string.Join(", ", (object[])datos));
				pocof.EjecutarSQL(new object[] { "SELECT COUNT(*) FROM EMPLEADOS" }, out datos, out error);
				Console.WriteLine("EjecutarSQL: " + string.Join(", ", (object[])datos));
			}
			pocof.Dispose();
		}
	}
}
