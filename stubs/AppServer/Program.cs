// Stand-in for the application server, for running KNmPocof here: see Servidor.cs.
using System;
using System.Linq;
using System.Threading;

namespace AppServer
{
	static class Program
	{
		static void Main(string[] args)
		{
			Servidor servidor = new Servidor(int.Parse(args[0]), args.Skip(1).ToArray());
			servidor.Iniciar();
			Console.WriteLine("Servidor listo en net.tcp://localhost:" + servidor.Puerto + "/KNmPocofWCF");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
