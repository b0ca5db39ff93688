using System;
using System.Collections.Generic;

using System.Linq;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;

namespace Fdt.Dtm.CommonComponent.Core.Managers.CommunicationManagement
{
    internal class ParentDtmConnection
    {
        #region Fields

        private readonly DtmLogger _logger;
        private List<DtmConnection> _parentConnections;
        private readonly object _syncObject;
        private DeviceTypeCheckResult _deviceTypeCheckResult;
        private DeviceTypeCheckMode _deviceTypeCheckMode;
        private readonly List<DtmConnection> _registeredChildConnections;
        private bool _connectionAborted;

        private readonly Action<DtmConnection> _UnregisterChildConnectionAction;
        private Action<bool> _OnCommunicationInProgress;

        #endregion

        internal ParentDtmConnection(Action<DtmConnection> unregisterChildConnectionAction, Action<bool> onCommunicationInProgress, DtmLogger logger)
        {
            this._syncObject = new object();
            // Only set default value DeviceTypeCheckResult.OkWithCurrentCommunication
            // Other default values will be set on demand
            this._deviceTypeCheckResult = DeviceTypeCheckResult.OkWithCurrentCommunication;
            this._deviceTypeCheckMode = DeviceTypeCheckMode.Off;
            this._logger = logger;
            this._parentConnections = new List<DtmConnection>();
            this._registeredChildConnections = new List<DtmConnection>();
            this._UnregisterChildConnectionAction = unregisterChildConnectionAction;
            this._OnCommunicationInProgress = onCommunicationInProgress;
        }

        #region Methods - internal

        internal void Release()
        {
            // Alle ParentConnection freigeben
            foreach (var connection in _parentConnections)
            {
                connection.Release();
            }
            this._parentConnections.Clear();
            // Alle Child Connections freigeben
            foreach (var connection in this._registeredChildConnections)
            {
                connection.Release();
            }
            this._registeredChildConnections.Clear();
        }

        /// <summary>
        /// Add a new parent connection.
        /// </summary>
        /// <param name="newConnection"></param>
        internal void AddNewParentConnection(DtmConnection newConnection)
        {
            lock (this._syncObject)
            {
                if (!this.IsConnectionEstablished())
                {
                    // The first Parent is established. Reset DeviceTypeCheckResult to default value.
                    this._deviceTypeCheckResult = DeviceTypeCheckResult.OkWithCurrentCommunication;
                }

                _parentConnections.Add(newConnection);
            }
        }

        internal void CleanupFinishedParentConnections()
        {
            lock (this._syncObject)
            {
                var connectionList = new List<DtmConnection>();
                connectionList.AddRange(this._parentConnections);
                foreach (var conn in connectionList)
                {
                    // Beendete ParentConnections entfernen
                    if (conn.IsAborted ||
                        conn.State == DtmConnectionState.Disconnected)
                    {
                        // Check if the connection has pending communication requests
                        if(conn.HasPendingCommunicationRequests)
                        {
                            // Not all communication request are treated correctly. 
                            // Should not happen while parent connection cannot be aborted without waiting for all communication requsts are finished.
                            throw ExceptionFactory.FdtOperationFailedException(this, this._logger, "Some communication requests are still not responded after previous abort of parent connection. {0}", conn.GetConnectionDescription());
                        }

                        this._parentConnections.Remove(conn);
                    }
                }
            }
        }

        internal bool TryGetParentConnectionByCommunicationReference(Guid communicationReference, out DtmConnection connection)
        {
            bool found = false;
            lock (this._syncObject)
            {
                connection = _parentConnections.Find((conn) => conn.CommunicationReference == communicationReference);
                found = connection != null;
            }
            return found;
        }

        internal void RegisterChildConnection(DtmConnection connection)
        {
            // Prüfung auf null
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            lock (this._syncObject)
            {

                // Prüfung auf schon vorhandene Registrierung
                if (this.IsRegisteredChildConnection(connection))
                {
                    throw new InvalidOperationException("Cannot register connection. The specified child connection is already registered.");
                }

                // registieren
                this._registeredChildConnections.Add(connection);
            }
        }

        /// <summary>
        /// Child Verbindung registrieren, falls noch nicht vorhanden
        /// </summary>
        /// <param name="connection"></param>
        internal void TryRegisterChildConnection(DtmConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            lock (this._syncObject)
            {

                // Prüfung auf schon vorhandene Registrierung
                if (!this.IsRegisteredChildConnection(connection))
                {
                    // registieren
                    this._registeredChildConnections.Add(connection);
                }
            }
        }

