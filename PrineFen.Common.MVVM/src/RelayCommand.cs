/*
 * Wraps delegates as ICommand objects, in a plain form and a form with a typed parameter. When no
 * canExecute delegate is given, the command is always enabled.
 */
using System;
using System.Windows.Input;

namespace PrineFen.Common.MVVM
{
    /// <summary>
    /// Команда, выполняющая переданное действие
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// CanExecuteChanged forwards handlers to CommandManager.RequerySuggested, so WPF
        /// re-queries CanExecute on its own schedule and the command never raises the event itself.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => canExecute == null || canExecute();

        public void Execute(object parameter) => execute();
    }

    /// <summary>
    /// Команда с параметром, выполняющая переданное действие
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// The parameter is cast straight to T. A value of another type throws
        /// InvalidCastException, and a null parameter throws NullReferenceException when T is a
        /// value type.
        /// </summary>
        public bool CanExecute(object parameter) => canExecute == null || canExecute((T)parameter);

        public void Execute(object parameter) => execute((T)parameter);
    }
}
