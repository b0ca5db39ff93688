/*
 * Builds the Begin/End pair of parameterless action signal types for one asynchronous operation.
 * Each name is the given signal name with "Begin" or "End" put in front. Begin is flagged to be
 * processed asynchronously and marked as the group's begin call, while End requires synchronous
 * execution and is marked as the group's end call. GetSignalTypes reports the pair with Begin
 * first.
 */
using System;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
    internal sealed class AsyncActionSignalGroup<TParentType> : SignalGroup
    {
        public readonly ActionSignalType<TParentType> Begin;
        public readonly ActionSignalType<TParentType> End;

        public AsyncActionSignalGroup(String signalName)
        {
            this.Begin = new ActionSignalType<TParentType>(FormatBeginSignalName(signalName, "Begin"), SignalFeatures.ProcessAsynchronously | SignalFeatures.SignalGroup | SignalFeatures.SignalGroupBeginCall);
            this.End = new ActionSignalType<TParentType>(FormatBeginSignalName(signalName, "End"), SignalFeatures.SynchronousExecutionRequired | SignalFeatures.SignalGroup | SignalFeatures.SignalGroupEndCall);
        }

        public AsyncActionSignalGroup(String signalName, SignalFeatures signalFeatures)
        {
            // Whatever the caller passed, Begin always gets ProcessAsynchronously and never
            // TriggeredInSeparateThread.
            signalFeatures |= SignalFeatures.ProcessAsynchronously;
            signalFeatures &= ~SignalFeatures.TriggeredInSeparateThread;
            this.Begin = new ActionSignalType<TParentType>(FormatBeginSignalName(signalName, "Begin"), signalFeatures | SignalFeatures.ProcessAsynchronously | SignalFeatures.SignalGroup | SignalFeatures.SignalGroupBeginCall);
            // The mask is edited in place after Begin is built. End therefore keeps the caller's
            // flags with TriggeredInSeparateThread still cleared, ProcessAsynchronously removed
            // and SynchronousExecutionRequired added. Reordering these steps would let End's flags
            // reach Begin.
            signalFeatures |= SignalFeatures.SynchronousExecutionRequired;
            signalFeatures &= ~SignalFeatures.ProcessAsynchronously;
            this.End = new ActionSignalType<TParentType>(FormatBeginSignalName(signalName, "End"), signalFeatures | SignalFeatures.SynchronousExecutionRequired | SignalFeatures.SignalGroup | SignalFeatures.SignalGroupEndCall);
        }

        private String FormatBeginSignalName(String signalName, String prefix)
        {
            // The second argument goes in front of the name, so ("Read", "Begin") gives
            // "BeginRead".
            return prefix + signalName;
        }

        public override System.Collections.Generic.IEnumerable<ISignalType> GetSignalTypes()
        {
            return new System.Collections.Generic.List<ISignalType>() { Begin, End };
        }
    }
}
