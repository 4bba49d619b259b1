// Stand-in for the two MAT servers that the client library talks to and that can't be had here:
// the MAT front end (IMATFrontEnd over WSHttp, it hands out the communication server's "host:port")
// and the MAT communication server (IMATService over duplex net.tcp, see MATService.cs).
// It hosts the library's own contract interfaces on localhost and keeps everything in memory.
//
//   mono MATServer.exe [frontEndPort] [serverPort] [handedOutAddress]
//
// defaults: 8731, 8732 and "localhost:<serverPort>".
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using MATCommunicationClientLibrary.MATCommunicationService;
using MATCommunicationClientLibrary.MATFrontEnd;

namespace MATServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    class MATFrontEndService : IMATFrontEnd
    {
        private readonly string serverAddress;

        public MATFrontEndService(string serverAddress)
        {
            this.serverAddress = serverAddress;
        }

        // 0: the communication server; the stand-in has no other kind of server.
        public string GetServerAddress(int serverType)
        {
            return serverType == 0 ? serverAddress : "";
        }
    }

    public class MATServer
    {
        private readonly int frontEndPort;
        private readonly int serverPort;
        private readonly string serverAddress;
        private ServiceHost frontEndHost;
        private ServiceHost serviceHost;

        public MATServer(int frontEndPort, int serverPort, string serverAddress)
        {
            this.frontEndPort = frontEndPort;
            this.serverPort = serverPort;
            this.serverAddress = serverAddress;
        }

        public string FrontEndAddress
        {
            get { return string.Format("http://localhost:{0}/MATFrontend/MATFrontEnd.svc", frontEndPort); }
        }

        public void Start()
        {
            MATService.Data = new MATServerData(Path.Combine(Path.GetDirectoryName(typeof(MATServer).Assembly.Location), "accounts.txt"));
            serviceHost = new ServiceHost(typeof(MATService));
            // Mono's default allows 10 sessions, and it ends none at Logout.
            serviceHost.Description.Behaviors.Add(new ServiceThrottlingBehavior { MaxConcurrentSessions = 10000, MaxConcurrentInstances = 10000 });
            serviceHost.AddServiceEndpoint(typeof(IMATService), new NetTcpBinding(SecurityMode.None),
                string.Format("net.tcp://localhost:{0}/IMATService", serverPort));
            serviceHost.Open();
            frontEndHost = new ServiceHost(new MATFrontEndService(serverAddress));
            frontEndHost.AddServiceEndpoint(typeof(IMATFrontEnd), new WSHttpBinding(SecurityMode.None), FrontEndAddress);
            frontEndHost.Open();
        }

        public void Stop()
        {
            frontEndHost.Abort();
            serviceHost.Abort();
        }

        static void Main(string[] args)
        {
            int frontEndPort = args.Length > 0 ? int.Parse(args[0]) : 8731;
            int serverPort = args.Length > 1 ? int.Parse(args[1]) : 8732;
            MATServer server = new MATServer(frontEndPort, serverPort, args.Length > 2 ? args[2] : "localhost:" + serverPort);
            server.Start();
            Console.WriteLine("MAT server stand-in: front end {0}, server net.tcp://localhost:{1}/IMATService", server.FrontEndAddress, serverPort);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
