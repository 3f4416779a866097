/*
 * Builds Modbus RTU request frames for register reads and writes, slave identity reports and
 * connection tests. The public methods turn a byte address and byte length into a register address
 * and count, and pick the reply sizes to expect. Private builders then lay out the frame and
 * append the CRC, high byte first. Each result is returned as a ModbusRtuRequest.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrineFen.Communicators.ModbusCommon
{
	public static class ModbusRtuRequests
	{
		public static ModbusRtuRequest GetWriteRequest(byte moduleAddress, int registerAddress, byte[] writeData, bool isCommandRequest)
		{
			// с нечетного адреса байта пишем весь регистр, в котором он лежит: младший байт дополняется нулем, как и нечетная длина
			if (writeData != null && registerAddress % CommunicatorBase.CommunicatorBase.AddressMultiplicator > 0)
				writeData = new byte[] { 0 }.Concat(writeData).ToArray();
			// From here registerAddress is a register number. The null-or-empty check comes after
			// this, so empty data returns null instead of a request.
			registerAddress /= CommunicatorBase.CommunicatorBase.AddressMultiplicator;
			if (writeData == null || writeData.Length == 0)
				return null;

			// Command writes use function 0x06, which carries one register; other writes use 0x10
			// for all the bytes. Both expect an 8-byte reply or a 5-byte error reply.
			if (isCommandRequest)
				return new ModbusRtuRequest(GetSingleWriteCommandBytes(moduleAddress, registerAddress, writeData), 8, 5, false);

			return new ModbusRtuRequest(GetMultipleWriteCommandBytes(moduleAddress, registerAddress, writeData), 8, 5, false);
		}

		public static ModbusRtuRequest GetReadRequest(byte moduleAddress, int registerAddress, int length)
		{
			// с нечетного адреса байта читаем весь регистр, в котором он лежит
			length += registerAddress % CommunicatorBase.CommunicatorBase.AddressMultiplicator;
			registerAddress /= CommunicatorBase.CommunicatorBase.AddressMultiplicator;
			int successResponseSize;
			// The reply holds address, function, byte count, data and two CRC bytes, so it is 5
			// plus the data size. An odd length rounds up to whole registers: 3 bytes give 9 and 1
			// byte gives 7.
			if (length == 1)
				successResponseSize = 7;
			else if (length % 2 > 0)
				successResponseSize = 5 + length + 1;
			else
				successResponseSize = 5 + length;

			return new ModbusRtuRequest(GetReadCommandBytes(moduleAddress, registerAddress, length), successResponseSize, 5, false);
		}

		public static ModbusRtuRequest ReadDeviceIdentification(byte moduleAddress)
		{
			return null;
		}

		public static ModbusRtuRequest GetIdentityInfoRequest(byte moduleAddress)
		{
			byte[] frame = { moduleAddress, (byte)EModbusFunctionCode.ReportSlaveId, 0, 0 };
			// The CRC covers only the address and function code.
			Crc16 crc = Crc16.Calculate(frame, 2);
			frame[2] = crc.High;
			frame[3] = crc.Low;
			return new ModbusRtuRequest(frame, 13, 5, false);
		}

		public static ModbusRtuRequest GetTestConnectionRequest(byte moduleAddress)
		{
			// The sub-function and data fields stay zero, and the request is flagged as a test.
			byte[] frame = { moduleAddress, (byte)EModbusFunctionCode.TestConnection, 0, 0, 0, 0, 0, 0 };
			Crc16 crc = Crc16.Calculate(frame, 6);
			frame[6] = crc.High;
			frame[7] = crc.Low;
			return new ModbusRtuRequest(frame, 8, 5, true);
		}

		private static byte[] GetMultipleWriteCommandBytes(byte moduleAddress, int startingRegisterAddress, byte[] writeRegisters)
		{
			// An odd byte count gets a trailing zero so the data fills whole registers. The frame
			// is then 7 header bytes, the data and 2 CRC bytes.
			if (writeRegisters.Length % 2 != 0)
				Array.Resize(ref writeRegisters, writeRegisters.Length + 1);

			byte[] frame = new byte[writeRegisters.Length + 9];
			frame[0] = moduleAddress;
			frame[1] = (byte)EModbusFunctionCode.WriteMultipleRegisters;

			// Indices 1 then 0 write the low 16 bits of the address high byte first, given
			// BitConverter's little-endian layout.
			byte[] addressBytes = BitConverter.GetBytes(startingRegisterAddress);
			frame[2] = addressBytes[1];
			frame[3] = addressBytes[0];

			int registerCount = writeRegisters.Length % 2 == 0 ? writeRegisters.Length / 2 : writeRegisters.Length / 2 + 1;
			byte[] countBytes = BitConverter.GetBytes(registerCount);
			int index = 4;
			frame[index++] = countBytes[1];
			frame[index++] = countBytes[0];
			frame[index++] = (byte)writeRegisters.Length;

			// Each byte pair is swapped, so input {0x34, 0x12} is sent as 0x12, 0x34, with the
			// second byte as the register's high byte.
			for (int i = 0; i < writeRegisters.Length; i += 2)
			{
				frame[index + i] = writeRegisters[i + 1];
				frame[index + i + 1] = writeRegisters[i];
			}

			Crc16 crc = Crc16.Calculate(frame, frame.Length - 2);
			frame[frame.Length - 2] = crc.High;
			frame[frame.Length - 1] = crc.Low;
			return frame;
		}

		private static byte[] GetSingleWriteCommandBytes(byte moduleAddress, int registerAddress, IList<byte> writeRegisters)
		{
			byte[] addressBytes = BitConverter.GetBytes(registerAddress);
			byte[] frame = new byte[8];
			frame[0] = moduleAddress;
			frame[1] = (byte)EModbusFunctionCode.WriteSingleRegisters;
			frame[2] = addressBytes[1];
			frame[3] = addressBytes[0];
			// A single data byte becomes the low byte, with zero as the high byte. Otherwise the
			// second byte is the high one and any further bytes are ignored.
			frame[4] = writeRegisters.Count != 1 ? writeRegisters[1] : (byte)0;
			frame[5] = writeRegisters[0];

			Crc16 crc = Crc16.Calculate(frame, 6);
			frame[6] = crc.High;
			frame[7] = crc.Low;
			return frame;
		}

		private static byte[] GetReadCommandBytes(byte moduleAddress, int registerAddress, int length)
		{
			byte[] addressBytes = BitConverter.GetBytes(registerAddress);
			int registerCount;
			// The byte length rounds up to registers: 5 bytes read 3 registers, while a length of
			// 1 or 0 is used as the count unchanged.
			if (length > 1)
				registerCount = length % 2 > 0 ? length / 2 + 1 : length / 2;
			else
				registerCount = length;

			byte[] countBytes = BitConverter.GetBytes(registerCount);
			byte[] frame =
			{
				moduleAddress,
				(byte)EModbusFunctionCode.ReadHoldingRegisters,
				addressBytes[1],
				addressBytes[0],
				countBytes[1],
				countBytes[0],
				0,
				0
			};

			Crc16 crc = Crc16.Calculate(frame, 6);
			frame[6] = crc.High;
			frame[7] = crc.Low;
			return frame;
		}
	}
}
