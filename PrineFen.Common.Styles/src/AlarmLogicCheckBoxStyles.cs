/*
 * Code-behind that loads the check box styles resource dictionary defined in markup.
 */
using System.Windows;

namespace PrineFen.Common.Styles
{
    public partial class AlarmLogicCheckBoxStyles : ResourceDictionary
    {
        public AlarmLogicCheckBoxStyles ()
        {
            InitializeComponent ();
        }
    }
}
