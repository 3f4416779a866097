/*
 * Wraps a StackPanel model as one display line. Items holds the converted child view models and is
 * set when the line is built.
 */
using System.Collections.Generic;
using PrineFen.Plugins.Common.MeasurementsBrowser.Model;

namespace PrineFen.Plugins.Common.MeasurementsBrowser
{
    public class LineViewModel
    {
        public LineViewModel(StackPanel line)
        {
            Source = line;
        }

        public StackPanel Source { get; private set; }

        public System.Windows.Controls.Grid Grid { get; set; }

        public List<object> Items { get; set; }
    }
}
