/*
 * Resource dictionary whose constructor loads its XAML markup as the flag editor's view.
 */
using System.Windows;

namespace PrineFen.Plugins.Common.CellFlag
{
    public partial class CellFlagEditorView : ResourceDictionary
    {
        public CellFlagEditorView()
        {
            this.InitializeComponent();
        }
    }
}
