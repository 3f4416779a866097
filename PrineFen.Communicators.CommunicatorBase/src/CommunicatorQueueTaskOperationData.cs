using System.Collections.Generic;

namespace PrineFen.Communicators.CommunicatorBase
{
    /// <summary>
    /// Операция коммуникатора.
    /// </summary>
    public class CommunicatorQueueTaskOperationData
    {
        /// <summary>
        /// Конструктор класса операции коммуникатора.
        /// </summary>
        /// <param name="request">Объект запроса.</param>
        /// <param name="registers">Информация о регистрах, задействованных в операции.</param>
        /// <param name="dataAddress">Адрес данных.</param>
        public CommunicatorQueueTaskOperationData(ICommunicatorRequest request, IEnumerable<RegisterCompletedActionsInfo> registers, int dataAddress)
        {
            RegisterCompletedActionsInfos = registers;
            Request = request;
            DataAddress = dataAddress;
        }

        /// <summary>
        /// Адрес данных.
        /// </summary>
        public int DataAddress { get; }

        /// <summary>
        /// Объект запроса.
        /// </summary>
        public ICommunicatorRequest Request { get; }

        /// <summary>
        /// Регистры, задействованные в групповой записи.
        /// </summary>
        public IEnumerable<RegisterCompletedActionsInfo> RegisterCompletedActionsInfos { get; }
    }
}
