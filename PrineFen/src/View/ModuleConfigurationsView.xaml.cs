/*
 * Loads the resource dictionary declared in the matching XAML.
 */
using System.Windows;

namespace PrineFen.View
{
    public partial class ModuleConfigurationsView : ResourceDictionary
    {
        public ModuleConfigurationsView()
        {
            InitializeComponent();
        }
    }
}
