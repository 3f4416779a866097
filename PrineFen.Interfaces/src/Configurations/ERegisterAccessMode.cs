namespace PrineFen.Interfaces.Configurations
{
    public enum ERegisterAccessMode : byte
    {
        /// <summary>
        /// Чтение + запись
        /// </summary>
        ReadWrite,

        /// <summary>
        ///  Только чтение
        /// </summary>
        ReadOnly,

        /// <summary>
        /// Только запись
        /// </summary>
        WriteOnly,

        /// <summary>
        /// Нет доступа
        /// </summary>
        None
    }
}
