/*
 * Turns calls on the IStaticFunction2 interface and the older IStaticFunction interface into
 * signals: each method packs its arguments into a signal parameter object and runs it through the
 * execution engine's incoming connector. The constructor builds a StaticFunction2Manager, which
 * supplies the logger, router, engine, concurrency controller and deadlock detector.
 * IStaticFunction2.Init creates the communication manager from those parts and gives the same
 * instance to both the router and the manager. Release is split: BeginRelease starts an
 * asynchronous signal, and EndRelease completes it and then lets the manager release, switching
 * the engine to its released state through a callback.
 */
using System;

using Fdt.Frame;
using Fdt.Exceptions;
using Fdt.Datatypes;
using Fdt.Dtm;
using Fdt.Dtm.Functions;
using Fdt.Dtm.Network;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;

using FdtSignal = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal;

namespace Fdt.Dtm.CommonComponent.Core.StaticFunctions2
{
    /// <summary>
    /// Implements the StaticFunction2 predefined class.
    /// Used to communicate with the front-end with Functions for a given DTM.
    /// </summary>
    public sealed class StaticFunction2Provider : IStaticFunction2, IStaticFunction, ISignalAdapter
    {
        #region fields
        
        /// <summary>
        /// Created once in the constructor. Every logger and connector property below reads through
        /// it, so it is the single owner of the engine state.
        /// </summary>
        private readonly StaticFunction2Manager _StaticFunction2Manager;
        /// <summary>
        /// Stays null until IStaticFunction2.Init assigns it, which is why it is not readonly.
        /// </summary>
        private StaticFunction2CommunicationManager _StaticFunction2CommunicationManager;
        
        #endregion
        
        #region public methods
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public StaticFunction2Provider()
            : this(null, null)
        {
        }
        
        #endregion
        
        #region internal methods
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="testDtmStaticFunction2Provider">Reference to a user object that implements IDtmStaticFunction2 (optional)</param>
        /// <param name="testLogMessageWriter">ILogMessageWriter instance to aggregate log messages (for testing purposes only)</param>
        internal StaticFunction2Provider(
            IDtmStaticFunction2 testDtmStaticFunction2Provider,
            ILogMessageWriter testLogMessageWriter)
        {
            // Null when the public constructor is used. Tests pass a writer here so they can read
            // the aggregated log messages.
            TestLogMessageWriter = testLogMessageWriter;
            
            // Both arguments are null on the public constructor path and are handed to the manager
            // unchanged.
            _StaticFunction2Manager = new StaticFunction2Manager(
                testDtmStaticFunction2Provider,
                testLogMessageWriter);
            
            // DtmLogger reads from _StaticFunction2Manager, so this line can only run after the
            // manager has been assigned.
            DtmLogger.LogVerbose(this, "StaticFunction2Provider created.");
        }

        #endregion
        
        #region IStaticFunction2 members
        
        /// <summary>
        /// Only this Init builds the communication manager. It therefore has to run before any work
        /// that needs the parent channel.
        /// </summary>
        public void Init(
            Guid staticFunction2Tag,
            string dtmRootPath,
            ITrace trace,
            TraceEventType traceLevel,
            ICommunicationChannelProxy parentCommunicationChannel,
            AddressInfo deviceAddresses,
            FdtList<NetworkDataItem> networkDataItems)
        {
            // Combines the manager's logger, router, concurrency controller, deadlock detector and
            // engine with the tag and parent channel that the caller supplies.
            _StaticFunction2CommunicationManager = new StaticFunction2CommunicationManager(
                _StaticFunction2Manager.DtmLogger,
                _StaticFunction2Manager.ExecutionRouter,
                staticFunction2Tag,
                parentCommunicationChannel,
                _StaticFunction2Manager.ConcurrentSignalController,
                _StaticFunction2Manager.DeadlockDetector,
                _StaticFunction2Manager.ExecutionEngine);
            
            // The router and the manager must hold the same instance, so both are set from the one
            // object created above.
            _StaticFunction2Manager.ExecutionRouter.StaticFunction2CommunicationManager = _StaticFunction2CommunicationManager;
            _StaticFunction2Manager.StaticFunction2CommunicationManager = _StaticFunction2CommunicationManager;
            
            // Unlike the IStaticFunction initialization data, this also carries the parent
            // channel, device addresses and network data items.
            var signalData = new FdtSignal.Dtm.IStaticFunction2.Initialize2Parameters(
                staticFunction2Tag,
                dtmRootPath,
                trace,
                traceLevel,
                parentCommunicationChannel,
                deviceAddresses,
                networkDataItems);
            
            // The final true sits where the other Execute calls in this class name logCallScope.
            FdtSignal.Dtm.IStaticFunction2.Init.Execute(
                signalData,
                DtmLogger,
                IncomingSignalConnector,
                true);
        }
        
