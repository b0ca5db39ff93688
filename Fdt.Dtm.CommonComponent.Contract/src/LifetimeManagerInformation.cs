using System;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Fdt.Dtm.CommonComponent.Contract
{
    /// <summary>
    /// Exposes the current state of the life time manager and its resources.
    /// </summary>
    [DebuggerDisplay("RunningOperations = {RunningOperationsCount}, State = {InternalStateMachineState}")]
    public sealed class LifetimeManagerInformation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LifetimeManagerInformation"/> class.
        /// </summary>
        /// <param name="lifetime">The lifetime.</param>
        /// <param name="frameApplication">The frame application.</param>
        public LifetimeManagerInformation(InteractionControllerInformation lifetime, InteractionControllerInformation frameApplication)
        {
            this.Lifetime = lifetime;
            this.FrameApplication = frameApplication;
            this.InternalStateMachineState = "Not available";
        }

        /// <summary>
        /// Gets the state of the state machine and name of the running operation,
        /// whose result was propagated to the state machine and caused its state change
        /// and the operations, which are pending on the schedulers.
        /// In addition, the state informs about the runtime infrastructure (e.g. threading).
        /// </summary>
        public InteractionControllerInformation Lifetime { get; private set; }

        /// <summary>
        /// Gets the state of the state machine and name of the running operation,
        /// whose result was propagated to the state machine and caused its state change
        /// and the operations, which are pending on the schedulers.
        /// In addition, the state informs about the runtime infrastructure (e.g. threading).
        /// </summary>
        public InteractionControllerInformation FrameApplication { get; private set; }

        /// <summary>
        /// Gets the count of the running operations.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int RunningOperationsCount
        {
            get
            {
                return this.FrameApplication.RunningOperations.Count() + this.Lifetime.RunningOperations.Count();
            }
        }

        /// <summary>
        /// Gets the internal state machine state.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string InternalStateMachineState { get; set; }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="LifetimeManagerInformation"/>.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="LifetimeManagerInformation"/>.</returns>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(Lifetime.ToString());
            builder.AppendLine(FrameApplication.ToString());
            return builder.ToString();
        }
    }
}
