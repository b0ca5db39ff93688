/*
 * Defines which signals a static function accepts in each state. Init moves Idle to Running,
 * Release.Begin moves Running to Releasing, and Release.End moves Releasing to Released. While
 * Running, execute, cancel, async callback and progress signals are allowed in parallel and leave
 * the state unchanged. The constructor configures everything and starts in Idle.
 */
using Fdt.Dtm.CommonComponent.Infrastructure.StateMachines;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Core.Signals;

namespace Fdt.Dtm.CommonComponent.Core.StaticFunctions
{
    internal sealed class StaticFunctionStateMachine : FdtStateMachine<StaticFunctionState, ISignalType>
    {
        public StaticFunctionStateMachine(DtmLogger logger = null)
        {
            Logger = logger;
            Configure();
        }

        private void Configure()
        {
            Name = "StaticFunction StateMachine";
            // Signals are formatted by their full name.
            FormatSignal = signal => signal.FullName;                 

            Configure(StaticFunctionState.Idle)
                .Allow(FdtSignal.Dtm.IStaticFunction.Init, StaticFunctionState.Running);

            Configure(StaticFunctionState.Running)
                .AllowParallel(FdtSignal.Dtm.IStaticFunction.BeginExecute)
                .AllowParallel(FdtSignal.Dtm.IStaticFunction.CancelExecute)
                .AllowParallel(InternalSignal.Core.AsyncCallbackFromCommonComponent)
                .AllowParallel(InternalSignal.Core.SendProgressCallback)
                .Allow(FdtSignal.Dtm.IStaticFunction.Release.Begin, StaticFunctionState.Releasing);

            Configure(StaticFunctionState.Releasing)
                .Allow(FdtSignal.Dtm.IStaticFunction.Release.End, StaticFunctionState.Released);

            // Released is configured with no allowed signals.
            Configure(StaticFunctionState.Released);

            Start(StaticFunctionState.Idle);
        }
    }
}
