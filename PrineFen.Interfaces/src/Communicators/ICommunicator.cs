namespace PrineFen.Interfaces.Communicators
{
    using PrineFen.Interfaces.Configurations;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Тип очереди опрашиваемых объектов
    /// </summary>
    public enum ECommunicatorRequestPriority
    {
        /// <summary>
        /// Тяжелый тип.
        /// Аппаратное решение такого типа.
        /// Либо приостанавливает выполнение операций с остальными типами, 
        /// либо выполняемый и последующий объекты типа High невозможно добавить в очередь, до завершения очереди
        /// Например, нужно выполнить запись ПО
        /// </summary>
        High,

        /// <summary>
        /// Легкий тип 
        /// (не критичные процессы связанные с обновлениями значений на графическом интерфейсе,
        /// и с другими возможными обновлениями в мониторе)
        /// Аппаратное решение такого типа.
        /// Попадает в очередь только тогда когда не выполняется ни началась очередь типа High
        /// очищается, при попадании в очередь типа High
        /// </summary>
        Low,

        /// <summary>
        /// Средний тип 
        /// (при этом типе начинается выполнение по мере ресурсов Low , после его окончания
        /// Либо по ресурсам High ,после его окончания)
        /// Аппаратное решение такого типа.
        /// Например, требуется обновить монитор в один определенный момент
        /// </summary>
        Normal
    }

    /// <remarks>
    /// Тип объекта опроса
    /// Такой тип определяется в момент нахождения объекта в очереди (на основе полей readcallback и write string)
    /// всегда когда коллекция не пустая, находиться первое на выполнение , пока не выполниться и затем из очереди удаляеться
    /// </remarks>
    public enum ECommunicatorRequestType
    {
        /// <summary>
        /// Чтение
        /// Аппаратное решение такого типа.
        /// (был предоставлен Obj с полем readCallback и нулевым полем WriteString)
        /// </summary>
        OnRead,

        /// <summary>
        /// Запись
        /// Аппаратное решение такого типа.
        /// (был предоставлен Obj с полем readCallback и строковым полем WriteString)
        /// Например в первый буфер занести данные (обратите внимание, что в плату они будут записаны по адресу первого регистра первой записи в буфере)
        /// </summary>
        OnWrite,

        /// <summary>
        /// Запись с проверкой и сбросом
        /// Аппаратное решение такого типа. 
        /// Запись в плату показывающую, что необходимо выполнить определенные действий с Записью и Считыванием
        /// (или любое другое возможное действие и Описанное выше в коде)
        /// Например нужно обновить монитор, выполнить команду и т.д
        /// </summary>
        OnWriteCommand
    }

    /// <summary>
    /// состояние запроса
    /// </summary>
    public enum ECommunicatorRequestState
    {
        /// <summary>
        /// Выполняется опрос
        /// </summary>
        InProcess,

        /// <summary>
        /// Выполнен с успешным результатом
        /// </summary>
        CompletedWithSuccess,

        /// <summary>
        /// Выполнен с ошибкой 
        /// </summary>
        CompleteWithError,

        Canceled,
    }


    public interface ICommunicator : IDisposable
    {
        /// <summary>
        /// Событие, свидетельствующее о факте смены состояния (подключен/отключен)
        /// </summary>
        event EventHandler<CommunicatorConnectionChangedEventArgs> ConnectionChanged;

        /// <summary>
        /// Событие, сообщающее, что состояние сообщения коммуникатора изменилось.
        /// </summary>
        event EventHandler<CommunicatorStateChangedEventArgs> StateMessageChanged;

        /// <summary>
        /// Событие, сообщающее, что произошло внутренняя ошибка что-то пошло не так...
        /// </summary>
        event EventHandler<CommunicatorErrorEventArgs> ErrorEvent;

        /// <summary>
        /// Событие, ообщающее, что состояние коммуникации изменилось.
        /// Предоставляет возможность подписаться на это событие чтобы отслеживать
        /// обмен данными
        /// </summary>
        event EventHandler<CommunicationStateEventArgs> CommunicationStateEvent;

        /// <summary>
        /// Наименование коммуникатора
        /// </summary>
        string Name { get; }

        /// <summary>
        /// True, если в данный момент уставнолено соединение, 
        /// false, - если соединение отсутствует
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Коротко сообщение о состоянии коммуникатора.
        /// Предназначена для отображения можно подписаться на соответствующие события,
        /// чтобы отследить её смену
        /// </summary>
        string StateMessage { get; }

        /// <summary>
        /// Начинает соединение. Операция асинхронная. Как только завершится - вызывает callback
        /// Соединяет с платой в режиме master, то есть указывает своё мнение кого использовать для передачи
        /// данных (то есть указывает интерфейс для общения)
        /// </summary>
        /// <param name="connectionFinishedCallback">Функция, вызываемая колбэком</param>
        void BeginConnect(Action connectionFinishedCallback);

        /// <summary>
        /// Разрывает соединение. Если переподключение настроено (см. установки "Коммуникатора")
        /// -> начнёт переподключаться
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Начинает асинхронную операцию чтения регистров из устройства
        /// </summary>
        /// <param name="registers">Регистры, которые требуется считать</param>
        /// <param name="priority">Приоритет регистра</param>
        /// <param name="readCallbackAction">Callback, вызываемый после окончания операции чтения</param>
        /// <returns>Объект, описывающий запрос, помещенный в очередь на выполнение</returns>
        CommunicatorRequestCallback BeginRead(IEnumerable<IRegister> registers, ECommunicatorRequestPriority priority,
            Action<CommunicatorRequestCallback> readCallbackAction = null);

        /// <summary>
        /// Начинает асинхронную операцию записи регистров в устройства
        /// </summary>
        /// <param name="registers">Регистры, которые требуется записать</param>
        /// <param name="priority">Приоритет регистра</param>
        /// <param name="isCommand">Пишет в устройство запись как команду - это подразумевает, что команда будет сначала записана в устройства,
        /// ПК удостоверится, что команда выполнена успешно, а затем обнулит эту запись</param>
        /// <param name="writeStateChanged">Callback, вызываемый по событию записи регистра</param>
        /// <returns>Объект, описывающий запрос, помещенный в очередь на выполнение</returns>
        CommunicatorRequestCallback BeginWrite(IEnumerable<IRegister> registers, ECommunicatorRequestPriority priority,
            bool isCommand = false,
            Action<CommunicatorRequestCallback> writeStateChanged = null);

        /// <summary>
        /// Начинает синхронную операцию чтения регистров из устройства
        /// </summary>
        /// <param name="registers">Регистры, которые требуется считать</param>
        void Read(IEnumerable<IRegister> registers);

        /// <summary>
        /// Начинает синхронную операцию записи регистров в устройство
        /// </summary>
        /// <param name="registers">Регистры, которые требуется записать</param>
        /// <param name="isCommand">Пишет в устройство запись как команду - это подразумевает, что команда будет сначала записана в устройства,
        /// ПК удостоверится, что команда выполнена успешно, а затем обнулит эту запись</param>
        void Write(IEnumerable<IRegister> registers, bool isCommand = false);
    }
}
