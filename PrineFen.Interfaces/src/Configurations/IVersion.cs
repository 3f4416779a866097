namespace PrineFen.Interfaces.Configurations
{
    /// <summary>
    /// версия прошивки
    /// </summary>
    public interface IVersion
    {
        /// <summary>
        /// Описание версии прошивки
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Версия
        /// </summary>
        double Version { get; }
    }
}
