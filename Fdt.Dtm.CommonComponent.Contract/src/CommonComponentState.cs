using System;
using System.Diagnostics;
using System.Text;

namespace Fdt.Dtm.CommonComponent.Contract
{
    /// <summary>
    /// Exposes the complete information about the current state of the Common Component,
    /// the running operations and the states of individual statemachines.
    /// </summary>
    [DebuggerDisplay("DtmState = {ExecutionEngine.InternalStateMachineState}, DtmOnlineState = {CommunicationManager.InternalStateMachineState}")]
    public sealed class CommonComponentState
    {
        /// <summary>
        /// Gets the state of the state machine and name of the running operation,
        /// whose result was propagated to the state machine and caused its state change.
        /// In addition, the state informs about the runtime infrastructure (e.g. threading).
        /// </summary>
        public InteractionControllerInformation ExecutionEngine { get; private set; }

        /// <summary>
        /// Gets the state of the state machine and name of the running operation,
        /// whose result was propagated to the state machine and caused its state change.
        /// In addition, the state informs about the runtime infrastructure (e.g. threading).
        /// </summary>
        public InteractionControllerInformation CommunicationManager { get; private set; }

        /// <summary>
        /// Gets the state of the state machines and name of the running operation,
        /// whose result was propagated to the state machine and caused its state change.
        /// In addition, the state informs about the runtime infrastructure (e.g. threading).
        /// </summary>
        public LifetimeManagerInformation LifetimeManager { get; private set; }

        /// <summary>
        /// Gets the state of the state machines and name of the running operation,
        /// whose result was propagated to the state machine and caused its state change.
        /// In addition, the state informs about the runtime infrastructure (e.g. threading).
        /// </summary>
        public InteractionControllerInformation MiscellaneousManagers { get; private set; }

        /// <summary>
        /// Gets all general DTM Operations (DTM internal).
        /// </summary>
        public DtmOperationInformation DtmOperations { get; private set; }

        /// <summary>
        /// Gets the time stamp of the diagnostic information.
        /// </summary>
        [DebuggerDisplay("{TimestampValue}")]
        public DateTime Timestamp { get; private set; }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the complete diagnotics information.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the complete diagnotics information.</returns>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("({0}):", this.TimestampValue);
            builder.AppendLine();
            builder.AppendFormat("  ExecutionEngine: {0}", this.ExecutionEngine);
            builder.AppendLine();
            builder.AppendFormat("  LifetimeManager: {0}", this.LifetimeManager);
            builder.AppendLine();
            builder.AppendFormat("  CommunicationManager: {0}", this.CommunicationManager);
            builder.AppendLine();
            builder.AppendFormat("  MiscellaneousManagers: {0}", this.MiscellaneousManagers);
            builder.AppendLine();
            if (!string.IsNullOrEmpty(this.DtmOperations.ToString()))
            {
                builder.AppendFormat("  DtmOperations: {0}", this.DtmOperations);
                builder.AppendLine();
            }

            return builder.ToString();
        }

        /// <summary>
        /// Readonly properties, which combines the Timestamp to a string.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string TimestampValue
        {
            get
            {
                return this.Timestamp.ToLongTimeString() + "." + this.Timestamp.Millisecond;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommonComponentState" /> class.
        /// </summary>
        /// <param name="timeStamp">The time stamp of the diagnostic information.</param>
        /// <param name="dtmOperations">The DTM operations.</param>
        /// <param name="executionEngine">The execution engine.</param>
        /// <param name="lifetimeManager">The lifetime manager.</param>
        /// <param name="communicationManager">The communication manager.</param>
        /// <param name="miscleanousManagers">The miscleanous managers.</param>
        /// <exception cref="System.ArgumentNullException">
        /// dtmOperations
        /// or
        /// executionEngine
        /// or
        /// lifetimeManager
        /// or
        /// communicationManager
        /// or
        /// miscleanousManagers
        /// </exception>
        internal CommonComponentState(
            DateTime timeStamp,
            DtmOperationInformation dtmOperations,
            InteractionControllerInformation executionEngine,
            LifetimeManagerInformation lifetimeManager,
            InteractionControllerInformation communicationManager,
            InteractionControllerInformation miscleanousManagers)
        {
            if (dtmOperations == null)
            {
                throw new ArgumentNullException("dtmOperations");
            }

            if (executionEngine == null)
            {
                throw new ArgumentNullException("executionEngine");
            }

            if (lifetimeManager == null)
            {
                throw new ArgumentNullException("lifetimeManager");
            }

            if (communicationManager == null)
            {
                throw new ArgumentNullException("communicationManager");
            }

            if (miscleanousManagers == null)
            {
                throw new ArgumentNullException("miscleanousManagers");
            }

            this.Timestamp = timeStamp;
            this.MiscellaneousManagers = miscleanousManagers;
            this.ExecutionEngine = executionEngine;
            this.LifetimeManager = lifetimeManager;
            this.CommunicationManager = communicationManager;
            this.DtmOperations = dtmOperations;
        }
    }
}
