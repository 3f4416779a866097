/*
 * Wraps a module command in a bindable command that hands execution to the owner's callback. A
 * flag decides whether the command can run.
 */
using System;
using System.Windows.Input;
using PrineFen.Common.MVVM;
using PrineFen.Interfaces.Configurations;

namespace PrineFen.ViewModel
{
    /// <summary>
    /// Кнопка команды модуля. Выполнение передается владельцу; EnableUpdate разрешает или запрещает команду
    /// (по состоянию логики тревоги).
    /// </summary>
    public class ModuleCommandViewModel : ViewModelBase
    {
        private bool isUpdateEnabled = true;

        public ModuleCommandViewModel(IModuleCommand moduleCommand, Action<IModuleCommand> execute)
        {
            // A null module command fails at construction rather than when the command runs.
            ModuleCommand = moduleCommand ?? throw new ArgumentNullException(nameof(moduleCommand));
            Command = new RelayCommand(() => execute(ModuleCommand), () => isUpdateEnabled);
        }

        public IModuleCommand ModuleCommand { get; }

        public ICommand Command { get; }

        /// <summary>
        /// The flag starts true. Setting it raises no notice here, so a bound button picks up the
        /// change only when CanExecute is queried again.
        /// </summary>
        public void EnableUpdate(bool enable)
        {
            isUpdateEnabled = enable;
        }
    }
}
