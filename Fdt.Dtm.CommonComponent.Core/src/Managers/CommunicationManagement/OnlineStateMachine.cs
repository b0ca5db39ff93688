/*
 * Tracks the online state of a DTM's communication and decides which signals are accepted in each
 * state. Configure builds a state hierarchy at construction and starts in CommunicationNotAllowed:
 * StartCommunication leads into NotConnected, then Connecting, Connected (with CheckingDevice and
 * Online), Disconnecting, and Inactive, from which DisableCommunication returns to the start.
 * Allow entries that name a target state are transitions, and AllowParallel entries accept a
 * signal without naming one. Guards read the shared ParentDtmConnection for establishment, abort
 * status, parent counts and the device type check result. They also read
 * StopCommunicationRequested, which other threads may set through its locked property.
 */
using System;
using Fdt.Dtm.CommonComponent.Core;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Infrastructure.StateMachines;

namespace Fdt.Dtm.CommonComponent.Core.Managers.CommunicationManagement
{
    /// <summary>
    /// The generic arguments make DtmOnlineState the state type and ISignalType the trigger type;
    /// every guard below takes both but decides only from the connection, the stop flag or the DTM
    /// category.
    /// </summary>
    internal class OnlineStateMachine: FdtStateMachine<DtmOnlineState, ISignalType>
    {
        /// <summary>
        /// Shared connection object queried by nearly every guard; it is never null-checked here,
        /// so guards throw if it was passed as null.
        /// </summary>
        private ParentDtmConnection _parentDtmConnection;
        /// <summary>
        /// Read by the Disconnect.End guards in Disconnecting to choose Inactive over NotConnected
        /// or Disturbed; only accessed through StopCommunicationRequested.
        /// </summary>
        private bool _StopCommunicationRequested;
        private readonly object _StopCommunicationRequestedSyncObject;
        /// <summary>
        /// Set only by the ConfigurationManager constructor; when it stays null the category guards
        /// fall back to _DtmCategory.
        /// </summary>
        private readonly ConfigurationManager _ConfigurationManager = null;
        /// <summary>
        /// Set only by the DtmCategory constructor; with the other constructor it keeps its default
        /// and is ignored because _ConfigurationManager is not null.
        /// </summary>
        private readonly DtmCategory _DtmCategory;

        /// <summary>
        /// OnlineStateMachine Constructor. 
        /// Calls FdtStateMachine ctor 
        /// </summary>
        public OnlineStateMachine(IDtmLogger logger, ParentDtmConnection parentDtmConnection, ConfigurationManager configurationManager)
        {
            // Only the logger is validated; the connection, the configuration manager and the
            // category are stored as given.
            if (null == logger)
            {
                throw new ArgumentNullException("logger"); 
            }
            Logger = logger;
            _StopCommunicationRequestedSyncObject = new object();
            _StopCommunicationRequested = false;
            _parentDtmConnection = parentDtmConnection;
            _ConfigurationManager = configurationManager;
            // Runs last so that all fields exist before the machine is configured and started;
            // Configure ends with Start, so a new instance is already in CommunicationNotAllowed.
            Configure();
        }

        /// <summary>
        /// Alternative to the first constructor for callers that know the DTM category directly;
        /// IsCommunicationDtmGuard and IsNotCommunicationDtmGuard then compare against this value.
        /// </summary>
        public OnlineStateMachine(IDtmLogger logger, ParentDtmConnection parentDtmConnection, DtmCategory dtmCategory)
        {
            if (null == logger)
            {
                throw new ArgumentNullException("logger"); 
            }
            Logger = logger;
            _StopCommunicationRequestedSyncObject = new object();
            _StopCommunicationRequested = false;
            _parentDtmConnection = parentDtmConnection;
            _DtmCategory = dtmCategory;
            Configure();
        }

        /// <summary>
        /// Thread-safe flag that selects the Inactive branch when the last disconnect completes;
        /// setting it does not trigger any transition by itself.
        /// </summary>
        public bool StopCommunicationRequested
        {
            get
            {
                // Reads and writes share one lock object, so a guard never sees a torn update
                // while another thread sets the flag.
                lock (_StopCommunicationRequestedSyncObject)
                {
                    return _StopCommunicationRequested;
                }

            }

            set
            {
                lock (_StopCommunicationRequestedSyncObject)
                {
                   _StopCommunicationRequested = value;
                }
            }
        }

