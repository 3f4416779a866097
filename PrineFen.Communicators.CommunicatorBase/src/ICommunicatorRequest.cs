namespace PrineFen.Communicators.CommunicatorBase
{
    /// <summary>
    /// Интерфейс для запроса коммуникатора
    /// </summary>
    public interface ICommunicatorRequest
    {
        /// <summary>
        /// Данные запроса
        /// </summary>
        byte[] Data { get; }

        /// <summary>
        /// Является ли пакет тестовым запросом связи
        /// </summary>
        bool IsTestRequest { get; }
    }
}
