using System.Collections.Generic;
using PrineFen.Interfaces.Communicators;

namespace PrineFen.Communicators.CommunicatorBase
{
    /// <summary>
    /// Задача коммуникатора, выполняемая в отдельном потоке.
    /// </summary>
    public class CommunicatorQueueTask : System.IComparable<CommunicatorQueueTask>
    {
        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="packets">Коллекция операций коммуникатора.</param>
        /// <param name="callback">Объект для вызова в callback.</param>
        /// <param name="priority">Приоритет.</param>
        public CommunicatorQueueTask(IEnumerable<CommunicatorQueueTaskOperationData> packets, CommunicatorRequestCallback callback, ECommunicatorRequestPriority priority)
        {
            Operations = packets;
            StateInfo = callback;
            Priority = priority;
        }

        /// <summary>
        /// Приоритет.
        /// </summary>
        public ECommunicatorRequestPriority Priority { get; }

        /// <summary>
        /// Коллекция операций коммуникатора.
        /// </summary>
        public IEnumerable<CommunicatorQueueTaskOperationData> Operations { get; }

        /// <summary>
        /// Объект для вызова в callback.
        /// </summary>
        public CommunicatorRequestCallback StateInfo { get; }

        /// <summary>
        /// Реализация компаратора для сортировки очереди задач.
        /// </summary>
        /// <param name="other">Задача для сравнения.</param>
        public int CompareTo(CommunicatorQueueTask other)
        {
            return Priority.CompareTo(other.Priority);
        }
    }
}
