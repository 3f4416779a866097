/*
 * Event data for ICommunicator.StateMessageChanged, carrying the communicator's new short status
 * text.
 */
namespace PrineFen.Interfaces.Communicators
{
    using System;

    public class CommunicatorStateChangedEventArgs : System.EventArgs
    {
        public CommunicatorStateChangedEventArgs(string stateMessage)
        {
            this.StateMessage = stateMessage;
        }

        public string StateMessage { get; }
    }
}
