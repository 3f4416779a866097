/*
 * Holds the Modbus RTU settings panel. It creates a ModbusRtuCommunicator, loads the list of
 * system COM ports and restores the last saved port, address and speed. Each setter for port,
 * address and speed writes the value into the communicator and saves it to user settings. Because
 * of this, the communicator is the single source of the current values. UpdateComPortNames must
 * run before SetLastSettings so that the saved port name can be matched against the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using PrineFen.Communicators.ModbusRTUCommunicator.Properties;
using PrineFen.Interfaces.Communicators;
using PrineFen.Interfaces.Plugins;
using PrineFen.PortControllers;

namespace PrineFen.Communicators.ModbusRTUCommunicator
{
    /// <summary>Виджет для настройки и работы по Modbus RTU.</summary>
    [Export(typeof(IPlugin))]
    public class ModbusRtuCommunicatorWidget : CommunicatorWidgetBase
    {
        public ModbusRtuCommunicatorWidget()
        {

            communicator = new ModbusRtuCommunicator { };
            ComPortInfos = new ObservableCollection<ComPortInfo>();
            UpdateComPortNames();
            SetLastSettings();
        }
        /// <summary>
        /// Restores the saved port, address and speed when the widget is built.
        /// </summary>
        private void SetLastSettings()
        {
            foreach (var c in ComPortInfos)
            {
                if (c.Name == Settings.Default.LastComPort)
                {
                    SelectedComPortName = c;
                    break;
                }
            }
            // SelectedComPortName is read back from the communicator's current port name. The
            // first listed port is used only when no saved port matched and the communicator's
            // current port is also not in the list.
            if (SelectedComPortName == null)
            {
                if (ComPortInfos.Any())
                    SelectedComPortName = ComPortInfos[0];
            }
            // A saved address is used only if it contains "0x" and parses. Anything else falls
            // back to "1 (0x01)". Assigning through SelectedAddress also sets ModuleAddress and
            // saves the setting again.
            SelectedAddress = (Settings.Default.LastAddress?.Contains("0x") == true && (ParseAddress(Settings.Default.LastAddress)).HasValue) ? (Settings.Default.LastAddress) : "1 (0x01)";

            // The saved speed is written straight to the communicator, so nothing is saved and no
            // change notification is raised. A missing or non-numeric value gives 19200.
            if ((Settings.Default.LastSpeed != null) &&
                int.TryParse(Settings.Default.LastSpeed, out var result))
            {
                communicator.ComPortSpeed = result;
            }
            else
            {
                communicator.ComPortSpeed = 19200;
            }

        }
        /// <summary>
        /// Reads the two characters after the first "0x" as a hex byte. For example, "26 (0x1A)"
        /// gives "1A", which is 26. A string that is empty or has no "0x" gives 1. Fewer than two
        /// characters after "0x", or non-hex characters, throw inside the try and give null.
        /// </summary>
        private static byte? ParseAddress(string strAddress)
        {
            try
            {
                return (!string.IsNullOrEmpty(strAddress) && strAddress.Contains("0x")) ? 
                                            byte.Parse(strAddress.Substring(strAddress.IndexOf("0x", StringComparison.Ordinal) + 2 , 2), 
                                            NumberStyles.AllowHexSpecifier) : (byte?) 1;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// The fixed list of baud rates offered for selection.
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

        /// <summary> Возвращает или задает скорость порта. </summary>
        public int SelectedSpeed
        {
            get => communicator.ComPortSpeed;

            set
            {
                communicator.ComPortSpeed = value;
                Settings.Default.LastSpeed = communicator.ComPortSpeed.ToString();
                // If Save throws, it is retried once. A second failure propagates to the caller.
                try
                {
                    Settings.Default.Save();
                }
                catch (System.Exception)
                {
                    Settings.Default.Save();
                }
            }
        }

        private readonly ModbusRtuCommunicator communicator;

        /// <summary>Возвращает коммуникатор, настраиваемый с помощью виджета.</summary>
        public override ICommunicator Communicator => communicator;

        /// <summary>Возвращает коллекцию строк с адресами.</summary>
        public IEnumerable<string> AddressesSource
        {
            get
            {
                // Builds the strings in the same "decimal (0xHH)" form that ParseAddress reads.
                // For example, 10 becomes "10 (0x0A)".
                for (int i = 1; i <= 255; i++)
                {
                    yield return string.Format("{0} (0x{1:X2})", i, i);
                }
            }
        }

        private string selectedAddress;
        /// <summary> Возвращает или задает строку с адресом модуля.</summary>
        public string SelectedAddress
        {
            get => selectedAddress;
            set
            {
                selectedAddress = value;
                // An unparsable string keeps the previous module address, while the text itself is
                // still stored and saved.
                communicator.ModuleAddress = ParseAddress(selectedAddress) ?? communicator.ModuleAddress;
                RaisePropertyChanged("SelectedAddress");
                Settings.Default.LastAddress = selectedAddress;
                try
                {
                    Settings.Default.Save();
                }
                catch (System.Exception)
                {
                    Settings.Default.Save();
                }
            }
        }

        /// <summary>Возвращает коллекцию из описаний доступных com-портов.</summary>
        public ObservableCollection<ComPortInfo> ComPortInfos { get; private set; }

        /// <summary>Возвращает или задает выбранное имя порта.</summary>
        public ComPortInfo SelectedComPortName
        {
            // Not stored; looked up from the communicator's port name. It is null when that port
            // is not in the current list.
            get { return ComPortInfos.FirstOrDefault(c => c.Name == communicator.ComPortName); }
            set
            {
                // Null is ignored, so clearing the selection while the list is replaced does not
                // overwrite the saved port.
                if (value == null) return;
                communicator.ComPortName = value.Name;
                Settings.Default.LastComPort = communicator.ComPortName;
                try
                {
                    Settings.Default.Save();
                }
                catch (System.Exception)
                {
                    Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// Обновляет информацию о системных COM-портах.
        /// </summary>
        public void UpdateComPortNames()
        {
            // The collection is replaced, not refilled, so bindings pick up the new instance
            // through the notification below.
            ComPortInfos = new ObservableCollection<ComPortInfo>(SerialPortController.GetFilteredComPort());
            RaisePropertyChanged("ComPortInfos");
        }

        /// <summary>Обновляет представление виджета.</summary>
        public override void UpdateView()
        {
            RaisePropertyChanged("SelectedComPortName");
            RaisePropertyChanged("SelectedSpeed");
            // Rebuilds the address text from ModuleAddress; for example, 5 becomes "5 (0x05)".
            // Going through the setter also saves this text to settings.
            SelectedAddress = $"{communicator.ModuleAddress} (0x{communicator.ModuleAddress:X2})";
        }

        /// <summary>Возвращает имя коммуникатора, настраиваемого с помощью данного виджета.</summary>
        public override string Name => Communicator.Name;

        /// <summary>Возвращает заголовок вкладки с главной панелью виджета.</summary>
        public override string Title => "Modbus RTU";

        #region Protected methods

        /// <summary>Возвращает представление панели виджета.</summary>
        protected override System.Windows.ResourceDictionary GetResourceDictionary()
        {
            return new ModbusRtuSettingsView();
        }

        #endregion
    }
}
