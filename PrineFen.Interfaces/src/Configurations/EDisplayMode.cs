namespace PrineFen.Interfaces.Configurations
{
    public enum EDisplayMode
    {
        /// <summary>
        /// Отобразить группу на всех плагинах
        /// </summary>
        All,

        /// <summary>
        /// Отобразить группу только на установленном плагине
        /// </summary>
        PluginOnly
    }
}
