/*
 * Code-behind for the configuration tab header. Toggle changes go to
 * TabModuleConfigurationViewModel.MultiCheckWithNotification, and a click on the border goes to
 * CheckWithNotification. The view model is reached through the sender's Tag. The border's opacity
 * gives pointer feedback: 1 when idle, 0.8 while hovered, 0.5 while pressed, and 0.8 again on
 * release because the pointer is still over it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using PrineFen.View.Tabs;

namespace PrineFen.View.Tabs
{
    public partial class TabModuleConfigurationView : ResourceDictionary
    {
        public TabModuleConfigurationView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Checked and Unchecked share one body and both pass the button's current IsChecked value.
        /// </summary>
        private void ToggleButton_OnChecked(object sender, RoutedEventArgs e)
        {
            ((TabModuleConfigurationViewModel)((FrameworkElement)sender).Tag).MultiCheckWithNotification(((ToggleButton)sender).IsChecked!.Value);
        }

        private void ToggleButton_OnUnchecked(object sender, RoutedEventArgs e)
        {
            ((TabModuleConfigurationViewModel)((FrameworkElement)sender).Tag).MultiCheckWithNotification(((ToggleButton)sender).IsChecked!.Value);
        }

        /// <summary>
        /// The view model is checked before the opacity returns to the hover level.
        /// </summary>
        private void Border_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            ((TabModuleConfigurationViewModel)((FrameworkElement)sender).Tag).CheckWithNotification();

            ((UIElement)sender).Opacity = 0.8;
        }

        private void Border_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            ((UIElement)sender).Opacity = 0.5;
        }

        private void Border_OnMouseEnter(object sender, MouseEventArgs e)
        {
            ((UIElement)sender).Opacity = 0.8;
        }

        private void Border_OnMouseLeave(object sender, MouseEventArgs e)
        {
            ((UIElement)sender).Opacity = 1;
        }
    }
}
