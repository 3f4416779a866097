/*
 * Wraps a built request frame together with its expected success and error reply sizes, and
 * recognises error replies by the function-code byte.
 */
using PrineFen.Communicators.CommunicatorBase;
using PrineFen.PortControllers;

namespace PrineFen.Communicators.ModbusCommon
{
	public class ModbusRtuRequest : PortControllerRequestBase, ICommunicatorRequest
	{
		public ModbusRtuRequest(byte[] data, int successResponseSize, int errorResponseSize, bool isTestRequest = false)
			: base(data, successResponseSize, errorResponseSize)
		{
			IsTestRequest = isTestRequest;
		}

		public bool IsTestRequest { get; }

		/// <summary>
		/// Индекс кода функции в ответе (1 - RTU, 7 - после заголовка MBAP).
		/// </summary>
		public int FunctionCodeIndex { get; init; } = 1;

		/// <summary>
		/// A reply is an error when bit 7 of its function-code byte is set, e.g. 0x83; a reply too
		/// short to contain that byte is not treated as an error.
		/// </summary>
		public override bool IsResponseError(byte[] response)
		{
			return response.Length > FunctionCodeIndex && ((response[FunctionCodeIndex] >> 7) & 1) == 1;
		}

		byte[] ICommunicatorRequest.Data
		{
			get { return base.Data; }
		}
	}
}
