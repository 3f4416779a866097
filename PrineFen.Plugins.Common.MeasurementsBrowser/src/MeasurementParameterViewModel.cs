/*
 * Builds the view model for one measurement from its model entry. The data type and optional
 * format are looked up in the host's module configuration. A read-only register is created from
 * the address, and a value display is picked by view type. The display later reads DataType,
 * Format and Register back through this object.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using PrineFen.Interfaces;
using PrineFen.Interfaces.Configurations;
using PrineFen.Interfaces.Plugins;
using PrineFen.Plugins.Common.MeasurementsBrowser.Model;
using PrineFen.XmlModuleConfigurationsProvider;

namespace PrineFen.Plugins.Common.MeasurementsBrowser
{
    public class MeasurementParameterViewModel
    {
        [Localizable(true)]
        public MeasurementParameterViewModel(
            MeasurementParameter measurementParameter, IHostSupervisor hostSupervisor)
        {
            Source = measurementParameter;

            // An unknown data type shows an error and returns early, so DataType, Format, Register
            // and ValueView all stay null.
            if (!hostSupervisor.ModuleConfiguration.DataTypes.ContainsKey(measurementParameter.DataType))
            {
                hostSupervisor.VisualController.ShowInfoMessage(
                    new InfoMessageData(
                        string.Format(Properties.Resources.NotFoundDataTypeMessage, $"'{measurementParameter.DataType}'"),
                        EInfoMessageType.Error, EDelayType.Medium));
                return;
            }

            // Format stays null when no name is given or the name is not configured, and the data
            // type then converts without it.
            if (measurementParameter.Format != null
                && hostSupervisor.ModuleConfiguration.FormatMeasures.ContainsKey(measurementParameter.Format))
            {
                Format = hostSupervisor.ModuleConfiguration.FormatMeasures[measurementParameter.Format];
            }

            DataType = hostSupervisor.ModuleConfiguration.DataTypes[measurementParameter.DataType];

            if (!string.IsNullOrEmpty(measurementParameter.Address))
            {
                bool isHex;
                // The address may be hex or decimal. The parser reports which one, and that flag
                // goes to the register together with the data type's byte length.
                var registerAddress = XmlConfigurationParser.ParseHexOrDecValue(measurementParameter.Address, out isHex);
                Register = new XmlRegister(
                    registerAddress, isHex, DataType.GetByteLength(), ERegisterAccessMode.ReadOnly);
            }
            else
            {
                // An empty address shows an error but does not stop construction. Register stays
                // null, and a value display is still created.
                hostSupervisor.VisualController.ShowInfoMessage(
                    new InfoMessageData(
                        string.Format(Properties.Resources.WrongAddressMessage, $"'{measurementParameter.Address}'") + " " + string.Format(Properties.Resources.OfParameterMessage, $"'{measurementParameter.Description}'"),
                        EInfoMessageType.Error, EDelayType.Medium));
            }

            switch (Source.ViewType)
            {
                case EViewType.BlackTextBox:
                    ValueView = new BlackNumberValueViewModel(this);
                    break;
                case EViewType.WhiteTextBox:
                    ValueView = new WhiteNumberValueViewModel(this);
                    break;
                case EViewType.RedLed:
                    ValueView = new BoolValueViewModel(this, Colors.Red, hostSupervisor);
                    break;
                case EViewType.OrangeLed:
                    ValueView = new BoolValueViewModel(this, Colors.Orange, hostSupervisor);
                    break;
                case EViewType.GreenLed:
                    ValueView = new BoolValueViewModel(this, Colors.Green, hostSupervisor);
                    break;
                default:
                    // An unlisted view type throws here. When called from SetParameters, the
                    // exception is caught there and shown as a deserialization error.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public IDataType DataType { get; }

        public IRegister Register { get; }

        public IFormatMeasure Format { get; }

        public MeasurementParameter Source { get; }

        public UpdatedValue ValueView { get; set; }
    }
}