        internal bool IsRegisteredChildConnection(DtmConnection connection)
        {
            bool result;
            lock (this._syncObject)
            {
                result = this._registeredChildConnections.Contains(connection);     
            }
            return result;
        }

        internal void UnregisterChildConnection(DtmConnection connection)
        {
            // Prüfung auf null
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            bool tryExecuteDisconnect = false;
            lock (this._syncObject)
            {
                // Prüfung auf schon vorhandene Registrierung
                if (!this.IsRegisteredChildConnection(connection))
                {
                    throw new InvalidOperationException("Cannot unregister connection. The specified child connection is not registered.");
                }

                // unregisieren
                this._registeredChildConnections.Remove(connection);

                if (this._registeredChildConnections.Count((conn) => conn.State == DtmConnectionState.Connected) == 0)
                {
                    tryExecuteDisconnect = true;
                }
            }
            if(tryExecuteDisconnect)
            {
                // Versuchen alle ParentConnections zu trennen
                List<DtmConnection> parentConnections;
                lock (this._syncObject)
                {
                    parentConnections = new List<DtmConnection>(this._parentConnections);
                }
                foreach (var parentConnection in parentConnections)
                {
                    // Pause Verbindung wenn möglich trennen
                    parentConnection.TryExecutePendingDisconnects();
                }
            }
        }

        internal bool CanDisconnectParentConnection(DtmConnection connection)
        {
            bool result = false;
            lock (this._syncObject)
            {
                if (DtmConnection.IsChildManagementSupported(connection.ConnectionType))
                {
                    // ChildManagement wird unterstützt: Trennen der letzten ParentVerbindung aufschieben so lange die letze ChildVerbindung trennt

                    // Anzahl der verbundenen ParentConnections
                    var connectedParentCount = this._parentConnections.Count((conn) => conn.State == DtmConnectionState.Connected);

                    if (connection.State == DtmConnectionState.Connected && connectedParentCount == 1 ||
                        connection.State == DtmConnectionState.Disconnecting && connectedParentCount == 0 ||
                        connection.State == DtmConnectionState.Aborted && connectedParentCount == 0)
                    {
                        // Dies ist die letzte verbundene Parent-Verbindung
                        // Pause-Verbindung erst trennen wenn alle Child-Verbindungen getrennt sind
                        if (this._registeredChildConnections.Any((conn) => conn.State == DtmConnectionState.Connected ||
                                                                                (connection.State == DtmConnectionState.Disconnecting &&
                                                                                 conn.State == DtmConnectionState.Aborted && 
                                                                                 conn.HasRunningCommunicationRequests)))
                        {
                            // Es sind noch Child-Verbindungen aktiv, trennen aufschieben
                        }
                        else
                        {
                            // Es ist keine Child-Verbindung aktive, direkt trennen
                            result = true;
                        }
                    }
                    else
                    {
                        // Es gibt noch eine andere Parent Verbindung. Can be disconnected!
                        result = true;
                    }
                }
                else
                {
                    // Kein Childmanagement, immer Parent-Verbindung trennen
                    result = true;
                }
                return result;
            }
        }

        /// <summary>
        /// Workaround for old DTMs that use a context connection without closing it.
        /// Deactivate the context connection after registration without having the channel closed.
        /// </summary>
        /// <param name="connection"></param>
        internal void AutoUnregisterFromParentConnection(DtmConnection connection)
        {
            // Some DTMs use a context connection without closing this context connection. Deactivate context
            // connection after registration without having the channel closed.
            if(connection.State != DtmConnectionState.Connected)
            {
                bool unregister = false;
                lock (this._syncObject)
                {
                    // Es dürfen keine pending Kommunikationsanfragen vorhanden sein
                    if(connection.HasPendingCommunicationRequests == false)
                    {
                        unregister = true;
                    }
                }
                if(unregister)
                {
                    this._UnregisterChildConnectionAction(connection);
                }
            }
        }

