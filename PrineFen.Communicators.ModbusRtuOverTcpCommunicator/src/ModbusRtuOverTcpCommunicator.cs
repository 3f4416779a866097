/*
 * Drives one Modbus RTU module over a TCP socket, as a subclass of CommunicatorBase. The base
 * class builds requests through GetReadRequest and GetWriteRequest, sends them through
 * ExecuteSimpleRequest, and checks the raw replies with ParseResponseData. All traffic goes
 * through the one TcpPortController, which also holds the IP address and port. DoConnection must
 * succeed before DoTestConnection, which throws unless the controller is connected. Writes of odd
 * length are first padded with a byte read back from the module.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using PrineFen.Communicators.CommunicatorBase;
using PrineFen.Communicators.ModbusCommon;
using PrineFen.Communicators.ModbusRtuOverTcpCommunicator.Properties;
using PrineFen.PortControllers;
using NLog;

namespace PrineFen.Communicators.ModbusRtuOverTcpCommunicator
{
    /// <summary>
    /// Коммуникатор, работающий с подключением к локальной сети по Tcp/Ip.
    /// </summary>
    public sealed class ModbusRtuOverTcpCommunicator : CommunicatorBase.CommunicatorBase
    {
        #region Поля, свойства, конструкторы

        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        public ModbusRtuOverTcpCommunicator()
        {
            // Starts on localhost port 502. The IpAddress and IpPort setters later repoint this
            // controller, and the timeouts come from the application settings.
            PortController = new TcpPortController("127.0.0.1", 502,
                Settings.Default.TcpWriteTimeout, Settings.Default.TcpReadTimeout);
            MaxReadWriteByteLength = 256;
        }

        /// <summary>
        /// Максимальное число байт для чтения за один запрос.
        /// </summary>
        public override int MaxReadWriteByteLength { get; set; }

        /// <summary>
        /// Контроллер порта.
        /// </summary>
        public TcpPortController PortController { get; set; }

        public byte ModuleAddress { get; set; }

        /// <summary>
        /// Ip-адрес.
        /// </summary>
        public string IpAddress
        {
            // Both properties read and write the current PortController, so assigning a new
            // controller changes what they return.
            get { return PortController.IpAddress; }
            set { PortController.IpAddress = value; }
        }

        /// <summary>
        /// Порт Ip.
        /// </summary>
        public int IpPort
        {
            get { return PortController.IpPort; }
            set { PortController.IpPort = value; }
        }

        public override string Name
        {
            get { return typeof (ModbusRtuOverTcpCommunicator).Name; }
        }

        #endregion


        #region Методы

        [Localizable(true)]
        protected override void DoConnection()
        {
            logger.Debug(Resources.ComPortOpening);
            // The connection result is not returned; it is checked afterwards through IsConnected,
            // and a failure becomes an exception.
            PortController.InitOrReconnect();

            if (!PortController.IsConnected)
                throw new InvalidOperationException(Resources.ErrorWhenConnectingToComPort);
            logger.Info(string.Format("{0} {1}. ", Resources.ConnectedTo, ModuleAddress));
        }

        protected override void DoDisconnection()
        {
            // Close is called only on an open controller, so disconnecting twice does nothing.
            if (PortController.IsConnected)
                PortController.Close();
        }

        [Localizable(true)]
        protected override void DoTestConnection()
        {
            if (!PortController.IsConnected)
                throw new InvalidOperationException(Resources.TestModuleConnectionError +
                    ". Тестовый запрос к модулю может быть послан только при ICommunicator.IsConnected=true.");

            // The test frame is addressed to ModuleAddress and sent through the base class's
            // repeat logic. Only the final result is checked.
            var testRequestResult = ExecuteRequestWithRepeat(
                ModbusRtuRequests.GetTestConnectionRequest(ModuleAddress));

            if (!testRequestResult.IsSuccess)
                throw new InvalidOperationException(Resources.TestModuleConnectionError +
                    ". Модуль не отвечает на тестовый запрос.");
        }

        [Localizable(true)]
        protected override void ParseResponseData(byte[] response, byte[] request, ParseResult requestResult)
        {
            // Every error path sets the state to a repeat-required error rather than throwing, so
            // callers can retry.
            if (response == null || request == null)
            {
                requestResult.ErrorMessage = Resources.RequestOrResponseIsEmpty;
                requestResult.State = ParseResult.EParseResultState.IsErrorAndRequiredRepeat;
                return;
            }

            // The minimum length is five bytes: address, function and byte-count header bytes plus
            // the two trailing check bytes of an RTU frame.
            if (response.Length < 5)
            {
                requestResult.ErrorMessage = Resources.ResponseLengthError;
                requestResult.State = ParseResult.EParseResultState.IsErrorAndRequiredRepeat;
                return;
            }

            // A matching function byte means a normal reply. Any other function byte is treated as
            // an error reply, whose third byte is the error code.
            if (request[1] == response[1])
            {
                try
                {
                    // 3 - Read Holding Registers Return.
                    if (response[1] == (byte) EModbusFunctionCode.ReadHoldingRegisters)
                    {
                        // The data length leaves out the three header bytes and the two trailing
                        // bytes. For example, a 9-byte reply gives 4 data bytes, ordered
                        // response[4], response[3], response[6], response[5]. If the data length
                        // is odd, i + 1 runs past the array, and the catch below turns that into a
                        // repeat-required state.
                        requestResult.ReadData = new byte[response.Length - 5];
                        for (int i = 0; i < requestResult.ReadData.Length; i += 2)
                        {
                            // меняем младший и старший байты местами
                            requestResult.ReadData[i] = response[i + 4];
                            requestResult.ReadData[i + 1] = response[i + 3];
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex.Message);
                    requestResult.State = ParseResult.EParseResultState.IsErrorAndRequiredRepeat;
                    return;
                }
                // Function codes other than read holding registers succeed without setting
                // ReadData.
                requestResult.State = ParseResult.EParseResultState.IsSuccess;
                return;
            }

            requestResult.ErrorMessage = GetErrorMessageByResponse(request, response);
            requestResult.State = ParseResult.EParseResultState.IsErrorAndRequiredRepeat;
        }

        protected override byte[] ExecuteSimpleRequest(ICommunicatorRequest request)
        {
            var modbusRequest = request as ModbusRtuRequest;
            // Requests of any other type produce null instead of being sent.
            return modbusRequest == null ? null : PortController.ExecuteCommand(modbusRequest);
        }

        protected override ICommunicatorRequest GetReadRequest(int address, int size)
        {
            return ModbusRtuRequests.GetReadRequest(ModuleAddress, address, size);
        }

        protected override ICommunicatorRequest GetWriteRequest(int address, byte[] writeData, bool isCommand)
        {
            // Command writes are sent exactly as given. Other writes are padded to an even length
            // by GetMissingByteWriteData.
            return ModbusRtuRequests.GetWriteRequest(ModuleAddress, address,
                isCommand ? writeData : GetMissingByteWriteData(address, writeData), isCommand);
        }

        /// <summary>
        /// Дополняет writeData одним байтом, если его длина нечётна.
        /// </summary>
        private byte[] GetMissingByteWriteData(int address, byte[] sourceWriteData)
        {
            // An even length, including zero, is returned unchanged.
            if ((sourceWriteData.Length % 2) <= 0)
                return sourceWriteData;

            // This is the address of the last byte being written. For example, address 10 with 3
            // bytes reads address 12.
            int addressOfMissingByte = address + sourceWriteData.Length - 1;
            var readMissingByteRequest = (ModbusRtuRequest) GetReadRequest(addressOfMissingByte, 1);
            // This read is sent once, without the base class's repeat logic.
            byte[] byteFromModule = PortController.ExecuteCommand(readMissingByteRequest);
            var requestResult = new ParseResult();
            // The request frame is passed as the request, so its function byte is compared with
            // the reply's.
            ParseResponseData(byteFromModule, readMissingByteRequest.Data, requestResult);

            // If the read fails or returns fewer than two bytes, the original odd-length data is
            // sent as it is.
            if (!requestResult.IsSuccess || requestResult.ReadData == null || requestResult.ReadData.Length <= 1)
                return sourceWriteData;

            var newWriteData = new byte[sourceWriteData.Length + 1];
            Array.Copy(sourceWriteData, newWriteData, sourceWriteData.Length);
            // After the byte swap in ParseResponseData, ReadData[1] holds response[3], the first
            // data byte of the reply.
            newWriteData[newWriteData.Length - 1] = requestResult.ReadData[1];
            return newWriteData;
        }

        [Localizable(true)]
        private static string GetErrorMessageByResponse(IList<byte> request, IList<byte> response)
        {
            // The message names the operation from the request's function byte, then adds the
            // reply's error code and the module address taken from request[0].
            var sb = new StringBuilder();
            sb.Append(Resources.ErrorMessageWhenRequesting);
            switch (request[1])
            {
                case (byte)EModbusFunctionCode.ReadHoldingRegisters:
                    sb.Append(Resources.ErrorMessageReading);
                    break;
                case (byte)EModbusFunctionCode.WriteSingleRegisters:
                    sb.Append(Resources.ErrorMessageCommand);
                    break;
                case (byte)EModbusFunctionCode.TestConnection:
                    sb.Append(Resources.ErrorMessageConnectionTest);
                    break;
                case (byte)EModbusFunctionCode.WriteMultipleRegisters:
                    sb.Append(Resources.ErrorMessageWriting);
                    break;
                default:
                    sb.Append(Resources.ErrorMessageUnknownCommand);
                    break;
            }
            sb.Append(Resources.ErrorMessageAccured);
            sb.Append(GetMessageByErrorCode(response[2]));
            sb.Append(string.Format("{0} {1}.", Resources.ModuleAddress, request[0]));
            return sb.ToString();
        }

        /// <summary>
        /// Codes not listed here give "(UNKNOWN)".
        /// </summary>
        private static string GetMessageByErrorCode(byte errorCode)
        {
            switch (errorCode)
            {
                case 1:
                    return "ILLEGAL FUNCTION. ";
                case 2:
                    return "ILLEGAL DATA ADDRESS. ";
                case 3:
                    return "ILLEGAL DATA VALUE. ";
                case 7:
                    return "NEGATIVE ACKNOWLEDGE. ";
                case 9:
                    return "ILLEGAL SIZE COMMAND. ";
                default:
                    return "(UNKNOWN). ";
            }
        }

        #endregion
    }
}
