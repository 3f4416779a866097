/*
 * Code-behind that loads the union editor's resource dictionary markup.
 */
using System.Windows;

namespace PrineFen.Plugins.Common.CellUnion
{
	using System.Windows.Controls;

	public partial class CellUnionEditorView : ResourceDictionary
	{
		public CellUnionEditorView() => InitializeComponent();
	}
}
