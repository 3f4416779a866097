using System;

namespace PrineFen.PortControllers
{
    public interface IPortController : IDisposable
    {
		/// <summary>
		/// Таймаут отправки запроса (мс.).
		/// 0 - таймаут не используется.
		/// </summary>
		int RequestTimeOut { get; set; }

		bool IsConnected { get; }
        void InitOrReconnect();
        byte[] ExecuteCommand(PortControllerRequestBase requestCommand);
        void Close();
    }
}
