using System;
using System.Threading;
using System.Windows.Threading;

namespace PrineFen.Interfaces
{
    /// <summary>
    /// Обертка для Windows диспетчера.
    /// </summary>
    public class WindowsDispatcherWrapper : IDispatcher
    {
        /// <summary>
        /// Диспетчер.
        /// </summary>
        public Dispatcher WindowsDispatcher { get; }

        /// <summary>
        /// Конструктор. Предоставляет текущий контекст диспетчера.
        /// </summary>
        /// <param name="dispatcher">Диспетчер.</param>
        public WindowsDispatcherWrapper(Dispatcher dispatcher)
        {
            WindowsDispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        public WindowsDispatcherWrapper()
        {
            WindowsDispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Выполнить действие асинхронно в контексте основного потока.
        /// </summary>
        /// <param name="action">Выполняемое действие.</param>
        public void BeginInvoke(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            WindowsDispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Выполнить действие синхронно в контексте основного потока.
        /// </summary>
        /// <param name="action">Выполняемое действие.</param>
        public void Invoke(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            WindowsDispatcher.Invoke(action);
        }

        /// <summary>
        /// Есть ли запрос на вызов.
        /// </summary>
        public bool IsInvokeRequired
        {
            get
            {
                return WindowsDispatcher.Thread.ManagedThreadId != Thread.CurrentThread.ManagedThreadId;
            }
        }

        /// <summary>
        /// Поток диспетчера.
        /// </summary>
        public Thread Thread
        {
            get
            {
                return WindowsDispatcher.Thread;
            }
        }

        /// <summary>
        /// Текущий диспетчер.
        /// </summary>
        public Dispatcher Dispatcher
        {
            get
            {
                return WindowsDispatcher;
            }
        }
    }
}
