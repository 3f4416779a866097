/*
 * Code-behind for the debugger tab header. Toggle changes go to
 * TabModuleDebuggerViewModel.MultiCheckWithNotification, and a border click calls
 * CheckWithNotification. The view model is reached through the sender's Tag. The opacity feedback
 * is 1 when idle, 0.8 while hovered and 0.5 while pressed. On release it returns to 1, not to the
 * hover level.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace PrineFen.View.Tabs
{
    public partial class TabModuleDebuggerView : ResourceDictionary
    {
        public TabModuleDebuggerView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The nullable IsChecked is cast to bool, so a null state would throw here.
        /// </summary>
        private void ToggleButton_OnChecked(object sender, RoutedEventArgs e)
        {
            ((TabModuleDebuggerViewModel)((FrameworkElement)sender).Tag).MultiCheckWithNotification((bool)((ToggleButton)sender).IsChecked);
        }

        private void ToggleButton_OnUnchecked(object sender, RoutedEventArgs e)
        {
            ((TabModuleDebuggerViewModel)((FrameworkElement)sender).Tag).MultiCheckWithNotification((bool)((ToggleButton)sender).IsChecked);
        }

        /// <summary>
        /// The tab is checked first, then the opacity goes back to fully opaque.
        /// </summary>
        private void Border_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            ((TabModuleDebuggerViewModel)((FrameworkElement)sender).Tag).CheckWithNotification();

            ((UIElement)sender).Opacity = 1;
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
