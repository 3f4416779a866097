/*
 * Wraps a parameter group with a check box state for report selection. Groups start checked, and
 * every change of IsChecked raises a notification.
 */
using PrineFen.Common.MVVM;
using PrineFen.Interfaces.Configurations;

namespace PrineFen.ViewModel
{
    public class ReportGroupItem : ViewModelBase
    {
        private bool isChecked;
        public ReportGroupItem(IParameterGroup group)
        {
            Group = group;
            isChecked = true;
        }

        public IParameterGroup Group { get; set; } 

        public bool IsChecked { get
            {
                return isChecked;
            }
            set
            {
                isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }

    }
}
