/*
 * Code-behind that loads the measurement results style dictionary defined in markup.
 */
using System.Windows;

namespace PrineFen.Common.Styles
{
    public partial class MeasurementResultsPluginStyle : ResourceDictionary
    {
        public MeasurementResultsPluginStyle()
        {
            InitializeComponent();
        }
    }
}
