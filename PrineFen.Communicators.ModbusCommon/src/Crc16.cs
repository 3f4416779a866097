namespace PrineFen.Communicators.ModbusCommon
{
	/// <summary>
	/// CRC-16/MODBUS (начальное значение 0xFFFF, полином 0xA001).
	/// High - первый байт CRC в кадре (младший байт CRC), Low - второй (старший байт CRC).
	/// </summary>
	public struct Crc16
	{
		public byte High { get; private set; }

		public byte Low { get; private set; }

		public static Crc16 Calculate(byte[] frame, int count)
		{
			ushort crc = 0xFFFF;
			for (int i = 0; i < count; i++)
			{
				crc ^= frame[i];
				for (int bit = 0; bit < 8; bit++)
					crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
			}

			return new Crc16 { High = (byte)(crc & 0xFF), Low = (byte)(crc >> 8) };
		}
	}
}
