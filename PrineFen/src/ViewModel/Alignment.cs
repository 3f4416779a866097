/*
 * Wraps an EAlignment value so it can be picked from a list, and shows it through ToString as a
 * localized label from Resources.
 */
using PrineFen.Properties;

namespace PrineFen.ViewModel
{
    /// <summary>
    /// Ориентация редакторов для выбора в списке
    /// </summary>
    public class Alignment
    {
        public Alignment(EAlignment type)
        {
            Type = type;
        }

        public EAlignment Type { get; }

        /// <summary>
        /// Any value other than Vertical gets the horizontal label.
        /// </summary>
        public override string ToString() => Type == EAlignment.Vertical ? Resources.TabsPanelViewModel_Vertical : Resources.TabsPanelViewModel_Horizontal;
    }
}
