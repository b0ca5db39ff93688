/*
 * Builds the Begin/End signal types for an asynchronous operation that takes parameters. Begin is
 * typed with the parent, TParameters and TResult, while End has no parameters and returns
 * VoidSignalResult. Each name is "Begin" or "End" followed by the given name. Begin is processed
 * asynchronously and marked as the group's begin call, and End requires synchronous execution and
 * is marked as the end call.
 */
using System;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
    internal sealed class AsyncSignalGroup<TParentType, TParameters, TResult> : SignalGroup
    {
        public readonly SignalType<TParentType, TParameters, TResult> Begin;
        /// <summary>
        /// End does not carry TResult; its signal always yields VoidSignalResult.
        /// </summary>
        public readonly SignalType<TParentType, VoidSignalResult> End;

        public AsyncSignalGroup(String signalName)
        {
            this.Begin = new SignalType<TParentType, TParameters, TResult>(FormatBeginSignalName(signalName, "Begin"), SignalFeatures.ProcessAsynchronously | SignalFeatures.SignalGroup | SignalFeatures.SignalGroupBeginCall);
            this.End = new SignalType<TParentType, VoidSignalResult>(FormatBeginSignalName(signalName, "End"), SignalFeatures.SynchronousExecutionRequired | SignalFeatures.SignalGroup | SignalFeatures.SignalGroupEndCall);
        }

        public AsyncSignalGroup(String signalName, SignalFeatures signalFeatures)
        {
            // Begin is forced to be asynchronous and to not trigger in a separate thread, whatever
            // flags came in.
            signalFeatures |= SignalFeatures.ProcessAsynchronously;
            signalFeatures &= ~SignalFeatures.TriggeredInSeparateThread;
            this.Begin = new SignalType<TParentType, TParameters, TResult>(FormatBeginSignalName(signalName, "Begin"), signalFeatures | SignalFeatures.ProcessAsynchronously | SignalFeatures.SignalGroup | SignalFeatures.SignalGroupBeginCall);
            // This runs only after Begin is built, so End inherits the cleared
            // TriggeredInSeparateThread but swaps asynchronous processing for
            // SynchronousExecutionRequired.
            signalFeatures |= SignalFeatures.SynchronousExecutionRequired;
            signalFeatures &= ~SignalFeatures.ProcessAsynchronously;
            this.End = new SignalType<TParentType, VoidSignalResult>(FormatBeginSignalName(signalName, "End"), signalFeatures | SignalFeatures.SynchronousExecutionRequired | SignalFeatures.SignalGroup | SignalFeatures.SignalGroupEndCall);
        }

        private String FormatBeginSignalName(String signalName, String prefix)
        {
            // The second argument is prepended, for example "End" and "Upload" give "EndUpload".
            return prefix + signalName;
        }

        public override System.Collections.Generic.IEnumerable<ISignalType> GetSignalTypes()
        {
            // Both entries are returned in a new list each call, Begin first.
            return new System.Collections.Generic.List<ISignalType>() { Begin, End };
        }
    }
}
