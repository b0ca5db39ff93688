using System;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Core.Signals;

namespace Fdt.Dtm.CommonComponent.Core.StaticFunctions2
{
    /// <summary>
    /// The issmd implements the interface IInteractionController and manages all the synchronous/asynchronous method calls 
    /// of the IDtmStaticFunction2 interface provided by the device DTM plugin during the execution phase of the commissioning adapter lifecycle.
    /// 
    /// It manages the execution of asynchronous/synchronous method call cases, especially the correct execution of asynchronous method calls
    /// cases which can be also canceled.
    /// </summary>
    internal class StaticFunction2ExecutionEngine : InteractionController<StaticFunction2State>
    {
        private readonly StaticFunction2StateMachine _StateMachine;

        public StaticFunction2ExecutionEngine(
            DtmLogger logger, 
            ConcurrentSignalController concurrentSignalController,
            DeadlockDetector deadlockDetector, 
            IDtmOperationScheduler dtmOperationScheduler,
            StaticFunction2StateMachine stateMachine, 
            ISignalConnector executionRouter) 
            : base(logger, 
                "StaticFunction2ExecutionEngine",
                concurrentSignalController,
                deadlockDetector, 
                dtmOperationScheduler, 
                dtmOperationScheduler,
                executionRouter,
                stateMachine)
        {
            if (stateMachine == null)
            {
                throw new ArgumentNullException("stateMachine");
            }

            this._StateMachine = stateMachine;
        }

        public StaticFunction2StateMachine StateMachine
        {
            get
            {
                return this._StateMachine;
            }
        }
    }

}
