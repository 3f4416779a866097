/*
 * Edits one enum field of a union as a list of selectable items, reporting the chosen item's
 * register value converted to the enum's base type.
 */
using System.Collections.Generic;
using System.Linq;
using PrineFen.XmlModuleConfigurationsProviderDataTypes.DataTypes;

namespace PrineFen.Plugins.Common.CellUnion
{
	using System;

	public class ComboBoxFieldGuiType : FieldGuiType
	{
		private EnumItem selectedItem;

		public ComboBoxFieldGuiType(EnumDataType enumDataType, Action valueChanged)
			: base(enumDataType, valueChanged) { }

		/// <summary>
		/// With no selection this yields 0 in the base type.
		/// </summary>
		public override object CurrentValue => Convert.ChangeType(SelectedItem == null ? 0u : selectedItem.ValueInRegister, EnumDataType.GetBaseType());

		public EnumItem SelectedItem
		{
			get => selectedItem;
			set
			{
				selectedItem = value;
				ValueChanged();
			}
		}

		public List<EnumItem> Source => EnumDataType.Items;

		public override void UpdateValue(object newValue)
		{
			// Writes the backing field rather than SelectedItem, so a refresh from the parameter
			// does not fire ValueChanged; a value matching no item leaves nothing selected.
			var extractedValue = EnumDataType.ExtractValue(newValue);
			selectedItem = extractedValue != null ? EnumDataType.Items.FirstOrDefault(x => x.ValueInRegister == Convert.ToInt64(extractedValue)) : null;
			RaisePropertyChanged(nameof(SelectedItem));
		}
	}
}
