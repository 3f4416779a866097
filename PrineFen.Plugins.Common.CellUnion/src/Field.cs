/*
 * Wraps one union key: it keeps the key name and the enum's description, and forwards value reads
 * and updates to a GUI editor picked by the enum's cell type name.
 */
namespace PrineFen.Plugins.Common.CellUnion
{
	using System;
	using System.ComponentModel;
	using XmlModuleConfigurationsProviderDataTypes.DataTypes;

	public class Field : IFields
	{
		public Field(string fieldName, EnumDataType enumDataType, Action valueChanged)
		{
			Description = enumDataType.Description;
			FieldName = fieldName;

			// SimpleCheckBox gets a plain check box, the three coloured names all get a
			// RoundCheckBox, and any other name falls back to the combo box.
			switch (enumDataType.CellTypeName)
			{
				case "SimpleCheckBox":
					FieldGuiType = new SimpleCheckBoxField(enumDataType, valueChanged);
					break;
				case "RedCheckBox":
					FieldGuiType = new RoundCheckBox(enumDataType, valueChanged);
					break;
				case "GreenCheckBox":
					FieldGuiType = new RoundCheckBox(enumDataType, valueChanged);
					break;
				case "OrangeCheckBox":
					FieldGuiType = new RoundCheckBox(enumDataType, valueChanged);
					break;
				default:
					FieldGuiType = new ComboBoxFieldGuiType(enumDataType, valueChanged);
					break;
			}
		}

		public FieldGuiType FieldGuiType { get; set; }

		public string Description { get; }

		public string FieldName { get; }

		public object CurrentValue => FieldGuiType.CurrentValue;

		public void UpdateValue(object newValue) => FieldGuiType.UpdateValue(newValue);
	}
}
