using System;
using System.ComponentModel.Composition;
using System.Windows;
using PrineFen.Interfaces;
using PrineFen.Interfaces.Plugins;

namespace PrineFen.Plugins.Common.CellCalc
{
    /// <summary>
    ///   Класс просмотра значения ячейки
    /// </summary>
    [Export(typeof (IPlugin))]
    public class CellCalcEditViewModel : CellValueEditorBase
    {
        private double b;

        private double k;

        /// <summary>
        ///   Конструктор
        /// </summary>
        public CellCalcEditViewModel()
        {
            k = 1;
            b = 0;
        }

        /// <summary>
        ///   Модульный коэффициент
        /// </summary>
        public double K
        {
            get { return k; }
            set
            {
                k = value;
                ChangeValue();
            }
        }

        /// <summary>
        ///   Модульный сдвиг
        /// </summary>
        public double B
        {
            get { return b; }
            set
            {
                b = value;
                ChangeValue();
            }
        }

        /// <summary>
        ///   Значение ячейки
        /// </summary>
        public Int64 InputValue { get; set; }

        /// <summary>
        ///   Результат значения 
        /// </summary>
        public Double Result { get; set; }

        /// <summary>
        ///   Событие при изменении значения в ячейке
        /// </summary>
        private void ChangeValue()
        {
            Result = k*InputValue + b;

            RaisePropertyChanged("InputValue");
            RaisePropertyChanged("Result");
        }

        #region IEditorPlugin Members
        /// <summary>
        ///   Внешний вид формы просмотра и редактирования значения ячейки
        /// </summary>
        /// <returns> Возвращает ResourceDictionary </returns>
        protected override ResourceDictionary GetResourceDictionary()
        {
            return new CellCalcEditorView();
        }

        /// <summary>
        ///   Имя плагина
        /// </summary>
        public override string Name
        {
            get { return "CellCalc"; }
        }

        /// <summary>
        ///   Обновление значения уставки модуля в редакторе
        /// </summary>
        /// <param name="stringValue"> Значение передаваемое из модуля </param>
        public override void UpdateValue(String stringValue)
        {
            InputValue = string.IsNullOrEmpty(stringValue)
                             ? 0
                             : Int64.Parse(Parameter.CurrentValue.ToString());

            Result = k*InputValue + b;

            RaisePropertyChanged("InputValue");
            RaisePropertyChanged("Result");
        }
        #endregion
    }
}
