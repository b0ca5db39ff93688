/*
 * Builds the DTM lifecycle state machine. The constructor stores the logger and calls Configure.
 * Configure names the machine, formats signals by their full name and hooks in the
 * custom-configuration reset. It then declares, for each DtmState, the signals that change state
 * and those allowed in parallel, and starts in Created. The extension class bundles the recurring
 * parallel sets so each state adds them in one call. AllowParallelSignalsOf walks catalogue
 * classes by reflection, so a signal added to a listed catalogue class becomes allowed without
 * editing this file.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.StateMachines;

namespace Fdt.Dtm.CommonComponent.Core.StateMachines
{
    internal sealed partial class DtmStateMachine : FdtStateMachine<DtmState, ISignalType>
    {
        /// <summary>
        /// The logger is optional and is stored before Configure runs, so it is already in place
        /// when the machine starts.
        /// </summary>
        public DtmStateMachine(DtmLogger logger = null)
        {
            Logger = logger;
            Configure();
        }

        /// <summary>
        /// The DTM lifecycle: Created -Init-> Initialized; a new instance goes on -InitData-> Configuring
        /// -BeginConfiguration (the device model is initialized)-> -Run-> Running; an existing instance goes
        /// -LoadData (the device model is initialized)-> Running. Running -EnableCommunication-> CommunicationAllowed
        /// -DisableCommunication-> Running. BeginRelease leads from every state but CommunicationAllowed to Releasing,
        /// EndRelease (Release.End) to Released. A signal not configured for the current state is declined with an
        /// FdtInvalidStateException.
        /// </summary>
        private void Configure()
        {
            Name = "DTM StateMachine";
            FormatSignal = signal => signal.FullName;
            // Runs at the start of each transition and may clear CustomConfigurationAllowed.
            OnBeginTransition = OnTransitionExecuted;

            // Created allows only Init, the start of Release and the internal callbacks; property,
            // event and frame signals are not yet allowed.
            Configure(DtmState.Created)
                .Allow(FdtSignal.Dtm.IDtm.Init, DtmState.Initialized)
                .Allow(FdtSignal.Dtm.IDtm.Release.Begin, DtmState.Releasing)
                .AllowParallelInternalSignals();

            // From Initialized the DTM takes one of two paths, InitData to Configuring or LoadData
            // to Running; the property, event and frame sets are allowed from this state on.
            Configure(DtmState.Initialized)
                .Allow(FdtSignal.Dtm.IDtm.InitData, DtmState.Configuring)
                .Allow(FdtSignal.Dtm.IDtm.LoadData, DtmState.Running)
                .Allow(FdtSignal.Dtm.IDtm.Release.Begin, DtmState.Releasing)
                .AllowParallelInternalSignals()
                .AllowParallelDtmPropertySignals()
                .AllowParallelDtmEventSignals()
                .AllowParallelFrameSignals();

            // BeginConfiguration initializes the device model with the new dataset; once it has succeeded it is not
            // repeated and Run is allowed.
            Configure(DtmState.Configuring)
                .Allow(FdtSignal.Dtm.IDtm.BeginConfiguration, IsBeginConfigurationFailed)
                .Allow(FdtSignal.Dtm.IDtm.Run, DtmState.Running, IsBeginConfigurationSucceeded)
                .Allow(FdtSignal.Dtm.IDtm.Release.Begin, DtmState.Releasing)
                .AllowParallelInternalSignals()
                .AllowParallelDtmPropertySignals()
                .AllowParallelDtmEventSignals()
                .AllowParallelFrameSignals();

            // The custom configuration interfaces are accessible only while the DTM runs offline and only until
            // another signal is executed (see OnTransitionExecuted).
            Configure(DtmState.Running)
                .Allow(FdtSignal.Dtm.IDtm.EnableCommunication, DtmState.CommunicationAllowed)
                .Allow(FdtSignal.Dtm.IDtm.Release.Begin, DtmState.Releasing)
                .AllowParallel(FdtSignal.Dtm.IDtm.DeviceCustomConfiguration.Get, IsCustomConfigurationAllowed)
                .AllowParallel(FdtSignal.Dtm.IDtm.InstanceCustomConfiguration.Get, IsCustomConfigurationAllowed)
                .AllowParallelSignalsOf(CanAccessCustomConfiguration,
                    typeof(FdtSignal.Dtm.AccessControl.IDeviceCustomConfiguration),
                    typeof(FdtSignal.Dtm.AccessControl.IInstanceCustomConfiguration))
                .AllowParallel(FdtSignal.Dtm.ICommunicationChannel.ParentChannel.SupportedProtocols.Get)
                .AllowParallelInternalSignals()
                .AllowParallelDtmPropertySignals()
                .AllowParallelDtmEventSignals()
                .AllowParallelFrameSignals()
                .AllowParallelDtmInterfaceSignals();

            // Release.Begin is not allowed here, so communication must be disabled before the DTM
            // can be released. Besides the common sets, only the parent-channel signals and
            // StopCommunication's Begin and End are allowed, all without a guard.
            Configure(DtmState.CommunicationAllowed)
                .Allow(FdtSignal.Dtm.IDtm.DisableCommunication, DtmState.Running)
                .AllowParallel(FdtSignal.Dtm.IDtm.StopCommunication.Begin)
                .AllowParallel(FdtSignal.Dtm.IDtm.StopCommunication.End)
                .AllowParallelSignalsOf(null, typeof(FdtSignal.Dtm.ICommunicationChannel.ParentChannel))
                .AllowParallelInternalSignals()
                .AllowParallelDtmPropertySignals()
                .AllowParallelDtmEventSignals()
                .AllowParallelFrameSignals()
                .AllowParallelDtmInterfaceSignals();

            // A failed BeginRelease may be repeated; the device model is then not released once more.
            Configure(DtmState.Releasing)
                .Allow(FdtSignal.Dtm.IDtm.Release.Begin)
                .Allow(FdtSignal.Dtm.IDtm.Release.End, DtmState.Released)
                .AllowParallelInternalSignals()
                .AllowParallelDtmEventSignals()
                .AllowParallelFrameSignals();

            // Released gets neither transitions nor parallel signals, so it is the final state.
            Configure(DtmState.Released);

            // Start comes last, once every state has been configured.
            Start(DtmState.Created);
        }
    }

    /// <summary>
    /// Extension methods that add the recurring sets of parallel signals to a state configuration;
    /// each returns the same configuration, so the calls chain.
    /// </summary>
    internal static class DtmStateMachineConfigurationExtension
    {
        /// <summary>Progress and completion callbacks of the signals being executed.</summary>
        internal static StateMachine<DtmState, ISignalType>.IStateConfiguration AllowParallelInternalSignals(
            this StateMachine<DtmState, ISignalType>.IStateConfiguration stateConfiguration)
        {
            // This set is added to every configured state except Released.
            return stateConfiguration
                .AllowParallel(InternalSignal.Core.SendProgressCallback)
                .AllowParallel(InternalSignal.Core.AsyncCallbackToCommonComponent)
                .AllowParallel(InternalSignal.Core.AsyncCallbackFromCommonComponent);
        }

        /// <summary>The IDtm properties that the DTM answers from its initialization on, and its DTM information.</summary>
        internal static StateMachine<DtmState, ISignalType>.IStateConfiguration AllowParallelDtmPropertySignals(
            this StateMachine<DtmState, ISignalType>.IStateConfiguration stateConfiguration)
        {
            // Used in Initialized, Configuring, Running and CommunicationAllowed but not in
            // Created or Releasing. Both Get and Set are allowed for DtmSystemGuiLabel and
            // TraceLevel, and the whole IDtmInformation node is added by reflection.
            return stateConfiguration
                .AllowParallel(FdtSignal.Dtm.IDtm.ActiveType.Get)
                .AllowParallel(FdtSignal.Dtm.IDtm.DtmSystemTag.Get)
                .AllowParallel(FdtSignal.Dtm.IDtm.DtmSystemGuiLabel.Get)
                .AllowParallel(FdtSignal.Dtm.IDtm.DtmSystemGuiLabel.Set)
                .AllowParallel(FdtSignal.Dtm.IDtm.FdtVersion.Get)
                .AllowParallel(FdtSignal.Dtm.IDtm.TraceLevel.Get)
                .AllowParallel(FdtSignal.Dtm.IDtm.TraceLevel.Set)
                .AllowParallel(FdtSignal.Dtm.IDtm.DtmInformation.Get)
                .AllowParallelSignalsOf(null, typeof(FdtSignal.Dtm.IDtmInformation));
        }

        /// <summary>The events the DTM raises to the frame application (the device model may raise them while it is initialized or released).</summary>
        internal static StateMachine<DtmState, ISignalType>.IStateConfiguration AllowParallelDtmEventSignals(
            this StateMachine<DtmState, ISignalType>.IStateConfiguration stateConfiguration)
        {
            // Used in Initialized, Configuring, Running, CommunicationAllowed and Releasing, so
            // events can still pass while the DTM is being released.
            return stateConfiguration
                .AllowParallel(FdtSignal.Dtm.IDtm.ActiveTypeChanged)
                .AllowParallel(FdtSignal.Dtm.IDtm.OnlineStateChanged)
                .AllowParallel(FdtSignal.Dtm.IDtm.DeviceTypeCheckFinished)
                .AllowParallel(FdtSignal.Dtm.IDtm.CommunicationInProgressChanged)
                .AllowParallel(FdtSignal.Dtm.IDeviceData.DataInfoChanged)
                .AllowParallel(FdtSignal.Dtm.IDeviceData.ModifiedInDeviceChanged)
                .AllowParallel(FdtSignal.Dtm.IInstanceData.DataInfoChanged)
                .AllowParallel(FdtSignal.Dtm.IInstanceData.DataValueChanged)
                .AllowParallel(FdtSignal.Dtm.IInstanceData.ModifiedInDtmChanged)
                .AllowParallel(FdtSignal.Dtm.INetworkData.AddressInfoChanged)
                .AllowParallel(FdtSignal.Dtm.INetworkData.NetworkDataInfoChanged)
                .AllowParallel(FdtSignal.Dtm.IProcessData.ProcessDataChanged)
                .AllowParallel(FdtSignal.Dtm.IProcessImage.ProcessImageChanged)
                .AllowParallel(FdtSignal.Dtm.IFunction.FunctionsChanged)
                .AllowParallel(FdtSignal.Dtm.IChannels.ChannelsChanged)
                .AllowParallel(FdtSignal.Dtm.IDtmUiMessaging.DtmSpecificEventOccurred)
                .AllowParallel(FdtSignal.Dtm.IDtmMessaging.DtmSpecificEventOccurred)
                .AllowParallel(FdtSignal.Dtm.IOnlineOperation.DeviceStatusChanged);
        }

        /// <summary>The calls the DTM makes to the frame application and the frame application's DTM proxies, storage and events.</summary>
        internal static StateMachine<DtmState, ISignalType>.IStateConfiguration AllowParallelFrameSignals(
            this StateMachine<DtmState, ISignalType>.IStateConfiguration stateConfiguration)
        {
            // Reflects over the whole FdtSignal.Frame node and its nested classes, so any signal
            // added there is allowed in every state that uses this set.
            return stateConfiguration
                .AllowParallelSignalsOf(null, typeof(FdtSignal.Frame));
        }

        /// <summary>The IDtm interface properties and the DTM interfaces that need the initialized device model.</summary>
        internal static StateMachine<DtmState, ISignalType>.IStateConfiguration AllowParallelDtmInterfaceSignals(
            this StateMachine<DtmState, ISignalType>.IStateConfiguration stateConfiguration)
        {
            // Only Running and CommunicationAllowed use this set, so these interfaces can be
            // reached only once the DTM has reached Running.
            return stateConfiguration
                .AllowParallel(FdtSignal.Dtm.IDtm.Channels.Get)
                .AllowParallel(FdtSignal.Dtm.IDtm.ChildDtmEvents.Get)
                .AllowParallel(FdtSignal.Dtm.IDtm.CommandFunction.Get)
                .AllowParallel(FdtSignal.Dtm.IDtm.Comparison.Get)
                .AllowParallel(FdtSignal.Dtm.IDtm.DeviceData.Get)
                .AllowParallel(FdtSignal.Dtm.IDtm.DtmMessaging.Get)
                .AllowParallel(FdtSignal.Dtm.IDtm.DtmUiMessaging.Get)
                .AllowParallel(FdtSignal.Dtm.IDtm.Functions.Get)
                .AllowParallel(FdtSignal.Dtm.IDtm.HardwareInformation.Get)
                .AllowParallel(FdtSignal.Dtm.IDtm.InstanceData.Get)
                .AllowParallel(FdtSignal.Dtm.IDtm.NetworkData.Get)
                .AllowParallel(FdtSignal.Dtm.IDtm.NetworkInfoValidation.Get)
                .AllowParallel(FdtSignal.Dtm.IDtm.OnlineOperations.Get)
                .AllowParallel(FdtSignal.Dtm.IDtm.Ports.Get)
                .AllowParallel(FdtSignal.Dtm.IDtm.ProcessData.Get)
                .AllowParallel(FdtSignal.Dtm.IDtm.ProcessImage.Get)
                .AllowParallel(FdtSignal.Dtm.IDtm.Reporting.Get)
                .AllowParallel(FdtSignal.Dtm.IDtm.GetDtmRoleAccess)
                .AllowParallelSignalsOf(null,
                    typeof(FdtSignal.Dtm.IDtmRoleAccess),
                    typeof(FdtSignal.Dtm.IDeviceData),
                    typeof(FdtSignal.Dtm.IInstanceData),
                    typeof(FdtSignal.Dtm.INetworkData),
                    typeof(FdtSignal.Dtm.IProcessData),
                    typeof(FdtSignal.Dtm.IProcessImage),
                    typeof(FdtSignal.Dtm.IReporting),
                    typeof(FdtSignal.Dtm.IComparison),
                    typeof(FdtSignal.Dtm.ICommandFunction),
                    typeof(FdtSignal.Dtm.IFunction),
                    typeof(FdtSignal.Dtm.IChannels),
                    typeof(FdtSignal.Dtm.IChildDtmEvents),
                    typeof(FdtSignal.Dtm.IDtmUiMessaging),
                    typeof(FdtSignal.Dtm.IDtmMessaging),
                    typeof(FdtSignal.Dtm.INetworkInfoValidation),
                    typeof(FdtSignal.Dtm.IPorts),
                    typeof(FdtSignal.Dtm.IOnlineOperation),
                    typeof(FdtSignal.Dtm.IHardwareInformation),
                    typeof(FdtSignal.Dtm.ICommunicationChannel.ChildChannel));
        }

        /// <summary>
        /// Allows in parallel every signal declared in the given nodes of the signal catalogue and in their nested nodes,
        /// under the guard if one is given.
        /// </summary>
        internal static StateMachine<DtmState, ISignalType>.IStateConfiguration AllowParallelSignalsOf(
            this StateMachine<DtmState, ISignalType>.IStateConfiguration stateConfiguration,
            Func<DtmState, ISignalType, bool> guard, params Type[] catalogueNodes)
        {
            // Depth-first walk with an explicit stack. For example, FdtSignal.Frame is popped, its
            // nested classes are pushed and its own static fields are read; each nested class is
            // then handled the same way until the stack is empty. An empty catalogueNodes array
            // allows nothing.
            var pending = new Stack<Type>(catalogueNodes);
            while (pending.Count > 0)
            {
                Type node = pending.Pop();
                // Nested types are pushed before the generic check, so nested classes of an open
                // generic class are still visited.
                foreach (Type nestedNode in node.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic))
                    pending.Push(nestedNode);

                // Static fields cannot be read on a type with open generic parameters, so only the
                // fields of such a node are skipped.
                if (node.ContainsGenericParameters)
                    continue;

                // DeclaredOnly leaves out inherited static fields, so each field is read only from
                // the class that declares it.
                foreach (FieldInfo field in node.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly))
                {
                    // Reading the static field runs the declaring class's static constructor first
                    // if needed, so catalogue fields are already filled when they are read.
                    object value = field.GetValue(null);
                    // A signal group is expanded into its member signal types; any other value is
                    // tried as a single ISignalType and becomes null if it is not one.
                    var signalTypes = value is SignalGroup signalGroup ? signalGroup.GetSignalTypes() : new[] { value as ISignalType };
                    foreach (ISignalType signalType in signalTypes)
                    {
                        // Skips fields that do not hold a signal type, as well as null entries.
                        if (signalType == null)
                            continue;
                        // With a guard, each signal is allowed only while the guard returns true;
                        // Running passes CanAccessCustomConfiguration here.
                        if (guard != null)
                            stateConfiguration.AllowParallel(signalType, guard);
                        else
                            stateConfiguration.AllowParallel(signalType);
                    }
                }
            }

            return stateConfiguration;
        }
    }
}
