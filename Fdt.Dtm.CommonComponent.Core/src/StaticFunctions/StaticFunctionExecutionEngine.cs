/*
 * Runs the static function state machine inside the generic interaction controller, which receives
 * the shared concurrency controller, deadlock detector, scheduler and execution router. The state
 * machine is handed to the base controller and is also kept here so that callers can read it
 * through the StateMachine property.
 */
using System;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;

namespace Fdt.Dtm.CommonComponent.Core.StaticFunctions
{
    /// <summary>
    /// Instances of this class represent the signal processing component of a static function server,
    /// the <see cref="T:Fdt.Dtm.CommonComponent.Core.StaticFunctions.StaticFunctionManager" />.
    /// It processes the incoming signals executing the static function provider options.
    /// </summary>
    internal class StaticFunctionExecutionEngine : InteractionController<StaticFunctionState>
    {
        #region Private member

        /// <summary>
        /// Kept alongside the base class's copy so the property can expose the state machine with
        /// its concrete type.
        /// </summary>
        private readonly StaticFunctionStateMachine _StateMachine;

        #endregion

        #region Public properties

        public StaticFunctionStateMachine StateMachine
        {
            get
            {
                return _StateMachine;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The one scheduler is passed twice to the base, so both scheduler roles the base expects
        /// run on the same scheduler. The name string identifies this controller to the base.
        /// </summary>
        public StaticFunctionExecutionEngine(DtmLogger logger, ConcurrentSignalController concurrentSignalController,
                                             DeadlockDetector deadlockDetector, IDtmOperationScheduler dtmOperationScheduler,
                                             StaticFunctionStateMachine stateMachine, ISignalConnector executionRouter)
            : base(logger, "StaticFunctionExecutionEngine", concurrentSignalController,
                   deadlockDetector, dtmOperationScheduler, dtmOperationScheduler, executionRouter, stateMachine)
        {
            // The base constructor has already received the state machine before this check runs,
            // so a null value is rejected only after the base has been built.
            if (stateMachine == null)
            {
                throw new ArgumentNullException("stateMachine");
            }

            _StateMachine = stateMachine;
        }

        #endregion
    }
}
