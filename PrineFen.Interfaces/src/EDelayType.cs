namespace PrineFen.Interfaces
{
    public enum EDelayType
    {
        /// <summary>
        /// Короткая задержка
        /// </summary>
        Short,

        /// <summary>
        /// Средняя задержка
        /// </summary>
        Medium,

        /// <summary>
        /// Длинная задержка
        /// </summary>
        Long
    }
}