        /// <summary>
        /// Declares every state with its accepted signals, guards and targets, then starts the
        /// machine; the order of states here does not decide which one is entered first, only the
        /// final Start call does.
        /// </summary>
        private void Configure()
        {
            Name = "Online StateMachine";
            // Signals are rendered by their FullName, so log output shows the fully qualified
            // signal name.
            FormatSignal = signal => signal.FullName;

            // Initial state: only StartCommunication leaves it, moving to NotConnected and so into
            // the CommunicationAllowed group; state change notifications and Finalize are still
            // accepted here.
            Configure(DtmOnlineState.CommunicationNotAllowed)
                .Allow (CustomCodeSignal.DeviceModel.ICommunicationController.StartCommunication, DtmOnlineState.NotConnected)

                .AllowParallel(InternalSignal.CommonComponent.CommunicationManager.RaiseOnlineStateChangedEvent)
                .Allow(InternalSignal.CommonComponent.CommunicationManager.Finalize);

            // Groups NotConnected, Connecting, Connected and Disconnecting under one superstate,
            // so the scanning, read/write, hardware scan, child channel and
            // StopCommunication.Begin signals are listed once here instead of in each substate.
            Configure(DtmOnlineState.CommunicationAllowed)   
                .SuperstateOf(DtmOnlineState.NotConnected, DtmOnlineState.Connecting,  DtmOnlineState.Connected, DtmOnlineState.Disconnecting)

                // Core, internal signals
                .AllowParallel (InternalSignal.Core.SendProgressCallback)
                .AllowParallel (InternalSignal.Core.AsyncCallbackFromCommonComponent)
                .AllowParallel (InternalSignal.Core.AsyncCallbackToCommonComponent)

                // Common Component, internal signals
                .AllowParallel(InternalSignal.CommonComponent.CommunicationManager.RaiseOnlineStateChangedEvent)
                .AllowParallel(InternalSignal.CommonComponent.CommunicationManager.UnregisterChildConnection)

                // Parent Communication Channel CCC
                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IScanning.BeginScanRequest)
                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IScanning.CancelScanRequest)

                // Child Communication Channel CCC
                .AllowParallel(CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildScanning.BeginScanRequest)
                .AllowParallel(CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildScanning.CancelScanRequest)

                // Device Model CCC
                .AllowParallel(CustomCodeSignal.DeviceModel.IOnlineOperation.BeginReadDataFromDevice)
                .AllowParallel(CustomCodeSignal.DeviceModel.IOnlineOperation.CancelReadDataFromDevice)
                .AllowParallel(CustomCodeSignal.DeviceModel.IOnlineOperation.BeginWriteDataToDevice)
                .AllowParallel(CustomCodeSignal.DeviceModel.IOnlineOperation.CancelWriteDataToDevice)
                .AllowParallel(CustomCodeSignal.DeviceModel.IOnlineOperation.BeginReadDeviceStatus)
                .AllowParallel(CustomCodeSignal.DeviceModel.IOnlineOperation.SupportedTransfers.Get)

                // Device Model CCC
                .AllowParallel(CustomCodeSignal.DeviceModel.IHardwareInformation.BeginHardwareScan)
                .AllowParallel(CustomCodeSignal.DeviceModel.IHardwareInformation.CancelHardwareScan)

                // Device Model CCC
                .AllowParallel(CustomCodeSignal.DeviceModel.ICommunicationController.StopCommunication.Begin)

                // Child Communication Channel CCC
                .AllowParallel(CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildCommunication.AbortCallback)
                .AllowParallel(CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildCommunication.BeginConnect)
                .AllowParallel(CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildCommunication.CancelConnect)
                .AllowParallel(CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildCommunication.BeginDisconnect);

