/*
 * Routes incoming signals to one of two connectors, chosen by the signal's interface type. The
 * constructor registers a processing action per signal interface. Execute then starts asynchronous
 * processing keyed by the signal identifier. Each chosen action rewraps the signal with this
 * router's own start and finish callbacks, so the target connector tells the processor when
 * processing begins and ends. Both target connectors are write-only properties and have to be
 * assigned before the first signal arrives.
 */
using System;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using DtmSignals = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm;
using DtmUiSignals = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.Ui;
using FrameSignals = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame;
using CustomCodeFrameSignals = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame;
using CustomCodeUserInterfaceSignals = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.UserInterface;
using InternalSignals = Fdt.Dtm.CommonComponent.Core.Signals.InternalSignal.CommonComponent;

namespace Fdt.Dtm.CommonComponent.UserInterface.Container
{
    internal sealed class GuiFunctionExecutionRouter : ISignalConnector
    {
        private readonly SignalProcessor _SignalProcessor;
        /// <summary>
        /// Assigned only through the write-only properties, never by the constructor.
        /// </summary>
        private ISignalConnector _GuiFunctionManager;
        private ISignalConnector _FrameUiManager;

        /// <summary>
        /// Routing is registered once here and cannot be changed afterwards.
        /// </summary>
        public GuiFunctionExecutionRouter(DtmLogger logger)
        {
            _SignalProcessor = new SignalProcessor(logger, "GuiFunctionExecutionRouter");
            ConfigureFdtSignalRouting();
            ConfigureInternalSignalRouting();
        }

        public void Execute(SignalExecutionContainer signalExecutionContainer)
        {
            if (signalExecutionContainer == null)
            {
                throw new ArgumentNullException("signalExecutionContainer");
            }

            // The signal identifier is the processing key; the SignalStarted and SignalFinished
            // callbacks below report against the same key.
            _SignalProcessor.StartAsynchronousSignalProcessing(signalExecutionContainer.Signal.Identifier, signalExecutionContainer, true);
        }

        /// <summary>
        /// Given as a callback to the target connector, which calls it when the signal completes so
        /// the processor ends tracking for that identifier.
        /// </summary>
        private void SignalFinished(ISignal signal)
        {
            _SignalProcessor.EndProcessSignal(signal.Identifier);
        }

        private void SignalStarted(ISignal signal)
        {
            _SignalProcessor.BeginProcessSignal(signal.Identifier);
        }

        /// <summary>
        /// All eight FDT signal interfaces registered here go to the GUI function manager.
        /// </summary>
        private void ConfigureFdtSignalRouting()
        {
            _SignalProcessor.RegisterProcessingAction<DtmUiSignals.IDtmUiFunction>(SendToGuiFunctionManager);
            _SignalProcessor.RegisterProcessingAction<DtmUiSignals.IDtmUiControlFunction>(SendToGuiFunctionManager);
            _SignalProcessor.RegisterProcessingAction<DtmUiSignals.IDtmUiFunctionModal>(SendToGuiFunctionManager);
            _SignalProcessor.RegisterProcessingAction<DtmUiSignals.IDtmUiFunctionNonModal>(SendToGuiFunctionManager);
            _SignalProcessor.RegisterProcessingAction<DtmUiSignals.IStandardActions>(SendToGuiFunctionManager);
            _SignalProcessor.RegisterProcessingAction<DtmUiSignals.IApplicationSpecificActions>(SendToGuiFunctionManager);
            _SignalProcessor.RegisterProcessingAction<DtmSignals.ICommandFunction>(SendToGuiFunctionManager);
            _SignalProcessor.RegisterProcessingAction<FrameSignals.IDtmUiMessaging>(SendToGuiFunctionManager);
        }

        private void ConfigureInternalSignalRouting()
        {
            _SignalProcessor.RegisterProcessingAction<CustomCodeUserInterfaceSignals.IUserInterfaceComponent>(SendToGuiFunctionManager);
            _SignalProcessor.RegisterProcessingAction<CustomCodeUserInterfaceSignals.IUserInterfaceFunctionController>(SendToGuiFunctionManager);
            _SignalProcessor.RegisterProcessingAction<CustomCodeFrameSignals.IDtmUiMessaging>(SendToGuiFunctionManager);
            // IFrameUi and IProgressUi are the only two interfaces sent to the frame UI manager;
            // every other registration targets the GUI function manager.
            _SignalProcessor.RegisterProcessingAction<CustomCodeFrameSignals.IFrameUi>(SendToFrameUiManager);
            _SignalProcessor.RegisterProcessingAction<CustomCodeFrameSignals.IProgressUi>(SendToFrameUiManager);
            _SignalProcessor.RegisterProcessingAction<InternalSignals.UserInterface>(SendToGuiFunctionManager);
        }

        /// <summary>
        /// A new container is built instead of passing on the incoming one, so the start and finish
        /// callbacks point at this router's processor; this dereferences GuiFunctionManager, so
        /// that property has to be set first.
        /// </summary>
        private void SendToGuiFunctionManager(ISignal signal)
        {
            GuiFunctionManager.Execute(new SignalExecutionContainer(signal, SignalStarted, SignalFinished));
        }

        private void SendToFrameUiManager(ISignal signal)
        {
            FrameUiManager.Execute(new SignalExecutionContainer(signal, SignalStarted, SignalFinished));
        }

        /// <summary>
        /// Public setter with a private getter: outside code wires the target in, but only the
        /// routing actions read it.
        /// </summary>
        public ISignalConnector GuiFunctionManager
        {
            private get
            {
                return _GuiFunctionManager;
            }
            set
            {
                _GuiFunctionManager = value;
            }
        }

        public ISignalConnector FrameUiManager
        {
            private get
            {
                return _FrameUiManager;
            }
            set
            {
                _FrameUiManager = value;
            }
        }
    }
}
