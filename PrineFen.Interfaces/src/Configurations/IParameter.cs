namespace PrineFen.Interfaces.Configurations
{
    using System;

    public interface IParameter : ICloneable
    {
        /// <summary>
        /// имя параметра
        /// </summary>
        string Name { get; }

        string Tag { get; }

        /// <summary>
        /// описание параметра
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Минимальный регистр доступа
        /// </summary>
        IRegister Register { get; }

        /// <summary>
        /// Значение параметра в указанном числовом формате (например, "1.23 мг/м3")
        /// </summary>
        string CurrentValueString { set; get; }

        /// <summary>
        /// Значение параметра в виде числа (типизирована по параметру DataType) (например, 1.23
        /// </summary>
        object CurrentValue { set; get; }

        /// <summary>
        /// Значение параметра полученное непосредственно из прибора
        /// </summary>
        object ModuleValue { set; get; }

        /// <summary>
        /// Числовой формат параметра для отображения
        /// </summary>
        IFormatMeasure Format { get; }

        /// <summary>
        /// коллекция контроллеров версий (используется для заполнения)
        /// </summary>
        IAvailabilityChecker FirmWareAvailabilityChecker { get; }

        /// <summary>
        /// Определяет можно ли обновлять состояние узла.
        /// (Необходимо в случаях когда полученное значение будет автоматически записываться в узел)
        /// </summary>
        bool IsRefreshing { get; }

        /// <summary>
        /// тип данных
        /// </summary>
        IDataType DataType { get; }

        /// <summary>
        /// служебная(вспомогательная) информация
        /// предназначена для входящей информации (вычисляется по возсожности)
        /// </summary>
        string AdditionalInfo { get; }

        /// <summary>
        /// группа параметров
        /// ,к которой относится данный параметр
        /// </summary>
        IParameterGroup ParameterGroup { get; }

        /// <summary>
        /// TageRef параметра
        /// </summary>
        string TagsPath { get; }

        /// <summary>
        /// возможность записи параметра в режиме секретный
        /// </summary>
        bool IsPrivateWriteAccess { get; }

        /// <summary>
        /// Будет значение параметра read-only отображться (readonly textbox )?
        /// </summary>
        bool ModuleValueIsNotEqualCurrentValue { get; }

        /// <summary>
        /// зазвание серератора для группы
        /// (при использовании разбиения группы ,если в одной группе было больше 9-ти параметров)
        /// </summary>
        string SeparatorGroupName { get; }

        /// <summary>
        /// Записывать параметр в устройство сразу после его ввода пользователем
        /// </summary>
        bool ImmediateWrite { get; }

        /// <summary>
        /// Событие при синхронизации узла, или изменении значения в редакторе (сетка параметров),
        /// будет срабатывать,когда значение,получяемое из платы отличается от записанного значения 
        /// </summary>
        event EventHandler<ValueChangedEventArgs> ModuleValueOrCurrentValueChanged;
    }
}
