/*
 * Code-behind for the resource dictionary that holds the simple cell editor's text box. A click on
 * an unfocused box gives it focus; gaining focus or a double-click then selects the whole text, or
 * clears the box when the bound view model has no value yet, so the placeholder text is never
 * edited.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PrineFen.DefaultPlugins
{
    public partial class SimpleCellEditorView : ResourceDictionary
    {
        public SimpleCellEditorView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The text box's Tag must hold its SimpleCellEditorViewModel. A null raw value means the
        /// box shows the placeholder from StringValue, so it is cleared instead of selected.
        /// </summary>
        private void SelectText(object sender)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;

            if (((SimpleCellEditorViewModel) textBox.Tag)._stringValue != null)
                textBox.SelectAll();
            else
                textBox.Clear();
        }

        /// <summary>
        /// A click on a box without keyboard focus only moves focus there; the GotKeyboardFocus
        /// handler then runs SelectText.
        /// </summary>
        private void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null || textBox.IsKeyboardFocusWithin)
                return;

            textBox.Focus();
        }

        private void FocusElement_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SelectText(sender);
        }

        private void FocusElement_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            SelectText(sender);
        }
    }
}
