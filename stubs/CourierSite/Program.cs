// Stand-in for the couriers' tracking websites, which can't be reached from here. It listens on
// 127.0.0.1 only, as the HTTP proxy that http_proxy=http://127.0.0.1:<port> sends requests to, and
// answers GET http://<host>/<path>?...=<number> with the bytes of <pages folder>/<host>/<number>.html
// exactly as stored, or 404 when there is no such page. It makes up no page content.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace CourierSite
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var listener = Start(args[0], int.Parse(args[1]));
            Console.WriteLine("Courier site stand-in: {0} on {1}", args[0], listener.LocalEndpoint);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Starts serving the pages folder on 127.0.0.1:port (0 takes a free port) and returns the listener.
        /// </summary>
        public static TcpListener Start(string pagesFolder, int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();

            Task.Run(async () =>
            {
                while (true)
                {
                    var client = await listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => Answer(client, pagesFolder));
                }
            });

            return listener;
        }

        static void Answer(TcpClient client, string pagesFolder)
        {
            using (client)
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);

                // request line: GET http://<host>/<path>?...=<number> HTTP/1.1
                var requestLine = reader.ReadLine() ?? "";
                while (!string.IsNullOrEmpty(reader.ReadLine()))
                {
                }

                var body = new byte[0];
                var status = "404 Not Found";
                var parts = requestLine.Split(' ');
                Uri address;
                if (parts.Length == 3 && parts[0] == "GET" && Uri.TryCreate(parts[1], UriKind.Absolute, out address))
                {
                    var number = Uri.UnescapeDataString(address.Query.Substring(address.Query.LastIndexOf('=') + 1));
                    var page = Path.Combine(pagesFolder, address.Host, number + ".html");
                    if (File.Exists(page))
                    {
                        body = File.ReadAllBytes(page);
                        status = "200 OK";
                    }
                }

                var head = string.Format("HTTP/1.1 {0}\r\nContent-Type: text/html\r\nContent-Length: {1}\r\nConnection: close\r\n\r\n", status, body.Length);
                stream.Write(Encoding.ASCII.GetBytes(head));
                stream.Write(body);
            }
        }
    }
}
