/*
 * Loads a XAML-defined resource dictionary and exposes four icon brushes, each looked up by key on
 * every read.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PrineFen.Styles
{
    public partial class MessageBoxIcons : System.Windows.ResourceDictionary
    {
        public MessageBoxIcons()
        {
            // Must run first, because it loads the keyed entries that the properties read.
            InitializeComponent();
        }

        /// <summary>
        /// Returns null when the key is missing or its value is not a Brush.
        /// </summary>
        public Brush Error { get { return this["MessageBoxIcon_Error"] as Brush; } }
        public Brush Information { get { return this["MessageBoxIcon_Information"] as Brush; } }
        public Brush Question { get { return this["MessageBoxIcon_Question"] as Brush; } }
        public Brush Warning { get { return this["MessageBoxIcon_Warning"] as Brush; } }

    }
}
