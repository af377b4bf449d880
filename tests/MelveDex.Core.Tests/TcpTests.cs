using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using MelveDex.Domain.ExternalAccessoryManagement;
using Stubs.Terminal;
using Xunit;

namespace MelveDex.Core.Tests
{
    public class TcpTests
    {
        private static readonly string Loopback = IPAddress.Loopback.ToString();

        [Fact]
        public void CalculateLRC_XorsAllButStx_EtxIncluded()
        {
            // STX is left out of the LRC and ETX is included; NUL adds 0 to the XOR, so it is
            // absent from the expected value.
            var frame = ControlCharacter.STX + "1" + ControlCharacter.FS + "A" + ControlCharacter.NUL + ControlCharacter.ETX;

            // 0x31 ^ 0x1C = 0x2D, then ^ 0x41 = 0x6C, then ^ 0x03 = 0x6F.
            Assert.Equal((char)(0x31 ^ 0x1C ^ 0x41 ^ 0x03), ControlCharacter.CalculateLRC(frame));
        }

        [Fact]
        public async Task SendAndReceive_TerminalAnswersAckForGoodLrcAndNakForBad()
        {
            using (var terminal = new TerminalStandIn(0))
            {
                var client = new MelveDexTcpClient(5, new Logger());
                await client.Connect(Loopback, terminal.Port);
                var frame = ControlCharacter.STX + "12.50" + ControlCharacter.ETX;

                Assert.Equal(ControlCharacter.ACK.ToString(),
                    await client.SendAndReceive(frame + ControlCharacter.CalculateLRC(frame)));
                Assert.Equal(ControlCharacter.NAK.ToString(), await client.SendAndReceive(frame + "X"));
                await client.Close();
            }
        }

        [Fact]
        public async Task Receive_WithEndMarker_JoinsPiecesUntilTheMarker()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var client = new MelveDexTcpClient(5, new Logger());
            await client.Connect(Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
            using (var peer = await listener.AcceptTcpClientAsync())
            {
                var stream = peer.GetStream();
                // Receive starts before any data is written, so it must wait across three delayed
                // pieces, one of which splits the marker as "<E" and "OT>".
                var received = client.Receive("<EOT>");
                foreach (var piece in new[] { "ab", "c<E", "OT>de<EOT>f" })
                {
                    await Task.Delay(100);
                    await stream.WriteAsync(Encoding.ASCII.GetBytes(piece));
                }

                // The result stops at and includes the marker; "de<EOT>" arrives in the same piece
                // and is returned by the next Receive.
                Assert.Equal("abc<EOT>", await received);
                Assert.Equal("de<EOT>", await client.Receive("<EOT>"));
            }

            // The peer has closed with "f" and no marker after it.
            var unfinished = client.Receive("<EOT>");
            // After the peer closes with "f" and no marker, Receive must finish within three
            // seconds rather than wait forever.
            Assert.Same(unfinished, await Task.WhenAny(unfinished, Task.Delay(3000)));
            // The unfinished message ends in an EAException, not a partial string.
            await Assert.ThrowsAsync<EAException>(() => unfinished);

            listener.Stop();
        }

        [Fact]
        public async Task Connect_ToClosedPort_ThrowsConnectionFailure()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Stopping the listener leaves a port nobody listens on, so the connect is refused.
            listener.Stop();

            var e = await Assert.ThrowsAsync<EAException>(() => new MelveDexTcpClient(1, new Logger()).Connect(Loopback, port));
            Assert.Equal(EAException.EAErrorCode.EAConnectionFailure, e.ErrorCode);
        }

        [Fact]
        public async Task Receive_FromSilentPeer_ThrowsOnceTheTimeoutPasses()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var client = new MelveDexTcpClient(1, new Logger());
            await client.Connect(Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
            using (await listener.AcceptTcpClientAsync())
            {
                // The peer accepts the connection but never writes, so a Receive without a marker
                // fails with FailedToGetEASession.
                var e = await Assert.ThrowsAsync<EAException>(() => client.Receive());
                Assert.Equal(EAException.EAErrorCode.FailedToGetEASession, e.ErrorCode);
            }

            listener.Stop();
        }
    }
}
