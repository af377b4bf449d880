/*
 * Wraps a TcpClient with async text and byte sending and text receiving, logging each step and
 * reporting socket failures as EAException. Connect builds a new TcpClient when Close has dropped
 * the old one. Close also drops the cached reader, so the next connection starts with fresh
 * buffering. Send creates a StreamWriter per call, while Receive keeps one StreamReader across
 * calls and reads either until an end marker or in 1024-character chunks until a short read.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using MelveDex.Domain;
using MelveDex.Domain.ExternalAccessoryManagement;

namespace MelveDex.Core
{
    public class MelveDexTcpClient
    {
        private TcpClient tcpClient;
        private StreamReader streamReader;
        private readonly Logger logger;
        private string name;

        public string Name
        {
            // Brackets are added here so log lines read as TcpClient[name]. When no name was
            // given, Connect sets it to the port, for example [4100].
            get => $"[{name}]";
            set => name = value;
        }

        /// <summary>
        /// Serves in seconds as both the stream read timeout and the Receive polling deadline; a
        /// value of 0 or less sets no read timeout.
        /// </summary>
        public int TimeoutInSeconds { get; }
        public MelveDexTcpClient(int timeoutInSeconds, Logger logger, string name = "")
        {
            this.logger = logger;
            this.tcpClient = new TcpClient();
            TimeoutInSeconds = timeoutInSeconds;
            Name = name;
        }

        /// <summary>
        /// These overloads default the timeout to 30 seconds.
        /// </summary>
        public MelveDexTcpClient(Logger logger) : this(30, logger, string.Empty)
        {
        }

        public MelveDexTcpClient(Logger logger, string name = "") : this(30, logger, name)
        {
        }

        public MelveDexTcpClient(int timeoutInSeconds, Logger logger) : this(timeoutInSeconds, logger, string.Empty)
        {
        }

        public bool Connected
        {
            get
            {
                if (tcpClient == null)
                    return false;

                return tcpClient.Connected;
            }
        }

        /// <summary>
        /// The blocking connect runs on a pool thread. Any failure, including a bad address, is
        /// logged at Error and rethrown as EAConnectionFailure with the original exception inside.
        /// </summary>
        public async Task Connect(string ip, int port)
        {
            try
            {
                await Task.Run(() =>
                {
                    if (tcpClient == null)
                        tcpClient = new TcpClient();

                    if (string.IsNullOrEmpty(name))
                        Name = port.ToString();
                    
                    tcpClient.Connect(ip, port);
                });
            }
            catch (Exception e)
            {
                logger.Log(LoggingLevel.Error,
                    $"TcpClient{Name} unable to connect to client: ip {ip} Port: {port}\nError message: {e.Message}");
                throw new EAException(EAException.EAErrorCode.EAConnectionFailure,
                    $"TcpClient{Name} could not establish connection", e);
            }

            logger.Log(LoggingLevel.Trace, $"TcpClient{Name} successfully connected to client: ip {ip} Port: {port}");
        }

        /// <summary>
        /// After this, tcpClient and its reader are null, so Connect must run before any Send or
        /// Receive.
        /// </summary>
        public async Task Close()
        {
            // With no client there is nothing to close and no log line is written, so a second
            // Close does nothing.
            if (tcpClient == null) return;

            await Task.Run(() =>
            {
                tcpClient.Close();
                tcpClient = null;
                streamReader = null;
                logger.Log(LoggingLevel.Trace, $"TcpClient{Name} successfully closed client");
            });
        }

        /// <summary>
        /// Text is written through a new StreamWriter on each call. Flush pushes the buffered
        /// characters onto the socket, and withNewLine appends the writer's NewLine after the
        /// message.
        /// </summary>
        public async Task Send(string message, bool withNewLine = true)
        {
            await Task.Run(() =>
            {
                if (Connected)
                {
                    var streamWriter = new StreamWriter(tcpClient.GetStream());

                    logger.Log(LoggingLevel.Debug, $"TcpClient{Name} sending : {message}");

                    if (withNewLine)
                        streamWriter.WriteLine(message);
                    else
                        streamWriter.Write(message);

                    streamWriter.Flush();
                }
                else
                {
                    throw new EAException(EAException.EAErrorCode.FailedToGetEASession,
                        $"TcpClient{Name} unable to connect to Network service");
                }
            });
        }

        /// <summary>
        /// An empty or null endOfMessage selects chunk mode. Otherwise characters are read one at a
        /// time until the message ends with the marker, for example an ETX string.
        /// </summary>
        public async Task<string> Receive(string endOfMessage)
        {
            if (Connected)
                return await Task.Run(() =>
                {
                    // One reader per connection, so bytes it has buffered past one reply are kept
                    // for the next Receive.
                    if (streamReader == null)
                        streamReader = new StreamReader(tcpClient.GetStream());

                    // 30 seconds becomes 30000 ms. A read that blocks longer throws IOException,
                    // which the catch below reports as FailedToGetEASession rather than as a
                    // timeout.
                    if (TimeoutInSeconds > 0)
                        streamReader.BaseStream.ReadTimeout = TimeoutInSeconds * 1000;

                    var stopwatch = new Stopwatch();
                    stopwatch.Start();

                    var message = "";
                    var readTillEnd = !string.IsNullOrEmpty(endOfMessage);
                    // With no marker, a buffered Read returns what has arrived and stops once a read
                    // comes back short. Peek cannot tell that: on .NET Core it waits for the next
                    // bytes until the timeout.
                    var buffer = new char[1024];
                    var count = 0;
                    // When a pass reads nothing, the loop sleeps 100 ms and tries again until the
                    // deadline passes, then throws TimedOutWait4Respons.
                    while (stopwatch.ElapsedMilliseconds <= TimeoutInSeconds * 1000)
                    {
                        var continueReadingFromSocket = true;
                        do
                        {
                            try
                            {
                                if (readTillEnd)
                                {
                                    var next = streamReader.Read();
                                    // -1: the peer closed before the marker arrived.
                                    if (next == -1)
                                        throw new IOException("Connection closed before the end of the message");
                                    message += (char)next;
                                }
                                else
                                {
                                    // Read returns 0 once the peer has closed. That gives an empty
                                    // pass, so the outer loop retries until the deadline.
                                    count = streamReader.Read(buffer, 0, buffer.Length);
                                    message += new string(buffer, 0, count);
                                }
                                // Chunk mode keeps reading only while a read fills the whole
                                // buffer: 1500 waiting characters arrive as 1024 then 476, and the
                                // short read ends it. A reply of exactly 1024 characters makes it
                                // read again, which waits for more data or the read timeout.
                                continueReadingFromSocket = readTillEnd
                                    ? !message.EndsWith(endOfMessage)
                                    : count == buffer.Length;
                            }
                            catch (IOException e)
                            {
                                logger.Log(LoggingLevel.Error, $"TcpClient{Name} Exception: {e.Message}");
                                throw new EAException(EAException.EAErrorCode.FailedToGetEASession,
                                    "Could not communicate with the terminal");
                            }
                        } while (continueReadingFromSocket);

                        // Length is checked before NULs are removed, so a reply made only of NUL
                        // characters returns an empty string instead of retrying.
                        if (message.Length > 0)
                        {
                            // Remove null characters from the message
                            message = message.Replace("\0", string.Empty);
                            
                            logger.Log(LoggingLevel.Debug, $"TcpClient{Name} receiving: {message}");
                            return message;
                        }

                        Thread.Sleep(100);
                    }

                    stopwatch.Stop();

                    throw new EAException(EAException.EAErrorCode.TimedOutWait4Respons,
                        $"TcpClient{Name}: No response from socket");
                });

            throw new EAException(EAException.EAErrorCode.FailedToGetEASession,
                $"TcpClient{Name} unable to connect to Network service");
        }

        /// <summary>
        /// Uses chunk mode, since an empty marker turns off reading until an end marker.
        /// </summary>
        public async Task<string> Receive()
        {
            return await Receive(string.Empty);
        }

        public async Task<string> SendAndReceive(string request)
        {
            await Send(request);
            return await Receive();
        }

        public async Task<string> SendAndReceive(string request, string endOfResponse)
        {
            await Send(request);
            return await Receive(endOfResponse);
        }

        /// <summary>
        /// Gives the raw stream that the cached StreamReader also reads from, so bytes that reader
        /// has already buffered do not appear here.
        /// </summary>
        public NetworkStream GetStream()
        {
            return tcpClient.GetStream();
        }

        /// <summary>
        /// Raw bytes go out unchanged, with no newline and no Debug log of the content.
        /// </summary>
        public async Task Send(byte[] message)
        {
            await Task.Run(() =>
            {
                if (Connected)
                {
                    tcpClient.GetStream().Write(message, 0, message.Length);
                }
                else
                {
                    throw new EAException(EAException.EAErrorCode.FailedToGetEASession,
                        $"TcpClient{Name} unable to connect to Network service");
                }
            });
        }

        /// <summary>
        /// Byte requests still get a text reply decoded by the shared StreamReader.
        /// </summary>
        public async Task<string> SendAndReceive(byte[] request)
        {
            await Send(request);
            return await Receive();
        }

        public async Task<string> SendAndReceive(byte[] request, string endOfResponse)
        {
            await Send(request);
            return await Receive(endOfResponse);
        }
    }
}
