namespace PrineFen.Interfaces.Configurations
{
    public enum EValueAdmission : byte
    {
        /// <summary>
        /// Значение меньше минимального
        /// </summary>
        Less,

        /// <summary>
        /// Значение допустимо
        /// </summary>
        Normal,

        /// <summary>
        /// Значение больше максимального
        /// </summary>
        Greater
    }
}
