/*
 * Behaves exactly like WhiteNumberValueViewModel; only the type differs, and it is chosen for the
 * BlackTextBox view type.
 */
namespace PrineFen.Plugins.Common.MeasurementsBrowser
{
    public class BlackNumberValueViewModel : WhiteNumberValueViewModel
    {
        public BlackNumberValueViewModel(MeasurementParameterViewModel parameter)
            : base(parameter)
        {
        }
    }
}
