/*
 * Adds a query over running operations to the shared interaction controller for DTM state. The
 * constructor forwards its dependencies to the base, passing the operation scheduler twice, and
 * keeps the state machine for the public property. The query scans the base's running-operation
 * list while holding the base's sync object.
 */
using System;
using System.Linq;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.StateMachines;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;


namespace Fdt.Dtm.CommonComponent.Core.SignalExecution
{
    internal class ExecutionEngine : InteractionController<DtmState>
    {
        private readonly DtmStateMachine _DtmStateMachine;

        public ExecutionEngine(
            DtmLogger logger, ConcurrentSignalController concurrentSignalController, DeadlockDetector deadlockDetector,
            IDtmOperationScheduler dtmOperationScheduler, DtmStateMachine dtmStateMachine, ISignalConnector executionRouter)
            : base(logger, "ExecutionEngine", concurrentSignalController, deadlockDetector, dtmOperationScheduler, dtmOperationScheduler, executionRouter, dtmStateMachine)
        {
            // This check runs only after the base constructor has already been given the state
            // machine.
            if ((Object)dtmStateMachine == null)
            { throw new ArgumentNullException("dtmStateMachine"); }
            _DtmStateMachine = dtmStateMachine;
        }


        public DtmStateMachine DtmStateMachine
        { get { return _DtmStateMachine; } }

        public Boolean HasDeviceRoleRunningOperations(
            RuntimeIdentifier roleAccessSignalAdapterInstaneId)
        {
            // The Object casts make this test and the id match below reference comparisons, not
            // calls to any overloaded equality operator.
            if ((Object)roleAccessSignalAdapterInstaneId == (Object)RuntimeIdentifier.Empty)
            {
                throw new ArgumentNullException("roleAccessSignalAdapterInstaneId", 
                    "The 'roleAccessSignalAdapterInstaneId' argument is an empty runtime identifier.");
            }

            lock (RunningOperationsSynchronizer.SyncObject)
            {
                // Returns true if any signal has a device role container with this adapter
                // instance id, except role-access Dispose signals, so an operation that is only
                // disposing the role does not count.
                return RunningOperations.Any(operation => {

                    var deviceRoleContainer = operation.Signal.DeviceRoleContainer;

                    return deviceRoleContainer != null &&
                        ((Object)operation.Signal.Type != (Object)FdtSignal.Dtm.IDtmRoleAccess.Dispose) &&
                        ((Object)deviceRoleContainer.SignalAdapterInstanceId == (Object)roleAccessSignalAdapterInstaneId);
                });
            }
        }
    }
}
