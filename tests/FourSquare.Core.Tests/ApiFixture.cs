using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using FourSquareApi;

namespace FourSquare.Core.Tests
{
    public class ApiFixture
    {
        public ApiFixture()
        {
            // Binding port 0 lets the OS pick a free port, which is released again for
            // HttpListener.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            new FourSquareApiServer(Path.Combine(AppContext.BaseDirectory, "data.json"), string.Format("http://127.0.0.1:{0}/", port)).Start();
            APIAccess.Host = string.Format("http://127.0.0.1:{0}", port);
        }
    }
}
