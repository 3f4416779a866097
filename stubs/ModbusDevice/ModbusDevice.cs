// Stands in for a Modbus module (a device on the bus, not rebuilt: just enough to answer): holding registers in memory,
// function codes 03, 06, 08 (echo) and 16, an exception reply for an unknown function or an address out of range.
// ModbusDeviceServer serves one or more such modules as Modbus TCP (MBAP) or RTU frames over TCP on 127.0.0.1,
// or as RTU on a serial port (e.g. one end of a socat pty pair).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace PrineFen.Stubs
{
    /// <summary>Stands in for a Modbus module: its holding registers and its answers to a PDU.</summary>
    public class ModbusDevice
    {
        public ModbusDevice(byte address, int registerCount = 1000)
        {
            Address = address;
            Registers = new ushort[registerCount];
        }

        public byte Address { get; }

        public ushort[] Registers { get; }

        /// <summary>Answers a PDU (function code and data) with the reply PDU.</summary>
        public byte[] Answer(byte[] pdu)
        {
            var function = pdu[0];
            lock (Registers)
            {
                switch (function)
                {
                    case 3:
                    {
                        int start = Word(pdu, 1), count = Word(pdu, 3);
                        if (start + count > Registers.Length) return new byte[] { (byte)(function | 0x80), 2 };
                        var reply = new byte[2 + 2 * count];
                        reply[0] = 3;
                        reply[1] = (byte)(2 * count);
                        for (var i = 0; i < count; i++)
                        {
                            reply[2 + 2 * i] = (byte)(Registers[start + i] >> 8);
                            reply[3 + 2 * i] = (byte)Registers[start + i];
                        }
                        return reply;
                    }
                    case 6:
                        if (Word(pdu, 1) >= Registers.Length) return new byte[] { (byte)(function | 0x80), 2 };
                        Registers[Word(pdu, 1)] = (ushort)Word(pdu, 3);
                        return pdu.Take(5).ToArray();
                    case 8:
                        return pdu;
                    case 16:
                    {
                        int start = Word(pdu, 1), count = Word(pdu, 3);
                        if (start + count > Registers.Length) return new byte[] { (byte)(function | 0x80), 2 };
                        for (var i = 0; i < count; i++)
                            Registers[start + i] = (ushort)Word(pdu, 6 + 2 * i);
                        return pdu.Take(5).ToArray();
                    }
                    default:
                        return new byte[] { (byte)(function | 0x80), 1 };
                }
            }
        }

        internal static int Word(IList<byte> data, int index) => (data[index] << 8) | data[index + 1];

        /// <summary>CRC-16/MODBUS (init 0xFFFF, polynomial 0xA001).</summary>
        public static ushort Crc(IList<byte> data, int count)
        {
            ushort crc = 0xFFFF;
            for (var i = 0; i < count; i++)
            {
                crc ^= data[i];
                for (var bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }
    }

    /// <summary>Serves Modbus modules (stand-ins) over TCP on 127.0.0.1 or on a serial port.</summary>
    public sealed class ModbusDeviceServer : IDisposable
    {
        private readonly Dictionary<byte, ModbusDevice> devices;
        private readonly List<IDisposable> open = new List<IDisposable>();

        public ModbusDeviceServer(params ModbusDevice[] devices)
        {
            this.devices = devices.ToDictionary(d => d.Address);
        }

        /// <summary>Writes a line per request served, when set.</summary>
        public Action<string> Log { get; set; }

        /// <summary>Listens on 127.0.0.1:port (0: a free one); mbap: Modbus TCP, else raw RTU frames (CRC included) on the socket.</summary>
        /// <returns>The port listened on.</returns>
        public int StartTcp(int port, bool mbap)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            open.Add(listener.Server);
            Run(() =>
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    lock (open) open.Add(client);
                    Run(() => Serve(client.GetStream(), mbap));
                }
            });
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        /// <summary>Answers RTU frames on a serial port; a path (a socat pty link, already raw) is opened as a file,
        /// which answers at once where SerialPort on Linux adds tens of milliseconds.</summary>
        public void StartSerial(string portName)
        {
            Stream stream;
            if (File.Exists(portName))
                stream = new FileStream(portName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 0);
            else
            {
                var port = new SerialPort(portName, 19200) { ReadTimeout = SerialPort.InfiniteTimeout };
                port.Open();
                stream = port.BaseStream;
            }
            open.Add(stream);
            Run(() => Serve(stream, false));
        }

        public void Dispose()
        {
            lock (open) open.ForEach(o => o.Dispose());
        }

        private static void Run(Action action)
        {
            new Thread(() =>
            {
                try { action(); }
                catch (Exception ex) when (ex is IOException || ex is SocketException || ex is ObjectDisposedException || ex is InvalidOperationException) { }
            }) { IsBackground = true }.Start();
        }

        private void Serve(Stream stream, bool mbap)
        {
            var buffer = new List<byte>();
            var chunk = new byte[1024];
            int read, length;
            while ((read = stream.Read(chunk, 0, chunk.Length)) > 0)
            {
                buffer.AddRange(chunk.Take(read));
                while ((length = FrameLength(buffer, mbap)) > 0 && buffer.Count >= length)
                {
                    var frame = buffer.Take(length).ToArray();
                    buffer.RemoveRange(0, length);
                    var reply = mbap ? AnswerTcp(frame) : AnswerRtu(frame);
                    if (reply != null)
                        stream.Write(reply, 0, reply.Length);
                }
            }
        }

        /// <summary>The length of the frame at the start of the buffer, 0 while unknown; an unknown function takes what came.</summary>
        private static int FrameLength(List<byte> buffer, bool mbap)
        {
            if (mbap)
                return buffer.Count < 6 ? 0 : 6 + ModbusDevice.Word(buffer, 4);
            if (buffer.Count < 2)
                return 0;
            switch (buffer[1])
            {
                case 3:
                case 6:
                case 8:
                    return 8;
                case 16:
                    return buffer.Count < 7 ? 0 : 9 + buffer[6];
                default:
                    return buffer.Count;
            }
        }

        private byte[] AnswerRtu(byte[] frame)
        {
            var crc = ModbusDevice.Crc(frame, frame.Length - 2);
            if (frame[frame.Length - 2] != (byte)crc || frame[frame.Length - 1] != (byte)(crc >> 8)
                || !devices.TryGetValue(frame[0], out var device))
                return null;
            var pdu = device.Answer(frame.Skip(1).Take(frame.Length - 3).ToArray());
            Log?.Invoke($"RTU {BitConverter.ToString(frame)} -> {BitConverter.ToString(pdu)}");
            var reply = new[] { frame[0] }.Concat(pdu).Concat(new byte[2]).ToArray();
            crc = ModbusDevice.Crc(reply, reply.Length - 2);
            reply[reply.Length - 2] = (byte)crc;
            reply[reply.Length - 1] = (byte)(crc >> 8);
            return reply;
        }

        private byte[] AnswerTcp(byte[] frame)
        {
            if (!devices.TryGetValue(frame[6], out var device))
                return null;
            var pdu = device.Answer(frame.Skip(7).ToArray());
            Log?.Invoke($"TCP {BitConverter.ToString(frame)} -> {BitConverter.ToString(pdu)}");
            var length = pdu.Length + 1;
            return frame.Take(4).Concat(new[] { (byte)(length >> 8), (byte)length, frame[6] }).Concat(pdu).ToArray();
        }
    }
}
