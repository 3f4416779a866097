/*
 * Base for the per-field editors: each keeps the field's enum type and the callback it must invoke
 * when the user changes its value.
 */
using PrineFen.Common.MVVM;
using PrineFen.XmlModuleConfigurationsProviderDataTypes.DataTypes;

namespace PrineFen.Plugins.Common.CellUnion
{
	using System;

	public abstract class FieldGuiType : ViewModelBase
	{
		protected readonly Action ValueChanged;

		protected FieldGuiType(EnumDataType enumDataType, Action valueChanged)
		{
			EnumDataType = enumDataType;
			ValueChanged = valueChanged;
		}

		public EnumDataType EnumDataType { get; }

		public abstract object CurrentValue { get; }

		public abstract void UpdateValue(object newValue);
	}
}
