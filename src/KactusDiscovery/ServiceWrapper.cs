using System.ServiceModel;

namespace KactusDiscovery
{
	/// <summary>
	/// Crea el canal hacia el servicio del servidor de aplicaciones por net.tcp:
	/// valueA es el servidor y su puerto, valueB el nombre del servicio.
	/// </summary>
	public class ServiceWrapper<T>
	{
		private readonly ChannelFactory<T> factory;

		public ServiceWrapper(string valueA, string valueB)
		{
			factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
		}

		public T Channel
		{
			get
			{
				return factory.CreateChannel();
			}
		}
	}
}
