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

		public override bool IsResponseError(byte[] response)
		{
			return response.Length > 1 && ((response[1] >> 7) & 1) == 1;
		}

		byte[] ICommunicatorRequest.Data
		{
			get { return base.Data; }
		}
	}
}
