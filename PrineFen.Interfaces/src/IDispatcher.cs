namespace PrineFen.Interfaces
{
    using System;
    using System.Threading;
    using System.Windows.Threading;

    public interface IDispatcher
    {
        /// <summary>
        /// Показывает обязателен ли вызов метода через Invoke
        /// </summary>
        bool IsInvokeRequired { get; }

        /// <summary>
        /// Поток, создавший Dispatcher
        /// </summary>
        Thread Thread { get; }

        /// <summary>
        /// Dispatcher
        /// </summary>
        Dispatcher Dispatcher { get; }

        /// <summary>
        /// Выполняем действие через диспетчер, без ожидания выполнения
        /// </summary>
        /// <param name="action">Действие</param>
        void BeginInvoke(Action action);

        /// <summary>
        /// Выполняем действие через диспетчер, с ожиданием выполнения
        /// </summary>
        /// <param name="action">Действие</param>
        void Invoke(Action action);
    }
}
