using System;
using System.Collections.Generic;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Frame;

using PhysicalTopologySignal = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.IPhysicalTopology;

namespace Fdt.Dtm.CommonComponent.Core.Managers.TopologyManagement
{
    /// <summary>
    /// Signal wrapper for the physical topology public interface.
    /// </summary>
    internal sealed class PhysicalTopologySignalAdapter : IPhysicalTopology
    {
        private readonly DtmLogger _Logger;
        private readonly InteractionController<InteractionControllerState> _InteractionController;

        /// <summary>
        /// Initializes a new instance of the PhysicalTopologySignalAdapter class.
        /// </summary>
        /// <param name="logger">Logger instance.</param>
        /// <param name="interactionController">Controller for interaction and used for sending signals to the domain of the common component.</param>
        public PhysicalTopologySignalAdapter(DtmLogger logger, InteractionController<InteractionControllerState> interactionController)
        {
            if (logger == null) throw new ArgumentNullException("logger");
            if (interactionController == null) throw new ArgumentNullException("interactionController");

            _Logger = logger;
            _InteractionController = interactionController;
        }

        /// <summary>
        /// Begins an asynchronous operation to add a connection.
        /// </summary>
        /// <param name="newConnection">The new connection.</param>
        /// <param name="callback">The callback which is called when the connection has been add.</param>
        /// <param name="asyncState">User data to to be stored in the IAsyncResult</param>
        /// <returns>Interface for asynchronous operations.</returns>
        public IAsyncResult BeginAddConnection(Connection newConnection, AsyncCallback callback, object asyncState)
        {
            var parameters = new PhysicalTopologySignal.BeginAddConnectionParameters(newConnection);
            return
                SignalExecutionExtension.StartExecution
                    <PhysicalTopologySignal,
                    PhysicalTopologySignal.BeginAddConnectionParameters, VoidSignalResult>(
                        PhysicalTopologySignal.BeginAddConnection, parameters, _Logger, _InteractionController.IncomingSignalConnector, (ProgressCallback)null, callback, asyncState);
        }

        /// <summary>
        /// Ends an asynchronous operation to add a connection.
        /// </summary>
        /// <param name="asyncResult">Interface for asynchronous operations.</param>
        public void EndAddConnection(IAsyncResult asyncResult)
        {
            SignalExecutionExtension.EndExecution
                <PhysicalTopologySignal, PhysicalTopologySignal.BeginAddConnectionParameters, VoidSignalResult>(
                    PhysicalTopologySignal.BeginAddConnection, _Logger, asyncResult, true);
        }

        /// <summary>
        /// Begins an asynchronous operation to move a connection.
        /// </summary>
        /// <param name="oldConnection">The old connection.</param>
        /// <param name="newConnection">The new connection.</param>
        /// <param name="callback">The callback which is called when the connection has been moved.</param>
        /// <param name="asyncState">User data to to be stored in the IAsyncResult.</param>
        /// <returns>Interface for asynchronous operations.</returns>
        public IAsyncResult BeginMoveConnection(Connection oldConnection, Connection newConnection, AsyncCallback callback, object asyncState)
        {
            var parameters = new PhysicalTopologySignal.BeginMoveConnectionParameters(
                oldConnection, newConnection);
            return
                SignalExecutionExtension.StartExecution
                    <PhysicalTopologySignal,
                    PhysicalTopologySignal.BeginMoveConnectionParameters, VoidSignalResult>(
                        PhysicalTopologySignal.BeginMoveConnection, parameters, _Logger, _InteractionController.IncomingSignalConnector, (ProgressCallback)null, callback, asyncState);
        }

        /// <summary>
        /// Ends an asynchronous operation move a connection.
        /// </summary>
        /// <param name="asyncResult">Interface for asynchronous operations.</param>
        public void EndMoveConnection(IAsyncResult asyncResult)
        {
            SignalExecutionExtension.EndExecution
                <PhysicalTopologySignal, PhysicalTopologySignal.BeginMoveConnectionParameters, VoidSignalResult>(
                    PhysicalTopologySignal.BeginMoveConnection, _Logger, asyncResult, true);
        }

        /// <summary>
        /// Begins an asynchronous operation to remove a connection.
        /// </summary>
        /// <param name="oldConnection">The old connection.</param>
        /// <param name="callback">The callback which is called when the connection has been removed.</param>
        /// <param name="asyncState">User data to to be stored in the IAsyncResult.</param>
        /// <returns>Interface for asynchronous operations.</returns>
        public IAsyncResult BeginRemoveConnection(Connection oldConnection, AsyncCallback callback, object asyncState)
        {
            var parameters = new PhysicalTopologySignal.BeginRemoveConnectionParameters(oldConnection);
            return
                SignalExecutionExtension.StartExecution
                    <PhysicalTopologySignal,
                    PhysicalTopologySignal.BeginRemoveConnectionParameters, VoidSignalResult>(
                        PhysicalTopologySignal.BeginRemoveConnection, parameters, _Logger, _InteractionController.IncomingSignalConnector, (ProgressCallback)null, callback, asyncState);
        }

        /// <summary>
        /// Ends an asynchronous operation to remove a connection.
        /// </summary>
        /// <param name="asyncResult">Interface for asynchronous operations.</param>
        public void EndRemoveConnection(IAsyncResult asyncResult)
        {
            SignalExecutionExtension.EndExecution
                <PhysicalTopologySignal, PhysicalTopologySignal.BeginRemoveConnectionParameters, VoidSignalResult>(
                    PhysicalTopologySignal.BeginRemoveConnection, _Logger, asyncResult, true);
        }

        /// <summary>
        /// Begins an asynchronous operation to get connections for a device.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="callback">The callback which is called when the connections have been fetched.</param>
        /// <param name="asyncState">User data to to be stored in the IAsyncResult.</param>
        /// <returns>Interface for asynchronous operations.</returns>
        public IAsyncResult BeginGetConnections(TopologyNode device, AsyncCallback callback, object asyncState)
        {
            var parameters = new PhysicalTopologySignal.BeginGetConnectionsParameters(
                device);
            return
                SignalExecutionExtension.StartExecution
                    <PhysicalTopologySignal,
                    PhysicalTopologySignal.BeginGetConnectionsParameters, FdtList<Connection>>(
                        PhysicalTopologySignal.BeginGetConnections, parameters, _Logger, _InteractionController.IncomingSignalConnector, (ProgressCallback)null, callback, asyncState);
        }

        /// <summary>
        /// Ends an asynchronous operation to get connections.
        /// </summary>
        /// <param name="asyncResult">Interface for asynchronous operations.</param>
        /// <returns>List of connections.</returns>
        public FdtList<Connection> EndGetConnections(IAsyncResult asyncResult)
        {
            return
                SignalExecutionExtension.EndExecution
                <PhysicalTopologySignal, PhysicalTopologySignal.BeginGetConnectionsParameters, FdtList<Connection>>(
                    PhysicalTopologySignal.BeginGetConnections, _Logger, asyncResult, true);
        }
    }
}
