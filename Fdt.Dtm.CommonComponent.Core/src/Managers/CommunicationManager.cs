/*
 * Holds the communication state of a DTM: child connections, either pending or connected and keyed
 * by communication reference, and the parent connections kept by a ParentDtmConnection. It also
 * holds the flags and counters that the Check methods throw on. Every change to the two child
 * collections happens under a single lock. Moving a child from pending to connected also updates
 * its registration on the parent connection and the topology lock of that child DTM. The
 * constructor builds the parent connection, the online state machine and the interaction
 * controller in dependency order, and Execute routes each incoming signal to synchronous or
 * asynchronous processing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Fdt.DataTypes;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Core.Managers.CommunicationManagement;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;

namespace Fdt.Dtm.CommonComponent.Core.Managers
{
    /// <summary>
    /// This class encapsulates all elements associated with communication functionality.
    /// </summary>
    internal sealed partial class CommunicationManager : ISignalConnector
    {
        private readonly DtmLogger _Logger;
        private readonly LifetimeManager _LifetimeManager;
        private readonly ConfigurationManager _ConfigurationManager;
        private readonly TopologyManager _TopologyManager;
        private readonly SignalProcessor _SignalProcessor;
        private readonly OnlineStateMachine _OnlineStateMachine;
        private readonly InteractionController<DtmOnlineState> _InteractionController;

        /// <summary>
        /// Children that have started connecting but have no communication reference yet.
        /// ConnectChildDtm moves them into _ChildConnections.
        /// </summary>
        private readonly List<DtmConnection> _PendingChildConnections;
        /// <summary>
        /// Connected and aborted children, looked up by communication reference.
        /// </summary>
        private readonly DtmConnectionCollection _ChildConnections;
        /// <summary>
        /// The child collection itself serves as the lock for both child collections. Every method
        /// that touches either one locks this same object.
        /// </summary>
        private object ChildConnectionSyncObject
        {
            get { return _ChildConnections; }
        }
        /// <summary>
        /// Returns the connection for a reference or throws; it never returns null.
        /// </summary>
        private DtmConnection GetChildConnection(Guid communicationReference)
        {
            lock (ChildConnectionSyncObject)
            {
                if (!_ChildConnections.Contains(communicationReference))
                {
                    throw ExceptionFactory.FdtOperationFailedException(
                        this,
                        _Logger,
                        "Failed to find child connection. The communication reference {0} is invalid.",
                        communicationReference);
                }

                return _ChildConnections[communicationReference];
            }
        }
        /// <summary>
        /// A linear search that returns the first pending connection matching both channel id and
        /// system tag. When there is none, value is null and the result is false.
        /// </summary>
        private bool TryGetPendingChildConnection(string channelId, Guid dtmSystemTag, out DtmConnection value)
        {
            lock (ChildConnectionSyncObject)
            {
                foreach (var connection in _PendingChildConnections)
                {
                    if ((connection.ChannelId == channelId) && (connection.DtmSystemTag == dtmSystemTag))
                    {
                        value = connection;
                        return true;
                    }
                }
            }

            value = null;
            return false;
        }
        /// <summary>
        /// Removes and releases the aborted connections of one child DTM on one channel.
        /// Connections that are not aborted, or that belong to other channels or tags, are kept.
        /// </summary>
        private void CleanupAbortedChildConnections(string channelId, Guid dtmSystemTag)
        {
            lock (ChildConnectionSyncObject)
            {
                // Iterates over a copy, because removing from _ChildConnections while enumerating
                // it would invalidate the enumerator.
                DtmConnectionCollection childConnectionsCopy = new DtmConnectionCollection();
                foreach (DtmConnection connection in _ChildConnections)
                {
                    childConnectionsCopy.Add(connection);
                }
                foreach (DtmConnection connection in childConnectionsCopy)
                {
                    if ((connection.IsAborted) &&
                        (connection.DtmSystemTag == dtmSystemTag) &&
                        (connection.ChannelId == channelId))
                    {
                        // Throws while an aborted connection still has unanswered requests.
                        // Connections already removed in earlier iterations stay removed.
                        if(connection.HasPendingCommunicationRequests)
                        {
                            throw ExceptionFactory.FdtOperationFailedException( 
                                this,
                                _Logger,
                                "Some communication requests from child DTMs are still not responded after previous abort of connection. {0}",
                                connection.GetConnectionDescription());
                        }

                        // locally released connections 
                        _ChildConnections.Remove(connection);
                        connection.Release();
                    }
                }
            }
        }

        /// <summary>
        /// Both sequential flags start as false in the constructor and are passed into every
        /// connection created here.
        /// </summary>
        private bool _UseChildSequentialCommunication;
        private bool _UseParentSequentialCommunication;
        private int _NextChildDtmConnectionIndex;

        /// <summary>
        /// Creates the connection with the parent connection's auto-unregister and disconnect
        /// settings. In the same locked step it adds the connection to the pending list and tries
        /// to register it on the parent connection.
        /// </summary>
        private DtmConnection AddPendingChildConnection(string channelId, Guid dtmSystemTag, Communication.AbortCallback abortCallback)
        {
            DtmConnection result;

            lock (ChildConnectionSyncObject)
            {
                result = new DtmConnection(channelId, dtmSystemTag, abortCallback, _UseChildSequentialCommunication, ConnectionType.ChildDtm, _ParentConnection.AutoUnregisterFromParentConnection, _ParentConnection.CanDisconnectParentConnection);
                _PendingChildConnections.Add(result);
                _ParentConnection.TryRegisterChildConnection(result);
            }

            return result;
        }
        /// <summary>
        /// Throws if the connection is not pending, for example when it is already connected or
        /// already cleaned up. Only a pending connection is unregistered from the parent.
        /// </summary>
        private void CleanupPendingChildConnection(DtmConnection connection)
        {
            lock (ChildConnectionSyncObject)
            {
                if (!_PendingChildConnections.Remove(connection))
                {
                    throw ExceptionFactory.FdtOperationFailedException(
                        this,
                        _Logger,
                        "Failed to cleanup child connection. The child connection is invalid. {0}",
                        connection.GetConnectionDescription());
                }
                _ParentConnection.UnregisterChildConnection(connection);
            }
        }
        /// <summary>
        /// Promotes a pending connection once its communication reference is known.
        /// </summary>
        private void ConnectChildDtm(DtmConnection connection, Guid communicationReference)
        {
            lock (ChildConnectionSyncObject)
            {
                // The duplicate-reference check comes first, so a rejected connection leaves both
                // collections unchanged.
                if (_ChildConnections.Contains(communicationReference))
                {
                    throw ExceptionFactory.FdtOperationFailedException(
                        this,
                        _Logger,
                        "Failed to connect child connection. The communication reference {0} is already in use.",
                        communicationReference);
                }

                // Registration on the parent is tried again here, as well as when the pending
                // connection was created.
                _ParentConnection.TryRegisterChildConnection(connection);
                _PendingChildConnections.Remove(connection);
                connection.EndConnectSuccess(communicationReference);
                _ChildConnections.Add(connection);
                // Locks the child DTM in the topology while it is connected. DisconnectChildDtm
                // and AbortChildDtm clear this lock.
                _TopologyManager.SetChildDtmLock(connection.ChannelId, connection.DtmSystemTag, true);
            }
        }
        /// <summary>
        /// Registers every connected child that is not aborted, and every pending child, on
        /// _ParentConnection.
        /// </summary>
        private void RegisterChildConnectionsOnParent(DtmConnection parentConnection)
        {
            lock (ChildConnectionSyncObject)
            {
                foreach (DtmConnection connection in _ChildConnections)
                {
                    if (!connection.IsAborted)
                    {
                        _ParentConnection.RegisterChildConnection(connection);
                    }
                }
                foreach (DtmConnection connection in _PendingChildConnections)
                {
                    _ParentConnection.RegisterChildConnection(connection);
                }
            }
        }
        /// <summary>
        /// Throws when the connection is not in the connected collection. Otherwise it removes the
        /// connection and clears its topology lock.
        /// </summary>
        private void DisconnectChildDtm(DtmConnection connection)
        {
            lock (ChildConnectionSyncObject)
            {
                if (!_ChildConnections.Remove(connection))
                {
                    throw ExceptionFactory.FdtOperationFailedException(
                        this,
                        _Logger,
                        "Failed to disconnect child connection. The child connection is invalid. {0}",
                        connection.GetConnectionDescription());
                }
                _TopologyManager.SetChildDtmLock(connection.ChannelId, connection.DtmSystemTag, false);
            }
        }
        /// <summary>
        /// Unlike DisconnectChildDtm, this keeps the connection in _ChildConnections and only
        /// clears the topology lock. Aborted entries are removed later by
        /// CleanupAbortedChildConnections.
        /// </summary>
        private void AbortChildDtm(DtmConnection connection)
        {
            lock (ChildConnectionSyncObject)
            {
                if (!_ChildConnections.Contains(connection.CommunicationReference))
                {
                    throw ExceptionFactory.FdtOperationFailedException(
                        this,
                        _Logger,
                        "Failed to abort child connection. The child connection is invalid. {0}",
                        connection.GetConnectionDescription());
                }
                _TopologyManager.SetChildDtmLock(connection.ChannelId, connection.DtmSystemTag, false);
            }
        }

        /// <summary>
        /// Releases every child, connected or pending, and then empties both collections.
        /// </summary>
        private void ReleaseChildConnections()
        {
            lock (ChildConnectionSyncObject)
            {
                foreach (DtmConnection connection in _ChildConnections)
                {
                    connection.Release();
                }
                _ChildConnections.Clear();

                foreach (DtmConnection connection in _PendingChildConnections)
                {
                    connection.Release();
                }
                _PendingChildConnections.Clear();
            }
        }

        private void CleanupChildConnections()
        {
            lock (ChildConnectionSyncObject)
            {
                // The check runs first, so if it throws, no connection is released. Taking the
                // same lock again inside is allowed, because Monitor locks are re-entrant.
                CheckActiveChildConnections(ChildConnectionSyncObject, _ChildConnections, this, _Logger);
                ReleaseChildConnections();
            }
        }

        /// <summary>
        /// Static, so the lock, the collection and the logging context come in as parameters.
        /// </summary>
        private static void CheckActiveChildConnections(
            object syncObject,
            DtmConnectionCollection childConnections,
            object logContext,
            DtmLogger logger)
        {
            lock (syncObject)
            {
                foreach (DtmConnection connection in childConnections)
                {
                    // An aborted connection passes unless it still has pending requests. A
                    // connection that is not aborted fails only in the Connected or Connecting
                    // state; any other state passes.
                    if(connection.IsAborted)
                    {
                        if (connection.HasPendingCommunicationRequests)
                        {
                            throw ExceptionFactory.FdtOperationFailedException( 
                                logContext,
                                logger,
                                "Some communication requests from child DTMs are still not responded after previous abort of connection. {0}",
                                connection.GetConnectionDescription());
                        }
                    }
                    else if (connection.State == DtmConnectionState.Connected ||
                        connection.State == DtmConnectionState.Connecting)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(
                            logContext,
                            logger,
                            "Some child DTMs are still connected. {0}",
                            connection.GetConnectionDescription());
                    }
                }
            }
        }
        /// <summary>
        /// Set and cleared around each hardware scan, read and write operation.
        /// </summary>
        private bool _OnlineOperationActive;

        private void CheckActiveOnlineOperations()
        {
            if(_OnlineOperationActive)
            {
                throw ExceptionFactory.FdtOperationFailedException(
                    this,
                    _Logger,
                    "There were still active online operations while StopCommunication was finished.");
            }
        }
        /// <summary>
        /// Guarded by _ActiveScanRequestCountSyncObject; any nonzero value makes
        /// CheckActiveScanRequests throw.
        /// </summary>
        private int _ActiveScanRequestCount;
        private readonly object _ActiveScanRequestCountSyncObject;
        private void CheckActiveScanRequests()
        {
            lock (_ActiveScanRequestCountSyncObject)
            {
                if (_ActiveScanRequestCount != 0)
                {
                    throw ExceptionFactory.FdtOperationFailedException(
                        this,
                        _Logger,
                        "There were still active scan requests while StopCommunication was finished.");
                }
            }
        }
        /// <summary>
        /// Starts as null in the constructor.
        /// </summary>
        private Signals.ISignal _RunningSequentialChildCommunicationRequest;

        /// <summary>
        /// Created once in the constructor and shared with the online state machine; it holds all
        /// parent connections.
        /// </summary>
        private ParentDtmConnection _ParentConnection;
        private readonly object _ParentConnectionSyncObject;
        private IEnumerable<Fdt.BusCategory> _ParentChannelSupportedProtocols;
        private Communication.ICommunication _OriginalParentChannelCommunicationProxy;
        private Communication.IScanning _OriginalParentChannelScanningProxy;
        private Communication.ISubscription _OriginalParentChannelSubscriptionProxy;

        /// <summary>
        /// Throws FdtOperationFailedException when no parent connection has this reference. The
        /// message does not include the reference value.
        /// </summary>
        internal static DtmConnection GetParentConnection(ParentDtmConnection parentConnection, object loggerContext, DtmLogger logger, Guid communicationReference)
        {
            DtmConnection connection = null;
            if (!parentConnection.TryGetParentConnectionByCommunicationReference(communicationReference, out connection))
            {
                throw ExceptionFactory.FdtOperationFailedException(
                    loggerContext,
                    logger,
                    "Invalid communication reference was found.");
            }
            return connection;
        }
        internal static DtmConnection GetFirstParentConnection(ParentDtmConnection parentConnection)
        {
            return parentConnection.GetFirstParentConnection();
        }

        /// <summary>
        /// Chooses the connection shape from the active device type category under
        /// _ParentConnectionSyncObject, then adds the new connection to _ParentConnection.
        /// </summary>
        private DtmConnection AddNewParentConnection(Communication.AbortCallback abortCallback = null)
        {
            lock (_ParentConnectionSyncObject)
            {
                DtmCategory deviceTypeCategory = _ConfigurationManager.GetDeviceTypeCategory();

                DtmConnection parentConnection;
                switch (deviceTypeCategory)
                {
                    // A Communication DTM uses the short constructor, with no channel name and no
                    // abort callback, and receives the child sequential flag instead of the parent
                    // one.
                    case DtmCategory.Communication:
                        parentConnection = new DtmConnection(
                            _ConfigurationManager.DtmSystemTag,
                            _UseChildSequentialCommunication,
                            _ParentConnection.CanDisconnectParentConnection);
                        break;
                    // A HostComponent becomes a gateway-type connection when its device model has
                    // IChannels, and a device-type connection otherwise.
                    case DtmCategory.HostComponent:
                        parentConnection = new DtmConnection(
                            "ParentChannel",
                            _ConfigurationManager.DtmSystemTag,
                            abortCallback,
                            _UseParentSequentialCommunication,
                            _LifetimeManager.DeviceModel.HasIChannels ? ConnectionType.ParentRealGatewayDtm : ConnectionType.ParentRealDeviceDtm, null,
                            _ParentConnection.CanDisconnectParentConnection);
                        break;
                    case DtmCategory.Gateway:
                    case DtmCategory.RemoteIOGateway:
                        parentConnection = new DtmConnection(
                            "ParentChannel",
                            _ConfigurationManager.DtmSystemTag,
                            abortCallback,
                            _UseParentSequentialCommunication,
                            ConnectionType.ParentRealGatewayDtm, 
                            null,
                            _ParentConnection.CanDisconnectParentConnection);
                        break;
                    case DtmCategory.Device:
                    case DtmCategory.DeviceAndShadowCompositeDTM:
                        parentConnection = new DtmConnection(
                            "ParentChannel",
                            _ConfigurationManager.DtmSystemTag,
                            abortCallback, 
                            _UseParentSequentialCommunication,
                            ConnectionType.ParentRealDeviceDtm,
                            null,
                            _ParentConnection.CanDisconnectParentConnection);
                        break;
                    // Any other category throws ArgumentOutOfRangeException, and nothing is added.
                    default:
                        throw new ArgumentOutOfRangeException("deviceTypeCategory");
                }

                _ParentConnection.AddNewParentConnection(parentConnection);
                return parentConnection;
            }
        }
        /// <summary>
        /// Thin static pass-throughs to the ParentDtmConnection methods of the same purpose.
        /// </summary>
        internal static void CleanupParentConnection(ParentDtmConnection parentConnection)
        {
            parentConnection.CleanupFinishedParentConnections();
        }
        internal static void CleanupAbortedState(ParentDtmConnection parentConnection)
        {
            parentConnection.CleanupAbortedState();
        }
        #region Initialization
        public CommunicationManager(DtmLogger logger, LifetimeManager lifetimeManager, ConfigurationManager configurationManager, TopologyManager topologyManager, ISignalConnector executionRouter)
        {
            // Only logger, lifetimeManager and topologyManager are checked for null here.
            if(logger == null) { throw new ArgumentNullException("logger");}
            if (lifetimeManager == null) { throw new ArgumentNullException("lifetimeManager"); }
            if (topologyManager == null) { throw new ArgumentNullException("topologyManager"); }

            _Logger = logger;
            _LifetimeManager = lifetimeManager;
            _ConfigurationManager = configurationManager;
            _TopologyManager = topologyManager;
            _SignalProcessor = new SignalProcessor(_Logger, "CommunicationManager");

            // The parent connection is built before the state machine, which takes it as an
            // argument. UnregisterChildConnection and OnCommunicationInProgress are handed over as
            // callbacks.
            _ParentConnection = new ParentDtmConnection(
                UnregisterChildConnection,
                OnCommunicationInProgress,
                _Logger);

            // OnOnlineStateChanged is attached in the initializer, before the state machine is
            // passed to the interaction controller.
            _OnlineStateMachine = new OnlineStateMachine(_Logger, _ParentConnection, _ConfigurationManager)
                {
                    CurrentStateChanged = OnOnlineStateChanged
                };

            // Two separate DtmOperationThreadPoolScheduler instances are created, and both the
            // concurrency controller and the deadlock detector come from the lifetime manager.
            _InteractionController = new InteractionController<DtmOnlineState>(
                _Logger,
                "CommunicationManager",
                lifetimeManager.ConcurrentSignalController,
                lifetimeManager.DeadlockDetector,
                new DtmOperationThreadPoolScheduler(),
                new DtmOperationThreadPoolScheduler(),
                executionRouter,
                _OnlineStateMachine);

            _UseParentSequentialCommunication = false;
            _UseChildSequentialCommunication = false;
            _NextChildDtmConnectionIndex = 0;
            _RunningSequentialChildCommunicationRequest = null;

            _ParentConnectionSyncObject = new object();

            _ChildConnections = new DtmConnectionCollection();
            _PendingChildConnections = new List<DtmConnection>();

            _ActiveScanRequestCount = 0;
            _ActiveScanRequestCountSyncObject = new object();

            // Called last, after every field above has been assigned.
            ConfigureSignalProcessing();
          
            _Logger.LogVerbose(this, "CommunicationManager created.");
        }
        #endregion
        #region Signal interaction
        /// <summary>
        /// Throws ArgumentNullException for a null container. Signal types flagged by
        /// IsSynchronousExecutionRequired, plus the explicit list of enable and disable, cancel,
        /// device-status and supported-transfers signals, go to synchronous processing. Every other
        /// type is processed asynchronously.
        /// </summary>
        public void Execute(SignalExecutionContainer signalExecutionContainer)
        {
            if (signalExecutionContainer == null) { throw new ArgumentNullException("signalExecutionContainer"); }

            if (signalExecutionContainer.Signal.Type.IsSynchronousExecutionRequired() ||
                signalExecutionContainer.Signal.Type == FdtSignal.Dtm.IDtm.EnableCommunication ||
                signalExecutionContainer.Signal.Type == FdtSignal.Dtm.IDtm.DisableCommunication ||
                signalExecutionContainer.Signal.Type == CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.CancelConnect ||
                signalExecutionContainer.Signal.Type == FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ICommunication.CancelConnect ||
                signalExecutionContainer.Signal.Type == FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ICommunication.CancelCommunicationRequest ||
                signalExecutionContainer.Signal.Type == CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildScanning.CancelScanRequest ||
                signalExecutionContainer.Signal.Type == FdtSignal.Dtm.ICommunicationChannel.ChildChannel.IScanning.CancelScanRequest ||
                signalExecutionContainer.Signal.Type == CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IScanning.CancelScanRequest ||
                signalExecutionContainer.Signal.Type == CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.CancelCommunicationRequest ||
                signalExecutionContainer.Signal.Type == CustomCodeSignal.CommonComponent.IOnlineOperation.DeviceStatusChanged ||
                signalExecutionContainer.Signal.Type == FdtSignal.Dtm.IOnlineOperation.CancelReadDataFromDevice ||
                signalExecutionContainer.Signal.Type == FdtSignal.Dtm.IOnlineOperation.CancelWriteDataToDevice ||
                signalExecutionContainer.Signal.Type == FdtSignal.Dtm.IOnlineOperation.SupportedTransfers.Get ||
                signalExecutionContainer.Signal.Type == FdtSignal.Dtm.IHardwareInformation.CancelHardwareScan)
            {
                _SignalProcessor.StartSynchronousSignalProcessing(signalExecutionContainer.Signal.Identifier, signalExecutionContainer);
            }
            else
            {
                _SignalProcessor.StartAsynchronousSignalProcessing(signalExecutionContainer.Signal.Identifier, signalExecutionContainer, false);
            }
        }
        #endregion
    }
}
