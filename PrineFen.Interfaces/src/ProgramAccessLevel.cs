namespace PrineFen.Interfaces
{
    /// <summary>
    /// Класс для определения текущего уровня доступа к программе
    /// </summary>
    public class ProgramAccessLevel
    {
        /// <summary>
        /// Текущая конфигурация программы защищена паролем
        /// </summary>
        public static bool IsProtected { get; set; }
    }
}