        internal DtmConnection GetFirstParentConnection()
        {
            DtmConnection result = null;
            lock (this._syncObject)
            {
                if (this._parentConnections.Count == 0)
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, this._logger, "Parent connection is not established.");
                }
                result = this._parentConnections.First();
            }
            return result;
        }

        internal DeviceTypeCheckResult GetDeviceTypeCheckResult()
        {
            DeviceTypeCheckResult result = DeviceTypeCheckResult.OkWithCurrentCommunication;
            lock (this._syncObject)
            {
                result = _deviceTypeCheckResult;
            }
            return result;
        }

        internal DeviceTypeCheckMode GetDeviceTypeCheckMode()
        {
            DeviceTypeCheckMode result = DeviceTypeCheckMode.Off;
            lock (this._syncObject)
            {
                result = this._deviceTypeCheckMode;
            }
            return result;
        }

        /// <summary>
        /// Abort <paramref name="connection"/> and mark the parent connection as aborted
        /// if no connected parent connection remains.
        /// </summary>
        /// <param name="connection"></param>
        internal void AbortParentConnection(DtmConnection connection)
        {
            lock (this._syncObject)
            {
                connection.AbortConnection();

                if (!this.IsConnectionEstablished())
                {
                    // Parent Connection has been aborted. Set abort flag
                    this._connectionAborted = true;
                }
            }
        }

        internal int Count()
        {
            var count = 0;
            lock (this._syncObject)
            {
                count = this._parentConnections.Count();
            }
            return count;
        }

        internal bool IsConnectionAborted()
        {
            return this._connectionAborted;
        }

        internal bool IsConnectionEstablished()
        {
            return GetConnectedParentCount() > 0;
        }

        internal bool HasActiveParentConnections()
        {
            var result = false;
            lock (this._syncObject)
            {
                result = this._parentConnections.Count((conn) => conn.State == DtmConnectionState.Connecting ||
                                                                 conn.State == DtmConnectionState.Disconnecting) > 0;
            }
            return result;
        }

        internal int GetConnectedParentCount()
        {
            var result = 0;
            lock (this._syncObject)
            {
                result = this._parentConnections.Count((conn) => conn.State == DtmConnectionState.Connected);
            }
            return result;
        }

        internal void SetDeviceTypeCheckResult(DeviceTypeCheckResult deviceTypeCheckResult)
        {
            lock (this._syncObject)
            {
                _deviceTypeCheckResult = deviceTypeCheckResult;
            }
        }

        internal void SetDeviceTypeCheckMode(DeviceTypeCheckMode deviceTypeCheckMode)
        {
            lock (this._syncObject)
            {
                this._deviceTypeCheckMode = deviceTypeCheckMode;
            }
        }

        internal void ConnectionChanged(DtmConnection childConnection)
        {
            lock (this._syncObject)
            {
                if (this.IsRegisteredChildConnection(childConnection))
                {
                    // If some parent connections which waits for this last child connection, disconnect it now
                    var parentConnectionsWaitingForDisconnect = this._parentConnections.FindAll((conn) => conn.State == DtmConnectionState.Disconnecting);
                    foreach (var connection in parentConnectionsWaitingForDisconnect)
                    {
                        connection.TryExecutePendingDisconnects();
                    }
                }
            }
        }

        internal void CommunicationChanged(DtmConnection connection, DtmCategory dtmCategory)
        {
            lock (this._syncObject)
            {
                List<DtmConnection> connectionsInProgress;

                if (this._registeredChildConnections.Count > 0)
                {
                    // If some child connections are registered check on the state of the child connections only
                    connectionsInProgress = this._registeredChildConnections.FindAll((conn) => conn.HasRunningCommunicationRequests || conn.HasPendingCommunicationRequests);

                    if (!DtmConnection.IsChildManagementSupported(connection.ConnectionType))
                    {
                        // Communication is not limited to parent connection only. If one child connection use communication, 
                        // even it is a local access, communication is active
                        // So this cannot be a local access and the state of communication must be verified.
                        this._OnCommunicationInProgress(connectionsInProgress.Count > 0);
                    }
                    // If child management is supported communication state is equal to communication state of parent connection
                }
                else
                {
                    // No child connection is registered, so only local access or RemoteCommands are used.
                    connectionsInProgress = this._parentConnections.FindAll((conn) => conn.HasRunningCommunicationRequests || conn.HasPendingCommunicationRequests);
                    this._OnCommunicationInProgress(connectionsInProgress.Count > 0);
                }
            }
        }

        internal void CleanupAbortedState()
        {
            this._connectionAborted = false;
        }

        #endregion
    }
}
