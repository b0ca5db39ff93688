/*
 * Reports progress for one named operation. Every SendProgress overload ends in
 * SendProgress(ProgressInfo), which checks the percentage range and that the operation is still
 * open, calls Verify and then passes the info to the process action given at construction. With
 * the two-argument constructor that action is InvokeFdtProgressCallback, which logs the value and
 * forwards it, with the stored async state, to the frame's callback when one was supplied. The
 * ProgressCallback property hands out a wrapper that loops back into SendProgress, so values
 * arriving through it get the same checks. Close sets a shared state flag, after which every
 * further report is rejected, and the generic subclass does the same with typed callbacks that
 * carry intermediate results.
 */
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using System;
using System.Globalization;
using System.Threading;

namespace Fdt.Dtm.CommonComponent.Infrastructure.Runtime
{
    internal class OperationProgress
    {
        /// <summary>
        /// These are the two values held in _State; only the constructor sets StateOpened and only
        /// Close sets StateClosed, so a closed instance is never reopened.
        /// </summary>
        private const int StateOpened = 0;
        private const int StateClosed = 1;

        /// <summary>
        /// Creates a fresh identifier and uses InvokeFdtProgressCallback as the process action; no
        /// frame callback or async state is stored on this path, so HasFdtProgressCallback is false
        /// and reports are only logged.
        /// </summary>
        public OperationProgress(DtmLogger logger, string operationName)
            :this(logger, RuntimeIdentifierFactory.CreateIdentifier(), operationName, (progress, info) => progress.InvokeFdtProgressCallback(info))
        {
        }

        /// <summary>
        /// The chained constructor first validates the arguments and clears both the frame callback
        /// and the async state; the two assignments below then replace those cleared values.
        /// </summary>
        public OperationProgress(DtmLogger logger, RuntimeIdentifier operationIdentifier, string operationName, Action<OperationProgress, ProgressInfo> processProgressAction, ProgressCallback fdtProgressCallback, object fdtAsyncState) 
            : this(logger, operationIdentifier, operationName, processProgressAction)
        {
            _FdtProgressCallback = fdtProgressCallback;
            FdtAsyncState = fdtAsyncState;
        }

        /// <summary>
        /// All four arguments are mandatory; an empty operation name is rejected with
        /// ArgumentNullException just like a null one.
        /// </summary>
        public OperationProgress(DtmLogger logger, RuntimeIdentifier operationIdentifier, string operationName, Action<OperationProgress, ProgressInfo> processProgressAction)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (null == operationIdentifier)
            {
                throw new ArgumentNullException("operationIdentifier");
            }

            if (string.IsNullOrEmpty(operationName))
            {
                throw new ArgumentNullException("operationName");
            }

            if (processProgressAction == null)
            {
                throw new ArgumentNullException("processProgressAction");
            }

            Logger = logger;
            OperationIdentifier = operationIdentifier;
            OperationName = operationName;
            _ProcessProgressAction = processProgressAction;
            _State = StateOpened;
            _FdtProgressCallback = null;
            FdtAsyncState = null;
            // The wrapper ignores the async state it is given and routes the info through
            // SendProgress, so callers using ProgressCallback cannot skip validation or the closed
            // check.
            _WrappedProgressCallback = (progressInfo, asyncState) =>
            {
                SendProgress(progressInfo);
            };
        }

        public void SendProgress(int percent)
        {
            SendProgress(new ProgressInfo(percent));
        }

        public void SendProgress(int percent, string message)
        {
            SendProgress(new ProgressInfo(percent) { Message = message });
        }

