using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KNmPocofBD;
using Xunit;

namespace KNmPocofBD.Tests
{
	/// <summary>
	/// Cada prueba arranca su propio servidor sustituto en un puerto libre de loopback y llama a
	/// KNmPocof como lo hace un llamador COM.
	/// </summary>
	public class KNmPocofTests : IDisposable
	{
		/// <summary>
		/// Port 0 lets the system choose a free port; Iniciar writes the chosen one back into
		/// Puerto. xUnit builds a new instance for each test, so no server or session is shared.
		/// </summary>
		private readonly Servidor servidor = new Servidor(0, new string[] { "EMPLEADOS", "NOMINA" });
		private readonly KNmPocof pocof = new KNmPocof();
		private object salida;
		private object owner = "OWNER";
		private string error;
		private int registros;

		public KNmPocofTests()
		{
			servidor.Iniciar();
			pocof.Set_Appserver("localhost:" + servidor.Puerto, "KNmPocofWCF");
		}

		public void Dispose()
		{
			// Runs after every test, even after one that already disposed pocof or stopped the
			// server, so repeating either call must not throw.
			pocof.Dispose();
			servidor.Detener();
		}

		private void Ingresar()
		{
			Assert.Equal(0, pocof.ProgramLogin(new object[] { "admin", "secreto" }, out salida, out error));
		}

		/// <summary>
		/// Deja al canal actual un plazo que ninguna respuesta alcanza, para que la llamada siguiente
		/// termine en TimeoutException.
		/// </summary>
		private void AgotarPlazo()
		{
			// Reaches the private field com by reflection and treats it as a WCF channel; a zero
			// OperationTimeout makes the next call on that channel time out.
			object canal = typeof(KNmPocof).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pocof);
			((IContextChannel)canal).OperationTimeout = TimeSpan.Zero;
		}

		/// <summary>
		/// Cuts every open session; Iniciar then listens again on the port saved in Puerto, so the
		/// client address stays valid, but each new connection gets a ServicioKNmPocof with no
		/// login.
		/// </summary>
		private void Reiniciar()
		{
			servidor.Detener();
			servidor.Iniciar();
		}

		[Fact]
		public void ProgramLogin_AceptaUsuarioYRechazaClaveVacia()
		{
			Ingresar();
			Assert.Equal(new object[] { "admin" }, salida);
			Assert.Equal(1, pocof.ProgramLogin(new object[] { "admin", "" }, out salida, out error));
			Assert.Equal("Usuario o clave vacíos", error);
			servidor.Detener();
			// With the server stopped, ProgramLogin reports failure as 1 plus some error text
			// rather than throwing, unlike the call at the end of
			// ConexionCaida_ReconectaEIngresaDeNuevo.
			Assert.Equal(1, pocof.ProgramLogin(new object[] { "admin", "secreto" }, out salida, out error));
			Assert.NotEmpty(error);
		}

		[Fact]
		public void Generic_DevuelveLaEntradaYConvierteDBNull()
		{
			Ingresar();
			Assert.Equal(0, pocof.Generic(new object[] { "A", 7 }, out salida));
			Assert.Equal(new object[] { "A", 7 }, salida);
			pocof.Generic(DBNull.Value, out salida);
			Assert.Equal(new object[] { "" }, salida);
		}

