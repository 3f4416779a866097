/*
 * The XAML resource dictionary for the plugin. It keeps the view model that it receives.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PrineFen.Interfaces;
using PrineFen.Interfaces.Configurations;
using PrineFen.Plugins;
using PrineFen.Interfaces.Plugins;
using PrineFen.Plugins.Common.MeasurementsBrowser.Model;

namespace PrineFen.Plugins.Common.MeasurementsBrowser
{
    public partial class MeasurementsBrowserView : ResourceDictionary
    {
        public MeasurementBrowserViewModel ViewModel { get; set; }

        public MeasurementsBrowserView(MeasurementBrowserViewModel measurementBrowserViewModel)
        {
            ViewModel = measurementBrowserViewModel;
            // ViewModel is assigned before InitializeComponent, so it is already set when the XAML
            // content loads.
            InitializeComponent();
        }
    }
}
