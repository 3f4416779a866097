namespace PrineFen.Interfaces.Plugins
{
    using System.Windows.Media;

    public interface IDefaultNodeEditor
    {
        /// <summary>
        /// Editor для отображения
        /// (при отсутствии наличия верного плагина)
        /// </summary>
        Visual View { get; }

        /// <summary>
        /// Обновляет параметры
        /// </summary>
        void Refresh();

        /// <summary>
        /// Обновляет только параметры которые отмечены как требующие обновления
        /// </summary>
        void RefreshRefreshingParameters();
    }
}
