/*
 * Extends the read-only property group with a Set action signal. The name of Set is the property
 * name followed by ".Set". The only flag Set always gets is SignalGroup, and it has no begin or
 * end call flags. GetSignalTypes lists the inherited Get followed by Set.
 */
using System;
using System.Globalization;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
    internal sealed class PropertyActionSignalGroup<TParentType, TValue> : ReadonlyPropertyActionSignalGroup<TParentType, TValue>
    {
        public readonly ActionSignalType<TParentType> Set;

        public PropertyActionSignalGroup(String signalName)
            : base(signalName)
        {
            // For example, the name "Status" gives the Set signal the name "Status.Set", formatted
            // with the invariant culture.
            this.Set = new ActionSignalType<TParentType>(String.Format(CultureInfo.InvariantCulture, "{0}.{1}", signalName, "Set"), SignalFeatures.SignalGroup);
        }

        public PropertyActionSignalGroup(String signalName, SignalFeatures signalFeatures)
            : base(signalName, signalFeatures)
        {
            // The caller's flags go unchanged to the base Get signal and, with SignalGroup added,
            // to Set.
            this.Set = new ActionSignalType<TParentType>(String.Format(CultureInfo.InvariantCulture, "{0}.{1}", signalName, "Set"), signalFeatures | SignalFeatures.SignalGroup);
        }

        public override System.Collections.Generic.IEnumerable<ISignalType> GetSignalTypes()
        {
            // This replaces the base list, so the group reports exactly Get and then Set.
            return new System.Collections.Generic.List<ISignalType>() { Get, Set };
        }
    }
}
