/*
 * Provides the base for device communicators: a caller connects on a background thread, then
 * submits register reads or writes, which are split into size-limited request groups and queued by
 * priority. A worker thread started in the constructor drains the queue. It sends each request
 * with retries under a lock, copies read bytes back into registers, and reports progress and the
 * final state through the callback object. While connected, a timer periodically runs the
 * subclass's connection test and disconnects on any failure. Subclasses supply the transport:
 * connecting, disconnecting, sending one raw request, building read and write requests, and
 * parsing responses into a ParseResult.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using PrineFen.Communicators.CommunicatorBase.Properties;
using PrineFen.Interfaces;
using PrineFen.Interfaces.Communicators;
using PrineFen.Interfaces.Configurations;
using PrineFen.Splitter;
using NLog;

namespace PrineFen.Communicators.CommunicatorBase
{
    /// <summary>
    /// Базовый класс коммуникатора, реализующий потоки
    /// </summary>
    public abstract class CommunicatorBase : ICommunicator
    {
        #region Fields

        /// <summary>
        /// Upper bound, in seconds, that Read and Write poll for their request to finish before
        /// returning whatever the outcome.
        /// </summary>
        private const double ReadWriteTimeoutSec = 15.0D;

        /// <summary>
        /// Serializes connection attempts made by BeginConnect threads; BeginRead and BeginWrite
        /// take it only around logging the not-connected error.
        /// </summary>
        private readonly object connectionLocker = new object();
        /// <summary>
        /// Auto-reset signal: BeginRead and BeginWrite set it after enqueuing, and Dispose sets it
        /// so the worker wakes, sees isHandleQueue cleared and exits; each WaitOne consumes one
        /// signal.
        /// </summary>
        private readonly EventWaitHandle eventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
        /// <summary>
        /// Keeps ExecuteRequestWithRepeat calls one at a time, because they share
        /// currentRequestNum.
        /// </summary>
        private readonly object executeRequestLocker = new object();
        private readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Pending tasks drained by HandleQueue; Disconnect clears it, dropping queued tasks
        /// without setting any state on their callback objects.
        /// </summary>
        private readonly SynchPriorityQueue<CommunicatorQueueTask> synchPriorityTaskQueue = new SynchPriorityQueue<CommunicatorQueueTask>();
        /// <summary>
        /// Lets only one synchronous Read wait at a time; Write does not take it.
        /// </summary>
        private readonly object syncReadWriteLocker = new object();
        /// <summary>
        /// Created stopped in the constructor; only the IsConnected setter and the test callback's
        /// failure path start or stop it.
        /// </summary>
        private readonly Timer testConnectionTimer;
        /// <summary>
        /// Keeps timer callbacks from overlapping when one test runs longer than the period.
        /// </summary>
        private readonly object testConnectionLocker = new object();

        /// <summary>
        /// Most recent connection thread, kept so Disconnect can abort it while it is still
        /// running.
        /// </summary>
        private Thread connectingThread;
        /// <summary>
        /// Attempt counter for the request in progress; reset to 0 by ExecuteRequestWithRepeat and
        /// incremented once per send by HandleRepeatRequest.
        /// </summary>
        private int currentRequestNum;
        
        /// <summary>
        /// Alignment step for an operation's data address: CreateOperations rounds each group
        /// address down to a multiple of it, so with 2 a group at address 7 gets data address 7 - 7
        /// % 2 = 6. Static, so shared by every communicator.
        /// </summary>
        public static int AddressMultiplicator = 2;

        /// <summary>
        /// Backing field, changed only through IsConnected so the test timer and ConnectionChanged
        /// stay in step with it.
        /// </summary>
        private bool isConnected;
        /// <summary>
        /// Volatile so the worker thread sees Dispose clearing it.
        /// </summary>
        private volatile bool isHandleQueue = true;

        private string stateMessage;
        
        #endregion

        /// <summary>
        /// Базовый конструктор класса
        /// </summary>
        [Localizable(true)]
        protected CommunicatorBase()
        {
            // Test callback: returns when the timer was turned off, otherwise runs
            // DoTestConnection; any exception, including not being connected, stops the timer, is
            // logged and ends in Disconnect.
            testConnectionTimer = new Timer(o =>
            {
                lock (testConnectionLocker)
                {
                    // Checked under the lock because a callback already queued when the timer was
                    // stopped can still arrive afterwards.
                    if (!TimerIsEnable)
                    {
                        return;
                    }

                    try
                    {
                        if (!IsConnected)
                        {
                            throw new InvalidOperationException(Resources.ConnectedExceptionMessage);
                        }

                        DoTestConnection();
                    }
                    catch (Exception ex)
                    {
                        TimerIsEnable = false;
                        // Stops further ticks at once, before Disconnect also stops the timer
                        // through IsConnected; the null check is there because the lambda refers
                        // to the field it is being assigned to.
                        testConnectionTimer?.Change(Timeout.Infinite, Timeout.Infinite);

                        logger.Error(ex);

                        Disconnect();
                    }
                }
            }, null, Timeout.Infinite, Timeout.Infinite);

            // The queue worker lives as long as the object and ends only after Dispose; as a
            // background thread it does not keep the process alive.
            new Thread(HandleQueue) { IsBackground = true }.Start();
        }
        

        /// <summary>
        /// Static period shared by every communicator and read when a connection is made, so a
        /// change applies from the next connect; zero or less keeps the test timer off.
        /// </summary>
        public static int TestConnectionPeriodMs { get; set; } = 2000;

        /// <summary>
        /// Включен ли таймер теста связи
        /// </summary>
        public bool TimerIsEnable { get; set; }
        
        /// <summary>
        /// Метод для заполнения коллекции данными пакетов
        /// </summary>
        /// <param name="registers">Регистры, подлежащие широковещательной посылке</param>
        /// <param name="requestType">Тип команды</param>
        private IEnumerable<CommunicatorQueueTaskOperationData> CreateOperations(IEnumerable<IRegister> registers, ECommunicatorRequestType requestType)
        {
            // The caller's sequence is materialized once so the filter and the lookups below do
            // not enumerate it again.
            var allRegisters = registers.ToList();
            List<IRegister> suitableRegisters;
            var operations = new List<CommunicatorQueueTaskOperationData>();

            // Reads take readable registers (ReadOnly or ReadWrite); both write kinds take
            // writable ones (WriteOnly or ReadWrite); any other request type throws.
            switch (requestType)
            {
                case ECommunicatorRequestType.OnRead:
                    suitableRegisters = allRegisters.FindAll(x => x.AccessMode == ERegisterAccessMode.ReadOnly || x.AccessMode == ERegisterAccessMode.ReadWrite);
                    break;

                case ECommunicatorRequestType.OnWriteCommand:
                    suitableRegisters = allRegisters.FindAll(x => x.AccessMode == ERegisterAccessMode.WriteOnly || x.AccessMode == ERegisterAccessMode.ReadWrite);
                    break;

                case ECommunicatorRequestType.OnWrite:
                    suitableRegisters = allRegisters.FindAll(x => x.AccessMode == ERegisterAccessMode.WriteOnly || x.AccessMode == ERegisterAccessMode.ReadWrite);
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(requestType), requestType, null);
            }

            // No suitable registers gives an empty list; the queued task then has no operations
            // and the worker marks it successful straight away unless cancellation was requested.
            if (suitableRegisters.Count == 0)
            {
                return operations;
            }

            // The splitter gets copies of the registers and the byte limit and returns groups,
            // each with address, size, content and the register infos it covers; AmountSplitParts
            // on those infos is used below as the number of groups a register needs before it
            // counts as complete.
            var groups = RegistersSplitter.SplitRegisters(
                suitableRegisters.Select(register => new RegisterInfo(register.Address, register.Size, register.Content, register.AccessMode)).ToList(),
                MaxReadWriteByteLength,
                false);

            var allActionsInfos = new List<RegisterCompletedActionsInfo>();

            foreach (var group in groups)
            {
                var groupActionsInfos = new List<RegisterCompletedActionsInfo>();

                foreach (var registerInfo in group.RegisterInfos)
                {
                    // Group infos carry only address and size, so the original registers are found
                    // again by matching both; several registers with the same address and size all
                    // match.
                    foreach (var register in suitableRegisters.FindAll(x => x.Address == registerInfo.Address && x.Size == registerInfo.Size))
                    {
                        // One tracker per register across all groups, so the parts of a split
                        // register share one counter: with AmountSplitParts 3 it reports complete
                        // only after the third successful operation.
                        var existingInfo = allActionsInfos.Find(x => x.Register == register);
                        if (existingInfo == null)
                        {
                            var newInfo = new RegisterCompletedActionsInfo(register, registerInfo.AmountSplitParts);
                            groupActionsInfos.Add(newInfo);
                            allActionsInfos.Add(newInfo);
                        }
                        else if (!groupActionsInfos.Contains(existingInfo))
                        {
                            // A tracker is added to a group once, even when several of the
                            // register's infos fall in the same group.
                            groupActionsInfos.Add(existingInfo);
                        }
                    }
                }

                ICommunicatorRequest request;
                // OnRead asks for group.Size bytes at group.Address; both write kinds send the
                // group's Content, with isCommand true only for OnWriteCommand.
                switch (requestType)
                {
                    case ECommunicatorRequestType.OnRead:
                        request = GetReadRequest(group.Address, group.Size);
                        break;

                    case ECommunicatorRequestType.OnWrite:
                        request = GetWriteRequest(group.Address, group.Content, false);
                        break;

                    case ECommunicatorRequestType.OnWriteCommand:
                        request = GetWriteRequest(group.Address, group.Content, true);
                        break;

                    default:
                        throw new ArgumentOutOfRangeException(nameof(requestType), requestType, null);
                }

                // прочитанные данные начинаются с регистра, в котором лежит адрес группы
                operations.Add(new CommunicatorQueueTaskOperationData(request, groupActionsInfos, group.Address - group.Address % AddressMultiplicator));
            }

            // One operation per group, in the order the splitter returned the groups.
            return operations;
        }
        
        /// <summary>
        /// Метод Подключения
        /// </summary>
        protected abstract void DoConnection();
        
        /// <summary>
        /// Метод отключения
        /// </summary>
        protected abstract void DoDisconnection();

        /// <summary>
        /// Выполнение теста связи
        /// </summary>
        protected abstract void DoTestConnection();

        /// <summary>
        /// Метод парсинга ответа и записи его значения в регистры
        /// </summary>
        /// <param name="response">Ответ стойства</param>
        /// <param name="request">Запрос, на который устройство ответило</param>
        /// <param name="requestResult">Обратная связь, в которую необходимо записать результат (состояние, сообщение об ошибке и т.п.)</param>
        protected abstract void ParseResponseData(byte[] response, byte[] request, ParseResult requestResult);
        
        /// <summary>
        /// Метод отправки запроса без повтора
        /// </summary>
        /// <param name="request">Запрос, который необходимо отправить</param>
        protected abstract byte[] ExecuteSimpleRequest(ICommunicatorRequest request);
        
        /// <summary>
        /// Read request factory methods
        /// </summary>
        /// <param name="address">Read address</param>
        /// <param name="size">Read size</param>
        protected abstract ICommunicatorRequest GetReadRequest(int address, int size);

        /// <summary>
        /// Write request factory methods
        /// </summary>
        /// <param name="address">Write request</param>
        /// <param name="writeData">Write data</param>
        /// <param name="isCommand">Признак команды записи</param>
        protected abstract ICommunicatorRequest GetWriteRequest(int address, byte[] writeData, bool isCommand);

        /// <summary>
        /// Коммуникатор чтения/записи
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Размер максимального объема для пакета запроса (чтения/записи)
        /// </summary>
        public abstract int MaxReadWriteByteLength { get; set; }
        
        /// <summary>
        /// Метод выполнения запроса с повторами
        /// </summary>
        /// <param name="request">Объект запроса</param>
        protected ParseResult ExecuteRequestWithRepeat(ICommunicatorRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // The lock makes every retry of one request finish before another request starts,
            // since the attempt counter is shared.
            lock (executeRequestLocker)
            {
                // Resetting the counter gives each request the full MaxCountRepeatRequest
                // attempts.
                currentRequestNum = 0;

                // A fresh result per call; HandleRepeatRequest overwrites it on each attempt, so
                // it ends holding only the last attempt's outcome.
                var feedBack = new ParseResult();
                HandleRepeatRequest(request, feedBack);
                // Copied before the event is raised so subscribers can tell test traffic from
                // ordinary requests.
                feedBack.IsTestRequest = request.IsTestRequest;

                // log communication state
                LogCommunicationStatus(feedBack);

                // Success is logged at Debug, a failure left after the last attempt at Error;
                // exceptions from ExecuteSimpleRequest or ParseResponseData leave this method
                // without being logged here.
                switch (feedBack.State)
                {
                    case ParseResult.EParseResultState.IsSuccess:
                        logger.Debug(feedBack.ToString());
                        break;

                    case ParseResult.EParseResultState.IsErrorAndRequiredRepeat:
                        logger.Error(feedBack.ToString());
                        break;
                }

                return feedBack;
            }
        }

        /// <summary>
        /// Передача понятной информации об ошибке и сборе на верхний уровень
        /// </summary>
        /// <param name="requestResult">Результат парсинга ответа</param>
        private void LogCommunicationStatus(ParseResult requestResult)
        {
            // Raised once per request after all retries, not once per attempt.
            OnCommunicationStateEvent(requestResult);
        }
        
        /// <summary>
        /// Рабочий метод, обрабатывающий запросы из очереди
        /// Должен работать в отдельном потоке, бесконечном цикле
        /// </summary>
        private void HandleQueue()
        {
            // Drains the queue, then waits on eventWaitHandle; an exception while handling a task
            // is logged and the loop goes on with the next task, and after Dispose the loop ends
            // and the handle is disposed.
            while (isHandleQueue)
            {
                CommunicatorQueueTask queueData = null;
                try
                {
                    while (synchPriorityTaskQueue.Count > 0)
                    {
                        queueData = synchPriorityTaskQueue.Dequeue();

                        var currentOperationNum = 0;
                        // Total used for the progress percentage below.
                        var allOperationsCount = queueData.Operations.Count();
                        
                        var haveError = false;
                        var errorBuilder = new StringBuilder();

                        foreach (var operation in queueData.Operations)
                        {
                            // Checked before each operation, so a cancellation or disconnect takes
                            // effect between requests, never in the middle of one.
                            if (queueData.StateInfo.IsCancellationRequest || !IsConnected)
                            {
                                queueData.StateInfo.State = ECommunicatorRequestState.Canceled;
                                errorBuilder.Append(Resources.InterruptedConnection); // a lost connection ends the task in error unless it was cancelled
                                haveError = true;
                                break;
                            }

                            // Blocks this worker thread until the request and its retries finish.
                            var feedBack = ExecuteRequestWithRepeat(operation.Request);
                            if (feedBack.IsSuccess)
                            {
                                foreach (var info in operation.RegisterCompletedActionsInfos)
                                {
                                    // The tracker advances before the completion flag is read, so
                                    // on a register's last part IsAllActionsCompleted is already
                                    // true for the copy below.
                                    info.PerformAction();
                                    
                                    if (feedBack.ReadData != null)
                                    {
                                        // Bytes are copied starting from the operation's aligned
                                        // data address, with a flag telling the register whether
                                        // this was its final part.
                                        info.Register.CopyToContent(operation.DataAddress, feedBack.ReadData, info.IsAllActionsCompleted);
                                    }
                                    else
                                    {
                                        if (info.IsAllActionsCompleted)
                                        {
                                            // Writes return no read data; once a written
                                            // register's last part succeeds, its own content goes
                                            // to CopyToContent at its own address with the
                                            // completion flag set.
                                            info.Register.CopyToContent(info.Register.Address, info.Register.Content, true);
                                        }
                                    }    
                                }
                            }
                            else
                            {
                                // The failure text, which is the message plus the hex request and
                                // response from ParseResult.ToString, is collected, and the worker
                                // moves on to the next operation. The trackers for this group do
                                // not advance, so a split register with a failed part never
                                // reaches completion.
                                errorBuilder.Append(feedBack);
                                errorBuilder.AppendLine();

                                haveError = true;
                            }

                            //передача группы регов пакета в обработанные
                            var processedRegisters = new List<IRegister>();
                            // A register can have only one tracker per group, but duplicates are
                            // filtered again before reporting.
                            foreach (var register in operation.RegisterCompletedActionsInfos.Select(x => x.Register))
                            {
                                if (!processedRegisters.Contains(register))
                                {
                                    processedRegisters.Add(register);
                                }
                            }

                            // The per-group outcome, with its registers, success flag and error
                            // message, is published on the callback object only when the group
                            // held at least one register.
                            if (processedRegisters.Count > 0)
                            {
                                var operationInfo = new RegistersOperationInfo
                                {
                                    Registers = processedRegisters,
                                    IsSuccess = feedBack.IsSuccess,
                                    Message = feedBack.ErrorMessage
                                };
                                queueData.StateInfo.CurrentFinishedRegistersOperationsInfo = operationInfo;
                            }

                            // Progress is rounded up: with 3 operations it goes 100/3*1 = 33.3 to
                            // 34, then 66.7 to 67, then 100.
                            queueData.StateInfo.PercentageProgress = (int)Math.Ceiling(100d / allOperationsCount * ++currentOperationNum);
                        }

                        // A cancellation request outranks collected errors, so a cancelled task
                        // ends Canceled even if some requests failed.
                        if (queueData.StateInfo.IsCancellationRequest)
                        {
                            queueData.StateInfo.State = ECommunicatorRequestState.Canceled;
                        }
                        else
                        {
                            if (haveError)
                            {
                                queueData.StateInfo.ErrorMessage = errorBuilder.ToString();
                                queueData.StateInfo.State = ECommunicatorRequestState.CompleteWithError;
                            }
                            else
                            {
                                queueData.StateInfo.State = ECommunicatorRequestState.CompletedWithSuccess;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex);

                    // Only a task still InProcess gets the exception message and
                    // CompleteWithError, and one already finished or cancelled keeps its state.
                    // Setting State is wrapped on its own so an exception raised while it is set
                    // is logged instead of escaping the catch block.
                    if (queueData?.StateInfo.State == ECommunicatorRequestState.InProcess)
                    {
                        queueData.StateInfo.ErrorMessage = ex.Message;
                        try
                        {
                            queueData.StateInfo.State = ECommunicatorRequestState.CompleteWithError;
                        }
                        catch (Exception callbackEx)
                        {
                            logger.Error(callbackEx);
                        }
                    }

                    continue; // the rest of the queue is served without waiting for the next request
                }
                // Sleeps until the next enqueue or Dispose; a signal set while the queue was being
                // drained lets the next pass start at once.
                eventWaitHandle.WaitOne();
            }

            eventWaitHandle.Dispose();
        }

        /// <summary>
        /// Метод обработки повторяемых запросов
        /// </summary>
        /// <param name="request">Объект запроса</param>
        /// <param name="feedBack">Обратная связь</param>
        private void HandleRepeatRequest(ICommunicatorRequest request, ParseResult feedBack)
        {
            // Always sends at least once and repeats only while the parser reports
            // IsErrorAndRequiredRepeat and fewer than MaxCountRepeatRequest attempts have been
            // made, so with the default of 5 a device that keeps answering with errors gets five
            // sends.
            do
            {
                var response = ExecuteSimpleRequest(request);
                // The parser receives the request bytes as well as the response so it can check
                // one against the other.
                ParseResponseData(response, request.Data, feedBack);

                feedBack.RequestData = request.Data;
                feedBack.ResponseData = response;

                currentRequestNum++;
            } while (feedBack.State == ParseResult.EParseResultState.IsErrorAndRequiredRepeat && currentRequestNum < MaxCountRepeatRequest);
        }

        /// <summary>
        /// Total attempts per request, the first one included; subclasses may override it.
        /// </summary>
        protected virtual int MaxCountRepeatRequest => 5;

        /// <summary>
        /// Метод, вызывающий событие на каждый запрос коммуникатора
        /// </summary>
        /// <param name="parseResult">Данные запроса</param>
        protected void OnCommunicationStateEvent(ParseResult parseResult)
        {
            // The event arguments take request, response, success and the test flag from the final
            // result of the retries.
            CommunicationStateEvent?.Invoke(this, new CommunicationStateEventArgs(parseResult.RequestData, parseResult.ResponseData, parseResult.IsSuccess, parseResult.IsTestRequest));
        }

        /// <summary>
        /// Событие, вызывающееся при изменении статуса подключения
        /// </summary>
        public event EventHandler<CommunicatorConnectionChangedEventArgs> ConnectionChanged;

        /// <summary>
        /// Выбрасывает событие, если подключение обновилось.
        /// </summary>
        /// <param name="isConnect">Статус подключения.</param>
        protected void OnConnectionChanged(bool isConnect)
        {
            // Called only from the IsConnected setter, which calls it only when the value actually
            // changes.
            ConnectionChanged?.Invoke(this, new CommunicatorConnectionChangedEventArgs(isConnect));
        }

        /// <summary>
        /// Событие, вызывающееся при изменении статуса связи
        /// </summary>
        public event EventHandler<CommunicatorStateChangedEventArgs> StateMessageChanged;

        /// <summary>
        /// Выбрасывает событие, если состояние связи обновилось.
        /// </summary>
        /// <param name="stateMessage">Статус подключения.</param>
        protected void OnStateMessageChanged(string stateMessage)
        {
            StateMessageChanged?.Invoke(this, new CommunicatorStateChangedEventArgs(stateMessage));
        }

        /// <summary>
        /// Событие ошибки подключения, возникшей в процессе работы
        /// </summary>
        public event EventHandler<CommunicatorErrorEventArgs> ErrorEvent;

        /// <summary>
        /// Выбрасывает событие в случае какой-то ошибки во время взаимодействия.
        /// </summary>
        /// <param name="errorMessage">Текст ошибки.</param>
        protected void OnErrorEvent(string errorMessage)
        {
            // BeginConnect uses it to report a failed connection, with the localized error text in
            // front of the exception message.
            ErrorEvent?.Invoke(this, new CommunicatorErrorEventArgs(errorMessage));
        }


        /// <summary>
        /// Текущий статус подключения.
        /// </summary>
        public string StateMessage
        {
            get => stateMessage;
            // Every assignment raises StateMessageChanged, even when the text is unchanged.
            protected set
            {
                stateMessage = value;

                OnStateMessageChanged(stateMessage);
            }
        }

        /// <summary>
        /// Событие, вызывающееся при каждом действии со связью
        /// </summary>
        public event EventHandler<CommunicationStateEventArgs> CommunicationStateEvent;


        /// <summary>
        /// Текущий статус подключения.
        /// </summary>
        public bool IsConnected
        {
            get => isConnected;
            private set
            {
                // Assigning the current value returns early, so the timer is not restarted and no
                // duplicate ConnectionChanged is raised.
                if (value == isConnected)
                {
                    return;
                }
                isConnected = value;

                if (isConnected)
                {
                    // TimerIsEnable is set before Change so the first tick is not skipped; a due
                    // time of 0 runs the first test at once, then every TestConnectionPeriodMs
                    // milliseconds.
                    if (TestConnectionPeriodMs > 0)
                    {
                        TimerIsEnable = true;
                        testConnectionTimer.Change(0, TestConnectionPeriodMs);
                    }
                    else
                    {
                        TimerIsEnable = false;
                        testConnectionTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    }
                }
                else
                {
                    // Clearing TimerIsEnable makes any callback already waiting on
                    // testConnectionLocker return without testing.
                    TimerIsEnable = false;
                    testConnectionTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }

                // Raised after the timer is adjusted, on whichever thread changed the state: the
                // connection thread, the timer thread or the caller of Disconnect.
                OnConnectionChanged(isConnected);
            }
        }

        /// <summary>
        /// Асинхронно подключает коммуникатор.
        /// </summary>
        /// <param name="connectionFinishedCallback">Callback событие для вызова по окончании асинхронного выполнения.</param>
        [Localizable(true)]
        public void BeginConnect(Action connectionFinishedCallback)
        {
            // Already connected: the callback runs at once on the caller's thread and no thread is
            // created.
            if (IsConnected)
            {
                connectionFinishedCallback();
                return;
            }

            // Each call starts its own thread; connectionLocker makes concurrent attempts run one
            // after another, and a queued attempt still calls DoConnection after an earlier one
            // succeeded.
            connectingThread = new Thread(() =>
            {
                lock (connectionLocker)
                {
                    try
                    {
                        DoConnection();
                                    
                        // IsConnected becomes true only after DoConnection returns, and that
                        // starts the test timer.
                        IsConnected = true;
                        StateMessage = Resources.BeginConnectMessage;
                    }
                    catch (Exception ex)
                    {
                        // On failure DoDisconnection releases whatever was opened, IsConnected
                        // stays false, StateMessage is left as it was, and the failure goes out
                        // through ErrorEvent.
                        DoDisconnection();

                        logger.Error(ex);

                        OnErrorEvent(Resources.ConnectionError + ". " + ex.Message);
                    }
                    finally
                    {
                        try
                        {
                            // The callback runs after success or failure; its exceptions are
                            // swallowed so they do not end the connection thread.
                            connectionFinishedCallback();
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }
            })
            {
                IsBackground = true,
                Name = "Connection thread"
            };

            connectingThread.Start();
        }
        
        /// <summary>
        /// Разрывает подключение коммуникатора.
        /// </summary>
        [Localizable(true)]
        public void Disconnect()
        {
            // IsConnected is cleared first so the timer stops and the worker's check before each
            // operation cancels the rest of a running task; Clear then drops tasks not yet
            // started.
            IsConnected = false;
            synchPriorityTaskQueue.Clear();

            if (connectingThread != null && connectingThread.IsAlive)
            {
                try
                {
                    connectingThread.Abort();
                }
                catch
                {
                    // ignored
                }
            }

            // StateMessage is set even if DoDisconnection throws; the exception still reaches the
            // caller.
            try
            {
                DoDisconnection();
            }
            finally
            {
                StateMessage = Resources.InterruptedConnection;
            }
        }
        
        /// <summary>
        /// Асинхронное чтение.
        /// </summary>
        /// <param name="registers">Регистры с данными.</param>
        /// <param name="priority">Приоритет.</param>
        /// <param name="readCallbackAction">Callback для вызова по окончании чтения.</param>
        [Localizable(true)]
        public CommunicatorRequestCallback BeginRead(IEnumerable<IRegister> registers, ECommunicatorRequestPriority priority, Action<CommunicatorRequestCallback> readCallbackAction = null)
        {
            // The callback object is returned at once, and the caller follows the request through
            // its state.
            var requestCallbackObject = new CommunicatorRequestCallback(ECommunicatorRequestType.OnRead);

            if (readCallbackAction != null)
            {
                // The delegate runs on every property change of the callback object, not only at
                // completion.
                requestCallbackObject.PropertyChanged += (s, e) => readCallbackAction(requestCallbackObject);
            }

            // Without a connection nothing is queued; ErrorMessage is set before State so the
            // delegate already sees the message when the state changes.
            if (!IsConnected)
            {
                requestCallbackObject.ErrorMessage = Resources.BeginReadError;

                lock (connectionLocker)
                {
                    logger.Error(Resources.BeginReadError);
                }

                requestCallbackObject.State = ECommunicatorRequestState.CompleteWithError;

                return requestCallbackObject;
            }

            // Splitting into operations happens on the caller's thread before the task is queued.
            var operations = CreateOperations(registers, ECommunicatorRequestType.OnRead);

            synchPriorityTaskQueue.Enqueue(new CommunicatorQueueTask(operations, requestCallbackObject, priority));

            eventWaitHandle.Set();

            return requestCallbackObject;
        }

        /// <summary>
        /// Асинхронная запись.
        /// </summary>
        /// <param name="registers">Регистры с данными.</param>
        /// <param name="priority">Приоритет.</param>
        /// <param name="isCommand">Признак команды записи.</param>
        /// <param name="writeStateChanged">Callback для вызова при изменении состояния запроса.</param>
        [Localizable(true)]
        public CommunicatorRequestCallback BeginWrite(IEnumerable<IRegister> registers, ECommunicatorRequestPriority priority, bool isCommand = false,
            Action<CommunicatorRequestCallback> writeStateChanged = null)
        {
            // The request type chosen here reaches GetWriteRequest through CreateOperations as the
            // isCommand flag.
            var requestType = isCommand ? ECommunicatorRequestType.OnWriteCommand : ECommunicatorRequestType.OnWrite;
            var requestCallbackObject = new CommunicatorRequestCallback(requestType);

            if (writeStateChanged != null)
            {
                requestCallbackObject.PropertyChanged += (s, e) => writeStateChanged(requestCallbackObject);
            }

            // Same immediate failure path as BeginRead, with the write error message.
            if (!IsConnected)
            {
                requestCallbackObject.ErrorMessage = Resources.BeginWriteError;

                lock (connectionLocker)
                {
                    logger.Error(Resources.BeginWriteError);
                }

                requestCallbackObject.State = ECommunicatorRequestState.CompleteWithError;

                return requestCallbackObject;
            }

            var operations = CreateOperations(registers, requestType);
            
            synchPriorityTaskQueue.Enqueue(new CommunicatorQueueTask(operations, requestCallbackObject, priority));

            eventWaitHandle.Set();

            return requestCallbackObject;
        }

        /// <summary>
        /// Чтение с задержкой.
        /// </summary>
        /// <param name="registers">Регистры с данными.</param>
        [Localizable(true)]
        public void Read(IEnumerable<IRegister> registers)
        {
            // Held for the whole wait, so concurrent Read calls run one after another.
            lock (syncReadWriteLocker)
            {
                var operationCompleted = false;

                // Queued at High priority. The flag is set only on CompletedWithSuccess or
                // CompleteWithError, so a cancelled read returns only after the time limit; when
                // not connected, BeginRead sets CompleteWithError before returning, so the loop
                // below ends at once.
                BeginRead(registers, ECommunicatorRequestPriority.High, requestCallback =>
                {
                    if (requestCallback.State != ECommunicatorRequestState.CompletedWithSuccess && requestCallback.State != ECommunicatorRequestState.CompleteWithError)
                    {
                        return;
                    }

                    operationCompleted = true;
                });
                var stopwatch = Stopwatch.StartNew();

                // Polls the flag until it is set or 15 seconds pass; the outcome is not returned,
                // so callers read the registers themselves.
                while (!operationCompleted)
                {
                    if (stopwatch.Elapsed > TimeSpan.FromSeconds(ReadWriteTimeoutSec))
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Write с задержкой.
        /// </summary>
        /// <param name="registers">Регистры с данными.</param>
        /// <param name="isCommand">Признак команды записи.</param>
        [Localizable(true)]
        public void Write(IEnumerable<IRegister> registers, bool isCommand = false)
        {
            var operationCompleted = false;

            // Queued at Low priority and, unlike Read, without taking syncReadWriteLocker;
            // completion is detected the same way.
            BeginWrite(registers, ECommunicatorRequestPriority.Low, isCommand, requestCallback =>
            {
                if (requestCallback.State != ECommunicatorRequestState.CompletedWithSuccess && requestCallback.State != ECommunicatorRequestState.CompleteWithError)
                {
                    return;
                }

                operationCompleted = true;
            });

            var stopwatch = Stopwatch.StartNew();

            // Same polling as Read, bounded by ReadWriteTimeoutSec.
            while (!operationCompleted)
            {
                if (stopwatch.Elapsed > TimeSpan.FromSeconds(ReadWriteTimeoutSec))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Диспоузинг каммуникатора. Разрывается по возможности коннект, очищается очередь запросов.
        /// </summary>
        public void Dispose()
        {
            // Disconnect runs only while connected; the worker and the timer are stopped in either
            // case.
            if (IsConnected)
            {
                Disconnect();
            }

            // The flag is cleared before the signal so the woken worker leaves its loop; the
            // worker itself disposes the wait handle after that.
            isHandleQueue = false;
            eventWaitHandle.Set();
            testConnectionTimer.Dispose();
        }
    }
}
