namespace PrineFen.Interfaces.Configurations
{
    public enum ETableView
    {
        /// <summary>
        /// Автоматическое отображение таблицы
        /// </summary>
        Auto,

        /// <summary>
        /// Группу необходимо отобразить в виде таблицы, где строчки это перечень параметров, а колонки это плагины
        /// </summary>
        ParamatersAsColumns,

        /// <summary>
        ///  Группу необходимо отобразить в виде таблицы, где строчки это перечень плагинов, а колонки это параметры
        /// </summary>
        NodesAsColumns
    }
}
