/*
 * Backs a dialog where the user ticks which saving groups to save. Each supplied group info is
 * wrapped in a GroupItemViewModel. OK copies the infos of the ticked items into
 * SelectedGroupInfos, raises Closed and then passes the whole model to the groupSelected callback,
 * so the callback reads the final selection and Comment. Cancel only raises Closed and never calls
 * the callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using PrineFen.Common.MVVM;
using PrineFen.Interfaces;

namespace PrineFen.ViewModel
{
    public class DialogSavingGroupsViewModel : ViewModelBase, IDialogView
    {
        public string Caption { get; }
        public string Comment { get; set; }
        public bool CommentIsReadOnly { get; }
        public List<ISavingGroupInfo> SelectedGroupInfos { get; }
        public List<GroupItemViewModel> GroupsViewModels { get; }
        public ICommand OkCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand CheckAllCommand { get; set; }
        public ICommand UnCheckAllCommand { get; set; }
        public DialogSavingGroupsViewModel(IEnumerable<ISavingGroupInfo> savingGroupsInfos, Action<DialogSavingGroupsViewModel> groupSelected, string caption, bool commentIsReadOnly = false)
        {
            if (savingGroupsInfos == null) throw new ArgumentNullException(nameof(savingGroupsInfos));
            if (groupSelected == null) throw new ArgumentNullException(nameof(groupSelected));
            Caption = caption;
            CommentIsReadOnly = commentIsReadOnly;
            GroupsViewModels = new List<GroupItemViewModel>();
            SelectedGroupInfos = new List<ISavingGroupInfo>();
            foreach (var savingGroupsInfo in savingGroupsInfos)
                GroupsViewModels.Add(new GroupItemViewModel(savingGroupsInfo));

            // The selection list is refilled before the callback runs, so the callback always sees
            // the current ticks. Closed is raised before the callback is called.
            OkCommand = new RelayCommand(() =>
            {
                // Clearing first keeps a repeated OK from appending the same infos twice.
                SelectedGroupInfos.Clear();
                SelectedGroupInfos.AddRange(GroupsViewModels.FindAll(x => x.IsChecked).Select(x => x.SavingGroupInfo).ToList());
                Closed();
                groupSelected(this);
            }, () => GroupsViewModels.FindAll(x => x.IsChecked).Count > 0);
            CancelCommand = new RelayCommand(() => Closed());
            CheckAllCommand = new RelayCommand(() => { GroupsViewModels.ForEach(x => x.IsChecked = true); });
            UnCheckAllCommand = new RelayCommand(() => { GroupsViewModels.ForEach(x => x.IsChecked = false); });
        }
        public event Action Closed;
    }
}