		[Fact]
		public void EjecutarSQL_DevuelveLaEntrada()
		{
			Ingresar();
			Assert.Equal(0, pocof.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
			Assert.Equal(new object[] { "SELECT 1" }, salida);
			AgotarPlazo();
			// The expected COMException message begins with the name of the exception type that
			// occurred.
			Assert.StartsWith("System.TimeoutException", Assert.Throws<COMException>(() => pocof.EjecutarSQL(new object[] { "UPDATE T SET A = 1" }, out salida, out error)).Message);
		}

		[Fact]
		public void BuscarPathProgramaArreglo_DevuelveProgramasYTextos()
		{
			Ingresar();
			pocof.BuscarPathProgramaArreglo(new object[] { "NMPOCOF" }, "P", "T", "U", out salida);
			Assert.Equal(new object[] { "NMPOCOF", "P", "T", "U" }, salida);
		}

		[Fact]
		public void GenerarRMT_LlegaConSuEntrada()
		{
			Ingresar();
			Assert.Equal(3, pocof.GenerarRMT(new object[] { 1, 2, 3 }));
		}

		[Fact]
		public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
		{
			Ingresar();
			Assert.InRange(pocof.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
		}

		[Fact]
		public void LlamadasSinResultado_LleganALaSesion()
		{
			Ingresar();
			object parametros = new object[] { 1 };
			pocof.ActualizarSalidas("NMPOCOF");
			pocof.AsignaEmpresa(new object[] { "001" });
			pocof.AS_Execute("NOMINA", "DELETE FROM T", ref parametros, ref owner);
		}

		[Fact]
		public void AS_GetRecords_DevuelveRegistrosYNormalizaLaEntrada()
		{
			Ingresar();
			object parametros = new object[] { "1001", 2 };
			Assert.Equal(new object[] { "SELECT", "1001", 2 }, pocof.AS_GetRecords("EMPLEADOS", -1, out registros, 0, "SELECT", ref parametros, ref owner));
			Assert.Equal(2, registros);
			Assert.Equal("", parametros);
			parametros = DBNull.Value;
			// A null command text and DBNull parameters are expected to arrive as two empty
			// strings.
			Assert.Equal(new object[] { "", "" }, pocof.AS_GetRecords("EMPLEADOS", -1, out registros, 0, null, ref parametros, ref owner));
			parametros = 5;
			// A single value that is not an array is expected to arrive wrapped as one parameter.
			Assert.Equal(new object[] { "S", 5 }, pocof.AS_GetRecords("EMPLEADOS", -1, out registros, 0, "S", ref parametros, ref owner));
			Assert.Equal("", parametros);
		}

		[Fact]
		public void AS_ApplyUpdates_NuloLlegaComoDBNull()
		{
			Ingresar();
			int errores;
			Assert.Same(DBNull.Value, pocof.AS_ApplyUpdates("NOMINA", new object[] { 1 }, 0, out errores, ref owner));
			Assert.Equal(0, errores);
			AgotarPlazo();
			Assert.StartsWith("System.TimeoutException", Assert.Throws<COMException>(() => pocof.AS_ApplyUpdates("NOMINA", new object[] { 1 }, 0, out errores, ref owner)).Message);
		}

		[Fact]
		public void AS_LlamadasMidas_DevuelvenLoQueEnvian()
		{
			Ingresar();
			Assert.Equal(new object[] { "EMPLEADOS", "NOMINA" }, pocof.AS_GetProviderNames());
			Assert.Equal(new object[] { "D" }, pocof.AS_DataRequest("NOMINA", new object[] { "D" }));
			Assert.Equal(new object[] { "" }, pocof.AS_DataRequest("NOMINA", DBNull.Value));
			Assert.Equal("OWNER", pocof.AS_GetParams("NOMINA", ref owner));
			Assert.Equal("FILA", pocof.AS_RowRequest("NOMINA", "FILA", 0, ref owner));
		}

		[Fact]
		public void FallaDelServidor_LlegaComoCOMExceptionConSuTexto()
		{
			Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => pocof.BuscarFechaServidor()).Message);
			Ingresar();
			Assert.Equal("Proveedor desconocido: OTRO", Assert.Throws<COMException>(() => pocof.AS_GetParams("OTRO", ref owner)).Message);
		}

		[Fact]
		public void ConexionCaida_ReconectaEIngresaDeNuevo()
		{
			Ingresar();
			Reiniciar();
			// After the restart the old session is gone, and the first call is expected to fail
			// with this inactivity text.
			Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => pocof.BuscarFechaServidor()).Message);
			object parametros = "";
			Assert.Throws<COMException>(() => pocof.AS_Execute("NOMINA", "X", ref parametros, ref owner));
			Assert.Equal(new object[] { "S", "" }, pocof.AS_GetRecords("EMPLEADOS", -1, out registros, 0, "S", ref parametros, ref owner));
			Reiniciar();
			pocof.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error);
			Assert.Equal(new object[] { "SELECT 1" }, salida);
			servidor.Detener();
			// With no server listening, the call is expected to throw instead of returning an
			// error.
			Assert.Throws<COMException>(() => pocof.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
		}

		[Fact]
		public void Dispose_ConCanalCaido_NoLanza()
		{
			Ingresar();
			Reiniciar();
			Assert.Throws<COMException>(() => pocof.ActualizarSalidas("NMPOCOF"));
			// Dispose must not throw even though the channel failed, and the class Dispose then
			// calls it a second time.
			pocof.Dispose();
		}
	}
}
