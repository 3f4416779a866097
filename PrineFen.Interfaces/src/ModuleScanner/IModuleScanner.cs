namespace PrineFen.Interfaces.ModuleScanner
{
    using System;
    using System.Windows.Media;

    public interface IModuleScanner
    {
        string Name { get; }

        /// <summary>
        /// Представление настроек для сканирования.
        /// Например, все настройки, которые необходимы для инициализации работы с устройством
        /// </summary>
        Visual ScanSettingsWidget { get; }

        /// <summary>
        /// Начинает сканирования модулей
        /// </summary>
        void BeginScan(Action<ScanningState> callbackState);
    }
}
