using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using NLog;
using PrineFen.Communicators.CommunicatorBase;
using PrineFen.Communicators.ModbusCommon;
using PrineFen.PortControllers;
using PrineFen.Communicators.ModbusRTUCommunicator.Properties;
using PrineFen.Interfaces.Communicators;

namespace PrineFen.Communicators.ModbusRTUCommunicator
{
    /// <summary>
    /// Реализует общение с контроллером по Modbus RTU.
    /// </summary>
    public class ModbusRtuCommunicator : CommunicatorBase.CommunicatorBase
    {
        /// <summary>Создает контроллер по умолчанию.</summary>
        public ModbusRtuCommunicator()
        {
            PortController = new SerialPortController("COM1", 19200, 500, 500);
            MaxReadWriteByteLength = 256;
        }

        /// <summary>Максимальное суммарное количество запрашиваемых и передаваемых байт.</summary>
        public sealed override int MaxReadWriteByteLength { get; set; }

        /// <summary> Возвращает или задает параметры порта Com. </summary>
        public SerialPortController PortController { get; set; }

        /// <summary> Возвращает или задает адрес модуля в сети. </summary>
        public byte ModuleAddress { get; set; }

        /// <summary>Возвращает или задает имя порта Com.</summary>
        public string ComPortName
        {
            get => PortController.PortName;
            set => PortController.PortName = value;
        }

        /// <summary>Возвращает или задает скорость порта Com.</summary>
        public int ComPortSpeed
        {
            get => PortController.PortSpeed;
            set => PortController.PortSpeed = value;
        }

        #region ICommunicatorBased implementation

        /// <summary>Возвращает имя контроллера.</summary>
        public override string Name => "ModbusRtuCommunicator";
        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>Выполняет соединение с контроллером.</summary>
        [System.ComponentModel.Localizable(true)]
        protected override void DoConnection()
        {
            logger.Debug(Resources.ComPortOpening);
            PortController.InitOrReconnect();
            if (!PortController.IsConnected) throw new InvalidOperationException(Resources.ErrorWhenConnectingToComPort);

            logger.Debug(Resources.TestModuleConnection);
            var request = ModbusRtuRequests.GetTestConnectionRequest(ModuleAddress);
            if (!ExecuteRequestWithRepeat(request).IsSuccess)
                throw new InvalidOperationException(Resources.TestModuleConnectionError);

            logger.Info($"{Resources.ConnectedTo} {ModuleAddress}. ");
        }

        /// <summary>Выполняет разрыв соединения с контроллером.</summary>
        protected override void DoDisconnection()
        {
            if (!PortController.IsConnected) return;
            PortController.Close();
        }

        /// <summary>Выполняет тестирование соединения с контроллером.</summary>
        [System.ComponentModel.Localizable(true)]
        protected override void DoTestConnection()
        {
            if (!PortController.IsConnected) throw new InvalidOperationException(Resources.TestModuleConnectionError + ". " + Resources.TestConnectionError);

            var request = ModbusRtuRequests.GetTestConnectionRequest(ModuleAddress);
            if (!ExecuteRequestWithRepeat(request).IsSuccess)
                throw new InvalidOperationException(Resources.TestModuleConnectionError + ". " + Resources.TestConnectionRepeatError);
        }

