using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ECookBook.Tests
{
    /// <summary>
    /// Runs stubs/Printer/listen.sh on a free local port and reads back what it received.
    /// </summary>
    public sealed class PrinterStandIn : IDisposable
    {
        private readonly Process process;
        private readonly string file = Path.GetTempFileName();
        public readonly int Port;

        /// <param name="port">The port to listen on; 0 takes a free one.</param>
        public PrinterStandIn(int port = 0)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = port != 0 ? port : ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            process = Process.Start(new ProcessStartInfo("bash", Path.Combine(SynodexDatabase.RepositoryRoot, "stubs/Printer/listen.sh") + " " + Port + " " + file) { UseShellExecute = false });
            for (int i = 0; i < 100 && !Listening(); i++)
            {
                Thread.Sleep(50);
            }
        }

        public string Address
        {
            get { return "127.0.0.1:" + Port; }
        }

        private bool Listening()
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, Port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// What the printer received, once it holds the expected text or after a few seconds.
        /// </summary>
        public string Received(string expected)
        {
            string text = "";
            for (int i = 0; i < 100 && !text.Contains(expected); i++)
            {
                Thread.Sleep(50);
                text = File.ReadAllText(file, Encoding.UTF8);
            }
            return text;
        }

        public void Dispose()
        {
            process.Kill();
            File.Delete(file);
        }
    }
}
