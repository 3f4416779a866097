/*
 * Loads the resource dictionary declared in the matching XAML.
 */
using System.Windows;

namespace PrineFen.View
{
    public partial class ModuleDebuggerView : ResourceDictionary
    {
        public ModuleDebuggerView()
        {
            InitializeComponent();
        }
    }
}
