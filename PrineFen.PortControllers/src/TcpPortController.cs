/*
 * Exchanges fixed-length request and reply messages with a device over an IPv4 TCP socket.
 * InitOrReconnect closes any previous socket, then connects a new one on a background thread
 * limited to the connect timeout. ExecuteCommand sends the request and reads until the success or
 * error length is reached, returning null on failure or early close. Close and Dispose go through
 * CloseSocket.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using NLog;

namespace PrineFen.PortControllers
{
	public class TcpPortController : IPortController 
	{
        private readonly int _portReadTimeOut;
        private readonly int _portWriteTimeOut;
		private readonly int _portConnectTimeOut;
		private bool _isDisposed;
		private readonly Logger logger = LogManager.GetCurrentClassLogger();
		private Socket _socket;

		public TcpPortController(string ipAddress, int ipPort, int portWriteTimeOut, int? portReadTimeOut = null)
        {
            _isDisposed = false;
            IpAddress = ipAddress;
            IpPort = ipPort;
            _portWriteTimeOut = portWriteTimeOut;
            // Without an explicit value, reads wait up to 5000 ms; connecting is limited to 4000
            // ms.
            _portReadTimeOut = portReadTimeOut ?? 5000;
			_portConnectTimeOut = 4000;
		}

        public string IpAddress { get; set; }

        public int IpPort { get; set; }

		public int RequestTimeOut { get; set; }

		public bool IsConnected
		{
			get
			{
				if (_socket == null)
					return false;

				var isConnected = false;
				try
				{
					// Connected reflects the socket state as of its last operation, so a dropped
					// peer may show only after a send or receive fails.
					isConnected = _socket.Connected;
				}
				catch (Exception ex)
				{
					logger.Error(ex);
				}

				return isConnected;
			}
		}

		public void InitOrReconnect()
		{
			CloseSocket();

			// The address is parsed before the try block, so a malformed IpAddress throws to the
			// caller after the old socket has already been closed.
			var ipPoint = new IPEndPoint(IPAddress.Parse(IpAddress), IpPort);

		    _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
		    {
		        SendTimeout = _portWriteTimeOut,
		        ReceiveTimeout = _portReadTimeOut
		    };

		    try
			{
				var thread = new Thread(() =>
				{
					try
					{
						_socket.Connect(ipPoint);
					}
					catch
					{
						// ignored
					}
				})
				{ IsBackground = true };

				thread.Start();

				// Returning here means the connect attempt ended; connect errors are ignored
				// inside the thread, so callers check IsConnected.
				if (thread.Join(_portConnectTimeOut))
					return;

				//try abort if time-out
				try
				{
					thread.Abort();
				}
				catch
				{
				    // ignored
				}
			}
			catch (Exception ex)
			{
				logger.Error(ex);
			}
		}

        /// <returns>null if socket io error</returns>
        public byte[] ExecuteCommand(PortControllerRequestBase requestCommand)
        {
	        byte[] resultBytes = null;

			if (IsConnected)
            {
                if (RequestTimeOut > 0)
                {
					Thread.Sleep(RequestTimeOut);

					logger.Trace($"request timeout {RequestTimeOut} ms.");
				}

				var sendBytes = requestCommand.Data;

				resultBytes = new byte[requestCommand.SuccessResponseSize];

				logger.Trace("Request: " + BitConverter.ToString(sendBytes));
				logger.Trace($"Expected: {requestCommand.SuccessResponseSize} bytes");

				try
				{
					// A send failure closes the socket and returns null, so InitOrReconnect is
					// needed before the next command.
					logger.Trace($"Sent {_socket.Send(sendBytes)} bytes");
				}
				catch
				{
					CloseSocket();
					return null;
				}

				Thread.Sleep(20);

				try
				{
					int received;
					var progress = 0;
					do
					{
						logger.Trace($"Available bytes is socket: {_socket.Available}");

						// Each Receive blocks until data arrives or ReceiveTimeout expires; a
						// timeout throws and is reported as null by the catch below. Receive
						// returns 0 when the peer closes the connection, which ends the loop.
						received = _socket.Receive(resultBytes, progress,
							resultBytes.Length - progress, SocketFlags.None);
						progress += received;

						logger.Trace($"Received {received} bytes");
						logger.Trace("Response: " + BitConverter.ToString(resultBytes));

						if (progress >= resultBytes.Length)
						{
							logger.Trace($"Message accepted in full");
							break; //full message is accepted
						}

						// Only checked on an incomplete buffer; if the error test matches, the
						// buffer is cut to ErrorResponseSize bytes and reading continues until
						// that many have arrived.
						if (requestCommand.IsResponseError(resultBytes))
						{
							//error request
							var errorDevCode = new byte[requestCommand.ErrorResponseSize];
							Array.Copy(resultBytes, errorDevCode, errorDevCode.Length);

							resultBytes = errorDevCode;

							logger.Trace($"Failed response: {BitConverter.ToString(errorDevCode)}");

							if (progress >= resultBytes.Length)
								break; //error message is accepted
						}
					} while (received > 0);

					// Example: expecting 6 bytes, the peer sends 4 and closes; Receive returns 0,
					// progress is 4, and the result is null.
					if (progress < resultBytes.Length)
						resultBytes = null; //connection closed before the full message
				}
				catch (Exception ex)
				{
					logger.Error(ex);
					resultBytes = null;
				}
			}

            return resultBytes;
        }

        public void Close()
        {
            CloseSocket();
        }

        public void Dispose()
        {
            // Logs before the disposed check, so repeated calls still write this trace line but do
            // nothing else.
            logger.Trace("Disposing 'TcpPortController' .....");

            if (_isDisposed) return;

            try
            {
                CloseSocket();
            }
			catch (Exception ex)
			{
				logger.Error(ex);
			}
			finally
            {
                _isDisposed = true;
                GC.SuppressFinalize(this);

                logger.Trace("'TcpPortController' is disposed.");
            }
        }

        private void CloseSocket()
        {
            logger.Trace("Closing socket .....");

	        if (_socket == null) return;

			try
            {
                // Shutdown and Close run only while the socket reports connected; Dispose below
                // runs in every case, in its own try so errors in the first step do not skip it.
                if (IsConnected)
                {
                    _socket.Shutdown(SocketShutdown.Both);
                    logger.Trace("Socket is shutdown.");

                    _socket.Close();
                    logger.Trace("Socket is closed.");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            try
            {
                logger.Trace("Socket disposing ....");

                _socket.Dispose();
                logger.Trace("Socket is disposed.");
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
	}
}
