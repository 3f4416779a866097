// Stands in for a Modbus module: starts the stand-in device (ModbusDevice.cs) from the command line.
//   ModbusDevice tcp PORT [ADDRESS...]     Modbus TCP (MBAP) on 127.0.0.1:PORT
//   ModbusDevice rtutcp PORT [ADDRESS...]  RTU frames over TCP on 127.0.0.1:PORT
//   ModbusDevice serial PATH [ADDRESS...]  RTU on a serial port, e.g. one end of a socat pty pair
// Each ADDRESS (default 1) is a module with 1000 holding registers, all 0 at start.
using System;
using System.Linq;
using System.Threading;

namespace PrineFen.Stubs
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2 || !new[] { "tcp", "rtutcp", "serial" }.Contains(args[0]))
            {
                Console.Error.WriteLine("usage: ModbusDevice tcp|rtutcp PORT [ADDRESS...] | serial PATH [ADDRESS...]");
                return 2;
            }

            var addresses = args.Length > 2 ? args.Skip(2).Select(byte.Parse).ToArray() : new byte[] { 1 };
            var server = new ModbusDeviceServer(addresses.Select(a => new ModbusDevice(a)).ToArray()) { Log = Console.WriteLine };
            if (args[0] == "serial")
                server.StartSerial(args[1]);
            else
                server.StartTcp(int.Parse(args[1]), args[0] == "tcp");

            Console.WriteLine($"Modbus device stand-in: {args[0]} {args[1]}, module address(es) {string.Join(", ", addresses)}. Ctrl+C stops.");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
