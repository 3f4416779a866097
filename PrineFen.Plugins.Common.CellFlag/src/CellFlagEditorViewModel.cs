/*
 * Edits a nullable yes/no cell value as a plugin that MEF exports under IPlugin. UpdateValue maps
 * incoming strings to the flag, either through the parameter's enum items or through the raw
 * strings "1" and "0". User edits arrive through the IsChecked setter, which stores the flag,
 * reports "1" or "0" through OnValueChanged and writes the localized Yes or No text into the
 * parameter. ReportValue reads the same field.
 */
using System.ComponentModel.Composition;
using System.ComponentModel;
using System.Windows;
using CFP = PrineFen.Plugins.Common.CellFlag.Properties;
using PrineFen.Interfaces.Plugins;
using PrineFen.XmlModuleConfigurationsProviderDataTypes.DataTypes;

namespace PrineFen.Plugins.Common.CellFlag
{
    [Export(typeof(IPlugin))]
    public class CellFlagEditorViewModel : CellValueEditorBase
    {
        #region Overhead

        public override string Name
        {
            get
            {
                return "CellFlag";
            }
        }

        [Localizable(true)]
        public override string ReportValue
        {
            get
            {
                // A null flag means the value is unknown or unrecognised, so the report shows
                // nothing instead of Yes or No.
                if (!isChecked.HasValue)
                {
                    return string.Empty;
                }

                return isChecked.Value ? CFP.Resources.Yes : CFP.Resources.No;
            }
        }

        protected override ResourceDictionary GetResourceDictionary()
        {
            return new CellFlagEditorView();
        }

        #endregion Overhead

        private bool? isChecked;

        [Localizable(true)]
        public bool? IsChecked
        {
            get
            {
                return this.isChecked;
            }

            set
            {
                // A null assignment is stored as false, so after this setter the flag always has a
                // value and the else branch covers both false and null input.
                this.isChecked = value == null ? false : value;
                base.RaisePropertyChanged("IsChecked");
                if (this.isChecked.HasValue && this.isChecked.Value)
                {
                    base.OnValueChanged("1");
                    this.Parameter.CurrentValueString = CFP.Resources.Yes;
                }
                else
                {
                    base.OnValueChanged("0");
                    this.Parameter.CurrentValueString = CFP.Resources.No;
                }
            }
        }

        public override void UpdateValue(string stringValue)
        {
            if (string.IsNullOrEmpty(stringValue))
            {
                this.isChecked = null;
            }
            else
            {
                EnumDataType enumDataType = this.Parameter.DataType as EnumDataType;
                if (enumDataType != null && enumDataType.Items.Count > 0)
                {
                    // из обработанного значения параметра, каким-либо образом из предыдущего описания должно получаться
                    // строковое описание в соответствии с редактором
                    EnumItem item = enumDataType.Items.Find(x => x.StringValue == stringValue);
                    // An unmatched string or a register value above 1 leaves the flag unknown; for
                    // example, an item with register value 2 yields null.
                    if (item == null || item.ValueInRegister > 1)
                    {
                        this.isChecked = null;
                    }
                    else
                    {
                        // A negative register value matches no case and keeps the previous flag.
                        switch (item.ValueInRegister)
                        {
                            case 0:
                                this.isChecked = false;
                                break;
                            case 1:
                                this.isChecked = true;
                                break;
                        }
                    }
                }
                else
                {
                    // Without enum items the raw string is read directly: "1" is true, "0" is
                    // false, anything else is unknown.
                    switch (stringValue)
                    {
                        case "1":
                            this.isChecked = true;
                            break;
                        case "0":
                            this.isChecked = false;
                            break;
                        default:
                            this.isChecked = null;
                            break;
                    }
                }
            }
            // Only notifies bindings; unlike the setter, this neither calls OnValueChanged nor
            // changes the parameter's text.
            base.RaisePropertyChanged("IsChecked");
        }

    }
}
