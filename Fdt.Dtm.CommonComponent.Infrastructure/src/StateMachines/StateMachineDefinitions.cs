using System.Diagnostics.CodeAnalysis;
using Fdt.Dtm.CommonComponent.Contract;

namespace Fdt.Dtm.CommonComponent.Infrastructure.StateMachines
{
    public partial class StateMachine<TState, TSignal>
    {
        #region Helper Definitions

        private static class State
        {
            public const int None = 0x0000;
            public const int Started = 0x0001;              // state machine is started
            public const int TransitionRunning = 0x0002;    // TransitionRunning is set in BeginTransition and reset in EndTransition;
            public const int WaitParallelTransitions = 0x0004; // WaitParallelTransitions is set in EndTransition and reset in EndParallelTransition or in EndTransition
            public const int Released = 0x0008;              // state machine is released

            public static bool IsStarted(int stateFlags)
            {
                return (stateFlags & Started) != 0;
            }
            public static bool IsTransitionRunning(int stateFlags)
            {
                return (stateFlags & TransitionRunning) != 0;
            }
            public static bool IsWaitParallelTransitions(int stateFlags)
            {
                return (stateFlags & WaitParallelTransitions) != 0;
            }
            public static bool IsReleased(int stateFlags)
            {
                return (stateFlags & Released) != 0;
            }
        }

        #endregion
    }
}
