/*
 * Routes incoming signals to one of two downstream connectors by signal kind, using a shared
 * SignalProcessor. Execute hands each container to the processor asynchronously, and the processor
 * calls whichever action is registered for that signal. Static function signals go to
 * StaticFunction2Manager, and parent-channel communication, scanning and subscription signals go
 * to StaticFunction2CommunicationManager. Each forwarded signal carries start and finish callbacks
 * that report back to the same processor by signal identifier. Both manager properties must be
 * assigned before any signal is dispatched, because the forwarding methods call them without a
 * null check.
 */
using System;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.ParentCommunicationChannel;
using Enum = System.Enum;
using FdtSignal = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm;

namespace Fdt.Dtm.CommonComponent.Core.StaticFunctions2
{
    internal class StaticFunction2ExecutionRouter : ISignalConnector
    {
        /// <summary>
        /// Holds the routing table and tracks each signal's processing by its identifier, shared by
        /// dispatch and the start and finish callbacks.
        /// </summary>
        private readonly SignalProcessor _SignalProcessor;
        public StaticFunction2ExecutionRouter(DtmLogger logger)
        {
            _SignalProcessor = new SignalProcessor(logger, "StaticFunction2ExecutionRouter");
            // Routing is registered in the constructor so it exists before the first Execute call.
            ConfigureFdtSignalRouting();
        }

        public void Execute(SignalExecutionContainer signalExecutionContainer)
        {
            if (signalExecutionContainer == null)
            {
                throw new ArgumentNullException("signalExecutionContainer");
            }

            // Keyed by the signal identifier, the same key SignalStarted and SignalFinished later
            // pass to begin and end processing.
            _SignalProcessor.StartAsynchronousSignalProcessing(signalExecutionContainer.Signal.Identifier, signalExecutionContainer, true);
        }

        // Methods

        private void SignalFinished(ISignal signal)
        {
            _SignalProcessor.EndProcessSignal(signal.Identifier);
        }

        private void SignalStarted(ISignal signal)
        {
            _SignalProcessor.BeginProcessSignal(signal.Identifier);
        }

        // Private methods

        private void ConfigureFdtSignalRouting()
        {
            _SignalProcessor.RegisterProcessingAction<FdtSignal.IStaticFunction2>(SendToStaticFunction2Manager);
            _SignalProcessor.RegisterProcessingAction<FdtSignal.IStaticFunction>(SendToStaticFunction2Manager);

            _SignalProcessor.RegisterProcessingAction<IParentCommunication>(SendToStaticFunction2CommunicationManager);
            _SignalProcessor.RegisterProcessingAction<IScanning>(SendToStaticFunction2CommunicationManager);
            _SignalProcessor.RegisterProcessingAction<ISubscription>(SendToStaticFunction2CommunicationManager);
            // These two callbacks are registered as individual signals rather than by interface
            // type.
            _SignalProcessor.RegisterProcessingAction(FdtSignal.ICommunicationChannel.ParentChannel.ISubscription.SubscriptionCallback, SendToStaticFunction2CommunicationManager);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.ICommunicationChannel.ParentChannel.ICommunication.AbortCallback, SendToStaticFunction2CommunicationManager);
        }

        private void SendToStaticFunction2Manager(ISignal signal)
        {
            // A new container is built for each forward, so the manager reports start and finish
            // through this router's callbacks.
            StaticFunction2Manager.Execute(new SignalExecutionContainer(signal, SignalStarted, SignalFinished));
        }

        private void SendToStaticFunction2CommunicationManager(ISignal signal)
        {
            StaticFunction2CommunicationManager.Execute(new SignalExecutionContainer(signal, SignalStarted, SignalFinished));
        }

        // Public Properties
        public ISignalConnector StaticFunction2Manager { private get; set; }
        /// <summary>
        /// The getters are private, so only this router reads the managers and callers can only
        /// assign them.
        /// </summary>
        public ISignalConnector StaticFunction2CommunicationManager { private get { return _StaticFunction2CommunicationManager; } set { _StaticFunction2CommunicationManager = value; } }

        private ISignalConnector _StaticFunction2CommunicationManager;
    }
}
