using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Fdt.Dtm.CommonComponent.Contract
{
    /// <summary>
    /// Exposes the current state of the state machine and its resources.
    /// </summary>
    [DebuggerDisplay("RunningOperations = {RunningOperationsCount}, State = {InternalStateMachineState}")]
    public sealed class InteractionControllerInformation
    {
        /// <summary>
        /// Gets the state machine state in format \"StateMachineName\": \"InternalState\".
        /// </summary>
        public string StateMachineState
        {
            get
            {
                return this.StateMachineName + ": " + this.InternalStateMachineState;
            }
        }

        /// <summary>
        /// Gets the state operations, which are executed currently and did not deliver any respond.
        /// </summary>
        public IEnumerable<string> RunningOperations { get; private set; }

        /// <summary>
        /// Count the running operations.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int RunningOperationsCount
        {
            get
            {
                return this.RunningOperations.Count();
            }
        }

        /// <summary>
        /// Gets the state operations pending on the incoming event scheduler.
        /// </summary>
        public SchedulerInfo IncomingScheduler { get; private set; }

        /// <summary>
        /// Gets the state operations pending on the outgoing event scheduler.
        /// </summary>
        public SchedulerInfo OutgoingScheduler { get; private set; }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents the diagnostics information of statemachine.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents the diagnostics information of statemachine.
        /// </returns>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("[{0}] ", this.StateMachineState);
            if (this.RunningOperationsCount > 0)
            {
                builder.AppendFormat("{0} running operations:", this.RunningOperationsCount);
                foreach (string operation in this.RunningOperations)
                {
                    builder.AppendFormat(" {0},", operation);
                }

                builder.Remove(builder.Length - 1, 1);
            }
            else
            {
                builder.Append("no running operations");
            }

            builder.AppendLine();
            builder.AppendFormat("    IncomingScheduler{0}", this.IncomingScheduler);
            builder.AppendLine();
            builder.AppendFormat("    OutgoingScheduler{0}", this.OutgoingScheduler);
            return builder.ToString();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InteractionControllerInformation" /> class.
        /// </summary>
        internal InteractionControllerInformation()
        {
            this.RunningOperations = new List<string>();
            this.InternalStateMachineState = "Not available";
            this.StateMachineName = "Not available";
            this.IncomingScheduler = new SchedulerInfo();
            this.OutgoingScheduler = new SchedulerInfo();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InteractionControllerInformation"/> class.
        /// </summary>
        /// <param name="stateMachineName">The name of the state machine.</param>
        /// <param name="stateMachineState">State of the state machine.</param>
        /// <param name="runningOperations">The running operations.</param>
        /// <param name="incomingScheduler">The incoming scheduler.</param>
        /// <param name="outgoingScheduler">The outgoing scheduler.</param>
        /// <exception cref="System.ArgumentNullException">If one of parameter is null.</exception>
        /// <exception cref="System.ArgumentException">If the <paramref name="stateMachineName"/> or <paramref name="stateMachineState"/> is an empty string.</exception>
        internal InteractionControllerInformation(string stateMachineName, string stateMachineState, IEnumerable<string> runningOperations, SchedulerInfo incomingScheduler, SchedulerInfo outgoingScheduler)
        {
            if (runningOperations == null)
            {
                throw new ArgumentNullException("runningOperations");
            }

            if (incomingScheduler == null)
            {
                throw new ArgumentNullException("incomingScheduler");
            }

            if (outgoingScheduler == null)
            {
                throw new ArgumentNullException("outgoingScheduler");
            }

            if (string.IsNullOrEmpty(stateMachineName))
            {
                throw new ArgumentException("Value cannot be null or empty.", "stateMachineName");
            }

            if (string.IsNullOrEmpty(stateMachineState))
            {
                throw new ArgumentException("Value cannot be null or empty.", "stateMachineState");
            }

            this.RunningOperations = runningOperations;
            this.InternalStateMachineState = stateMachineState;
            this.StateMachineName = stateMachineName;
            this.IncomingScheduler = incomingScheduler;
            this.OutgoingScheduler = outgoingScheduler;
        }

        /// <summary>
        /// Gets the name of the state machine.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string StateMachineName { get; set; }

        /// <summary>
        /// Gets the internal state machine state.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string InternalStateMachineState { get; set; }
    }
}
