/*
 * Sends request bytes over a serial port, reads back a fixed-length reply, and lists serial
 * devices found through WMI and the registry. InitOrReconnect must run first: it closes any
 * previous port, builds a new SerialPort from PortName and PortSpeed, and opens it on a background
 * thread with a time limit. ExecuteCommand then drains stale input, writes the request and reads
 * until the success or error length is reached, returning null on any I/O failure. Close and
 * Dispose share CloseComPort, which swallows errors.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Text;
using System.Threading;

using Microsoft.Win32;

using NLog;

using PrineFen.CommonLibrary;

namespace PrineFen.PortControllers
{
    public class SerialPortController : IPortController
    {
	    /// <summary>
	    /// Null means the read timeout is derived from the baud rate when the port is opened.
	    /// </summary>
	    private readonly int? _portReadTimeOut;
	    private readonly int _portWriteTimeOut;
	    private SerialPort _comPort;
        private bool _isDisposed;
		private readonly Logger logger = LogManager.GetCurrentClassLogger();

		public SerialPortController(string portName, int portSpeed, int portWriteTimeOut, int? portReadTimeOut = null)
        {
            _isDisposed = false;

            PortName = portName;
            PortSpeed = portSpeed;
            _portReadTimeOut = portReadTimeOut;
            _portWriteTimeOut = portWriteTimeOut;
        }
        public string PortName { get; set; }

        public int PortSpeed { get; set; }

		public int RequestTimeOut { get; set; }

		public bool IsConnected
        {
            get
            {
                if (_comPort == null)
                    return false;

                var isConnected = false;
                try
                {
                    isConnected = _comPort.IsOpen;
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
            // Releases the previous port object first, so each call starts from a fresh
            // SerialPort.
            CloseComPort();

            _comPort = new SerialPort
            {
                Handshake = Handshake.None,
                WriteTimeout = _portWriteTimeOut,
                ReadTimeout = _portReadTimeOut ?? 1 + (int)Math.Ceiling(120000.0 / PortSpeed),
                PortName = PortName,
                BaudRate = PortSpeed,
                WriteBufferSize = 1024
            };

            try
            {
                // Open runs on a separate thread so a port that hangs while opening cannot block
                // the caller beyond the join limit; failures are only logged, and callers learn
                // the outcome from IsConnected.
                var thread = new Thread(() =>
                {
                    try
                    {
                        _comPort.Open();
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex);
                    }
                }) { IsBackground = true };

                thread.Start();
                // Waits up to 10 seconds; returning here says only that the thread finished, not
                // that Open succeeded.
                if (thread.Join(10000))
                    return;

                //try abort if time-out
                try
                {
                    thread.Abort();
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <returns>null if com-port io error</returns>
        public byte[] ExecuteCommand(PortControllerRequestBase requestCommand)
        {
            // Returns null without writing when the port is not open.
            if (!IsConnected)
                return null;

			// Discards bytes left from an earlier exchange so they are not taken as the start of
			// this reply.
			if (_comPort.BytesToRead != 0)
				_comPort.ReadExisting();

			if (RequestTimeOut > 0)
				Thread.Sleep(RequestTimeOut);

			var sendBytes = requestCommand.Data;
			var resultBytes = new byte[requestCommand.SuccessResponseSize];

			try
            {
                _comPort.Write(sendBytes, 0, sendBytes.Length);
            }
            catch
            {
                // A failed write closes and disposes the port and returns null; InitOrReconnect is
                // needed before the port can be used again.
                CloseComPort();
                return null;
            }

            var sb = new StringBuilder(); 

            foreach (var b in sendBytes)
            {
                sb.Append(" " + b);
            }
            logger.Debug("Request:" + sb);

            var progress = 0;
            try
            {
                while (true)
                {
					var bytesToRead = _comPort.BytesToRead;

					// Asking for one byte when none is buffered makes Read block until data
					// arrives or ReadTimeout expires; a timeout throws, and the catch below
					// returns null.
					if (bytesToRead <= 0)
                        bytesToRead = 1;// до 300 мсек может не быть ответа

                    logger.Debug("Кол-во байт к прочтению: " + bytesToRead);

                    // Example: expecting 8 bytes with 5 already read and 6 available, only 3 are
                    // requested.
                    if (bytesToRead + progress > resultBytes.Length)
						bytesToRead = resultBytes.Length - progress; // extra bytes are dropped before the next request

                    progress += _comPort.Read(resultBytes, progress, bytesToRead);

                    logger.Debug("Байт прочитано: " + progress);

                    sb.Clear();
                    foreach (var b in resultBytes)
                    {
                        sb.Append(" " + b);
                    }
                    logger.Debug("Ответ: " + sb);

                    if (progress >= resultBytes.Length)
                        break;

                    // Checked only while the success buffer is still incomplete, on the bytes
                    // received so far; positions not yet read are still zero.
                    if (requestCommand.IsResponseError(resultBytes))
                    {
                        //error request
                        var errorDevCode = new byte[requestCommand.ErrorResponseSize];
                        // Keeps the first ErrorResponseSize bytes; later iterations read into this
                        // buffer until it fills.
                        Array.Copy(resultBytes, errorDevCode, errorDevCode.Length);

                        resultBytes = errorDevCode;
                        foreach (var b in resultBytes)
                        {
                            sb.Append(" " + b);
                        }

                        logger.Debug("Error response: " + sb);

                        if (progress >= resultBytes.Length)
                            break; //error message is accepted
                    }
                }

                logger.Debug("Ожидаемое количество байт принято");
            }
            catch (Exception ex)
            {
                logger.Debug(ex);
                // Read timeouts and port errors end up here, so a partial reply is reported as
                // null.
                resultBytes = null;
            }
            return resultBytes;
        }

        public void Close()
        {
            CloseComPort();
        }

        public void Dispose()
        {
            if (_isDisposed) return;

			try
			{
				CloseComPort();
			}
			catch { }
			finally
			{
				_isDisposed = true;
				GC.SuppressFinalize(this);
			}
        }

        /// <summary>
        /// Does not clear _comPort, so the field keeps the disposed object until the next
        /// InitOrReconnect replaces it.
        /// </summary>
        private void CloseComPort()
        {
            if (_comPort == null) return;

            try
            {
                // Close and Dispose are in separate try blocks so a failure while closing still
                // lets Dispose run; all exceptions are swallowed.
                if ( _comPort.IsOpen )
                    _comPort.Close();
            }
            catch { }
            try
            {
                _comPort.Dispose();
            }
            catch { }

        }

        /// <summary>
        /// Builds the list from Plug and Play devices in the serial ports class, pairing each port
        /// name from the registry with the device caption.
        /// </summary>
        public static List<ComPortInfo> GetFilteredComPort()
        {
            var comportsNames = new List<ComPortInfo>();
            // Тут мы по WMI будем искать во всем списке устройств записи, у которых описания устройства содержит COM,
            // и будем проверять наличие COM порта в реестре
            using (var searcher = new ManagementClass("Win32_PnPEntity"))
            {
                // Смотрим все устройства
                foreach (ManagementObject device in searcher.GetInstances())
                {
                    // Мы выбираем устройства, предоставляющие последовательный интерфейс (класс GUID {4D36E978-E325-11CE-BFC1-08002BE10318}
                    // Можно это смотреть в перечислении Ports (Порты), находящемся в диспетчере устройств (devmgmt.msc).
                    // Это раздел "Ports (COM &. LPT)" в классическом представлении диспетчера устройств,
                    // раздел HKEY_LOCAL_MACHINE\System\CurrentControlSet\Control\Class\{4D36E978-E325-11CE-BFC1-08002BE10318}
                    // в редакторе реестра regedit или в Windows 2000 - "Совместные платы ввода-вывода"
                    var guid = device.GetPropertyValue("ClassGuid");
                    if ((guid == null) || (guid.ToString().ToUpper() != "{4D36E978-E325-11CE-BFC1-08002BE10318}"))
                        continue; // Если это не последовательный интерфейс - пропускаем устройство

                    var desc = device.GetPropertyValue("Caption").ToString();  // Запоминаем описание порта
                    var mDevId = device.GetPropertyValue("PnpDeviceID").ToString();  // Это длинный ID устройства, выглядит так
                    // USB\VID_0557&PID_2008&MI_00\6&25236C28&0&0000 - есть VID (Vendor_ID) и PID (Product_ID) устройства. 
                    var mRegPath = "HKEY_LOCAL_MACHINE\\System\\CurrentControlSet\\Enum\\"
                        + mDevId + "\\Device Parameters"; // Путь к параметрам устройства, где будем искать имя порта
                    // Может быть и не в Device Parameters, а может и вообще не быть, проверяем!!!
                    string devParam = Registry.GetValue(mRegPath, "PortName", "")?.ToString() ?? "";

                    // Example: caption "USB Serial Port (COM3)" becomes "USB Serial Port"; a match
                    // at position 0 is not cut because ind must be positive.
                    var ind = desc.IndexOf(" (COM", StringComparison.Ordinal); // Отсекаем от имени порта хвост
                    if (ind > 0) desc = desc.Substring(0, ind); // " (COM1)", в полном имени порта он не нужен.

                    // Names containing lpt in any case are excluded; a missing registry value
                    // leaves Name empty, and the device is still listed.
                    if (!devParam.ToLowerInvariant().Contains("lpt"))
                        comportsNames.Add(new ComPortInfo(devParam, desc));
                }
            }

            return comportsNames.OrderByNatural("Name").ToList();
        }

        
    }
}
