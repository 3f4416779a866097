/*
 * Edits one enum field as a three-state check box whose value is 1 when checked and 0 otherwise,
 * converted to the enum's base type.
 */
namespace PrineFen.Plugins.Common.CellUnion
{
	using System;
	using XmlModuleConfigurationsProviderDataTypes.DataTypes;

	public class SimpleCheckBoxField : FieldGuiType
	{
		private bool? isChecked;

		public SimpleCheckBoxField(EnumDataType enumDataType, Action valueChanged) 
			: base (enumDataType, valueChanged) { }

		public bool? IsChecked
		{
			get => isChecked;
			set
			{
				isChecked = value;
				ValueChanged();
			}
		}

		public override object CurrentValue => Convert.ChangeType(IsChecked == true ? 1 : 0, EnumDataType.GetBaseType());

		public string Description
		{
			get
			{
				// An unknown state shows the literal text null; otherwise the item whose register
				// value is 1 or 0 supplies the text, or empty text if none matches.
				if (IsChecked == null) return "null";
				var val = isChecked == true ? 1 : 0;
				var enumItem = EnumDataType.Items.Find(x => x.ValueInRegister == val);
				return enumItem != null ? enumItem.StringValue : "";
			}
		}

		public override void UpdateValue(object newValue)
		{
			var extractedValue = EnumDataType.ExtractValue(newValue);
			// Bypasses the setter so a refresh does not fire ValueChanged.
			isChecked = extractedValue != null ? Convert.ToInt64(extractedValue) != 0L : (bool?)null;
			RaisePropertyChanged(nameof(Description));
			RaisePropertyChanged(nameof(IsChecked));
		}
	}
}
