/*
 * Implements Modbus TCP on top of the shared communicator base. It builds Modbus RTU requests,
 * drops their two-byte CRC, and puts a six-byte MBAP header in front: transaction counter,
 * protocol 0 and length. The frames are then sent through a TcpPortController. A response is
 * accepted when its transaction, protocol, unit and function bytes echo the request; read-register
 * data is extracted with each byte pair swapped, and any other reply becomes a readable error
 * built around the Modbus exception code. Odd-length data writes are first padded with one byte
 * read back from the device. A MEF-exported widget wraps one communicator, binds its endpoint and
 * module address to the settings UI, and saves each change to user settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Text;
using System.Windows;
using PrineFen.Communicators.CommunicatorBase;
using PrineFen.Communicators.ModbusCommon;
using PrineFen.Interfaces.Communicators;
using PrineFen.Interfaces.Plugins;
using PrineFen.PortControllers;
using NLog;

namespace PrineFen.Communicators.ModbusTcpCommunicator
{
    public sealed class ModbusTcpCommunicator : CommunicatorBase.CommunicatorBase
    {
        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Starts on the loopback address and the standard Modbus TCP port 502, with timeouts from
        /// application settings; the widget overwrites address and port from saved settings right
        /// after constructing it.
        /// </summary>
        public ModbusTcpCommunicator()
        {
            PortController = new TcpPortController("127.0.0.1", 502,
                Properties.Settings.Default.TcpWriteTimeout,
                Properties.Settings.Default.TcpReadTimeout);
            MaxReadWriteByteLength = 256;
        }

        public override int MaxReadWriteByteLength { get; set; }
        public TcpPortController PortController { get; set; }
        /// <summary>
        /// Passed to every RTU request builder; the parser compares byte 6 of request and response,
        /// and the error text reports request byte 6 as the module address.
        /// </summary>
        public byte ModuleAddress { get; set; }

        /// <summary>
        /// The endpoint is stored only in PortController, so assigning a new PortController
        /// discards the address and port set here.
        /// </summary>
        public string IpAddress
        {
            get => PortController.IpAddress;
            set => PortController.IpAddress = value;
        }

        public int IpPort
        {
            get => PortController.IpPort;
            set => PortController.IpPort = value;
        }

        public override string Name => "ModbusTcpCommunicator";

        /// <summary>Делает подключение по TCP.</summary>
        [Localizable(true)]
        protected override void DoConnection()
        {
            logger.Debug(Properties.Resources.ComPortOpening);
            PortController.InitOrReconnect();

            // The outcome of InitOrReconnect is read from IsConnected, and a failed attempt
            // becomes an InvalidOperationException.
            if (!PortController.IsConnected)
                throw new InvalidOperationException(Properties.Resources.ErrorWhenConnectingToComPort);

            logger.Info(string.Format("{0} {1}. ", Properties.Resources.ConnectedTo, ModuleAddress));
        }

        /// <summary>Делает отключение по TCP.</summary>
        protected override void DoDisconnection()
        {
            // Close is skipped when the port is not connected, so a second disconnection does
            // nothing.
            if (PortController.IsConnected)
                PortController.Close();
        }

        /// <summary>
        /// Static, so all communicator instances share one counter; every converted request,
        /// including the padding read in GetMissingByteWriteData, takes a new value.
        /// </summary>
        public static ushort TransactionID { get; set; }

        /// <summary>
        /// Turns an RTU frame (unit, function, payload, 2-byte CRC) into a TCP frame by dropping
        /// the CRC and adding the header. Example: an 8-byte RTU read request gives len 6, a header
        /// length field of 0x0006 and a 12-byte frame.
        /// </summary>
        private static ModbusRtuRequest ConvertRtuToTcp(ModbusRtuRequest request)
        {
            var len = (ushort)(request.Data.Length - 2);
            var data = new byte[len + 6];
            // Incremented before use, so the first frame carries ID 1.
            TransactionID++;
            // Transaction ID and length are written big-endian, high byte first.
            data[0] = (byte)((TransactionID >> 8) & 0xFF);
            data[1] = (byte)(TransactionID & 0xFF);
            // Protocol identifier, zero for Modbus.
            data[2] = 0x00;
            data[3] = 0x00;
            data[4] = (byte)((len >> 8) & 0xFF);
            data[5] = (byte)(len & 0xFF);
            Array.Copy(request.Data, 0, data, 6, len);
            // The expected response sizes gain the 6 header bytes and lose the 2 CRC bytes;
            // FunctionCodeIndex 7 points past the header to the function code.
            return new ModbusRtuRequest(data,
                request.SuccessResponseSize + 6 - 2,
                request.ErrorResponseSize + 6 - 2,
                request.IsTestRequest) { FunctionCodeIndex = 7 };
        }

        /// <summary> Проверяет, отвечает ли модуль на тестовый запрос. </summary>
        [Localizable(true)]
        protected override void DoTestConnection()
        {
            if (!PortController.IsConnected)
                throw new InvalidOperationException(
                    Properties.Resources.TestModuleConnectionError +
                    ". Тестовый запрос к модулю может быть послан только при ICommunicator.IsConnected=true.");

            // Sent through the base retry helper; a final non-success result throws.
            if (!ExecuteRequestWithRepeat(ConvertRtuToTcp(ModbusRtuRequests.GetTestConnectionRequest(ModuleAddress))).IsSuccess)
                throw new InvalidOperationException(
                    Properties.Resources.TestModuleConnectionError + ". Модуль не отвечает на тестовый запрос.");
        }

        [Localizable(true)]
        protected override void ParseResponseData(byte[] response, byte[] request, ParseResult requestResult)
        {
            // Every failure below sets IsErrorAndRequiredRepeat, so the caller is asked to resend.
            if (response == null || request == null)
            {
                requestResult.ErrorMessage = Properties.Resources.RequestOrResponseIsEmpty;
                requestResult.State = ParseResult.EParseResultState.IsErrorAndRequiredRepeat;
            }
            else if (response.Length < 9)
            {
                // Nine bytes is the shortest useful reply: the 6-byte header, the unit, the
                // function and one byte (byte count or exception code).
                requestResult.ErrorMessage = Properties.Resources.ResponseLengthError;
                requestResult.State = ParseResult.EParseResultState.IsErrorAndRequiredRepeat;
            }
            else if (request[0] == response[0] &&
                     request[1] == response[1] &&
                     request[2] == response[2] &&
                     request[3] == response[3] &&
                     request[6] == response[6] &&
                     request[7] == response[7])
            {
                // Reached only when transaction ID (0-1), protocol ID (2-3), unit (6) and function
                // code (7) all echo the request; a Modbus exception reply sets the function's high
                // bit and so falls to the else branch.
                try
                {
                    if (response[7] == (byte) EModbusFunctionCode.ReadHoldingRegisters)
                    {
                        // Byte 8 is the register byte count, and the register data starts at byte
                        // 9.
                        var dataCount = response[8];
                        requestResult.ReadData = new byte[dataCount];
                        // Each big-endian register is stored low byte first: reply bytes 0x12 0x34
                        // at 9 and 10 become ReadData[0]=0x34 and ReadData[1]=0x12. An odd count,
                        // or a reply shorter than 9 + count, throws IndexOutOfRangeException,
                        // which is caught below as a retry.
                        for (int i = 0; i < dataCount; i += 2)
                        {
                            requestResult.ReadData[i] = response[i + 10];
                            requestResult.ReadData[i + 1] = response[i + 9];
                        }
                    }
                    // Other function codes (writes, test) carry no data here, so a matching header
                    // alone means success.
                    requestResult.State = ParseResult.EParseResultState.IsSuccess;
                }
                catch (Exception ex)
                {
                    logger.Error(ex.Message);
                    requestResult.State = ParseResult.EParseResultState.IsErrorAndRequiredRepeat;
                }
            }
            else
            {
                // Covers header mismatches and exception replies alike; the message reads response
                // byte 8 as the exception code.
                requestResult.ErrorMessage = GetErrorMessageByResponse(request, response);
                requestResult.State = ParseResult.EParseResultState.IsErrorAndRequiredRepeat;
            }
        }

        /// <summary>Отправляет запрос через TCP-порт.</summary>
        protected override byte[] ExecuteSimpleRequest(ICommunicatorRequest request)
        {
            var modbusRequest = request as ModbusRtuRequest;
            // Requests of any other type are not sent and yield null.
            return modbusRequest == null ? null : PortController.ExecuteCommand(modbusRequest);
        }

        protected override ICommunicatorRequest GetReadRequest(int address, int size)
        {
            // The address and size go to the RTU builder unchanged; only the framing is converted.
            return ConvertRtuToTcp(ModbusRtuRequests.GetReadRequest(ModuleAddress, address, size));
        }

        protected override ICommunicatorRequest GetWriteRequest(int address, byte[] writeData, bool isCommand)
        {
            // Command writes are sent as given; other writes may first be padded to even length,
            // which costs an extra read on the wire.
            return ConvertRtuToTcp(ModbusRtuRequests.GetWriteRequest(ModuleAddress, address, isCommand
                ? writeData
                : GetMissingByteWriteData(address, writeData), isCommand));
        }

        /// <summary>
        /// Makes odd-length data even by appending one byte read from the device. Example: address
        /// 10 with 3 bytes reads at address 12 and appends that reply's ReadData[1], giving 4
        /// bytes. Even lengths, including empty data, return the input unchanged.
        /// </summary>
        private byte[] GetMissingByteWriteData(int address, byte[] sourceWriteData)
        {
            if (sourceWriteData.Length % 2 <= 0)
                return sourceWriteData;

            var lastWriteAddress = address + sourceWriteData.Length - 1;
            var readRequest = (ModbusRtuRequest)GetReadRequest(lastWriteAddress, 1);
            // Sent once, directly on the port without the base retry, and parsed with the same
            // rules as normal replies.
            var response = PortController.ExecuteCommand(readRequest);
            var parseResult = new ParseResult();
            ParseResponseData(response, readRequest.Data, parseResult);

            // If the read fails or returns fewer than two bytes, the odd-length data is sent as
            // is.
            if (
                !(parseResult.IsSuccess && parseResult.ReadData != null &&
                  parseResult.ReadData.Length > 1)) return sourceWriteData;
            var newWriteData = new byte[sourceWriteData.Length + 1];
            Array.Copy(sourceWriteData, newWriteData, sourceWriteData.Length);
            // ReadData[1] holds the first data byte on the wire, because ParseResponseData swaps
            // each pair.
            newWriteData[newWriteData.Length - 1] = parseResult.ReadData[1];
            return newWriteData;
        }

        [Localizable(true)]
        private static string GetErrorMessageByResponse(IList<byte> request, IList<byte> response)
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append(Properties.Resources.ErrorMessageWhenRequesting);

            // Команда
            var command = request[7];

            // The operation is chosen by the request's function code, since an exception reply
            // carries its own code with the high bit set.
            switch (command)
            {
                case (byte)EModbusFunctionCode.ReadHoldingRegisters:
                    stringBuilder.Append(Properties.Resources.ErrorMessageReading);
                    break;
                case (byte)EModbusFunctionCode.WriteSingleRegisters:
                    stringBuilder.Append(Properties.Resources.ErrorMessageCommand);
                    break;
                case (byte)EModbusFunctionCode.TestConnection:
                    stringBuilder.Append(Properties.Resources.ErrorMessageConnectionTest);
                    break;
                case (byte)EModbusFunctionCode.WriteMultipleRegisters:
                    stringBuilder.Append(Properties.Resources.ErrorMessageWriting);
                    break;
                default:
                    stringBuilder.Append(Properties.Resources.ErrorMessageUnknownCommand);
                    break;
            }

            stringBuilder.Append(Properties.Resources.ErrorMessageAccured);
            stringBuilder.Append(GetMessageByErrorCode(response[8]));
            stringBuilder.Append(string.Format("{0} {1}.", Properties.Resources.ModuleAddress, request[6]));

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Each text ends in ". " so the address part appended next stays separated; codes not
        /// listed map to (UNKNOWN).
        /// </summary>
        private static string GetMessageByErrorCode(byte errorCode)
        {
            switch (errorCode)
            {
                case 0x01:
                    return "ILLEGAL FUNCTION. ";
                case 0x02:
                    return "ILLEGAL DATA ADDRESS. ";
                case 0x03:
                    return "ILLEGAL DATA VALUE. ";
                case 0x07:
                    return "NEGATIVE ACKNOWLEDGE. ";
                case 0x09:
                    return "ILLEGAL SIZE COMMAND. ";
                default:
                    return "(UNKNOWN). ";
            }
        }
    }

    /// <summary>
    /// Exported through MEF as an IPlugin; each widget owns one communicator for its lifetime.
    /// </summary>
    [Export(typeof (IPlugin))]
    public class ModbusTcpCommunicatorWidget : CommunicatorWidgetBase
    {
        private readonly ModbusTcpCommunicator communicator;
        /// <summary>
        /// Display string such as "10 (0x0A)"; the numeric address lives in
        /// communicator.ModuleAddress.
        /// </summary>
        private string selectedAddress;

        public ModbusTcpCommunicatorWidget()
        {
            communicator = new ModbusTcpCommunicator();
            SetLastSettings();
        }

        private void SetLastSettings()
        {
            communicator.IpAddress = Properties.Settings.Default.LastIpAddress ?? "127.0.0.1";
            communicator.IpPort = Properties.Settings.Default.LastIpPort;

            // A saved address is reused only if it contains "0x" and parses; otherwise, as with
            // the default setting "1", it falls back to "1 (0x01)". Assigning through
            // SelectedAddress also sets the module address and saves it.
            SelectedAddress = Properties.Settings.Default.LastAddress?.Contains("0x") == true && ParseAddress(Properties.Settings.Default.LastAddress) != null
                ? Properties.Settings.Default.LastAddress
                : "1 (0x01)";
        }

        public string SelectedIpAddress
        {
            get { return communicator.IpAddress; }
            // Each change goes to the port controller and is written to user settings at once.
            set
            {
                communicator.IpAddress = value;
                Properties.Settings.Default.LastIpAddress = value;
                try
                {
                    Properties.Settings.Default.Save();
                }
                catch
                {
                    Properties.Settings.Default.Save();
                }
            }
        }

        public int SelectedIpPort
        {
            get { return communicator.IpPort; }
            set
            {
                communicator.IpPort = value;
                Properties.Settings.Default.LastIpPort = value;
                try
                {
                    Properties.Settings.Default.Save();
                }
                catch
                {
                    Properties.Settings.Default.Save();
                }
            }
        }

        public string SelectedAddress
        {
            get { return selectedAddress; }
            set
            {
                selectedAddress = value;
                // A string that fails to parse keeps the previous module address, though the
                // string itself is still shown and saved.
                communicator.ModuleAddress = ParseAddress(selectedAddress) ?? communicator.ModuleAddress;
                RaisePropertyChanged("SelectedAddress");
                Properties.Settings.Default.LastAddress = selectedAddress;
                try
                {
                    Properties.Settings.Default.Save();
                }
                catch
                {
                    Properties.Settings.Default.Save();
                }
            }
        }

        public IEnumerable<string> AddressesSource
        {
            get
            {
                // Lists units 1 to 255 in the same "n (0xNN)" format that ParseAddress reads back,
                // so 10 gives "10 (0x0A)"; 0 is not offered.
                for (int i = 1; i <= 255; i++)
                    yield return string.Format("{0} (0x{1:X2})", i, i);
            }
        }

        public override void UpdateView()
        {
            RaisePropertyChanged("SelectedIpAddress");
            RaisePropertyChanged("SelectedIpPort");
            // Rebuilds the display string from the communicator's address, which also saves it
            // again; ModuleAddress 16 gives "16 (0x10)".
            SelectedAddress = string.Format("{0} (0x{1:X2})", communicator.ModuleAddress,
                communicator.ModuleAddress);
        }

        public override string Name { get { return Communicator.Name; } }
        public override ICommunicator Communicator { get { return communicator; } }
        public override string Title { get { return "Modbus TCP"; } }

        protected override ResourceDictionary GetResourceDictionary()
        {
            // Supplies the settings view markup as a resource dictionary.
            return new ModbusTcpSettingsView();
        }

        /// <summary>
        /// Reads the two characters after the first "0x" as hex, so "7 (0x07)" gives 7. Empty
        /// input, or input without "0x", gives 1; fewer than two characters after "0x", or non-hex
        /// text, throws and gives null.
        /// </summary>
        private static byte? ParseAddress(string strAddress)
        {
            try
            {
                if (string.IsNullOrEmpty(strAddress) || !strAddress.Contains("0x"))
                    return 1;
                return byte.Parse(strAddress.Substring(strAddress.IndexOf("0x", StringComparison.Ordinal) + 2, 2),
                    System.Globalization.NumberStyles.AllowHexSpecifier);
            }
            catch
            {
                return null;
            }
        }
    }
}
