namespace PrineFen.Interfaces.Configurations
{
    using PrineFen.Interfaces.ModuleScanner;
    using System.Collections.Generic;

    /// <summary>
    /// Конфигурация модуля.
    /// На основе данного описания автоматически строится графический интерфейс для работы с устройством.
    /// </summary>
    public interface IModuleLayout
    {
        /// <summary>
        /// Информация о конфигурации модуля 
        /// </summary>
        IModuleLayoutInfo ModuleInfo { get; }

        /// <summary>
        /// Поддерживаемые модулем коммункации
        /// </summary>
        IEnumerable<ICommunicationInfo> Communications { get; }

        /// <summary>
        /// Перечень версий прошивок, на которых определяется описание модуля
        /// </summary>
        IEnumerable<IVersion> FirmwareVersions { get; }

        /// <summary>
        /// Перечень команд, которые может выполнять устройство
        /// </summary>
        IEnumerable<IModuleCommand> ModuleCommands { get; }

        /// <summary>
        /// Группа параметров (возможно вложенная), с которой состоит все устройство
        /// </summary>
        IParameterGroup ParametersGroup { get; }

        /// <summary>
        /// Параметр, являющийся ID модуля
        /// </summary>
        IParameter ModuleNumberParameter { get; }

        /// <summary>
        /// Параметр, отвечающий за запирание защелки модуля
        /// </summary>
        IParameter AlarmLogicParameter { get; }

        /// <summary>
        /// Указывает, имеется ли возможность разграничивать уровни доступов к защелке?
        /// Например, если для модуля отсутствует группа параметров с параметр от AlarmLogicParameter, то имеет смысл устанавливать данное свойство в False
        /// Если для модуля существуют группы параметров, которые перекрывают доступ к AlarmLogicParameter, то в этом случае устанавливается свойство в true
        /// Если Null (по умолчанию), то определяется автоматически при попытке чтения состояния защелки
        /// </summary>
        bool? IsLockedAlarmLogic { get; }

        /// <summary>
        /// Описание перепрошиваемых регистров модуля
        /// </summary>
        IEnumerable<IParameter> FirmwareParameters { get; }

        /// <summary>
        /// Группы параметров для формирования отчета
        /// </summary>
        IEnumerable<IParameterGroup> ReportGroups { get; }

        /// <summary>
        /// Группы параметров для сохранения в файл и загрузки из файла
        /// </summary>
        IEnumerable<ISavingGroupInfo> SavingGroups { get; }

        /// <summary>
        /// Период обновления параметров в группе Монитор, мСек
        /// </summary>
        int RefreshPeriod { get; }

        /// <summary>
        /// Период проверки соединения с устройством
        /// </summary>
        int TestConnectionPeriod { get; set; }

        /// <summary>
        /// Перечень всех типов данных
        /// </summary>
        IDictionary<string, IDataType> DataTypes { get; }

        /// <summary>
        /// Перечень всех числовых форматов отображения
        /// </summary>
        IDictionary<string, IFormatMeasure> FormatMeasures { get; }

        /// <summary>
        /// Фильтрует конфигурацию по заданной прошивки модуля, a
        /// сортирует параметры модуля по psm сигнатуре
        /// </summary>
        /// <param name="version">Версия для фильтрации</param>
        /// <returns>Конфигурация по-умолчанию, если параметр пуст вернет конфигурацию, которая была <see cref="IModuleLayoutsProvider.CreateModuleLayout"/></returns>
        IModuleLayout FilterByFirmwareVersion(IVersion version);
    }
}
