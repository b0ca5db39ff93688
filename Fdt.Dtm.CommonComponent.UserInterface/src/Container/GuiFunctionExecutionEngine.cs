/*
 * Specializes the generic interaction controller to GUI function states, hands all scheduling,
 * deadlock and routing dependencies to the base class, and also keeps the state machine under its
 * concrete type so other code can reach it without a cast.
 */
using System;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame;
using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.Ui;
using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm;
using static Fdt.Dtm.CommonComponent.Core.Signals.InternalSignal.CommonComponent;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.UserInterface;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame;
using Fdt.Dtm.CommonComponent.Infrastructure.StateMachines;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
namespace Fdt.Dtm.CommonComponent.UserInterface.Container
{
    internal sealed class GuiFunctionExecutionEngine : InteractionController<GuiFunctionState>
    {
        private readonly GuiFunctionStateMachine _StateMachine;

        /// <summary>
        /// The same scheduler is passed to two base parameters, and the string passed next to the
        /// logger is this class's name.
        /// </summary>
        public GuiFunctionExecutionEngine(DtmLogger logger, ConcurrentSignalController concurrentSignalController, DeadlockDetector deadlockDetector, IDtmOperationScheduler dtmOperationScheduler, GuiFunctionStateMachine stateMachine, ISignalConnector executionRouter)
            : base(logger, "GuiFunctionExecutionEngine", concurrentSignalController, deadlockDetector, dtmOperationScheduler, dtmOperationScheduler, executionRouter, stateMachine)
        {
            // The base constructor has already run with stateMachine by this point, so this check
            // only guards the field kept here.
            if (stateMachine == null)
            {
                throw new ArgumentNullException("stateMachine");
            }

            _StateMachine = stateMachine;
        }

        /// <summary>
        /// The same instance that was handed to the base controller.
        /// </summary>
        public GuiFunctionStateMachine StateMachine
        {
            get
            {
                return _StateMachine;
            }
        }
    }
}
