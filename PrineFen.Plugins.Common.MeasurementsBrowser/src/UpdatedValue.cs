/*
 * Base for value displays that refresh themselves when Update is called.
 */
using PrineFen.Common.MVVM;

namespace PrineFen.Plugins.Common.MeasurementsBrowser
{
    public abstract class UpdatedValue : ViewModelBase
    {
        public abstract void Update();
    }
}
