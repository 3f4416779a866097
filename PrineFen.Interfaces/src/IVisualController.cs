namespace PrineFen.Interfaces
{
    using System;
    using System.Windows;

    public interface IVisualController
    {
        IDispatcher Dispatcher { get; }

        /// <summary>
        /// Выводит сообщение для пользователя
        /// </summary>
        /// <param name="infoMessageData">Сообщение</param>
        void ShowInfoMessage(InfoMessageData infoMessageData);

        /// <summary>
        /// Показывает модальное диалоговое окно
        /// </summary>
        /// <param name="view">Диалоговое окно, которое необходимо показать</param>
        void ShowDialog(IDialogView view);

        /// <summary>
        /// Выводит диалоговое окно
        /// </summary>
        /// <param name="message">Сообщение</param>
        /// <param name="buttons">Кнопки управления</param>
        /// <param name="icon">Иконка</param>
        void ShowMessageBox(string message, MessageBoxButton buttons = MessageBoxButton.OK,
            System.Windows.Forms.MessageBoxIcon icon = System.Windows.Forms.MessageBoxIcon.Asterisk,
            Action<System.Windows.Forms.DialogResult> result = null);

        /// <summary>
        /// Показывает диалоговое окно ожидания (блокирующее окружение) 
        /// </summary>
        /// <returns>Действие, закрывающее диалоговое окно</returns>
        Action ShowLoadingDialog();
    }
}
