/*
 * Named list of group view models, whose plain auto-properties do not raise change notifications.
 */
using System.Collections.Generic;
using PrineFen.Common.MVVM;

namespace PrineFen.DefaultPlugins
{
    public class SplitColumnGroupItem : ViewModelBase
    {
        public string Name { get; set; }

        public List<DefaultNodeEditorViewModel> ParameterGroupViewModels { get; set; }
    }
}
