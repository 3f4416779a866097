/*
 * Contract the union editor uses to refresh each field and read back its value.
 */
using PrineFen.XmlModuleConfigurationsProviderDataTypes.DataTypes;

namespace PrineFen.Plugins.Common.CellUnion
{
	public interface IFields
	{
		string FieldName { get; }
		string Description { get; }
		object CurrentValue { get; }

		void UpdateValue(object newValue);
	}
}
