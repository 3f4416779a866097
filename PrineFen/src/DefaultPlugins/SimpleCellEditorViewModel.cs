/*
 * Cell value editor that keeps a parameter's value as a string. Setting StringValue converts
 * hexadecimal input to decimal when the parameter's format starts with X. It then reports the
 * change and, for parameters marked for immediate write, writes the parameter's register at once
 * through the host communicator, showing any failure as a warning. UpdateValue stores a string
 * without any of these steps, and the editor's look comes from SimpleCellEditorView.
 */
using System.Globalization;
using System.Windows;
using PrineFen.Interfaces;
using PrineFen.Interfaces.Configurations;
using PrineFen.Interfaces.Plugins;
using PrineFen.Properties;
namespace PrineFen.DefaultPlugins
{
    public class SimpleCellEditorViewModel : CellValueEditorBase
    {
        /// <summary>
        /// Raw value; null means no value yet. It is internal so that the view's SelectText can
        /// tell a real value from the placeholder.
        /// </summary>
        internal string _stringValue;

        public SimpleCellEditorViewModel()
        {
        }

        public string StringValue
        {
            // Falls back to the localized no-value text, so ReportValue and the text box show that
            // placeholder while no value is set.
            get { return _stringValue ?? Resources.SimpleCellEditorViewModel_NoValue; }
            set
            {
                // When StringFormat starts with X or x, the input is read as hex and stored as
                // decimal: with format "X4" and input "1F", _stringValue becomes "31". With a
                // missing or other format the input is stored as given.
                _stringValue = Parameter.Format == null ||
                               string.IsNullOrEmpty(Parameter.Format.StringFormat) ||
                               Parameter.Format.StringFormat.Length <= 0 ||
                               Parameter.Format.StringFormat.ToUpper()[0] != 'X'
                                   ? value
                                   : long.Parse(value, NumberStyles.AllowHexSpecifier).ToString();

                // The stored, possibly converted string is what gets reported, not the raw input.
                OnValueChanged(_stringValue);
                RaisePropertyChanged("StringValue");

                if (!Parameter.ImmediateWrite)
                    return;

                try
                {
                    // A failed write is shown as a long-lasting warning instead of being thrown,
                    // and the new value stays stored.
                    HostSupervisor.Communicator.Write(new IRegister[] { Parameter.Register}, false);
                }
                catch (System.Exception e)
                {
                    Locator.VisualController.ShowInfoMessage(new InfoMessageData(e.Message,
                        EInfoMessageType.Warning, EDelayType.Long));
                }
            }
        }

        public override string Name
        {
            get { return "SimpleCell"; }
        }

        public override string ReportValue
        {
            get { return StringValue; }
        }

        /// <summary>
        /// Sets the raw value without hex conversion, OnValueChanged or a register write; only the
        /// binding is notified.
        /// </summary>
        public override void UpdateValue(string stringValue)
        {
            _stringValue = stringValue;
            RaisePropertyChanged("StringValue");
        }

        protected override ResourceDictionary GetResourceDictionary()
        {
            return new SimpleCellEditorView();
        }
    }
}
