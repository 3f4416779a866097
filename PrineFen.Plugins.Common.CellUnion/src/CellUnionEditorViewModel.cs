/*
 * Shows a union-typed parameter as one editor per union key and rebuilds the parameter value
 * whenever one of them changes. UpdateValue creates the fields only on its first call that finds a
 * union type, each wired to OnValueChanged; every call then pushes the parameter's current value
 * into all fields.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PrineFen.Interfaces.Plugins;
using PrineFen.XmlModuleConfigurationsProviderDataTypes.DataTypes;

namespace PrineFen.Plugins.Common.CellUnion
{
	using System.ComponentModel.Composition;

	[Export(typeof(IPlugin))]
	public class CellUnionEditorViewModel : CellValueEditorBase
	{
		private UnionDataType unionDataType;

		public CellUnionEditorViewModel()
		{
			Fields = new List<IFields>();
		}

		public List<IFields> Fields { get; }

		public override string Name => "UnionCell";

		public override string ReportValue => "";

		public override void UpdateValue(string stringValue)
		{
			unionDataType = Parameter.DataType as UnionDataType;
			if (Fields.Count == 0 && unionDataType != null)
			{
				foreach (var unionKey in unionDataType.Keys)
				{
					Fields.Add(new Field(unionKey, unionDataType[unionKey], OnValueChanged));
				}
			}

			foreach (var field in Fields)
			{
				field.UpdateValue(Parameter.CurrentValue);
			}
		}

		private void OnValueChanged()
		{
			// Folds every field into the parameter's current value through the union type's
			// IntroduceField, in list order.
			var value = Fields.Aggregate(Parameter.CurrentValue, (current, field) => unionDataType.IntroduceField(field.FieldName, field.CurrentValue, current));
			base.OnValueChanged(value.ToString());
		}

		protected override ResourceDictionary GetResourceDictionary()
		{
			return new CellUnionEditorView();
		}
	}
}