        /// <summary>
        /// The IAsyncResult returned here is what EndRelease later casts to SignalOperation.
        /// </summary>
        public IAsyncResult BeginRelease(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            return FdtSignal.Dtm.IStaticFunction2.Release.Begin.StartExecution(DtmLogger, IncomingSignalConnector, progress, callback, asyncState);
        }
        
        public void EndRelease(IAsyncResult asyncResult)
        {
            // Any IAsyncResult that was not produced by the signal machinery fails this cast and
            // is rejected with an exception.
            var operation = asyncResult as SignalOperation;
            if (operation == null)
                throw ExceptionFactory.FdtInvalidReferenceException(this, DtmLogger, "Invalid type of asyncResult found.");
            
            // The log entry is keyed by the signal's identifier, so the end of the release can be
            // matched to the call that began it.
            var callLogger = ((CallLogger)DtmLogger.LogFdtCall).Asynchronous(CallDirection.In, operation.Signal.Identifier, "Fdt.Dtm.IStaticFunction2.EndRelease", null);
            callLogger.EntryEnd();
            // Stays null on success. It is set in the catch block so that ExitEnd in the finally
            // block can record the failure.
            Exception exception = null;
            try
            {
                // Execution routing and FDT calls done, so throw away exceptions
                FdtSignal.Dtm.IStaticFunction2.Release.Begin.EndExecution(DtmLogger, asyncResult, logCallScope: false);
                
                // Followed by the DTM provider specific call
                _StaticFunction2Manager.Release(
                    swithExecutionEngineToReleasedState: () =>
                    {
                        // Runs as a callback from inside the manager's Release. It sends the
                        // release End signal using the same signal object that the Begin step
                        // created.
                        FdtSignal.Dtm.IStaticFunction2.Release.End.Execute(operation.Signal, DtmLogger, IncomingSignalConnector, logCallScope: false);
                    });
            }
            catch (Exception ex)
            {
                exception = ex;
                // A bare throw rethrows the exception with its original stack trace, after it has
                // been recorded for the finally block.
                throw;
            }
            finally
            {
                // Runs on both success and failure, and closes the log entry opened by EntryEnd.
                callLogger.ExitEnd(exception, false, false);
            }
        }
        
        /// <summary>
        /// Only the function id and argument list go into the signal. The progress callback,
        /// completion callback and state are passed separately to StartExecution.
        /// </summary>
        public IAsyncResult BeginExecute(
            int functionId,
            FdtList<FunctionArgument> parameters,
            ProgressCallback progress,
            AsyncCallback callback,
            object asyncState)
        {
            FdtSignal.Dtm.IStaticFunction2.BeginExecuteParameters signalData = new FdtSignal.Dtm.IStaticFunction2.BeginExecuteParameters(functionId, parameters);
            
            return FdtSignal.Dtm.IStaticFunction2.BeginExecute.StartExecution(signalData, DtmLogger, IncomingSignalConnector, progress, callback, asyncState);
        }
        
        /// <summary>
        /// The asyncResult is forwarded unchanged, and the signal machinery identifies which
        /// operation to cancel from it.
        /// </summary>
        public void CancelExecute(IAsyncResult asyncResult)
        {
            FdtSignal.Dtm.IStaticFunction2.CancelExecute.Execute(asyncResult, DtmLogger, IncomingSignalConnector);
        }
        
        /// <summary>
        /// Completes the operation begun by BeginExecute and returns its FunctionResult.
        /// </summary>
        public FunctionResult EndExecute(IAsyncResult asyncResult)
        {
            return FdtSignal.Dtm.IStaticFunction2.BeginExecute.EndExecution(DtmLogger, asyncResult);
        }

        #endregion
        
        #region ISignalAdapter members
        
        /// <summary>
        /// These explicit implementations expose the manager's engine and logger to code that sees
        /// this object only as an ISignalAdapter.
        /// </summary>
        IInteractionControllerSignalConnector ISignalAdapter.IncomingSignalConnector
        {
            get { return _StaticFunction2Manager.ExecutionEngine.IncomingSignalConnector; }
        }
        
        IInteractionControllerSignalConnector ISignalAdapter.OutgoingSignalConnector
        {
            get { return _StaticFunction2Manager.ExecutionEngine.IncomingSignalConnector; }
        }
        
        DtmLogger ISignalAdapter.Logger
        {
            get { return _StaticFunction2Manager.DtmLogger; }
        }

        #endregion
        
        #region private properties

        /// <summary>
        /// Read through the manager on each access, not cached in a field.
        /// </summary>
        private IInteractionControllerSignalConnector IncomingSignalConnector
        {
            get { return _StaticFunction2Manager.ExecutionEngine.IncomingSignalConnector; }
        }
        
        /// <summary>
        /// Shortcut for the manager's logger, used by every signal call in this class.
        /// </summary>
        private DtmLogger DtmLogger
        {
            get { return _StaticFunction2Manager.DtmLogger; }
        }
        
