namespace PrineFen.Interfaces.Configurations
{
    public interface ICommunicationInfo
    {
        /// <summary>
        /// Имя коммуникатора, связанного с платой
        /// </summary>
        string CommunicatorName { get; }

        /// <summary>
        /// Параметры, необходимые для соединения 
        /// (к примеру скорость соединения, адрес устройства, имя хоста, ...)
        /// </summary>
        string Settings { get; }
    }
}
