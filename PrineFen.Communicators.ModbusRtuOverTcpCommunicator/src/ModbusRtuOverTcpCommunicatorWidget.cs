/*
 * Exports a settings plugin that owns one ModbusRtuOverTcpCommunicator. At construction it
 * restores the IP address, port and module address from user settings. Each setter then pushes the
 * value into the communicator and saves it straight back to settings. Module addresses are shown
 * as strings like "10 (0x0A)" and turned back into a byte from the two hex digits after "0x".
 * UpdateView rebuilds the displayed values from the communicator's current state.
 */
using System;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Windows;
using PrineFen.Interfaces.Communicators;
using PrineFen.Interfaces.Plugins;
using PrineFen.Communicators.ModbusRtuOverTcpCommunicator.Properties;
using System.Collections.Generic;

namespace PrineFen.Communicators.ModbusRtuOverTcpCommunicator
{
    [Export(typeof(IPlugin))]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "<Ожидание>")]
    public class ModbusRtuOverTcpCommunicatorWidget : CommunicatorWidgetBase
    {
        private readonly ModbusRtuOverTcpCommunicator communicator;
        private string selectedAddress;

        public ModbusRtuOverTcpCommunicatorWidget()
        {
            communicator = new ModbusRtuOverTcpCommunicator();
            // This has to run after the communicator exists, because SelectedAddress writes into
            // it.
            SetLastSettings();
        }

        private void SetLastSettings()
        {
            communicator.IpAddress = Settings.Default.LastIpAddress ?? "127.0.0.1";
            communicator.IpPort = Settings.Default.LastIpPort;
            // ParseAddress returns null only when parsing throws, so the stored default "1", which
            // has no "0x", is kept and gives module address 1.
            SelectedAddress = ParseAddress(Settings.Default.LastAddress) != null
                      ? Settings.Default.LastAddress : "1 (0x01)";
        }

        public string SelectedIpAddress
        {
            get { return communicator.IpAddress; }
            set
            {
                communicator.IpAddress = value;
                Settings.Default.LastIpAddress = value;
                try
                {
                    Settings.Default.Save();
                }
                catch
                {
                    // If saving throws, it is tried once more, and an exception from the second
                    // attempt leaves the setter. The same pattern appears in the other setters.
                    Settings.Default.Save();
                }
            }
        }

        public int SelectedIpPort
        {
            get { return communicator.IpPort; }
            set
            {
                communicator.IpPort = value;
                Settings.Default.LastIpPort = value;
                try
                {
                    Settings.Default.Save();
                }
                catch
                {
                    Settings.Default.Save();
                }
            }
        }

        public string SelectedAddress
        {
            get { return selectedAddress; }
            set
            {
                selectedAddress = value;
                // An unparsable string is still stored and saved, but the module address keeps its
                // previous value.
                communicator.ModuleAddress = ParseAddress(selectedAddress) ?? communicator.ModuleAddress;
                RaisePropertyChanged("SelectedAddress");
                Settings.Default.LastAddress = selectedAddress;
                try
                {
                    Settings.Default.Save();
                }
                catch
                {
                    Settings.Default.Save();
                }
            }
        }

        public IEnumerable<string> AddressesSource
        {
            get
            {
                // Yields addresses 1 to 255 in the same "N (0xNN)" form that ParseAddress reads.
                // For example, 10 becomes "10 (0x0A)".
                for (int i = 1; i <= 255; i++)
                    yield return
                        String.Format(CultureInfo.InvariantCulture, "{0} (0x{1:X2})", i, i);
            }
        }

        #region Члены CommunicatorWidgetBase

        public override void UpdateView()
        {
            RaisePropertyChanged("SelectedIpAddress");
            RaisePropertyChanged("SelectedIpPort");
            // This goes through the SelectedAddress setter, so refreshing the view also saves the
            // address to settings.
            SelectedAddress = string.Format(CultureInfo.InvariantCulture, "{0} (0x{1:X2})",
                communicator.ModuleAddress, communicator.ModuleAddress);
        }

        public override string Name
        {
            // Returns the communicator's type name.
            get { return Communicator.Name; }
        }

        public override ICommunicator Communicator
        {
            get { return communicator; }
        }

        public override string Title
        {
            get { return "Modbus RTU over TCP"; }
        }

        protected override ResourceDictionary GetResourceDictionary()
        {
            // Each call creates a new view instance.
            return new ModbusRtuOverTcpSettingsView();
        }
        #endregion

        private static byte? ParseAddress(string strAddress)
        {
            try
            {
                // Null, empty, or text without "0x" gives address 1. Otherwise the two characters
                // after "0x" are parsed as hex, so "0A" gives 10. Fewer than two characters there,
                // or non-hex characters, make it throw, and the catch returns null.
                return string.IsNullOrEmpty(strAddress) || !strAddress.Contains("0x")
                    ? (byte) 1 
                    : byte.Parse(strAddress.Substring(strAddress.IndexOf("0x",StringComparison.Ordinal) + 2, 2), NumberStyles.AllowHexSpecifier);
            }
            catch
            {
                return null;

            }
        }
    }
}