            // Connect.Begin moves to Connecting only while no connection is established, and
            // StopCommunication.End goes straight to Inactive. The many signals guarded by
            // ConnectionAbortedGuard are accepted here only while the connection reports itself
            // aborted.
            Configure(DtmOnlineState.NotConnected)
                .SuperstateOf(DtmOnlineState.Standby, DtmOnlineState.Disturbed)
                .Allow(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.Connect.Begin, DtmOnlineState.Connecting, ConnectionNotEstablishedGuard)
                .Allow(CustomCodeSignal.DeviceModel.ICommunicationController.StopCommunication.End, DtmOnlineState.Inactive)
                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.CancelConnect)
                .AllowParallel(CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildCommunication.BeginCommunicationRequest, ConnectionAbortedGuard)
                .AllowParallel(CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildCommunication.CancelCommunicationRequest, ConnectionAbortedGuard)
                .AllowParallel(CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildSubscribtion.BeginSubscriptionInitialization, ConnectionAbortedGuard)
                .AllowParallel(CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildSubscribtion.BeginSubscriptionTermination, ConnectionAbortedGuard)
                .AllowParallel(CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildSubscribtion.SubscriptionCallback, ConnectionAbortedGuard)
                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.BeginCommunicationRequest, ConnectionAbortedGuard)
                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.CancelCommunicationRequest, ConnectionAbortedGuard)
                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.Disconnect.Begin, ConnectionAbortedGuard)
                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.Disconnect.End, ConnectionAbortedGuard)
                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.SetDeviceTypeCheckResult, ConnectionAbortedGuard)
                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription.BeginSubscriptionInitialization, ConnectionAbortedGuard)
                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription.BeginSubscriptionTermination, ConnectionAbortedGuard)
                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription.SubscriptionCallback, ConnectionAbortedGuard);

            // Connect.End chooses between two targets: Connected when a connection is established
            // and Count() returns exactly 1, and Disturbed when none is established. For example,
            // an established connection with Count() of 1 goes to Connected, and an unestablished
            // one goes to Disturbed whatever the count.
            Configure(DtmOnlineState.Connecting)
                .Allow(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.Connect.End, DtmOnlineState.Connected, ConnectionEstablishedForFirstConnectionGuard)
                .Allow(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.Connect.End, DtmOnlineState.Disturbed, ConnectionNotEstablishedGuard)
                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.CancelConnect)
                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.BeginCommunicationRequest, ConnectionAbortedGuard)
                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.CancelCommunicationRequest, ConnectionAbortedGuard)
                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.Disconnect.Begin, ConnectionAbortedGuard)
                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.Disconnect.End, ConnectionAbortedGuard)
                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.SetDeviceTypeCheckResult, ConnectionAbortedGuard)
                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription.BeginSubscriptionInitialization, ConnectionAbortedGuard)
                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription.BeginSubscriptionTermination, ConnectionAbortedGuard)
                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription.SubscriptionCallback, ConnectionAbortedGuard);

            // Disconnect.Begin depends on how many parents are connected: with exactly 1 it moves
            // to Disconnecting, and with 2 or more it is accepted while the state stays Connected.
            // AbortCallback likewise goes to Disturbed only if the connection reports aborted, and
            // is otherwise accepted in place.
            Configure(DtmOnlineState.Connected)
                //sub-states of Connected
                .SuperstateOf(DtmOnlineState.CheckingDevice, DtmOnlineState.Online)

                .Allow(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.Disconnect.Begin, DtmOnlineState.Disconnecting, LastActiveParentConnectionGuard)
                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.Disconnect.Begin, HasMoreActiveParentConnectionsGuard)
                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.Disconnect.End)
                .Allow(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.AbortCallback, DtmOnlineState.Disturbed, ConnectionAbortedGuard)
                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.AbortCallback, ConnectionNotAbortedGuard)
                .AllowParallel(CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildCommunication.BeginCommunicationRequest)
                .AllowParallel(CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildCommunication.CancelCommunicationRequest)

                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.BeginCommunicationRequest)
                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.CancelCommunicationRequest)
                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.CancelConnect)
                .AllowParallel(CustomCodeSignal.CommonComponent.IOnlineOperation.DeviceStatusChanged);

            // The device type check splits on DTM category. For a communication DTM,
            // SetDeviceTypeCheckResult moves straight to Online. Otherwise that signal is only
            // accepted, and the later SetDeviceTypeCheckResultFinished goes to Online, or to
            // Disconnecting when the result is DeviceTypeCheckRejected. Each pair of guards is
            // complementary, so exactly one branch applies.
            Configure(DtmOnlineState.CheckingDevice)
                // CCC functions
                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.SetDeviceTypeCheckResult, IsNotCommunicationDtmGuard)

                .Allow(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.SetDeviceTypeCheckResult, DtmOnlineState.Online, IsCommunicationDtmGuard)
                .Allow(InternalSignal.CommonComponent.CommunicationManager.SetDeviceTypeCheckResultFinished, DtmOnlineState.Online, DeviceTypeCheckSucceededGuard)
                .Allow(InternalSignal.CommonComponent.CommunicationManager.SetDeviceTypeCheckResultFinished, DtmOnlineState.Disconnecting, DeviceTypeCheckFailedGuard);

            // Once Online, further Connect, device type check and subscription signals are
            // accepted without leaving the state, which lets additional parent connections be set
            // up while online.
            Configure(DtmOnlineState.Online)
               // CCC functions
               .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.Connect.Begin)
               .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.Connect.End)
               .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.SetDeviceTypeCheckResult)
               .AllowParallel(InternalSignal.CommonComponent.CommunicationManager.SetDeviceTypeCheckResultFinished)
               .AllowParallel(CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildSubscribtion.BeginSubscriptionInitialization)
               .AllowParallel(CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildSubscribtion.BeginSubscriptionTermination)
               .AllowParallel(CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildSubscribtion.SubscriptionCallback)
               .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription.BeginSubscriptionInitialization)
               .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription.BeginSubscriptionTermination)
               .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription.SubscriptionCallback);

            // Disconnect.End has four mutually exclusive outcomes that together cover every case.
            // A still-established connection returns to Online. A closed one goes to Inactive if a
            // stop was requested. Without a stop request it goes to Disturbed when the device type
            // check was rejected, and to NotConnected otherwise. AbortCallback always goes to
            // Disturbed here.
            Configure(DtmOnlineState.Disconnecting)
                .Allow(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.AbortCallback, DtmOnlineState.Disturbed)
                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.Disconnect.Begin, LastActiveParentConnectionGuard)
                .Allow(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.Disconnect.End, DtmOnlineState.Online, ConnectionNotClosedGuard)
                .Allow(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.Disconnect.End, DtmOnlineState.NotConnected, ConnectionClosedWithoutStopCommunicationAndDeviceTypeCheckSucceededGuard)
                .Allow(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.Disconnect.End, DtmOnlineState.Disturbed, ConnectionClosedWithoutStopCommunicationAndDeviceTypeCheckFailedGuard)

                .Allow(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.Disconnect.End, DtmOnlineState.Inactive, ConnectionClosedWithStopCommunicationGuard)
                .AllowParallel(CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.CancelCommunicationRequest)
                .AllowParallel(CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildCommunication.BeginCommunicationRequest)
                .AllowParallel(CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildCommunication.CancelCommunicationRequest);

            // A repeated StopCommunication.End is allowed here without naming a target.
            // DisableCommunication returns to CommunicationNotAllowed, which requires a new
            // StartCommunication before any connection.
            Configure(DtmOnlineState.Inactive)
                .Allow(CustomCodeSignal.DeviceModel.ICommunicationController.StopCommunication.End)
                .Allow(CustomCodeSignal.DeviceModel.ICommunicationController.DisableCommunication, DtmOnlineState.CommunicationNotAllowed)
                .AllowParallel(InternalSignal.Core.SendProgressCallback)
                .AllowParallel(InternalSignal.CommonComponent.CommunicationManager.RaiseOnlineStateChangedEvent)
                .AllowParallel(InternalSignal.Core.AsyncCallbackFromCommonComponent)
                .AllowParallel(InternalSignal.Core.AsyncCallbackToCommonComponent);

            // Entry state of the machine; it is reached at construction because Configure runs
            // from both constructors.
            Start(DtmOnlineState.CommunicationNotAllowed);
        }

        private bool ConnectionEstablishedGuard(DtmOnlineState state, ISignalType signal)
        {
            return _parentDtmConnection.IsConnectionEstablished();
        }
        /// <summary>
        /// Used only for Connect.End in Connecting; both conditions must hold, so a count of 0 or 2
        /// blocks the move to Connected even when the connection is established.
        /// </summary>
        private bool ConnectionEstablishedForFirstConnectionGuard(DtmOnlineState state, ISignalType signal)
        {
            return _parentDtmConnection.IsConnectionEstablished() && _parentDtmConnection.Count() == 1;
        }

        /// <summary>
        /// Negation of IsConnectionEstablished; it guards both the Connect.Begin from NotConnected
        /// and the move to Disturbed on Connect.End.
        /// </summary>
        private bool ConnectionNotEstablishedGuard(DtmOnlineState state, ISignalType signal)
        {
            return !_parentDtmConnection.IsConnectionEstablished();
        }

        /// <summary>
        /// Same check as the established test, named for its use in Disconnecting, where a
        /// still-open connection after Disconnect.End means the machine returns to Online.
        /// </summary>
        private bool ConnectionNotClosedGuard(DtmOnlineState state, ISignalType signal)
        {
            return _parentDtmConnection.IsConnectionEstablished();
        }

        /// <summary>
        /// Gates the many parallel signals in NotConnected and Connecting, and the
        /// Connected-to-Disturbed move on AbortCallback.
        /// </summary>
        private bool ConnectionAbortedGuard(DtmOnlineState state, ISignalType signal)
        {
            return _parentDtmConnection.IsConnectionAborted();
        }

        /// <summary>
        /// Complement of ConnectionAbortedGuard; it lets an AbortCallback in Connected be accepted
        /// without a state change when the connection is not aborted.
        /// </summary>
        private bool ConnectionNotAbortedGuard(DtmOnlineState state, ISignalType signal)
        {
            return !_parentDtmConnection.IsConnectionAborted();
        }

        /// <summary>
        /// True for exactly one connected parent; with that count Disconnect.Begin in Connected
        /// moves to Disconnecting, and in Disconnecting a further Disconnect.Begin is accepted.
        /// </summary>
        private bool LastActiveParentConnectionGuard(DtmOnlineState state, ISignalType signal)
        {
            return (_parentDtmConnection.GetConnectedParentCount() == 1);
        }


        /// <summary>
        /// Counts above 1 keep Connected on Disconnect.Begin; a count of 0 satisfies neither this
        /// guard nor LastActiveParentConnectionGuard.
        /// </summary>
        private bool HasMoreActiveParentConnectionsGuard(DtmOnlineState state, ISignalType signal)
        {
            return (_parentDtmConnection.GetConnectedParentCount() > 1);
        }

        /// <summary>
        /// Leads to NotConnected: connection closed, no stop requested, and any check result other
        /// than DeviceTypeCheckRejected, including one that was never set, counts as success.
        /// </summary>
        private bool ConnectionClosedWithoutStopCommunicationAndDeviceTypeCheckSucceededGuard(DtmOnlineState state, ISignalType signal)
        {
            return !_parentDtmConnection.IsConnectionEstablished() && 
                   !StopCommunicationRequested &&
                   !(_parentDtmConnection.GetDeviceTypeCheckResult() == DeviceTypeCheckResult.DeviceTypeCheckRejected);
        }

        /// <summary>
        /// Same as the NotConnected branch except that a DeviceTypeCheckRejected result sends the
        /// machine to Disturbed instead.
        /// </summary>
        private bool ConnectionClosedWithoutStopCommunicationAndDeviceTypeCheckFailedGuard(DtmOnlineState state, ISignalType signal)
        {
            return !_parentDtmConnection.IsConnectionEstablished() &&
                   !StopCommunicationRequested &&
                    _parentDtmConnection.GetDeviceTypeCheckResult() == DeviceTypeCheckResult.DeviceTypeCheckRejected; 
        }


        /// <summary>
        /// Ignores the device type check result entirely; a requested stop takes precedence and
        /// leads to Inactive.
        /// </summary>
        private bool ConnectionClosedWithStopCommunicationGuard(DtmOnlineState state, ISignalType signal)
        {
            return !_parentDtmConnection.IsConnectionEstablished() && StopCommunicationRequested;
        }



        /// <summary>
        /// Defined as the exact negation of the failure guard, so the two
        /// SetDeviceTypeCheckResultFinished branches in CheckingDevice can never both apply or both
        /// be skipped.
        /// </summary>
        private bool DeviceTypeCheckSucceededGuard(DtmOnlineState state, ISignalType signal)
        {
            return !DeviceTypeCheckFailedGuard(state, signal);
        }

        /// <summary>
        /// Only DeviceTypeCheckRejected counts as failure; every other result value counts as
        /// success.
        /// </summary>
        private bool DeviceTypeCheckFailedGuard(DtmOnlineState state, ISignalType signal)
        {
            return _parentDtmConnection.GetDeviceTypeCheckResult() == DeviceTypeCheckResult.DeviceTypeCheckRejected;
        }

        /// <summary>
        /// Prefers the configuration manager's category when one was supplied, otherwise uses the
        /// category passed to the second constructor.
        /// </summary>
        private bool IsCommunicationDtmGuard(DtmOnlineState state, ISignalType signal)
        {
            if (_ConfigurationManager == null)
            {
                return (_DtmCategory == DtmCategory.Communication);
            }
            return (_ConfigurationManager.GetDeviceTypeCategory() == DtmCategory.Communication);    
        }

        /// <summary>
        /// Mirror of IsCommunicationDtmGuard using the same source choice, so in CheckingDevice
        /// exactly one of the two SetDeviceTypeCheckResult entries applies.
        /// </summary>
        private bool IsNotCommunicationDtmGuard(DtmOnlineState state, ISignalType signal)
        {
            if (_ConfigurationManager == null)
            {
                return !(_DtmCategory == DtmCategory.Communication);
            }
            return !(_ConfigurationManager.GetDeviceTypeCategory() == DtmCategory.Communication);    
        }
    }
}
