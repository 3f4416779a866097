/*
 * Tests the port controllers, the Modbus request builders and the communicators against peers
 * driven by each test. There are three kinds of peer: a loopback TCP Peer that answers each
 * request with byte pieces sent 100 ms apart, a pty pair with a thread on its far end, and a
 * CommunicatorBase subclass whose port answer is a delegate. The tests build reply frames with
 * RtuFrame, so a reply that is split, cut short or followed by extra bytes is simple to stage.
 * Connect has to run before any read or write on a communicator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PrineFen.Communicators.CommunicatorBase;
using PrineFen.Communicators.ModbusCommon;
using PrineFen.Communicators.ModbusRtuOverTcpCommunicator;
using PrineFen.Communicators.ModbusTcpCommunicator;
using PrineFen.Interfaces.Communicators;
using PrineFen.Interfaces.Configurations;
using PrineFen.PortControllers;
using PrineFen.XmlModuleConfigurationsProvider;
using Xunit;

namespace PrineFen.Tests
{
    /// <summary>Slips in the port controllers, the Modbus requests, the communicator base and the Modbus TCP communicator, against a loopback peer that answers as the test says.</summary>
    public class CommunicationSlipsTests
    {
        [Fact]
        public void TcpPortControllerJoinsAReplyThatComesInTwoPiecesAndGivesNullForACutOne()
        {
            // Address 1, FC03, byte count 4, four data bytes and two CRC bytes: 9 bytes in all.
            var reply = RtuFrame(1, 3, 4, 0x11, 0x22, 0x33, 0x44);
            var calls = 0;
            // The first request gets the reply as 4 bytes and then 5 bytes, sent 100 ms apart.
            // Every later request gets only the first 4 bytes.
            using var peer = new Peer(false, request => calls++ == 0 ? new[] { reply.Take(4).ToArray(), reply.Skip(4).ToArray() } : new[] { reply.Take(4).ToArray() });
            using var port = new TcpPortController("127.0.0.1", peer.Port, 1000, 500);
            port.InitOrReconnect();

            // The two pieces must be joined into the whole 9-byte frame.
            Assert.Equal(reply, port.ExecuteCommand(ModbusRtuRequests.GetReadRequest(1, 0, 4)));
            Assert.Null(port.ExecuteCommand(ModbusRtuRequests.GetReadRequest(1, 0, 4))); // the rest never comes
        }

        [Fact]
        public void SerialPortControllerTakesAReplyFollowedByAnExtraByteAndGivesNullForACutOne()
        {
            // Byte count 8 gives 2 + 1 + 8 + 2 = 13 bytes.
            var reply = RtuFrame(1, 3, 8, 1, 2, 3, 4, 5, 6, 7, 8);
            using var pty = new PtyPair();
            using var peer = new FileStream(pty.B, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 0);
            using var port = new SerialPortController(pty.A, 19200, 500, 200);
            port.InitOrReconnect();
            // This thread plays the device on the far end of the pty. It reads each 8-byte request
            // itself, so the writes stay in step with the requests.
            new Thread(() =>
            {
                try
                {
                    var request = new byte[8];
                    peer.ReadExactly(request);
                    // The trailing 0x55 is not part of the expected result, so the controller must
                    // stop at the frame's own length.
                    peer.Write(reply.Append((byte)0x55).ToArray());
                    peer.ReadExactly(request);
                    peer.Write(reply, 0, 5); // the rest never comes
                }
                catch (Exception)
                {
                    // the test is over
                }
            }) { IsBackground = true }.Start();

            Assert.Equal(reply, port.ExecuteCommand(ModbusRtuRequests.GetReadRequest(1, 0, 8)));
            Assert.Null(port.ExecuteCommand(ModbusRtuRequests.GetReadRequest(1, 0, 8)));
        }

        [Fact]
        public void ATaskEndsInErrorWhenItsRequestThrowsOrTheConnectionIsLostMidway()
        {
            // The first pass makes the port throw during a request. The second pass drops the
            // connection from inside a request and returns an empty reply.
            foreach (var lostMidway in new[] { false, true })
            {
                using var communicator = new StandInCommunicator();
                communicator.Answer = () => lostMidway ? Disconnected(communicator) : throw new IOException("the port is gone");
                Connect(communicator);
                // two registers far apart: two requests
                var registers = new[] { new XmlRegister(0, false, 2, ERegisterAccessMode.ReadWrite), new XmlRegister(400, false, 2, ERegisterAccessMode.ReadWrite) };

                // The register at byte 400 is far from the one at 0, so a failure on either of the
                // two requests must mark the whole task as failed.
                var callback = communicator.BeginRead(registers, ECommunicatorRequestPriority.Normal);

                // Waits at most 5 s for either final state, so a task that never finishes fails
                // here instead of hanging the run. The next line then requires the error state.
                Assert.True(SpinWait.SpinUntil(() => callback.State == ECommunicatorRequestState.CompletedWithSuccess || callback.State == ECommunicatorRequestState.CompleteWithError, 5000));
                Assert.Equal(ECommunicatorRequestState.CompleteWithError, callback.State);
            }
        }

        /// <summary>
        /// Disconnects the communicator while the request is still running, then hands back an
        /// empty reply as the port's answer.
        /// </summary>
        private static byte[] Disconnected(CommunicatorBase communicator)
        {
            communicator.Disconnect();
            return new byte[0];
        }

        [Fact]
        public void ModbusTcpExceptionReplyIsTakenAsItsNineBytes()
        {
            // FC08 (periodic connection test) is echoed; FC03 gets the exception "illegal data address"
            using var peer = new Peer(true, request => new[] { request[7] == 8 ? request : request.Take(4).Concat(new byte[] { 0, 3, request[6], 0x83, 2 }).ToArray() });
            // Filled from CommunicationStateEvent under a lock, because the assertions below read
            // the same list.
            var responses = new List<byte[]>();
            // The Peer reads the 6-byte MBAP header and then request[5] more bytes. Its exception
            // reply is 4 copied header bytes, a length of 3, the unit id, then 0x83 and code 2: 7
            // + 2 = 9 bytes.
            using var communicator = new ModbusTcpCommunicator { IpAddress = "127.0.0.1", IpPort = peer.Port, ModuleAddress = 1 };
            communicator.CommunicationStateEvent += (s, e) => { lock (responses) responses.Add(e.Response); };
            ModbusTcpCommunicator.TransactionID = 0; // transaction ids below 0x80: byte 1 of the reply has no high bit
            Connect(communicator);

            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            communicator.Read(new[] { new XmlRegister(0, false, 4, ERegisterAccessMode.ReadWrite) });

            // Five tries each waiting 2 s would take 10 s, so the 9-byte exception reply must be
            // recognized without waiting for more bytes.
            Assert.True(stopwatch.Elapsed < TimeSpan.FromSeconds(5), "five tries must not wait for the 2 s read timeout");
            lock (responses)
                Assert.Contains(responses, r => r != null && r.Length == 9 && r[7] == 0x83 && r[8] == 2);
            // No exception reply of any other length may appear, so it is not merged with later
            // bytes or read past its end.
            Assert.DoesNotContain(responses, r => r != null && r.Length > 7 && r[7] == 0x83 && r.Length != 9);
        }

        [Fact]
        public void ReadFromAnOddByteAddressGetsItsOwnBytesAndTheLastRegister()
        {
            // the peer's register n holds byte 2n (low) and 2n+1 (high): each byte's value is its address
            using var peer = new Peer(false, request =>
            {
                // FC08 requests are echoed back unchanged.
                if (request[1] == 8)
                    return new[] { request };
                // Start and count come from the FC03 request body. Each register n goes out high
                // byte first as 2n+1, then low byte 2n, after the byte count 2 × count.
                int start = request[2] << 8 | request[3], count = request[4] << 8 | request[5];
                var data = Enumerable.Range(start, count).SelectMany(n => new[] { (byte)(2 * n + 1), (byte)(2 * n) });
                return new[] { RtuFrame(request[0], 3, data.Prepend((byte)(2 * count)).ToArray()) };
            });
            using var communicator = new ModbusRtuOverTcpCommunicator { IpAddress = "127.0.0.1", IpPort = peer.Port, ModuleAddress = 1 };
            Connect(communicator);
            // Byte address 3, size 2, covers byte 3 (high byte of register 1) and byte 4 (low byte
            // of register 2). The peer holds 3 and 4 there, so the read must span both registers
            // and keep just those two bytes.
            var register = new XmlRegister(3, false, 2, ERegisterAccessMode.ReadWrite);

            communicator.Read(new[] { register });

            Assert.Equal(new byte[] { 3, 4 }, register.Content);
        }

        [Fact]
        public void WriteFromAnOddByteAddressPutsItsByteIntoTheHighHalfOfItsRegister()
        {
            // byte 3 is the high byte of register 1
            var frame = ((ICommunicatorRequest)ModbusRtuRequests.GetWriteRequest(1, 3, new byte[] { 0xAB }, false)).Data;

            // FC16 to register 1 with a count of 1 and a byte count of 2. 0xAB goes in the high
            // byte, which is sent first, and the low byte is sent as 0. Only the first 9 bytes are
            // compared, because the CRC follows them.
            Assert.Equal(new byte[] { 1, 0x10, 0, 1, 0, 1, 2, 0xAB, 0 }, frame.Take(9));
        }

        /// <summary>
        /// Waits up to 10 s for BeginConnect's callback, then requires the communicator to report
        /// itself connected.
        /// </summary>
        private static void Connect(CommunicatorBase communicator)
        {
            using var done = new ManualResetEventSlim();
            communicator.BeginConnect(() => done.Set());
            Assert.True(done.Wait(10000) && communicator.IsConnected);
        }

        /// <summary>
        /// Leaves two zero bytes at the end, then fills them with Crc16's High byte first and its
        /// Low byte second.
        /// </summary>
        private static byte[] RtuFrame(byte address, byte function, params byte[] body)
        {
            var frame = new[] { address, function }.Concat(body).Concat(new byte[2]).ToArray();
            var crc = Crc16.Calculate(frame, frame.Length - 2);
            frame[frame.Length - 2] = crc.High;
            frame[frame.Length - 1] = crc.Low;
            return frame;
        }

        /// <summary>A communicator whose port answers as the test says; every answer parses as a success.</summary>
        private sealed class StandInCommunicator : CommunicatorBase
        {
            /// <summary>
            /// Called for every request through ExecuteSimpleRequest. Each test sets it before
            /// connecting.
            /// </summary>
            public Func<byte[]> Answer;
            public override string Name => "stand-in";
            public override int MaxReadWriteByteLength { get; set; } = 200;
            protected override void DoConnection() { }
            protected override void DoDisconnection() { }
            protected override void DoTestConnection() { }
            protected override void ParseResponseData(byte[] response, byte[] request, ParseResult requestResult) { }
            protected override byte[] ExecuteSimpleRequest(ICommunicatorRequest request) => Answer();
            /// <summary>
            /// Both request builders are fixed to module address 1.
            /// </summary>
            protected override ICommunicatorRequest GetReadRequest(int address, int size) => ModbusRtuRequests.GetReadRequest(1, address, size);
            protected override ICommunicatorRequest GetWriteRequest(int address, byte[] writeData, bool isCommand) => ModbusRtuRequests.GetWriteRequest(1, address, writeData, isCommand);
        }

        /// <summary>Loopback peer: reads each request (RTU FC03/FC08: 8 bytes; MBAP: header and length) and sends the answer's pieces 100 ms apart.</summary>
        private sealed class Peer : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free port. Port reads the chosen one after Start.
            /// </summary>
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

            /// <summary>
            /// Serves a single accepted client. It loops until a read or write throws, which
            /// includes the client closing the connection.
            /// </summary>
            public Peer(bool mbap, Func<byte[], byte[][]> answer)
            {
                listener.Start();
                new Thread(() =>
                {
                    try
                    {
                        using var client = listener.AcceptTcpClient();
                        var stream = client.GetStream();
                        while (true)
                        {
                            // RTU requests are taken as exactly 8 bytes, the FC03 and FC08 request
                            // size. For MBAP, only the low byte of the length field is used, which
                            // covers bodies under 256 bytes.
                            var request = Read(stream, mbap ? 6 : 8);
                            if (mbap)
                                request = request.Concat(Read(stream, request[5])).ToArray();
                            foreach (var piece in answer(request))
                            {
                                stream.Write(piece);
                                // The 100 ms gap puts a pause between the pieces of one answer, as
                                // a slow or split reply would.
                                Thread.Sleep(100);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // the client went away
                    }
                }) { IsBackground = true }.Start();
            }

            public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

            private static byte[] Read(NetworkStream stream, int count)
            {
                var bytes = new byte[count];
                stream.ReadExactly(bytes);
                return bytes;
            }

            /// <summary>
            /// Stops the listener. The thread serving an accepted client ends on its own once a
            /// read or write on that connection throws.
            /// </summary>
            public void Dispose() => listener.Stop();
        }
    }
}
