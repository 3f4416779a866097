/*
 * Carries one exchange with the device, raised through ICommunicator.CommunicationStateEvent: the
 * request and response arrays as passed, not copied, whether it succeeded, and whether it was a
 * test request.
 */
namespace PrineFen.Interfaces.Communicators
{
    using System;

    public class CommunicationStateEventArgs : EventArgs
    {
        public CommunicationStateEventArgs(byte[] request, byte[] response, bool isSuccess, bool isTestRequest)
        {
            this.Request = request;
            this.Response = response;
            this.IsSuccess = isSuccess;
            this.IsTestRequest = isTestRequest;
        }

        public byte[] Request { get; }

        public byte[] Response { get; }

        public bool IsSuccess { get; }

        public bool IsTestRequest { get; }
    }
}
