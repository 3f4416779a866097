/*
 * Carries the bytes to send plus the expected success and error reply lengths; controllers read
 * into a success-sized buffer and call IsResponseError to switch to the error length.
 */
namespace PrineFen.PortControllers
{
	public abstract class PortControllerRequestBase
	{
		public abstract bool IsResponseError(byte[] response);

		public byte[] Data { get; }

		public int SuccessResponseSize { get; }

		public int ErrorResponseSize { get; }

		protected PortControllerRequestBase(byte[] data, int successResponseSize, int errorResponseSize)
		{
			Data = data;
			SuccessResponseSize = successResponseSize;
			ErrorResponseSize = errorResponseSize;
		}
	}
}
