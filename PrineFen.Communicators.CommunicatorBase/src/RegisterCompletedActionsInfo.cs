using PrineFen.Interfaces.Configurations;

namespace PrineFen.Communicators.CommunicatorBase
{
    /// <summary>
    /// Информация о выполненных действиях регистра.
    /// </summary>
    public class RegisterCompletedActionsInfo
    {
        private int currentCompletedAction;

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="register">Регистр.</param>
        /// <param name="actionsAmount">Количество действий.</param>
        public RegisterCompletedActionsInfo(IRegister register, int actionsAmount)
        {
            Register = register;
            ActionsAmount = actionsAmount;
        }

        /// <summary>
        /// Регистры, задействованные в групповой записи.
        /// </summary>
        public IRegister Register { get; }

        /// <summary>
        /// Колличество действий, выполняемых с регистром.
        /// </summary>
        public int ActionsAmount { get; }

        /// <summary>
        /// Признак того что все действия выполнены.
        /// </summary>
        public bool IsAllActionsCompleted => currentCompletedAction == ActionsAmount;

        /// <summary>
        /// Фиксирует одно выполненное действие для регистра
        /// </summary>
        public void PerformAction()
        {
            currentCompletedAction++;
        }
    }
}
