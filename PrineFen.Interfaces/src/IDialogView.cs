namespace PrineFen.Interfaces
{
    using System;

    /// <summary>
    /// Диалоговое окно
    /// </summary>
    public interface IDialogView
    {
        event Action Closed;
    }
}
