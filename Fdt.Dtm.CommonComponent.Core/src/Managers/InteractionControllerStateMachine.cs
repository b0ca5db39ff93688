/*
 * Implements a two-state signal gate for an interaction controller, with the states Operative and
 * Released. The constructor stores the optional logger and calls Configure, which sets the display
 * name and signal formatting, registers both states and their signals, and then starts the machine
 * in Operative. The signals allowed while operative are gathered at run time by reflection over
 * the three catalogue classes and their nested classes. Every catalogue signal except the release
 * signal is allowed in parallel, and the release signal moves the machine to Released, where no
 * signal is registered.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.StateMachines;

namespace Fdt.Dtm.CommonComponent.Core.Managers
{
    /// <summary>
    /// The state machine of an interaction controller that has no DTM state of its own:
    /// while operative it lets every signal of the signal catalogue run in parallel; once released it refuses all.
    /// </summary>
    internal sealed class InteractionControllerStateMachine : FdtStateMachine<InteractionControllerState, ISignalType>
    {
        public InteractionControllerStateMachine(DtmLogger logger = null)
        {
            Logger = logger;
            Configure();
        }

        private void Configure()
        {
            Name = "InteractionController StateMachine";

            // Log output names a signal by its FullName rather than by the signal object's own
            // ToString.
            FormatSignal = delegate(ISignalType signal) { return signal.FullName; };

            var operative = Configure(InteractionControllerState.Operative)
                .Allow(InternalSignal.Core.ReleaseInteractionController, InteractionControllerState.Released);

            // The allowed set is derived by reflection, so a signal newly declared in a catalogue
            // class is covered without editing this method.
            foreach (ISignalType signalType in GetCatalogueSignalTypes())
            {
                // The release signal is left out of the parallel set so that it stays the single
                // transition to Released.
                if (signalType != InternalSignal.Core.ReleaseInteractionController)
                    operative.AllowParallel(signalType);
            }

            // Released is registered with no allowed signals.
            Configure(InteractionControllerState.Released);

            // Starting must come after every state is configured.
            Start(InteractionControllerState.Operative);
        }

        /// <summary>
        /// Gets every signal type declared in the signal catalogue (FdtSignal, CustomCodeSignal, InternalSignal).
        /// </summary>
        private static IEnumerable<ISignalType> GetCatalogueSignalTypes()
        {
            // The set removes duplicates, such as a signal that is declared as a field and also
            // belongs to a declared group.
            var signalTypes = new HashSet<ISignalType>();
            // A stack gives a depth-first walk over the catalogue classes and all their nested
            // classes, to any depth.
            var pending = new Stack<Type>(new[] { typeof(FdtSignal), typeof(CustomCodeSignal), typeof(InternalSignal) });
            while (pending.Count > 0)
            {
                Type type = pending.Pop();
                // Nested classes are queued before the generic check, so nesting is followed even
                // below a skipped class.
                foreach (Type nestedType in type.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic))
                    pending.Push(nestedType);

                // Static fields of an open generic type cannot be read with GetValue, so such
                // types add no signals.
                if (type.ContainsGenericParameters)
                    continue;

                foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
                {
                    // A null instance is passed because only static fields were requested.
                    object value = field.GetValue(null);
                    // Fields holding anything other than a signal type or a signal group are
                    // ignored; a group adds all of its members.
                    if (value is ISignalType signalType)
                        signalTypes.Add(signalType);
                    else if (value is SignalGroup signalGroup)
                        signalTypes.UnionWith(signalGroup.GetSignalTypes());
                }
            }

            return signalTypes;
        }
    }
}
