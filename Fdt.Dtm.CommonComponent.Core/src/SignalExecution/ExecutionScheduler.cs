/*
 * Runs signal operations one after another, coordinated by a state machine and a concurrency
 * controller. StartOperation queues an operation and starts scheduling only when the queue reports
 * it as First. Scheduling activates the next signal operation and moves task-type signals into a
 * separate task queue with its own activation chain. Each activated operation waits for the
 * controller's callback and then begins a state machine transition; when the operation finishes,
 * or is refused, the transition ends, the controller is released and the next operation of the
 * same kind is scheduled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.StateMachines;

namespace Fdt.Dtm.CommonComponent.Core.SignalExecution
{
    /// <summary>
    /// Schedules execution of signal operations in accordance with signal transition and concurrency rules.
    /// </summary>
    internal sealed class ExecutionScheduler<TState>
    {
        private readonly DtmLogger _Logger;
        private readonly string _Name;
        private readonly ConcurrentSignalController _ConcurrentSignalController;
        /// <summary>
        /// Created by the constructor and used only here; it holds both the signal queue and the
        /// separate task queue, each with its own active operation.
        /// </summary>
        private readonly ExecutionQueue _SignalOperationQueue;
        private readonly FdtStateMachine<TState, ISignalType> _StateMachine;
        private readonly IDtmOperationScheduler _DtmScheduler;
        /// <summary>
        /// Called for signals whose transition was refused, always inside its own DtmOperation
        /// rather than inline.
        /// </summary>
        private readonly Action<ISignal> _FinishOperationOnError;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="logger">Logger.</param>
        /// <param name="name">Name.</param>
        /// <param name="concurrentSignalController">Concurrent signal controller.</param>
        /// <param name="stateMachine">State machine.</param>
        /// <param name="dtmScheduler">DTM operation scheduler.</param>
        /// <param name="finishOperationOnError">Delegate for finish operation with error.</param>
        public ExecutionScheduler(
            DtmLogger logger, string name, ConcurrentSignalController concurrentSignalController,
            FdtStateMachine<TState, ISignalType> stateMachine, IDtmOperationScheduler dtmScheduler,
            Action<ISignal> finishOperationOnError)
        {
            if (logger == null) throw new ArgumentNullException(@"logger");
            // An empty name is rejected too, with ArgumentNullException rather than
            // ArgumentException.
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException(@"name");
            if (concurrentSignalController == null) throw new ArgumentNullException(@"concurrentSignalController");
            if (stateMachine == null) throw new ArgumentNullException(@"stateMachine");
            if (dtmScheduler == null) throw new ArgumentNullException(@"dtmScheduler");
            if (finishOperationOnError == null) throw new ArgumentNullException(@"finishOperationOnError");

            _Logger = logger;
            _Name = name;
            _ConcurrentSignalController = concurrentSignalController;
            _StateMachine = stateMachine;
            _FinishOperationOnError = finishOperationOnError;
            _SignalOperationQueue = new ExecutionQueue();
            _DtmScheduler = dtmScheduler;
            _Logger.LogVerbose(this, @"[{0}] Was successfully created.", _Name);
        }

        /// <summary>
        /// Gets the Dtm operation scheduler.
        /// </summary>
        public IDtmOperationScheduler DtmOperationScheduler
        {
            get { return _DtmScheduler; }
        }

        /// <summary>
        /// Starts execution of signal operation.
        /// </summary>
        public void StartOperation(SignalOperation operation)
        {
            if (operation == null) throw new ArgumentNullException(@"operation");

            _Logger.LogVerbose(this, @"[{0}]: Start signal operation: Signal Name={1}, Id={2}.",
                _Name, operation.Signal.FullName, operation.Signal.Identifier);

            // When the queue does not report First, nothing is scheduled here; the queued
            // operation is picked up later when FinishSignalOperation calls
            // ScheduleSignalOperationExecution after the current operation ends.
            if (_SignalOperationQueue.EnqueueSignalOperation(operation) == EnqueueOperationStatus.First)
            {
                ScheduleSignalOperationExecution();
            }
        }

        /// <summary>
        /// Gets the current state info.
        /// </summary>
        public SchedulerInfo GetCurrentState()
        {
            string currentSignal;
            string currentTask;
            IEnumerable<string> queuedSignals;
            IEnumerable<string> queuedTasks;
            _SignalOperationQueue.GetCurrentState(out currentSignal, out currentTask, out queuedSignals, out queuedTasks);
            return new SchedulerInfo(_Name, currentSignal, currentTask, queuedSignals, queuedTasks);
        }

        private void ScheduleSignalOperationExecution()
        {
            _Logger.LogVerbose(this, @"[{0}]: Start scheduling for signal operations.", _Name);

            SignalOperation operation;
            // If no operation is activated, the method returns and the chain pauses until
            // StartOperation or FinishSignalOperation calls it again.
            if (_SignalOperationQueue.ActivateNextSignalOperation(out operation))
            {
                if (operation.Signal.Type.IsTask())
                {
                    _Logger.LogVerbose(this, @"[{0}]: Enqueue task operation: Signal Name={1}, Id={2}.", 
                        _Name, operation.Signal.FullName, operation.Signal.Identifier);
                    // A task signal does not hold the signal slot: it is removed from the active
                    // signal operations and queued as a task, so ordinary signals keep flowing
                    // while tasks run in their own chain.
                    _SignalOperationQueue.RemoveActiveSignalOperation(operation);
                    if (_SignalOperationQueue.EnqueueTaskOperation(operation) == EnqueueOperationStatus.First)
                    {
                        // The task chain starts only when this task is First in the task queue;
                        // otherwise the finish of the running task will reach it.
                        ScheduleTaskOperationExecution();
                    }
                    // The method recurses to activate the signal behind the task, so a run of
                    // consecutive task signals adds one stack frame per task.
                    ScheduleSignalOperationExecution();
                    return;
                }

                ScheduleOperationExecution(operation);
            }
        }

        private void ScheduleTaskOperationExecution()
        {
            _Logger.LogVerbose(this, @"[{0}]: Start scheduling for task operations.", _Name);

            SignalOperation operation;
            if (_SignalOperationQueue.ActivateNextTaskOperation(out operation))
            {
                ScheduleOperationExecution(operation);
            }
        }

        private void ScheduleOperationExecution(SignalOperation operation)
        {
            // The transition starts only inside this callback, so the controller decides when,
            // relative to other signals, the state machine is touched.
            _ConcurrentSignalController.StartSignalExecution(operation.Signal, () =>
                {
                    _Logger.LogVerbose(this, @"[{0}]: Begin state machine transition: Signal Name={1}, Id={2}; CurrentState={3}.",
                        _Name, operation.Signal.FullName, operation.Signal.Identifier, _StateMachine.CurrentState);

                    var startedTransition = _StateMachine.BeginTransition(operation.Signal.Type);
                    // When the transition is refused, the operation is never started and is
                    // finished at once with the refused transition.
                    if (startedTransition.Allowed)
                    {
                        _Logger.LogVerbose(this, @"[{0}]: Transition allowed: Signal Name={1}, Id={2}; CurrentState={3}, TargetState={4}, IsParallel={5}.",
                            _Name, operation.Signal.FullName, operation.Signal.Identifier, _StateMachine.CurrentState, startedTransition.TargetState,
                            startedTransition.IsParallel);
                        ExecuteSignalOperation(operation, startedTransition);
                    }
                    else
                    {
                        FinishSignalOperation(operation, startedTransition);
                    }
                });
        }

        private void ExecuteSignalOperation(
            SignalOperation operation, Transition<TState, ISignalType> startedTransition)
        {
            // An asynchronous signal ends its transition and frees its queue slot as soon as the
            // operation reports it has started. A synchronous one waits until the operation has
            // finished, so the next signal cannot run until then.
            if (operation.Signal.Type.IsAsynchronous())
            {
                operation.OperationStartedAction = signalOperation =>
                    FinishSignalOperation(signalOperation, startedTransition);
            }
            else
            {
                operation.OperationFinishedAction = parent => 
                    FinishSignalOperation(operation, startedTransition);
            }

            _Logger.LogVerbose(this, @"[{0}]: Signal operation scheduled for execution: Signal Name={1}, Id={2}.",
                _Name, operation.Signal.FullName, operation.Signal.Identifier);
            
            // Setting the start and finish hooks before Start ensures they are in place when the
            // operation runs on the DTM scheduler.
            operation.Start(_DtmScheduler);
        }

        private void FinishSignalOperation(SignalOperation operation, Transition<TState, ISignalType> transition)
        {
            _Logger.LogVerbose(this, @"[{0}]: Finished operation: Signal Name={1}, Id={2}; CurrentState={3}, IsParallel={4}.",
                _Name, operation.Signal.FullName, operation.Signal.Identifier, _StateMachine.CurrentState, transition.IsParallel);

            // An allowed transition is closed with the signal's exception when it has one, so the
            // state machine can react to a failed execution.
            if (transition.Allowed)
            {
                var ex = operation.Signal.GetException();
                if (ex != null)
                {
                    transition.Finish(ex);
                }
                else
                {
                    transition.Finish();
                }
            }
            else
            {
                string fullName;
                // A refused signal either gets a default result (auto-response) or is given an
                // invalid-state exception built from the refused transition.
                if (operation.Signal.Type.AutoResponseWhenInvalidState())
                {
                    _Logger.LogInfo(this, @"[{0}]: Signal execution finished with auto-response because cannot be executed in " +
                        "the current state: Signal Name={1}, Id={2}; CurrentState={3}, IsParallel={4}.",
                        _Name, operation.Signal.FullName, operation.Signal.Identifier, _StateMachine.CurrentState, transition.IsParallel);
                    operation.Signal.SetDefaultExecutionResult();
                }
                else
                {
                    var ex = _StateMachine.NewInvalidStateException(transition);
                    operation.Signal.SetExecutionResult(ex);
                }

                fullName = @"FinishWithError: {0}";
                // For example, the operation name reads "FinishWithError: " followed by the
                // signal's name with id, formatted with the invariant culture.
                fullName = string.Format(CultureInfo.InvariantCulture, fullName, operation.SignalNameWithId);
                // The error delegate runs as a separate operation on the DTM scheduler, so it is
                // queued there instead of running inside this finish path.
                new DtmOperation(fullName, context =>
                {
                    _FinishOperationOnError(operation.Signal);
                }).Start(_DtmScheduler);
            }

            _Logger.LogVerbose(this, @"[{0}]: State machine transition finished: Signal Name={1}, Id={2}; CurrentState={3}, IsParallel={4}.",
                _Name, operation.Signal.FullName, operation.Signal.Identifier, _StateMachine.CurrentState, transition.IsParallel);

            // The order matters: the controller is released first, then the operation leaves the
            // active slot, and only then is the next one scheduled. This way the next operation
            // finds both the controller and the queue free.
            _ConcurrentSignalController.FinishSignalExecution(operation.Signal);
            // Tasks schedule only the task chain and ordinary signals only the signal chain, so
            // the two queues advance independently.
            if (operation.Signal.Type.IsTask())
            {
                _SignalOperationQueue.RemoveActiveTaskOperation(operation);
                ScheduleTaskOperationExecution();
            }
            else
            {
                _SignalOperationQueue.RemoveActiveSignalOperation(operation);
                ScheduleSignalOperationExecution();
            }
        }
    }
}
