/*
 * Code-behind for a XAML resource dictionary; the constructor loads its markup.
 */
using System.Windows;

namespace PrineFen.Plugins.Common.CellEnum
{
    public partial class CellEnumEditorView : ResourceDictionary
    {
        public CellEnumEditorView()
        {
            InitializeComponent();
        }
    }
}
