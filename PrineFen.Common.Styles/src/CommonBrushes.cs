/*
 * Exposes named brushes as static properties, each read by key from one private shared instance of
 * the markup-defined brush dictionary.
 */
using System.Windows;
using System.Windows.Media;

namespace PrineFen.Common.Styles
{
    public partial class CommonBrushes
    {
        /// <summary>
        /// Created once, when the class is first used, and reused for every later lookup.
        /// </summary>
        private static readonly CommonBrushes _instance = new CommonBrushes();

        /// <summary>
        /// Кисть "Значение модуля не равно текущему"
        /// </summary>
        public static Brush BrushModuleValueIsNotEqualCurrentValue => 
            (Brush) _instance["BrushModuleValueIsNotEqualCurrentValue"];

        private CommonBrushes()
        {
            InitializeComponent();
        }
    }
}
