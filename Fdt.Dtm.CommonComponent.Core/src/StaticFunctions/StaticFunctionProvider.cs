/*
 * Exposes a static function through IStaticFunction by turning each call into a signal and
 * executing it through the incoming signal connector of the execution engine owned by a
 * StaticFunctionManager. All logging goes through that manager's logger. Init runs as a single
 * synchronous call. Release and execute are split into Begin and End calls that share the
 * IAsyncResult returned by the Begin call. Releasing finishes in two steps: the Release.Begin
 * operation is completed, then Release.End runs through the manager.
 */
using System;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Frame;
using Fdt.Dtm.Functions;

namespace Fdt.Dtm.CommonComponent.Core.StaticFunctions
{
    public sealed class StaticFunctionProvider : ISignalAdapter, IStaticFunction
    {

        /// <summary>
        /// The single source of the execution engine, logger, deadlock detector and manifest file
        /// name, so every member of this class depends on it.
        /// </summary>
        private readonly StaticFunctionManager _StaticFunctionManager;

        #region Constructors

        /// <summary>
        /// Initializes a static function provider.
        /// </summary>
        public StaticFunctionProvider() : this(null, null) { }

        /// <summary>
        /// This constructor is used for internal tests, only.
        /// </summary>
        internal StaticFunctionProvider(IDtmStaticFunction testDtmStaticFunctionProvider, ILogMessageWriter testLogMessageWriter)
        {
            TestLogMessageWriter = testLogMessageWriter;

            // The manager must exist before the log call below, because the DtmLogger property
            // reads it and would throw a NullReferenceException otherwise.
            _StaticFunctionManager = new StaticFunctionManager(testDtmStaticFunctionProvider, testLogMessageWriter);

            DtmLogger.LogVerbose(this, "StaticFunctionProvider created.");
        }
        #endregion

        #region IStaticFunction Members

        public void Init(Guid staticFunctionTag, string dtmRootPath, ITrace trace, TraceEventType traceLevel)
        {
            // The four Init arguments are packed into one parameters object and sent as the Init
            // signal.
            var parameters = new FdtSignal.Dtm.IStaticFunction.InitializeParameters(staticFunctionTag, dtmRootPath, trace, traceLevel);
            FdtSignal.Dtm.IStaticFunction.Init.Execute(parameters, DtmLogger, IncomingSignalConnector, true);
        }

        public IAsyncResult BeginRelease(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // Starts Release.Begin asynchronously; the returned result must be passed to
            // EndRelease, which completes the release.
            return FdtSignal.Dtm.IStaticFunction.Release.Begin.StartExecution(DtmLogger, IncomingSignalConnector, progress, callback, asyncState);
        }

        public void EndRelease(IAsyncResult asyncResult)
        {
            // Only a SignalOperation carries the signal that Release.End reuses below, so any
            // other IAsyncResult is rejected before anything is logged.
            var operation = asyncResult as SignalOperation;

            if (operation == null)
            {
                throw ExceptionFactory.FdtInvalidReferenceException(this, DtmLogger, "Invalid type of asyncResult found.");
            }

            // The call logger records the entry here and the exit in finally, including any
            // exception.
            var callLogger = DtmLogger.LogFdtCall.Asynchronous(CallDirection.FromCaller, operation.Signal.Identifier, "Fdt.Dtm.IStaticFunction.EndRelease", null);
            callLogger.EntryEnd();
            Exception exception = null;
            try
            {
                // The Begin operation must be completed before Release.End is built from its
                // signal.
                FdtSignal.Dtm.IStaticFunction.Release.Begin.EndExecution(DtmLogger, asyncResult, false);
                
                // Release.End is passed as a delegate, so the manager decides how and when it
                // runs.
                _StaticFunctionManager.Release(() => FdtSignal.Dtm.IStaticFunction.Release.End.Execute(operation.Signal, DtmLogger, IncomingSignalConnector, false));
            }
            catch (Exception ex)
            {
                // The exception is kept so that finally can log it, while the bare throw keeps the
                // original stack trace.
                exception = ex;
                throw;
            }
            finally
            {
                callLogger.ExitEnd(exception, false, false);
            }
        }

        public IAsyncResult BeginExecute(int functionId, FdtList<FunctionArgument> parameters, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            var executeParameters = new FdtSignal.Dtm.IStaticFunction.BeginExecuteParameters(functionId, parameters);

            // The returned IAsyncResult is the one that CancelExecute and EndExecute expect.
            return FdtSignal.Dtm.IStaticFunction.BeginExecute.StartExecution(executeParameters, DtmLogger, IncomingSignalConnector, progress, callback, asyncState);
        }

        public void CancelExecute(IAsyncResult asyncResult)
        {
            FdtSignal.Dtm.IStaticFunction.CancelExecute.Execute(asyncResult, DtmLogger, IncomingSignalConnector);
        }

        public FunctionResult EndExecute(IAsyncResult asyncResult)
        {
            // Completes the operation started by BeginExecute and yields its FunctionResult.
            return FdtSignal.Dtm.IStaticFunction.BeginExecute.EndExecution(_StaticFunctionManager.DtmLogger, asyncResult, true);
        }
        #endregion

        #region Signal Adapter Members

        /// <summary>
        /// These explicit implementations give the signal infrastructure the same connector and
        /// logger that the provider itself uses.
        /// </summary>
        IInteractionControllerSignalConnector ISignalAdapter.IncomingSignalConnector { get { return _StaticFunctionManager.ExecutionEngine.IncomingSignalConnector; } }

        IInteractionControllerSignalConnector ISignalAdapter.OutgoingSignalConnector { get { return _StaticFunctionManager.ExecutionEngine.IncomingSignalConnector; } }

        DtmLogger ISignalAdapter.Logger { get { return _StaticFunctionManager.DtmLogger; } }

        #endregion

        #region Private members

        /// <summary>
        /// Read through the manager on each access, so no copy of the connector or logger is kept
        /// here.
        /// </summary>
        private IInteractionControllerSignalConnector IncomingSignalConnector { get { return _StaticFunctionManager.ExecutionEngine.IncomingSignalConnector; } }

        private DtmLogger DtmLogger { get { return _StaticFunctionManager.DtmLogger; } }

        #endregion
        #region Internal test members

        /// <summary>
        /// TestLogMessageWriter: This property is for internal unit tests only.
        /// </summary>
        internal ILogMessageWriter TestLogMessageWriter { get; private set; }

        /// <summary>
        /// TestDeadlockDetectionInterval: This property is for internal unit tests only.
        /// </summary>
        internal int TestDeadlockDetectionInterval
        {
            // Forwards to the manager's deadlock detector; the property stores nothing itself.
            get { return _StaticFunctionManager.DeadlockDetector.DeadlockDetectionInterval; }
            set { _StaticFunctionManager.DeadlockDetector.DeadlockDetectionInterval = value; }
        }

        /// <summary>
        /// This setter is for internal unit tests only.
        /// </summary>
        internal string TestManifestFileName { set { _StaticFunctionManager.ManifestFileName = value; } }
        #endregion
    }
}
