namespace Fdt.Dtm.CommonComponent.InfoBuilder
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
    using Fdt.Dtm.CommonComponent.Infrastructure.StateMachines;
    using Fdt.Exceptions;

    /// <summary>
    /// Defines the implementation of the DTM State Machine.
    /// </summary>
    public sealed partial class DtmInfoBuilder
    {
        /// <summary>
        /// The state machine.
        /// </summary>
        private FdtStateMachine<DtmInfoBuilderState, DtmInfoBuilderSignal> _StateMachine;

        #region Constructors

        /// <summary>
        /// Creates the state machine.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private void CreateStateMachine()
        {
            // Creates and intializes the state machine.
            _StateMachine = new FdtStateMachine<DtmInfoBuilderState, DtmInfoBuilderSignal>
            {
                Logger = _Logger,
                Name = "DtmInfoBuilder StateMachine",
                ThrowOnBeginTransition = true
            };

            // Configures the Created state.
            _StateMachine.Configure(DtmInfoBuilderState.Created)
                .Allow(DtmInfoBuilderSignal.Initialize, DtmInfoBuilderState.Initialized);

            // Configures the Initialized state.
            _StateMachine.Configure(DtmInfoBuilderState.Initialized)
                .Allow(DtmInfoBuilderSignal.Dispose, DtmInfoBuilderState.Disposed)
                .AllowParallel(DtmInfoBuilderSignal.AccessInformation);

            // Configures the Disposed state.
            _StateMachine.Configure(DtmInfoBuilderState.Disposed)
                .OnEntry((state, signal) => ReleaseDtmResources());

            // Start the state machine.
            _StateMachine.Start(DtmInfoBuilderState.Created);
        }

        #endregion
    }
}
