/*
 * Receives signals and queues them on its own signal processor for asynchronous handling. A signal
 * of the IStaticFunction family is wrapped in a new container and passed to the connector in
 * StaticFunctionManager. That container carries this router's start and finish callbacks, so the
 * processor tracks when the receiver begins and ends each signal. StaticFunctionManager must be
 * assigned before the first IStaticFunction signal arrives.
 */
using System;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;

namespace Fdt.Dtm.CommonComponent.Core.StaticFunctions
{
    /// <summary>
    /// Routes all signals related to the IStaticFunction
    /// interface to the right receiving object (e.g. <see cref="StaticFunctionManager" />).
    /// </summary>
    internal class StaticFunctionExecutionRouter : ISignalConnector
    {
        #region Private member

        private readonly SignalProcessor _SignalProcessor;

        #endregion

        #region Public properties

        /// <summary>
        /// Only writable from outside; read solely when a signal is forwarded.
        /// </summary>
        public ISignalConnector StaticFunctionManager { private get; set; }

        #endregion

        #region Constructor

        public StaticFunctionExecutionRouter(DtmLogger logger)
        {
            _SignalProcessor = new SignalProcessor(logger, "StaticFunctionExecutionRouter");

            ConfigureFdtSignalRouting();
        }

        #endregion

        #region ISignalConnector members

        public void Execute(SignalExecutionContainer signalExecutionContainer)
        {
            if (signalExecutionContainer == null)
            {
                throw new ArgumentNullException("signalExecutionContainer");
            }

            // The signal's identifier keys the processing entry, so the later begin and end
            // callbacks can find it again.
            _SignalProcessor.StartAsynchronousSignalProcessing(signalExecutionContainer.Signal.Identifier,
                                                               signalExecutionContainer, true);
        }

        #endregion

        #region Callback methods

        /// <summary>
        /// Passed as the finish callback in forwarded containers; it closes the processing entry
        /// opened for the same identifier.
        /// </summary>
        private void SignalFinished(ISignal signal)
        {
            _SignalProcessor.EndProcessSignal(signal.Identifier);
        }

        /// <summary>
        /// Passed as the start callback; it marks the signal with this identifier as being
        /// processed.
        /// </summary>
        private void SignalStarted(ISignal signal)
        {
            _SignalProcessor.BeginProcessSignal(signal.Identifier);
        }

        #endregion

        #region Private methods

        private void ConfigureFdtSignalRouting()
        {
            // One generic registration covers every signal type under IStaticFunction, and all of
            // them take the same forwarding path.
            _SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Dtm.IStaticFunction>(SendToStaticFunctionManager);
        }

        private void SendToStaticFunctionManager(ISignal signal)
        {
            // The original container is not passed on. A new one that wraps the same signal with
            // this router's callbacks is handed to the manager.
            StaticFunctionManager.Execute(new SignalExecutionContainer(signal, SignalStarted, SignalFinished));
        }

        #endregion
    }
}
