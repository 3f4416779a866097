namespace PrineFen.ViewModel
{
    /// <summary>
    /// Ориентация
    /// </summary>
    public enum EAlignment
    {
        Vertical,
        Horizontal
    }

    /// <summary>
    ///  Состояни конфигурации
    /// </summary>
    public enum EConfigurationState
    {
        /// <summary>
        /// Работа с файлом
        /// </summary>
        WorkWithFile,

        /// <summary>
        /// Работа с модулем
        /// </summary>
        WorkWithModule,

        /// <summary>
        /// Работа с поиском
        /// </summary>
        WorkWithSearch,

        /// <summary>
        /// Работа с новой конфигурацией 
        /// </summary>
        WorkWithNewConfig
    }
}
