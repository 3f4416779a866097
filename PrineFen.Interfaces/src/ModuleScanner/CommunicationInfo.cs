using PrineFen.Interfaces.Configurations;

namespace PrineFen.Interfaces.ModuleScanner
{
    /// <summary>
    /// Имплементация контракта ICommunicationInfo
    /// </summary>
    public class CommunicationInfo : ICommunicationInfo
    {
        /// <summary>
        /// Название класса модуля коммуникации
        /// </summary>
        public string CommunicatorName { get; set; }

        /// <summary>
        /// Настройки 
        /// </summary>
        public string Settings { get; set; }
    }
}
