namespace PrineFen.Interfaces.Configurations
{
    public interface IModuleCommand
    {
        /// <summary>
        /// Имя команды
        /// </summary>
        string Name { get; }

        string Tag { get; }

        string Symbol { set; get; }

        /// <summary>
        /// Необходимость защелки при выполнении команды
        /// </summary>
        bool NeedAlarmLock { get; }

        /// <summary>
        /// Указывает, будет ли команда отображаться на ПК
        /// </summary>
        bool IsVisible { get; }

        /// <summary>
        /// Время, спустя которое команда будет сброшенна на "0"
        /// </summary>
        int ResetInterval { get; }

        /// <summary>
        /// Минимальный регистр доступа
        /// </summary>
        IRegister Register { get; }

        /// <summary>
        /// Код команды
        /// </summary>
        object Code { set; get; }

        /// <summary>
        /// тип данных
        /// </summary>
        IDataType DataType { get; }

        /// <summary>
        /// коллекция контроллеров версий (используется для фильтрации)
        /// </summary>
        IAvailabilityChecker FirmWareAvailabilityChecker { get; }

        /// <summary>
        /// TagRef параметра
        /// </summary>
        string TagsPath { get; }

        /// <summary>
        /// Возможность видеть только групп у которых получен доступ
        /// </summary>
        bool IsPrivateVisibleOnly { get; }

        /// <summary>
        /// Запрашивать подтверждение перед выполнением команды
        /// </summary>
        bool IsRequiresConfirmation { get; }

        /// <summary>
        /// Уведомлять о выполнении 
        /// </summary>
        bool Notify { get; }

        /// <summary>
        /// Текст на кнопке 
        /// </summary>
        string ButtonText { get; set; }
    }
}