        #endregion
        
        #region test properties
        
        /// <summary>
        /// Access to log message writer object for testing purposes
        /// </summary>
        internal ILogMessageWriter TestLogMessageWriter { get; private set; }
        
        /// <summary>
        /// Lets tests read and change the deadlock detector's interval on the live detector.
        /// </summary>
        internal int TestDeadlockDetectionInterval
        {
            get { return _StaticFunction2Manager.DeadlockDetector.DeadlockDetectionInterval; }
            set { _StaticFunction2Manager.DeadlockDetector.DeadlockDetectionInterval = value; }
        }
        
        /// <summary>
        /// Write-only. It sets the manifest file name on the manager for tests.
        /// </summary>
        internal string TestManifestFileName
        {
            set { _StaticFunction2Manager.ManifestFileName = value; }
        }
        
        #endregion
        
        #region IStaticFunction implementation
        
        /// <summary>
        /// Has no channel, address or network arguments and creates no communication manager, so
        /// _StaticFunction2CommunicationManager stays null when only this Init is called.
        /// </summary>
        void IStaticFunction.Init(Guid staticFunctionTag, string dtmRootPath, ITrace trace, TraceEventType traceLevel)
        {
            FdtSignal.Dtm.IStaticFunction.InitializeParameters signalData = new FdtSignal.Dtm.IStaticFunction.InitializeParameters(staticFunctionTag, dtmRootPath, trace, traceLevel);
            FdtSignal.Dtm.IStaticFunction.Init.Execute(signalData, DtmLogger, IncomingSignalConnector, logCallScope: true);
        }
        
        /// <summary>
        /// Same as BeginRelease above, but it starts the IStaticFunction release signal.
        /// </summary>
        IAsyncResult IStaticFunction.BeginRelease(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            return FdtSignal.Dtm.IStaticFunction.Release.Begin.StartExecution(DtmLogger, IncomingSignalConnector, progress, callback, asyncState);
        }
        
        /// <summary>
        /// Follows the same steps as the IStaticFunction2 EndRelease, but uses the IStaticFunction
        /// signals and log name.
        /// </summary>
        void IStaticFunction.EndRelease(IAsyncResult asyncResult)
        {
            var operation = asyncResult as SignalOperation;
            if (operation == null)
                throw ExceptionFactory.FdtInvalidReferenceException(this, DtmLogger, "Invalid type of asyncResult found.");
            
            var callLogger = ((CallLogger)DtmLogger.LogFdtCall).Asynchronous(CallDirection.In, operation.Signal.Identifier, "Fdt.Dtm.IStaticFunction.EndRelease", null);
            callLogger.EntryEnd();
            Exception exception = null;
            try
            {
                // Execution routing and FDT calls done, so throw away exceptions
                FdtSignal.Dtm.IStaticFunction.Release.Begin.EndExecution(DtmLogger, asyncResult, logCallScope: false);
                
                // Followed by the DTM provider specific call
                _StaticFunction2Manager.Release(
                    swithExecutionEngineToReleasedState: () =>
                    {
                        // Sends the IStaticFunction release End signal from inside the manager's
                        // Release callback.
                        FdtSignal.Dtm.IStaticFunction.Release.End.Execute(operation.Signal, DtmLogger, IncomingSignalConnector, logCallScope: false);
                    });
            }
            catch (Exception ex)
            {
                exception = ex;
                throw;
            }
            finally
            {
                callLogger.ExitEnd(exception, false, false);
            }
        }
        
        /// <summary>
        /// Wraps the id and arguments in the IStaticFunction signal type, not the IStaticFunction2
        /// one.
        /// </summary>
        IAsyncResult IStaticFunction.BeginExecute(
            int functionId,
            FdtList<FunctionArgument> parameters,
            ProgressCallback progress,
            AsyncCallback callback,
            object asyncState)
        {
            FdtSignal.Dtm.IStaticFunction.BeginExecuteParameters signalData = new FdtSignal.Dtm.IStaticFunction.BeginExecuteParameters(functionId, parameters);
            return FdtSignal.Dtm.IStaticFunction.BeginExecute.StartExecution(signalData, DtmLogger, IncomingSignalConnector, progress, callback, asyncState);
        }
        
        void IStaticFunction.CancelExecute(IAsyncResult asyncResult)
        {
            // Forwards the asyncResult unchanged to the IStaticFunction cancel signal.
            FdtSignal.Dtm.IStaticFunction.CancelExecute.Execute(asyncResult, DtmLogger, IncomingSignalConnector);
        }
        
        FunctionResult IStaticFunction.EndExecute(IAsyncResult asyncResult)
        {
            // Reads the logger directly from the manager, which gives the same object that the
            // DtmLogger property returns.
            return FdtSignal.Dtm.IStaticFunction.BeginExecute.EndExecution(_StaticFunction2Manager.DtmLogger, asyncResult);
        }

        #endregion
    }
}
