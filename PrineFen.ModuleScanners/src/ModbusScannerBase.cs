/*
 * Scans a serial port for Modbus modules by probing each bus address in turn, and keeps the chosen
 * port and speed in user settings. The constructor restores the last speed and port, the view
 * binds to SelectedComPortName, SelectedSpeed and the port list, and BeginScan starts Scanning on
 * a background task. Scanning opens the port through TryOpenComPort and asks a derived class for
 * the per-address request. It reports progress, found modules and a final state through the shared
 * ScanningState. Derived classes supply the request, the communicator name and response parsing.
 */
using PrineFen.Common.MVVM;
using PrineFen.Communicators.ModbusCommon;
using PrineFen.Interfaces.Configurations;
using PrineFen.Interfaces.ModuleScanner;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PrineFen.PortControllers;

namespace PrineFen.ModuleScanners
{
    /// <summary>
    /// Класс выполняет поиск и идентификацию модулей в сети по портам
    /// </summary>
    public abstract class ModbusScannerBase : ViewModelBase, IModuleScanner
    {
        #region [- Fields -]

        public delegate bool CheckStopDelegate();

        private readonly IModuleLayoutsProvider configurationsProvider;
        /// <summary>
        /// Only the port name is kept; SelectedComPortName resolves it against the current
        /// ComPortInfos.
        /// </summary>
        private string selectedComPortName;
        private int selectedSpeed;
        /// <summary>
        /// May be null; before each address, a false result ends the scan with IsCanceled.
        /// </summary>
        private readonly CheckStopDelegate CheckStop;

        #endregion [- Fields -]

        #region [- Abstracts -]

        protected abstract string CommunicatorName { get; }

        public abstract string Name { get; }

        #endregion [- Abstracts -]

        #region [- Constructor -]

        protected ModbusScannerBase(IModuleLayoutsProvider _configurationsProvider, CheckStopDelegate check)
        {
            CheckStop = check;
            configurationsProvider = _configurationsProvider;
            ComPortInfos = new ObservableCollection<ComPortInfo>();

            // A missing or non-numeric stored speed falls back to 19200. The field is set
            // directly, so nothing is saved here.
            if (!int.TryParse(Properties.Settings.Default.LastSpeed, out var _speed))
                _speed = 19200;

            selectedSpeed = _speed;
            UpdateComPortNames();

            // If the saved port is not among the current ports, no selection is made and
            // SelectedComPortName returns null.
            foreach (var commPort in ComPortInfos)
            {
                if (commPort.Name == Properties.Settings.Default.LastComPort)
                {
                    SelectedComPortName = commPort;
                    return;
                }
            }
        }

        #endregion [- Constructor -]

        #region [- Properties -]

        /// <summary>
        /// Fixed list of baud rates for the speed selector, yielded again on each enumeration.
        /// </summary>
        public IEnumerable<int> SpeedSource
        {
            get
            {
                yield return 4800;
                yield return 9600;
                yield return 19200;
                yield return 38400;
                yield return 57600;
                yield return 115200;
                yield return 230400;
            }
        }

        public ObservableCollection<ComPortInfo> ComPortInfos { get; private set; }

