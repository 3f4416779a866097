/*
 * Tracks one request returned by ICommunicator.BeginRead or BeginWrite from creation to
 * completion. A stopwatch started in the constructor measures runtime until State becomes a
 * completion state. Progress is clamped into 0..100, and each finished register batch is appended
 * to a history list. Every change of state, progress or batch raises PropertyChanged, so a watcher
 * can re-read all properties.
 */
namespace PrineFen.Interfaces.Communicators
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using PrineFen.Interfaces.Configurations;

    public class CommunicatorRequestCallback
    {
        #region Data
        private int percentageProgress;
        private RegistersOperationInfo registersStateInfo;
        private ECommunicatorRequestState state;
        private readonly Stopwatch stopwatch = new Stopwatch();
        #endregion

        public CommunicatorRequestCallback(ECommunicatorRequestType requestType)
        {
            this.RequestType = requestType;
            this.PercentageProgress = 0;
            this.state = ECommunicatorRequestState.InProcess;
            FinishedRegistersInfos = new List<RegistersOperationInfo>();
            // Started here, so RequestRuntime counts from construction onward.
            this.stopwatch.Start();
        }

        public bool IsCancellationRequest { get; set; }

        public ECommunicatorRequestType RequestType { get; }

        public TimeSpan RequestRuntime
        {
            get
            {
                return stopwatch.Elapsed;
            }
        }

        public ECommunicatorRequestState State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
                // Only the two completion states stop the stopwatch; Canceled leaves it running,
                // so RequestRuntime keeps growing after a cancellation.
                if (state == ECommunicatorRequestState.CompletedWithSuccess ||
                    state == ECommunicatorRequestState.CompleteWithError)
                {
                    this.stopwatch.Stop();
                }
                this.OnPropertyChanged();
            }
        }

        public string ErrorMessage { get; set; }

        public event EventHandler PropertyChanged;
        private void OnPropertyChanged()
        {
            // Passes null rather than EventArgs.Empty, so handlers must not read the args.
            PropertyChanged?.Invoke(this, null);
        }

        public List<RegistersOperationInfo> FinishedRegistersInfos { get; }
        public RegistersOperationInfo CurrentFinishedRegistersOperationsInfo
        {
            get
            {
                return registersStateInfo;
            }
            set
            {
                registersStateInfo = value;
                // Every assignment appends, including null or the same object again, so the list
                // records all assignments in order.
                FinishedRegistersInfos.Add(registersStateInfo);
                OnPropertyChanged();
            }
        }

        public int PercentageProgress
        {
            get
            {
                return percentageProgress;
            }
            set
            {
                // Clamps into 0..100: for example 150 becomes 100, -5 becomes 0, 42 stays 42.
                percentageProgress = value <= 100 ? value >= 0 ? value : 0 : 100;
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Outcome of one batch of registers within a request, recorded through
    /// CurrentFinishedRegistersOperationsInfo.
    /// </summary>
    public class RegistersOperationInfo
    {
        public IEnumerable<IRegister> Registers { get; set; }
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
    }
}
