using System;
using System.Collections.Generic;
using System.Threading;
using PrineFen.Communicators.ModbusCommon;
using PrineFen.PortControllers;
using PrineFen.Stubs;
using Xunit;

namespace PrineFen.Tests
{
    // The scan waits a fixed time for each reply: run it alone, not beside the other test classes.
    [CollectionDefinition(nameof(ScannerTests), DisableParallelization = true)]
    public class ScannerTestsCollection
    {
    }

    // ModbusScannerBase does not load without WPF (IModuleScanner.ScanSettingsWidget is a System.Windows.Media.Visual)
    // and its constructor lists ports through WMI (SerialPortController.GetFilteredComPort), so this test takes the
    // scan loop's own step (ModbusScannerBase.Scanning: its port controller and timeouts, the request of
    // ModbusRtuScannerViewModel.GetIdentityInfoRequest, the "found" rule) over addresses 1-6 of a pty bus.
    [Collection(nameof(ScannerTests))]
    public class ScannerTests
    {
        [Fact]
        public void ScanStepFindsTheModulesAtTwoAddressesAndNoOthers()
        {
            using var pty = new PtyPair();
            using var server = new ModbusDeviceServer(new ModbusDevice(2), new ModbusDevice(5));
            server.StartSerial(pty.B);
            // 300 baud: the scan waits 4 + 120000/300 = 404 ms for a reply; SerialPort on Linux hands over a pty's bytes
            // tens of ms late, past the 6-29 ms windows of the speeds the scanner lists
            const int speed = 300;
            var found = new List<byte>();

            using (var serialPortController = new SerialPortController(pty.A, speed, 1000, 4 + (int)Math.Ceiling(120000d / speed)))
            {
                serialPortController.InitOrReconnect();
                Assert.True(serialPortController.IsConnected);
                for (byte testAddress = 1; testAddress <= 6; testAddress++)
                {
                    Thread.Sleep(50);
                    var response = serialPortController.ExecuteCommand(ModbusRtuRequests.GetTestConnectionRequest(testAddress));
                    if ((response != null) && (response.Length == 8) && (response[0] == testAddress) && (response[1] == 8))
                        found.Add(testAddress);
                }
            }

            Assert.Equal(new byte[] { 2, 5 }, found);
        }
    }
}
