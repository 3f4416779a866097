/*
 * Exported through MEF as an IPlugin, this cell editor lets a user pick an enum value. UpdateValue
 * rebuilds the choice list from the inherited Parameter's data type and resolves the incoming
 * string to a selection. A user's pick goes through the SelectedEnumItem setter, which reports it
 * with OnValueChanged. GetResourceDictionary supplies the view.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PrineFen.Interfaces.Plugins;
using PrineFen.XmlModuleConfigurationsProviderDataTypes.DataTypes;

namespace PrineFen.Plugins.Common.CellEnum
{
    [Export(typeof(IPlugin))]
    public class CellEnumEditorViewModel : CellValueEditorBase
    {

        private EnumDataType enumDataType;
        
        private string selectedEnumItem;
        
        public CellEnumEditorViewModel()
        {
            EnumItemsSource = new List<string>();
        }
        public List<string> EnumItemsSource { get; }
        public string SelectedEnumItem
        {
            get { return selectedEnumItem; }
            set
            {
                selectedEnumItem = value;
                // Fires on every assignment, even when the value is unchanged.
                OnValueChanged(selectedEnumItem);
            }
        }
        public override string Name
        {
            get { return "EnumCell"; }
        }

        public override string ReportValue
        {
            get { return selectedEnumItem; }
        }
        public override void UpdateValue(string stringValue)
        {
            enumDataType = Parameter.DataType as EnumDataType;
            // The list is refilled in place because the property has no setter, so the same
            // instance is kept.
            EnumItemsSource.Clear();
            if (enumDataType != null && enumDataType.Items.Count > 0)
            {
                foreach (var itemString in enumDataType.Items.Select(x => x.StringValue))
                    EnumItemsSource.Add(itemString);
            }
            else
            {
                // With neither named items nor a BitLength, the list stays empty.
                if (enumDataType != null && enumDataType.BitLength != null)
                {
                    // A BitLength of 3 gives 1 << 3 = 8 entries, "0" through "7".
                    for (int i = 0; i < 1 << (int)enumDataType.BitLength; i++)
                        EnumItemsSource.Add(i.ToString());
                }
            }
            // A string with no match in the list yields null.
            if (stringValue != null)
                selectedEnumItem = (enumDataType != null && enumDataType.Items.Count > 0) ? enumDataType.Items.Find(x => x.StringValue == stringValue)?.StringValue : EnumItemsSource.Find(x => x == stringValue);
            else
                selectedEnumItem = null;
            // The field was set directly, which skips OnValueChanged, so this notification is what
            // refreshes bound views.
            RaisePropertyChanged("SelectedEnumItem");
        }
        protected override System.Windows.ResourceDictionary GetResourceDictionary()
        {
            return new CellEnumEditorView();
        }
    }


}