        public ComPortInfo SelectedComPortName
        {
            // Looked up by name, so the selection survives UpdateComPortNames replacing the
            // collection, and yields null if that port is gone.
            get { return ComPortInfos.FirstOrDefault(c => c.Name == selectedComPortName); }
            set
            {
                // A null value changes neither the stored name nor the saved setting.
                if (value == null) return;
                selectedComPortName = value.Name;

                if (Properties.Settings.Default.LastComPort != selectedComPortName)
                {
                    Properties.Settings.Default.LastComPort = selectedComPortName;
                    // Save is tried twice; if the second attempt throws, the exception leaves the
                    // setter.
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
        }

        public int SelectedSpeed
        {
            get { return selectedSpeed; }
            set
            {
                selectedSpeed = value;
                // Settings are written only when the speed actually changes, compared as text.
                if (Properties.Settings.Default.LastSpeed != selectedSpeed.ToString())
                {
                    Properties.Settings.Default.LastSpeed = selectedSpeed.ToString();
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
        }

        #endregion [- Properties -]

        /// <summary>
        /// Старт поиска модулей в сети
        /// </summary>
        public void BeginScan(Action<ScanningState> callbackState)
        {
            // Returns at once; the scan runs on a task pool thread, and its progress, results and
            // final state are written to this state object.
            var state = new ScanningState(callbackState) { State = EScanState.InProcess };
            Task.Factory.StartNew(() => Scanning(state));
        }

        /// <summary>
        /// Настройки опроса
        /// </summary>
        public System.Windows.Media.Visual ScanSettingsWidget => new ModbusRTUScannerView(this);

        public void UpdateComPortNames()
        {
            // A new collection instance replaces the old one, so the PropertyChanged event below
            // is what makes bindings see it.
            ComPortInfos = new ObservableCollection<ComPortInfo>(SerialPortController.GetFilteredComPort());
            RaisePropertyChanged("ComPortInfos");
        }

        private void Scanning(ScanningState callbackState)
        {
            #region [- Читаем конфигурации и формируем список посылок -]

            // Layouts are read once per scan and shared by every ScanResult it creates.
            var configurations = configurationsProvider.GetModuleLayoutInfos();

            #endregion [- Читаем конфигурации и формируем список посылок -]
            
            // The last argument grows as speed falls: 4 + ceil(120000 / 19200) = 11 at 19200 baud,
            // 29 at 4800 baud.
            using (var serialPortController = new SerialPortController(selectedComPortName, selectedSpeed, 1000, 4 + (int)Math.Ceiling(120000d / selectedSpeed)))
            {
                try
                {
                    TryOpenComPort(serialPortController);
                }
                catch (Exception ex)
                {
                    // An open failure or timeout ends the scan as IsError with the exception's
                    // message; no address is probed.
                    callbackState.ErrorMessage = ex.Message;
                    callbackState.State = EScanState.IsError;
                    return;
                }

                // Probes addresses 1 through 254; address 0 is skipped.
                for (byte testAddress = 1; testAddress < 255; testAddress++)
                {
                    if (CheckStop?.Invoke() == false)
                    {
                        serialPortController.Close();
                        callbackState.State = EScanState.IsCanceled;
                        return;
                    }

                    if (callbackState.IsCancellationRequest)
                    {
                        serialPortController.Close();
                        //если попросили остановить, то "Abort"
                        callbackState.State = EScanState.IsCanceled;
                        return;
                    }

                    //Защита от момента, когда плата начинает открывать порт. Она открывает порт, а мы отправляем и порт сбрасывается.
                    //Теперь плата не может закрыть порт, т.к. он уже закрыт нами. В общем, даем время плате перезапустить программу
                    Thread.Sleep(50);
                    
                    var identityInfoRequest = GetIdentityInfoRequest(testAddress);
                    var response = serialPortController.ExecuteCommand(identityInfoRequest);

                    //если порт закрыт, то нужно прекратить чтение
                    if (!serialPortController.IsConnected)
                    {
                        serialPortController.Close();
                        callbackState.State = EScanState.IsCanceled;
                        return;
                    }

                    // A module counts as found only for an 8-byte reply whose first byte echoes
                    // the probed address and whose second byte is the TestConnection function
                    // code; anything else, including null, is skipped silently.
                    if ((response != null) && (response.Length == 8) && (response[0] == testAddress) && (response[1] == (byte)EModbusFunctionCode.TestConnection))
                    {
                        // Settings look like
                        // "ComPortSpeed=19200;ModuleAddress=5;ComPortName=COM3", built from the
                        // current selection.
                        var commInfo = new CommunicationInfo()
                            {
                                CommunicatorName = CommunicatorName,
                                Settings = $"ComPortSpeed={SelectedSpeed};ModuleAddress={testAddress};ComPortName={SelectedComPortName.Name}",
                            };

                        var moduleSource = $"{Properties.Resources.Address}: {testAddress}";
                        callbackState.FoundModules.Add(new ScanResult(configurations, moduleSource, commInfo));
                    }
                    
                    // Scaled against 255, so address 127 reports about 49.8 and the last address
                    // 254 about 99.6; completion is signalled by IsSuccess below.
                    callbackState.Progress = 100.0 / 255 * testAddress;
                }

                callbackState.State = EScanState.IsSuccess;
                serialPortController.Close();
            }
        }
        
        //Иногда так бывает. что порт открывается не сразу, он может подвиснуть на несколько секунд.
        //Тогда мы уходим в бесконечный цикл и вообще никак не выйдем из него.
        //Чтобы этого избежать придется сделать дополнительный поток
        private void TryOpenComPort(IPortController serialPortController)
        {
            var thread = new Thread(serialPortController.InitOrReconnect);
            thread.Start();

            //Не дождавшись открытия COM порта на 0,5сек, мы его убъем
            if (!thread.Join(500))
            {
                try
                {
                    // Failures of Abort are swallowed; the caller is told through the exception
                    // below.
                    thread.Abort();
                }
                catch
                {
                    // ignored
                }

                // Message: the port was not opened within half a second and will not be scanned.
                throw new Exception(selectedComPortName + " не был открыт за пол секунды, порт не будет сканирован.");
            }

            // Opening finished in time but did not connect; this is reported as the port being
            // busy.
            if (!serialPortController.IsConnected)
            {
                throw new Exception(selectedComPortName + " занят.");
            }
        }

        #region [- Закрытые -]

        /// <summary>
        /// Запрос посылает информацию об устройстве (Если оно есть)
        /// </summary>
        /// <returns></returns>
        protected abstract PortControllerRequestBase GetIdentityInfoRequest(byte busAddress);

        protected abstract string ExtractIdentifier(byte[] response);

        /// <summary>
        /// ТОЛЬКО ДЛЯ ЭТОГО ПРИЛОЖЕНИЯ И ЕГО МОДУЛЕЙ!
        /// </summary>
        protected abstract string ExtractFirmwareVersion(byte[] response);

        #endregion [- Закрытые -]
    }
}
