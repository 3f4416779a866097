namespace PrineFen.ViewModel
{
    using System;

    /// <summary>
    /// Контракт модели, которая отображается в виде вкладки.
    /// </summary>
    public interface ITab : IDisposable
    {
        /// <summary>
        /// Акцент (применяется, при поиске)
        /// </summary>
        bool IsAccented { get; set; }

        /// <summary>
        /// Признак "Выбран"
        /// </summary>
        bool IsChecked { get; set; }

        /// <summary>
        /// Вложенная модель.
        /// </summary>
        object Content { get; }

        /// <summary>
        /// Меняет значение IsChecked с генерацией события CheckedChanged.
        /// </summary>
        void CheckWithNotification();

        /// <summary>
        /// Меняет значение IsChecked с генерацией события CheckedChanged при условии что меняется выбранная модель.
        /// </summary>
        void MultiCheckWithNotification(bool isChecked);

        /// <summary>
        /// Возникает при выборе другой модели.
        /// </summary>
        event Action<ITab> CheckedChanged;
    }
}