        public void SendProgress(ProgressInfo progressInfo)
        {
            if (progressInfo == null)
            {
                throw new ArgumentNullException("progressInfo");
            }

            // Accepted values are 0 through 100 plus the indeterminate marker -1; for example 50
            // and -1 pass, while 101 or -5 reach the throw below.
            if (progressInfo.PercentComplete < ProgressPercent.MinValue || progressInfo.PercentComplete > ProgressPercent.MaxValue)
            {
                if (progressInfo.PercentComplete != ProgressPercent.IndeterminateValue)
                {
                    // The message names the indeterminate value by its property name rather than
                    // printing -1.
                    throw new ArgumentOutOfRangeException(
                        "progressInfo",
                        progressInfo.PercentComplete,
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "The operation progress value shall be in range [{0}..{1}] or be equal to {2}; Operation Id={3}, Operation name={4}.",
                            ProgressPercent.MinValue,
                            ProgressPercent.MaxValue,
                            nameof(ProgressPercent.IndeterminateValue),
                            OperationIdentifier,
                            OperationName));
                }
            }
            // The closed check runs after the range check, so a closed operation given an
            // out-of-range value reports the range error first.
            if (IsClosed)
            {
                throw new InvalidOperationException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "The SendProgress cannot be processed because the operation is already finished; Operation Id={0}, Operation name={1}.",
                        OperationIdentifier,
                        OperationName));
            }

            // Verify runs only after both local checks have passed, so the process action never
            // sees an info that failed them.
            progressInfo.Verify();
            InvokeProcessProgressAction(progressInfo);
        }

        public RuntimeIdentifier OperationIdentifier { get; private set; }

        public string OperationName { get; private set; }

        /// <summary>
        /// Interlocked.Exchange together with the volatile _State makes the change visible to
        /// IsClosed on other threads; a SendProgress call that has already passed its IsClosed
        /// check is not stopped.
        /// </summary>
        public void Close()
        {
            Interlocked.Exchange(ref _State, StateClosed);
        }

        public bool IsClosed
        {
            get { return _State == StateClosed; }
        }

        /// <summary>
        /// Returns the validating wrapper rather than the raw frame callback, so the frame's
        /// callback is reached only through the process action.
        /// </summary>
        public ProgressCallback ProgressCallback { get { return _WrappedProgressCallback; } }

        protected DtmLogger Logger
        {
            get; set;
        }

        protected object FdtAsyncState
        {
            get; set;
        }

        internal virtual bool HasFdtProgressCallback { get { return _FdtProgressCallback != null; } }

        /// <summary>
        /// Logs at verbose level even when no frame callback is set, then calls the callback with
        /// FdtAsyncState as its second argument.
        /// </summary>
        internal virtual void InvokeFdtProgressCallback(ProgressInfo progressInfo)
        {
            if (progressInfo == null)
            {
                throw new ArgumentNullException("progressInfo");
            }

            Logger.LogVerbose(this,
                "Updated operation progress. Operation Id: {0}, Operation name: {1}, Progress value: {2}, Progress message: {3}",
                OperationIdentifier,
                OperationName,
                progressInfo.PercentComplete,
                progressInfo.Message);

            if (_FdtProgressCallback != null)
            {
                _FdtProgressCallback(progressInfo, FdtAsyncState);
            }
        }

        protected void InvokeProcessProgressAction(ProgressInfo progressInfo)
        {
            _ProcessProgressAction(this, progressInfo);
        }

        /// <summary>
        /// Receives this instance together with every info that passed the checks in SendProgress.
        /// </summary>
        private readonly Action<OperationProgress, ProgressInfo> _ProcessProgressAction;

        private volatile int _State;

        private readonly ProgressCallback _FdtProgressCallback;
        private readonly ProgressCallback _WrappedProgressCallback;
    }

    /// <summary>
    /// The typed variant's own callback fields hide the base ones, so the base _FdtProgressCallback
    /// stays null and the overrides below consult the typed field instead.
    /// </summary>
    internal class OperationProgress<T>: OperationProgress
    {
        public OperationProgress(DtmLogger logger, RuntimeIdentifier operationIdentifier, string operationName, Action<OperationProgress, ProgressInfo> processProgressAction, ProgressCallback<T> fdtProgressCallback, object fdtAsyncState) 
            : base(logger, operationIdentifier, operationName, processProgressAction)
        {
            _FdtProgressCallback = fdtProgressCallback;
            FdtAsyncState = fdtAsyncState;
            // Replaces only this class's typed wrapper; the base ProgressCallback property still
            // returns the untyped wrapper created by the base constructor.
            _WrappedProgressCallback = OnWrappedProgressCallback;
        }
            
        public void SendProgress(int percent, string message, T intermediateResult)
        {
            SendProgress(new ProgressInfo<T>(percent, intermediateResult) { Message = message });
        }

        /// <summary>
        /// Hides the base property; code holding a reference of the base type still gets the
        /// untyped wrapper.
        /// </summary>
        public new ProgressCallback<T> ProgressCallback { get { return _WrappedProgressCallback; } }

        internal override bool HasFdtProgressCallback { get { return _FdtProgressCallback != null; } }

        internal override void InvokeFdtProgressCallback(ProgressInfo progressInfo)
        {
            if (progressInfo == null)
            {
                throw new ArgumentNullException("progressInfo");
            }

            Logger.LogVerbose(this,
                "Updated operation progress. Operation Id: {0}, Operation name: {1}, Progress value: {2}, Progress message: {3}",
                OperationIdentifier,
                OperationName,
                progressInfo.PercentComplete,
                progressInfo.Message);

            if (_FdtProgressCallback != null)
            {
                // Infos created through the typed SendProgress overload keep their intermediate
                // result; any other ProgressInfo is copied into a new ProgressInfo<T>, carrying
                // over only percent and message.
                var info = progressInfo as ProgressInfo<T>;
                if (info == null)
                {
                    info = new ProgressInfo<T>(progressInfo.PercentComplete) { Message = progressInfo.Message };
                }
                _FdtProgressCallback(info, FdtAsyncState);
            }
        }

        /// <summary>
        /// Routes typed reports from the frame side back through the base SendProgress checks; the
        /// async state argument is not used.
        /// </summary>
        private void OnWrappedProgressCallback(ProgressInfo<T> progressInfo, object asyncState)
        {
            SendProgress(progressInfo);
        }

        private readonly ProgressCallback<T> _FdtProgressCallback;
        private readonly ProgressCallback<T> _WrappedProgressCallback;
    }
}
