/*
 * Wraps a Block model for display. Width limits come from the model, and Items is filled with
 * child view models by MeasurementBrowserViewModel.
 */
using System.Collections.Generic;
using PrineFen.Common.MVVM;
using PrineFen.Plugins.Common.MeasurementsBrowser.Model;

namespace PrineFen.Plugins.Common.MeasurementsBrowser
{
    public class BlockViewModel : ViewModelBase
    {
        public BlockViewModel(Block block)
        {
            Source = block;
        }

        public Block Source { get; private set; }

        /// <summary>
        /// A zero or negative width in the model becomes null, so the view gets no limit. For
        /// example, MinWidth 0 gives null.
        /// </summary>
        public double? MinWidth => Source.MinWidth > 0 ? Source.MinWidth : (double?)null;

        public double? MaxWidth => Source.MaxWidth > 0 ? Source.MaxWidth : (double?)null;

        public List<object> Items { get; set; }
    }
}
