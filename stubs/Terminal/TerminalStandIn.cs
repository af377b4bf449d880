// Stand-in for the payment terminal, a device that a build machine does not have. It listens on a
// loopback port and answers each message framed STX, data, ETX, LRC with one byte: ACK when the
// LRC, the XOR of the bytes after STX up to and including ETX, matches the byte after ETX, and NAK
// when it does not. Anything between frames, such as the newline that Send(string) adds, is
// skipped.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Stubs.Terminal
{
    public sealed class TerminalStandIn : IDisposable
    {
        private const byte STX = 0x02;
        private const byte ETX = 0x03;
        private const byte ACK = 0x06;
        private const byte NAK = 0x15;

        private readonly TcpListener listener;

        public int Port { get; }

        /// <summary>
        /// Starts listening on the given loopback port; 0 picks a free one, which Port then holds.
        /// </summary>
        public TerminalStandIn(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(AcceptClients);
        }

        private async Task AcceptClients()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    // The listener was stopped.
                    return;
                }

                _ = Task.Run(() => Answer(client));
            }
        }

        private static void Answer(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var inFrame = false;
                    var lrcNext = false;
                    byte lrc = 0;
                    int value;
                    while ((value = stream.ReadByte()) != -1)
                    {
                        var b = (byte)value;
                        if (lrcNext)
                        {
                            stream.WriteByte(b == lrc ? ACK : NAK);
                            inFrame = false;
                            lrcNext = false;
                        }
                        else if (inFrame)
                        {
                            lrc ^= b;
                            lrcNext = b == ETX;
                        }
                        else if (b == STX)
                        {
                            inFrame = true;
                            lrc = 0;
                        }
                    }
                }
                catch (IOException)
                {
                    // The client went away mid-message.
                }
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
