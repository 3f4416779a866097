namespace PrineFen
{
    // ПРАВА ДОСТУПА
    /// <summary>
    /// Права доступа пользователя к настройкам
    /// </summary>
    public enum EUserRight
    {
        PrivateWriteAccessParametersWriteToModule, //Запись параметров в модуль с правами третьего уровня доступа
        ModuleDebugger                             // Просмотр сообщений с модуля
    }
}
