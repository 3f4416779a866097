/*
 * Event data for ICommunicator.ConnectionChanged, holding one flag: true once a connection is
 * established, false once it is lost.
 */
namespace PrineFen.Interfaces.Communicators
{
    using PrineFen.Interfaces.Configurations;
    using System;

    /// <summary>
    /// Аргументы события подключения коммуникатора
    /// </summary>
    public class CommunicatorConnectionChangedEventArgs : System.EventArgs
    {
        public CommunicatorConnectionChangedEventArgs(bool isConnected)
        {
            IsConnected = isConnected;
        }

        public bool IsConnected { get; }
    }
}
