/*
 * A check box editor that behaves exactly like SimpleCheckBoxField and adds no members of its own.
 */
namespace PrineFen.Plugins.Common.CellUnion
{
	using System;
	using XmlModuleConfigurationsProviderDataTypes.DataTypes;

	public class RoundCheckBox : SimpleCheckBoxField
	{
		public RoundCheckBox(EnumDataType enumDataType, Action valueChanged) 
			: base(enumDataType, valueChanged) { }
	}
}
