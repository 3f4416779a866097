namespace PrineFen.ViewModel
{
    /// <summary>
    /// Контракт для команд
    /// </summary>
    public interface ISimpleCommand
    {
        void Undo();
        void Redo();
    }
}
