// Starts the stand-in for the application server; it is not the application server.
using System;
using System.ServiceModel;
using System.Threading;

namespace AppServer
{
    public static class Program
    {
        /// <summary>
        /// Serves the session contract at net.tcp://127.0.0.1:{port}/, the address that
        /// KactusDiscovery.ServiceWrapper connects to.
        /// </summary>
        public static ServiceHost Start(int port)
        {
            var host = new ServiceHost(typeof(AppServerStandIn));
            host.AddServiceEndpoint(typeof(KNmAplecBD.ServiceReference.IAppServerWcf),
                new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + port + "/");
            KactusDiscovery.KnownTypesBehavior.Apply(host.Description.Endpoints[0].Contract);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]));
            Console.WriteLine("Servidor de aplicaciones (stand-in) en net.tcp://127.0.0.1:" + args[0] + "/ ; Ctrl+C para terminar");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
