/*
 * Modbus RTU flavor of the scanner: supplies the test-connection request for each probed bus
 * address and reads an identifier and a firmware number from fixed response positions.
 */
using System;
using PrineFen.Communicators.ModbusCommon;
using PrineFen.Interfaces.Configurations;
using PrineFen.PortControllers;

namespace PrineFen.ModuleScanners
{
    /// <summary>
    /// Класс выполняет поиск и идентификацию модулей в сети по портам
    /// </summary>
    public class ModbusRtuScannerViewModel : ModbusScannerBase
    {
        public ModbusRtuScannerViewModel(IModuleLayoutsProvider configurationsProvider, CheckStopDelegate check)
            : base(configurationsProvider, check)
        {
        }

        /// <summary>
        /// Written into the CommunicationInfo of every module this scanner finds.
        /// </summary>
        protected override string CommunicatorName => "ModbusRtuCommunicator";

        public override string Name => "Modbus RTU";

        protected override PortControllerRequestBase GetIdentityInfoRequest(byte busAddress)
        {
            return ModbusRtuRequests.GetTestConnectionRequest(busAddress);
        }

        protected override string ExtractIdentifier(byte[] response)
        {
            if (response.Length < 4)
                throw new IndexOutOfRangeException();

            // Byte 3 as a decimal string, e.g. 0x0A gives "10"; shorter responses throw above.
            return response[3].ToString();
        }

        protected override string ExtractFirmwareVersion(byte[] response)
        {
            if (response.Length < 7)
                throw new IndexOutOfRangeException();

            // BitConverter uses host byte order, so on little-endian machines byte 5 is the low
            // byte: 0x02, 0x01 gives "258".
            return BitConverter.ToUInt16(new[] { response[5], response[6] }, 0).ToString();
        }
    }
}
