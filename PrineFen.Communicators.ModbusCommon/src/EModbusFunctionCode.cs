/*
 * Byte values for Modbus function codes; each Failed entry is the matching read code with its high
 * bit set, as a device returns it in an error reply.
 */
namespace PrineFen.Communicators.ModbusCommon
{
	public enum EModbusFunctionCode : byte
	{
		ReadCoils = 0x01,
		ReadDiscreteInputs = 0x02,
		ReadHoldingRegisters = 0x03,
		ReadInputRegisters = 0x04,
		WriteSingleRegisters = 0x06,
		TestConnection = 0x08,
		WriteMultipleRegisters = 0x10,
		ReportSlaveId = 0x11,
		ReadDeviceIdentification = 0x2B,
		FailedReadCoils = 0x81,
		FailedReadDiscreteInputs = 0x82,
		FailedReadHoldingRegisters = 0x83,
		FailedReadInputRegisters = 0x84,
	}
}
