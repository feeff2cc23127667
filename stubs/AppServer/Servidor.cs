// Stand-in for the application server, which can't be had here: it speaks the net.tcp framing of
// the .NET WCF client (NetTcpBinding, SecurityMode.None) on the loopback address only, and hands
// each request of IKNmPocofWCF to a ServicioKNmPocof of its connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Xml;
using KNmPocofBD.ServiceReference;

namespace AppServer
{
	public class Servidor
	{
		private const string Ns = "http://kactus";
		private static readonly BufferManager buffers = BufferManager.CreateBufferManager(0, int.MaxValue);
		private readonly string[] proveedores;
		private readonly List<TcpClient> conexiones = new List<TcpClient>();
		private TcpListener escucha;
		public int Puerto;

		public Servidor(int puerto, string[] proveedores)
		{
			Puerto = puerto;
			this.proveedores = proveedores;
		}

		public void Iniciar()
		{
			TcpListener actual = escucha = new TcpListener(IPAddress.Loopback, Puerto);
			actual.Start();
			Puerto = ((IPEndPoint)actual.LocalEndpoint).Port;
			new Thread(() =>
			{
				try
				{
					while (true)
					{
						TcpClient cliente = actual.AcceptTcpClient();
						lock (conexiones)
						{
							conexiones.Add(cliente);
						}
						new Thread(() => Conversar(cliente)) { IsBackground = true }.Start();
					}
				}
				catch (SocketException)
				{
				}
			}) { IsBackground = true }.Start();
		}

		/// <summary>
		/// Deja de escuchar y corta cada conexión abierta, como una conexión caída: sus sesiones terminan.
		/// </summary>
		public void Detener()
		{
			escucha.Stop();
			lock (conexiones)
			{
				conexiones.ForEach(c => c.Client.Close(0));
				conexiones.Clear();
			}
		}

		private void Conversar(TcpClient cliente)
		{
			MessageEncoder codificador = new BinaryMessageEncodingBindingElement().CreateMessageEncoderFactory().CreateSessionEncoder();
			ServicioKNmPocof servicio = new ServicioKNmPocof(proveedores);
			try
			{
				Stream s = cliente.GetStream();
				while (true)
				{
					switch (s.ReadByte())
					{
						case 0x00:
							Leer(s, 2);
							break;
						case 0x01:
						case 0x03:
							Leer(s, 1);
							break;
						case 0x02:
							Leer(s, LeerTamano(s));
							break;
						case 0x0C:
							s.WriteByte(0x0B);
							break;
						case 0x06:
							Message peticion = codificador.ReadMessage(new ArraySegment<byte>(Leer(s, LeerTamano(s))), buffers);
							ArraySegment<byte> salida = codificador.WriteMessage(Responder(peticion, servicio), int.MaxValue, buffers);
							s.WriteByte(0x06);
							int n;
							for (n = salida.Count; n >= 0x80; n >>= 7)
							{
								s.WriteByte((byte)(n | 0x80));
							}
							s.WriteByte((byte)n);
							s.Write(salida.Array, salida.Offset, salida.Count);
							break;
						case 0x07:
							s.WriteByte(0x07);
							return;
						default:
							return;
					}
				}
			}
			catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
			{
			}
			finally
			{
				lock (conexiones)
				{
					conexiones.Remove(cliente);
				}
				cliente.Close();
			}
		}

		private static byte[] Leer(Stream s, int tamano)
		{
			byte[] datos = new byte[tamano];
			s.ReadExactly(datos);
			return datos;
		}

		private static int LeerTamano(Stream s)
		{
			int valor = 0;
			for (int desplazamiento = 0; ; desplazamiento += 7)
			{
				int b = Leer(s, 1)[0];
				valor |= (b & 0x7F) << desplazamiento;
				if (b < 0x80)
				{
					return valor;
				}
			}
		}

		private static DataContractSerializer Serializador(Type tipo, string nombre)
		{
			return new DataContractSerializer(tipo.IsByRef ? tipo.GetElementType() : tipo, nombre, Ns, new Type[] { typeof(object[]) });
		}

		/// <summary>
		/// Lee los parámetros de entrada del cuerpo, invoca la operación nombrada por la acción y
		/// arma la respuesta con el resultado y los parámetros de salida, o una falla con el mensaje.
		/// </summary>
		private static Message Responder(Message peticion, ServicioKNmPocof servicio)
		{
			string accion = peticion.Headers.Action;
			MethodInfo metodo = typeof(IKNmPocofWCF).GetMethod(accion.Substring(accion.LastIndexOf('/') + 1));
			ParameterInfo[] parametros = metodo.GetParameters();
			object[] valores = new object[parametros.Length];
			using (XmlDictionaryReader lector = peticion.GetReaderAtBodyContents())
			{
				lector.ReadStartElement(metodo.Name, Ns);
				foreach (ParameterInfo p in parametros)
				{
					if (!p.IsOut)
					{
						valores[p.Position] = Serializador(p.ParameterType, p.Name).ReadObject(lector);
					}
				}
			}
			Message respuesta;
			try
			{
				object resultado = metodo.Invoke(servicio, valores);
				respuesta = Message.CreateMessage(peticion.Version, accion + "Response", new Cuerpo(escritor =>
				{
					escritor.WriteStartElement(metodo.Name + "Response", Ns);
					if (metodo.ReturnType != typeof(void))
					{
						Serializador(metodo.ReturnType, metodo.Name + "Result").WriteObject(escritor, resultado);
					}
					foreach (ParameterInfo p in parametros)
					{
						if (p.ParameterType.IsByRef)
						{
							Serializador(p.ParameterType, p.Name).WriteObject(escritor, valores[p.Position]);
						}
					}
					escritor.WriteEndElement();
				}));
			}
			catch (TargetInvocationException ex)
			{
				respuesta = Message.CreateMessage(peticion.Version, new FaultCode("Receiver"), ex.InnerException.Message, (string)null);
			}
			respuesta.Headers.RelatesTo = peticion.Headers.MessageId;
			return respuesta;
		}

		private class Cuerpo : BodyWriter
		{
			private readonly Action<XmlDictionaryWriter> escribir;

			public Cuerpo(Action<XmlDictionaryWriter> escribir) : base(true)
			{
				this.escribir = escribir;
			}

			protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
			{
				escribir(writer);
			}
		}
	}
}
