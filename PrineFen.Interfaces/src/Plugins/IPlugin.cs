namespace PrineFen.Interfaces.Plugins
{
    public interface IPlugin
    {
        /// <summary>
        /// Название плагина 
        /// (должна быть идентична имени .DLL файла)
        /// </summary>
        string Name { get; }
    }
}