        /// <summary>Выполняет обработку полученного ответа и записывает результаты в запрос.</summary>
        /// <param name="response">Полученный ответ.</param>
        /// <param name="request">Посланный запрос.</param>
        /// <param name="requestResult">Результат обработки запроса.</param>
        [System.ComponentModel.Localizable(true)]
        protected override void ParseResponseData(byte[] response, byte[] request, ParseResult requestResult)
        {
            if (response == null || request == null)
            {
                requestResult.ErrorMessage = Resources.RequestOrResponseIsEmpty;
                requestResult.State = ParseResult.EParseResultState.IsErrorAndRequiredRepeat;
            }
            else if (response.Length < 5)
            {
                requestResult.ErrorMessage = Resources.ResponseLengthError;
                requestResult.State = ParseResult.EParseResultState.IsErrorAndRequiredRepeat;
            }
            else if (request[1] == response[1]) //команда в ответе совпадает с командой в запросе - значит ответ правильный
            {
                try
                {
                    if (response[1] == (byte) EModbusFunctionCode.ReadHoldingRegisters)
                    {
                        // В массиве response хранятся байты пакета: 3(Code) + 1(перем длина для чтения) + ... + 2(CRC)
                        // Нужно получить длину переменного участка (вычесть 2 байта код и CRC)
                        requestResult.ReadData = new Byte[response.Length - 1 - 2 - 2];
                        for (int i = 0; i < requestResult.ReadData.Length; i+=2)
                        {
                            // Перестановка байт, т.к. в modbus они в перевернутом порядке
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
                requestResult.State = ParseResult.EParseResultState.IsSuccess;
            }
            else //обработка исключительных ситуаций
            {
                requestResult.ErrorMessage = GetErrorMessageByResponse(request, response);
                requestResult.State = ParseResult.EParseResultState.IsErrorAndRequiredRepeat;
            }
        }

        /// <summary>
        /// Выполняет простой запрос к контроллеру.
        /// </summary>
        /// <param name="request">Запрос к контроллеру.</param>
        protected override byte[] ExecuteSimpleRequest(ICommunicatorRequest request)
        {
            var modbusRequest = request as ModbusRtuRequest;
            return modbusRequest == null ? null : PortController.ExecuteCommand(modbusRequest);
        }

        /// <summary>Создает запрос чтения.</summary>
        /// <param name="address">Начальный адрес.</param>
        /// <param name="size">Количество байт для чтения.</param>
        protected override ICommunicatorRequest GetReadRequest(int address, int size)
        {
            return ModbusRtuRequests.GetReadRequest(ModuleAddress, address, size);
        }

        /// <summary>Создает запрос записи.</summary>
        /// <param name="address">Начальный адрес.</param>
        /// <param name="writeData">Данные, отправляемые для записи.</param>
        /// <param name="isCommand">Является ли данная запись командой.</param>
        protected override ICommunicatorRequest GetWriteRequest(int address, byte[] writeData, bool isCommand)
        {
            return ModbusRtuRequests.GetWriteRequest(ModuleAddress, address,
                                                     isCommand ? writeData : GetMissingByteWriteData(address, writeData),
                                                     isCommand);
        }

        /// <summary>
        /// Выполняет операцию записи нечетного байта. Дочитывает до четного для записи.
        /// </summary>
        private byte[] GetMissingByteWriteData(int address, byte[] sourceWriteData)
        {
            var writeData = sourceWriteData;
            if (sourceWriteData.Length % 2 == 0) return writeData;

            var readRequest = (ModbusRtuRequest)GetReadRequest(address + sourceWriteData.Length - 1, 1);
            var readResponse = PortController.ExecuteCommand(readRequest);
            var readResult = new ParseResult();
            ParseResponseData(readResponse, readRequest.Data, readResult);

            if (readResult.IsSuccess && readResult.ReadData != null && readResult.ReadData.Length > 1)
            {
                writeData = new byte[sourceWriteData.Length + 1];
                Array.Copy(sourceWriteData, writeData, sourceWriteData.Length);
                writeData[writeData.Length-1] = readResult.ReadData[1];
            }

            return writeData;
        }

        /// <summary>Возвращает строку с описанием ошибки по кодам запроса и ответа.</summary>
        [System.ComponentModel.Localizable(true)]
        private static string GetErrorMessageByResponse(IList<byte> request, IList<byte> response)
        {
            var errorMessageBuilder = new System.Text.StringBuilder();
            errorMessageBuilder.Append(Resources.ErrorMessageWhenRequesting);
            switch (request[1])
            {
                case (byte)EModbusFunctionCode.ReadHoldingRegisters:
                    errorMessageBuilder.Append(Resources.ErrorMessageReading);
                    break;
                case (byte)EModbusFunctionCode.WriteSingleRegisters:
                    errorMessageBuilder.Append(Resources.ErrorMessageCommand);
                    break;
                case (byte)EModbusFunctionCode.TestConnection:
                    errorMessageBuilder.Append(Resources.ErrorMessageConnectionTest);
                    break;
                case (byte)EModbusFunctionCode.WriteMultipleRegisters:
                    errorMessageBuilder.Append(Resources.ErrorMessageWriting);
                    break;
                default:
                    errorMessageBuilder.Append(Resources.ErrorMessageUnknownCommand);
                    break;
            }
            errorMessageBuilder.Append(Resources.ErrorMessageAccured);
            errorMessageBuilder.Append(GetMessageByErrorCode(response[2]));
            errorMessageBuilder.Append($"{Resources.ModuleAddress} {request[0]}.");
            return errorMessageBuilder.ToString();
        }

        /// <summary>Возвращает строку с описанием ошибки по коду ошибки.</summary>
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
