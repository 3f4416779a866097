using System;
using System.Collections.Generic;

namespace PrineFen.Interfaces.ModuleScanner
{
    /// <summary>
    /// Состояние сканирования
    /// </summary>
    public class ScanningState
    {
        private readonly Action<ScanningState> stateChanged;
        private double progress;
        private EScanState state;

        /// <param name="_stateChanged">Вызывается при изменении одного из полей состояния</param>
        public ScanningState(Action<ScanningState> _stateChanged)
        {
            stateChanged = _stateChanged;
            FoundModules = new List<ScanResult>();
        }

        /// <summary>
        /// Список обнаруженных модулей
        /// </summary>
        public List<ScanResult> FoundModules { get; }

        /// <summary>
        /// Прогресс сканирования. [0..1]
        /// </summary>
        public double Progress
        {
            get { return progress; }
            set
            {
                progress = value;
                OnStateChanged();
            }
        }

        /// <summary>
        /// Сообщение об ошибке
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Запрошена ли отмена сканирования
        /// </summary>
        public bool IsCancellationRequest { get; private set; }

        /// <summary>
        /// Состояние сканирования
        /// </summary>
        public EScanState State
        {
            get { return state; }
            set
            {
                state = value;
                OnStateChanged();
            }
        }

        /// <summary>
        /// Извещает о произошедших изменениях
        /// </summary>
        private void OnStateChanged()
        {
            stateChanged?.Invoke(this);
        }

        /// <summary>
        /// Запросить отмену сканирования 
        /// </summary>
        public void Cancel()
        {
            IsCancellationRequest = true;
        }
    }
}
