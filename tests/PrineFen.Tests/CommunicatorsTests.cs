/*
 * Each of the three Modbus communicators is run against an in-process ModbusDevice served by
 * ModbusDeviceServer: TCP, RTU over TCP, and RTU over a serial line. All three go through the same
 * scenario in ConnectReadWriteCommandDisconnect. The scenario connects, reads and writes register
 * blocks, sends a command, provokes an exception reply and checks that a disconnected communicator
 * fails its requests. Run turns each callback-based Begin call into a blocking wait with a
 * timeout. PtyPair supplies the two linked pseudo-terminals that the serial case needs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using PrineFen.Communicators.ModbusRTUCommunicator;
using PrineFen.Communicators.ModbusRtuOverTcpCommunicator;
using PrineFen.Communicators.ModbusTcpCommunicator;
using PrineFen.Interfaces.Communicators;
using PrineFen.Interfaces.Configurations;
using PrineFen.Stubs;
using PrineFen.XmlModuleConfigurationsProvider;
using Xunit;

namespace PrineFen.Tests
{
    // The plug-in widgets (CommunicatorWidgetBase: ResourceDictionary, Visual) do not load without WPF,
    // so each test drives the communicator class its widget creates and holds.
    public class CommunicatorsTests
    {
        [Fact]
        public void ModbusTcpCommunicatorTalksToTheDevice()
        {
            // The device address given here must equal the communicator's ModuleAddress below, 7
            // in both places.
            var device = new ModbusDevice(7);
            using var server = new ModbusDeviceServer(device);
            // Port 0 lets the system pick a free port, which StartTcp returns for the communicator
            // to use; the flag is true here and false in the RTU-over-TCP case.
            var port = server.StartTcp(0, true);

            ConnectReadWriteCommandDisconnect(new ModbusTcpCommunicator { IpAddress = "127.0.0.1", IpPort = port, ModuleAddress = 7 }, device);
        }

        [Fact]
        public void ModbusRtuOverTcpCommunicatorTalksToTheDevice()
        {
            var device = new ModbusDevice(5);
            using var server = new ModbusDeviceServer(device);
            var port = server.StartTcp(0, false);

            ConnectReadWriteCommandDisconnect(new ModbusRtuOverTcpCommunicator { IpAddress = "127.0.0.1", IpPort = port, ModuleAddress = 5 }, device);
        }

        [Fact]
        public void ModbusRtuCommunicatorTalksToTheDeviceOverASerialPtyPair()
        {
            // Declared first, so it is disposed last: the server is disposed before socat is
            // killed and its links are deleted.
            using var pty = new PtyPair();
            var device = new ModbusDevice(3);
            using var server = new ModbusDeviceServer(device);
            // The device works on end B and the communicator opens end A, so each side reads what
            // the other writes.
            server.StartSerial(pty.B);

            ConnectReadWriteCommandDisconnect(new ModbusRtuCommunicator { ComPortName = pty.A, ComPortSpeed = 115200, ModuleAddress = 3 }, device);
        }

        /// <summary>Connect, read several registers, write several, write a command, get an exception reply, disconnect.</summary>
        private static void ConnectReadWriteCommandDisconnect(ICommunicator communicator, ModbusDevice device)
        {
            // The communicator is disposed after the explicit Disconnect below, once every step of
            // the scenario has run.
            using (communicator)
            {
                var connected = new ManualResetEventSlim();
                // The wait fails the test if the connect callback is not called within 30 seconds.
                communicator.BeginConnect(connected.Set);
                Assert.True(connected.Wait(TimeSpan.FromSeconds(30)));
                Assert.True(communicator.IsConnected);

                // module -> registers: byte address = register number * 2, content low byte first
                device.Registers[10] = 0x1234;
                device.Registers[11] = 0x5678;
                device.Registers[12] = 0x9ABC;
                // Byte address 20 with 4 bytes covers registers 10 and 11, and byte 24 with 2
                // bytes covers register 12, so 0x1234 is expected as 0x34, 0x12.
                var word = new XmlRegister(20, false, 4, ERegisterAccessMode.ReadWrite);
                var half = new XmlRegister(24, false, 2, ERegisterAccessMode.ReadOnly);
                var read = Run(done => communicator.BeginRead(new IRegister[] { word, half }, ECommunicatorRequestPriority.Normal, done));
                Assert.Equal(ECommunicatorRequestState.CompletedWithSuccess, read.State);
                Assert.Equal(new byte[] { 0x34, 0x12, 0x78, 0x56 }, word.Content);
                Assert.Equal(new byte[] { 0xBC, 0x9A }, half.Content);

                // registers -> module
                var setting = new XmlRegister(40, false, 4, ERegisterAccessMode.ReadWrite);
                var other = new XmlRegister(44, false, 2, ERegisterAccessMode.WriteOnly);
                var fixedOne = new XmlRegister(46, false, 2, ERegisterAccessMode.ReadOnly); // not sent
                new byte[] { 1, 2, 3, 4 }.CopyTo(setting.Content, 0);
                new byte[] { 5, 6 }.CopyTo(other.Content, 0);
                new byte[] { 7, 8 }.CopyTo(fixedOne.Content, 0);
                var write = Run(done => communicator.BeginWrite(new IRegister[] { setting, other, fixedOne }, ECommunicatorRequestPriority.Normal, false, done));
                Assert.Equal(ECommunicatorRequestState.CompletedWithSuccess, write.State);
                // Bytes 1,2,3,4 at byte 40 land in registers 20 and 21 as 0x0201 and 0x0403, and
                // bytes 5,6 at byte 44 land in register 22 as 0x0605; the read-only register at
                // byte 46 leaves register 23 at 0.
                Assert.Equal(new ushort[] { 0x0201, 0x0403, 0x0605, 0 }, device.Registers.Skip(20).Take(4));

                // Byte address 60 is register 30, so the bytes 0x11, 0x22 are expected there as
                // 0x2211.
                var command = new XmlRegister(60, false, 2, ERegisterAccessMode.WriteOnly);
                new byte[] { 0x11, 0x22 }.CopyTo(command.Content, 0);
                var sent = Run(done => communicator.BeginWrite(new IRegister[] { command }, ECommunicatorRequestPriority.High, true, done));
                Assert.Equal(ECommunicatorRequestState.CompletedWithSuccess, sent.State);
                Assert.Equal(0x2211, device.Registers[30]);

                // an exception reply (address out of range) ends the request in the error state
                var outside = new XmlRegister(2 * device.Registers.Length, false, 2, ERegisterAccessMode.ReadWrite);
                // 2 * Length as a byte address is register number Length, one past the device's
                // last register, so the device answers with an exception.
                var failed = Run(done => communicator.BeginRead(new IRegister[] { outside }, ECommunicatorRequestPriority.Normal, done));
                Assert.Equal(ECommunicatorRequestState.CompleteWithError, failed.State);
                Assert.Contains("ILLEGAL DATA ADDRESS", failed.ErrorMessage);

                // After Disconnect a read still ends, in the error state, instead of leaving Run
                // waiting until its timeout.
                communicator.Disconnect();
                Assert.False(communicator.IsConnected);
                Assert.Equal(ECommunicatorRequestState.CompleteWithError,
                    Run(done => communicator.BeginRead(new IRegister[] { word }, ECommunicatorRequestPriority.Normal, done)).State);
            }
        }

        /// <summary>
        /// Run passes begin a callback that may be called several times, and only a state other
        /// than InProcess releases the wait. The value returned is the callback object that begin
        /// itself returns, whose State and ErrorMessage the caller reads after the wait.
        /// </summary>
        private static CommunicatorRequestCallback Run(Func<Action<CommunicatorRequestCallback>, CommunicatorRequestCallback> begin)
        {
            var finished = new ManualResetEventSlim();
            var callback = begin(c =>
            {
                // Reports in the InProcess state are ignored, so the wait lasts until the request
                // has ended.
                if (c.State != ECommunicatorRequestState.InProcess)
                    finished.Set();
            });
            // A request that never finishes fails the test after 60 seconds rather than blocking
            // the run.
            Assert.True(finished.Wait(TimeSpan.FromSeconds(60)), "the request did not finish");
            return callback;
        }
    }

    /// <summary>A serial pair from socat: what is written to A is read on B and back.</summary>
    internal sealed class PtyPair : IDisposable
    {
        private readonly Process socat;
        /// <summary>
        /// This initializer runs before the constructor body, so A and B can be built from it; each
        /// pair gets its own temporary subdirectory.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory("ptys").FullName;

        public PtyPair()
        {
            A = Path.Combine(folder, "A");
            B = Path.Combine(folder, "B");
            // raw with echo=0 passes bytes through unchanged and without echo, and each link
            // option makes socat create a symlink to its pseudo-terminal.
            socat = Process.Start("socat", $"pty,raw,echo=0,link={A} pty,raw,echo=0,link={B}");
            var stopwatch = Stopwatch.StartNew();
            // socat creates the links after it has started, so the constructor polls every 20 ms
            // for both; after 5 seconds it returns whether or not they exist.
            while (!(File.Exists(A) && File.Exists(B)) && stopwatch.ElapsedMilliseconds < 5000)
                Thread.Sleep(20);
        }

        public string A { get; }

        public string B { get; }

        public void Dispose()
        {
            // socat is killed and awaited before the folder holding its links is deleted with
            // everything in it.
            socat.Kill();
            socat.WaitForExit();
            Directory.Delete(folder, true);
        }
    }
}
