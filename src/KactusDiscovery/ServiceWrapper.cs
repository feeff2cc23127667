using System.ServiceModel;

namespace KactusDiscovery
{
	/// <summary>
	/// Crea el canal hacia el servicio del servidor de aplicaciones por net.tcp:
	/// servidor es el equipo y su puerto, servicio el nombre del servicio.
	/// </summary>
	public class ServiceWrapper<T>
	{
		private readonly ChannelFactory<T> factory;

		public ServiceWrapper(string servidor, string servicio)
		{
			factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + servidor + "/" + servicio));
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
