using System;

namespace PrineFen.Communicators.CommunicatorBase
{
    /// <summary>
    /// Интерфейс поставщика команд коммуникатору
    /// </summary>
    public interface ICommunicatorDataProvider : IDisposable
    {
        /// <summary>
        /// Имя коммуникатора
        /// </summary>
        string Name { get; }
        
        /// <summary>
        /// Имя или настроечные данные порта подключения
        /// </summary>
        string PortName { get; set; }

        /// <summary>
        /// Признак того что подключение установлено
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Инициализация
        /// </summary>
        void InitOrReconnect();

        /// <summary>
        /// выполнить запрос
        /// </summary>
        /// <param name="requestCommand">Запрос</param>
        /// <returns>Ответ</returns>
        byte[] ExecuteCommand(ICommunicatorRequest requestCommand);

        /// <summary>
        /// Оборвать связь
        /// </summary>
        void Close();

        /// <summary>
        /// Получить список коннектов
        /// </summary>
        string[] GetConnectionNames();
    }
}
