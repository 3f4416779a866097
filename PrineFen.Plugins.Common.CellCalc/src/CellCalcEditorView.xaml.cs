using System.Windows;

namespace PrineFen.Plugins.Common.CellCalc
{
    /// <summary>
    ///   Логика взаимодействия для CellCalcEditorView.xaml
    /// </summary>
    public partial class CellCalcEditorView : ResourceDictionary
    {
        /// <summary>
        ///   Конструктор
        /// </summary>
        public CellCalcEditorView()
        {
            InitializeComponent();
        }
    }
}
