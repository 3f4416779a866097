/*
 * Pairs a saving group info with a check-box state that starts checked and raises a change notice
 * on every set.
 */
using PrineFen.Common.MVVM;
using PrineFen.Interfaces;

namespace PrineFen.ViewModel
{
    public class GroupItemViewModel : ViewModelBase
    {
        private bool isChecked;
        public GroupItemViewModel(ISavingGroupInfo savingGroupInfo)
        {
            SavingGroupInfo = savingGroupInfo;
            isChecked = true;
        }

        public ISavingGroupInfo SavingGroupInfo { get; set; }

        public bool IsChecked { get
            {
                return isChecked;
            }
            set
            {
                isChecked = value;
                // The property name is passed as a literal string, so renaming IsChecked means
                // changing this string too.
                RaisePropertyChanged("IsChecked");
            }
        }

    }
}
