/*
 * Table row item for one parameter. The header wraps the parameter given to the constructor, but
 * Parameters starts empty and that parameter is not added to it. GroupName is read from the first
 * entry in Parameters, so it stays null until the list has an item.
 */
using System.Collections.Generic;
using System.Linq;
using PrineFen.ViewModel;

namespace PrineFen.DefaultPlugins
{
    public class ParameterRowItem
    {
        public ParameterRowItem(ParameterViewModel parameterViewModel)
        {
            TableParameterHeader = new TableParameterHeaderViewModel(parameterViewModel);
            Parameters = new List<ParameterViewModel>();
        }

        public TableParameterHeaderViewModel TableParameterHeader { get; set; }

        public List<ParameterViewModel> Parameters { get; set; }

        public string GroupName => Parameters.FirstOrDefault()?.GroupName;
    }
}
