/*
 * Table row item that wraps one group view model. It holds the group and a header view model
 * created once from it, and it exposes the group's own ParameterViewModels list directly instead
 * of a copy.
 */
using System.Collections.Generic;
using PrineFen.ViewModel;

namespace PrineFen.DefaultPlugins
{
    public class GroupRowItem
    {
        public GroupRowItem(DefaultNodeEditorViewModel group)
        {
            Group = group;
            TableGroupHeader = new TableGroupHeaderViewModel(Group);
        }

        public DefaultNodeEditorViewModel Group { get;}

        public TableGroupHeaderViewModel TableGroupHeader { get; set; }

        public List<ParameterViewModel> Parameters => Group.ParameterViewModels;
    }
}
