/*
 * Event data for ICommunicator.ErrorEvent, carrying only the error text.
 */
namespace PrineFen.Interfaces.Communicators
{
    using System;

    public class CommunicatorErrorEventArgs : System.EventArgs
    {
        public CommunicatorErrorEventArgs(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public String ErrorMessage { get; }
    }
}
