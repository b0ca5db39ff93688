using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Fdt.Communication;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.Functions;
using Fdt.Dtm.ProcessImage;
using Fdt.Frame;
using Fdt.Frame.AuditTrail;
using Fdt.Frame.Ui;
using IAuditTrail = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.IAuditTrail;
using IFrameApplication = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.IFrameApplication;
using IFrameUi = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.IFrameUi;
using IPhysicalTopology = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.IPhysicalTopology;
using IProcessImageValidation = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.IProcessImageValidation;
using ITopology = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.ITopology;

namespace Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement
{
    /// <summary>
    /// The FrameApplication.
    /// </summary>
    internal sealed class FrameApplicationSignalAdapter : 
        ISignalAdapter, 
        Contract.IFrameApplication,
        Fdt.Frame.IAuditTrail,
        Fdt.Frame.Ui.IFrameUi,
        Fdt.Frame.IPhysicalTopology,
        Fdt.Frame.ITopology,
        Fdt.Frame.IProcessImageValidation
    {
        private readonly DtmLogger _Logger;
        private readonly Core.SignalExecution.IInteractionController _InteractionController;

        internal FrameApplicationSignalAdapter(DtmLogger logger, Core.SignalExecution.IInteractionController interactionController)
        {
            _Logger = logger;
            _InteractionController = interactionController;
        }

        #region ISignalAdapter
        public Action ThrowIfCalledOnGuiThread { get; set; }

        public Core.SignalExecution.IInteractionControllerSignalConnector IncomingSignalConnector
        {
            get { return _InteractionController.IncomingSignalConnector; }
        }

        public Core.SignalExecution.IInteractionControllerSignalConnector OutgoingSignalConnector
        {
            get { return _InteractionController.OutgoingSignalConnector; }
        }

        public DtmLogger Logger
        {
            get { return _Logger; }
        }
        #endregion

        #region Fdt.Dtm.CommonComponent.Contract.IFrameApplication
        /// <summary>
        /// Provides access to the frame application user interface to the device type manager.
        /// </summary>
        public Fdt.Frame.Ui.IFrameUi FrameUi
        {
            get { return SignalExecutionExtension.Execute<IFrameApplication, Fdt.Frame.Ui.IFrameUi>(IFrameApplication.FrameUi.Get, _Logger, IncomingSignalConnector); }
        }
        /// <summary>
        /// Provides access to topology information of the communication network to the Device Type Manager.
        /// </summary>
        public Fdt.Frame.ITopology Topology
        {
            get { return SignalExecutionExtension.Execute<IFrameApplication, Fdt.Frame.ITopology>(IFrameApplication.Topology.Get, _Logger, IncomingSignalConnector); }
        }
        /// <summary>
        /// Provides access to FdtAuditTrailNotify() of the frame application to the Device Type Manager.
        /// </summary>
        public Fdt.Frame.IAuditTrail AuditTrail
        {
            get { return SignalExecutionExtension.Execute<IFrameApplication, Fdt.Frame.IAuditTrail>(IFrameApplication.AuditTrail.Get, _Logger, IncomingSignalConnector); }
        }
        /// <summary>
        /// Provides access to functions for validating process image information to the Device Type Manager.
        /// </summary>
        public Fdt.Frame.IProcessImageValidation ProcessImageValidation
        {
            get { return SignalExecutionExtension.Execute<IFrameApplication, Fdt.Frame.IProcessImageValidation>(IFrameApplication.ProcessImageValidation.Get, _Logger, IncomingSignalConnector); }
        }
        /// <summary>
        /// Provides access to functions for changing the structure of the communication network to the Device Type Manager.
        /// </summary>
        public Fdt.Frame.IPhysicalTopology PhysicalTopology
        {
            get { return SignalExecutionExtension.Execute<IFrameApplication, Fdt.Frame.IPhysicalTopology>(IFrameApplication.PhysicalTopology.Get, _Logger, IncomingSignalConnector); }
        }
        #endregion

        #region Fdt.Frame.IAuditTrail
        /// <summary>
        /// The Device Type Manager calls the method AuditTrailNotify to notify the frame application of updated values or other
        /// changes in the Device Type Manager.
        /// </summary>
        public void Notify(FdtList<AuditTrailNotification> auditTrailNotifications, string description, bool isOnlineNotification)
        {
            var parameter = new IAuditTrail.NotifyParameters(auditTrailNotifications, description, isOnlineNotification);

            SignalExecutionExtension.Execute<IAuditTrail, IAuditTrail.NotifyParameters, VoidSignalResult>(IAuditTrail.Notify, parameter, _Logger, IncomingSignalConnector);
        }
        #endregion

        #region Fdt.Frame.Ui.IFrameUi
        /// <summary>
        /// Displays a message box that has a message and returns a result.
        /// </summary>
        public MessageBoxResult ShowMessageBox(string messageBoxText)
        {
            var parameter = new IFrameUi.ShowMessageBox1Parameters(messageBoxText);

            return SignalExecutionExtension.Execute<IFrameUi, IFrameUi.ShowMessageBox1Parameters, MessageBoxResult>(
                IFrameUi.ShowMessageBox1, 
                parameter, 
                ThrowIfCalledOnGuiThread, 
                Logger, 
                IncomingSignalConnector);
        }
        /// <summary>
        /// Displays a message box that has a message, title bar caption, and returns a result.
        /// </summary>
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption)
        {
            var parameter = new IFrameUi.ShowMessageBox2Parameters(messageBoxText, caption);

            return SignalExecutionExtension.Execute<IFrameUi, IFrameUi.ShowMessageBox2Parameters, MessageBoxResult>(
                IFrameUi.ShowMessageBox2,
                parameter,
                ThrowIfCalledOnGuiThread,
                Logger,
                IncomingSignalConnector);
        }
        /// <summary>
        /// Displays a message box that has a message, title bar caption, and button; and that returns a result.
        /// </summary>
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button)
        {
            var parameter = new IFrameUi.ShowMessageBox3Parameters(messageBoxText, caption, button);

            return SignalExecutionExtension.Execute<IFrameUi, IFrameUi.ShowMessageBox3Parameters, MessageBoxResult>(
                IFrameUi.ShowMessageBox3,
                parameter,
                ThrowIfCalledOnGuiThread,
                Logger,
                IncomingSignalConnector);
        }
        /// <summary>
        /// Displays a message box that has a message, title bar caption, button, and icon; and that returns a result.
        /// </summary>
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            var parameter = new IFrameUi.ShowMessageBox4Parameters(messageBoxText, caption, button, icon);

            return SignalExecutionExtension.Execute<IFrameUi, IFrameUi.ShowMessageBox4Parameters, MessageBoxResult>(
                IFrameUi.ShowMessageBox4,
                parameter,
                ThrowIfCalledOnGuiThread,
                Logger,
                IncomingSignalConnector);
        }
        /// <summary>
        /// Displays a message box that has a message, title bar caption, button, and icon, and that accepts a default message
        /// box result and returns a result.
        /// </summary>
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            var parameter = new IFrameUi.ShowMessageBox5Parameters(messageBoxText, caption, button, icon, defaultResult);

            return SignalExecutionExtension.Execute<IFrameUi, IFrameUi.ShowMessageBox5Parameters, MessageBoxResult>(
                IFrameUi.ShowMessageBox5,
                parameter,
                ThrowIfCalledOnGuiThread,
                Logger,
                IncomingSignalConnector);
        }
        /// <summary>
        /// This function provides a way to show the progress. The progress dialog will be removed by closing the stream.
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="cancelCallback">is an optional callback that allows the DTM to cancel the progress dialog.</param>
        /// <remarks>ProgressUI has it's own implementation of IDisposable. It must be called in their own Despose() method.</remarks>
        public IProgressUi ShowProgress(string message, CancelEventHandler cancelCallback)
        {
            var parameter = new IFrameUi.ShowProgressParameters(message, cancelCallback);

            return SignalExecutionExtension.Execute<IFrameUi, IFrameUi.ShowProgressParameters, IProgressUi>(
                IFrameUi.ShowProgress, 
                parameter,
                ThrowIfCalledOnGuiThread,
                Logger, 
                IncomingSignalConnector);
        }
        /// <summary>
        /// The device type manager calls this function to open its own user interface non-modally.
        /// This may be required to perform various tasks. Frame application doesn't come to know what done in this method.    
        /// </summary>
        /// <param name="function">The user interface that should be opened. </param>
        /// <param name="callback">is an optional callback that the frame application calls when the function is finished.
        /// If NULL is used, no <c>callback</c> is called.</param>
        /// <param name="asyncState">A user-provided object that distinguishes this async request from other requests.</param>
        /// <remarks>The Device Type Manager must call the method. When it has returned, the user interface must be ready for user
        /// interaction. (if the user closes the FdtUI the event OnClose() is raised((the stream must be closed by the device type
        /// manager).</remarks>
        public IAsyncResult BeginOpenDtmUi(UiFunction function, AsyncCallback callback, object asyncState)
        {
            var parameter = new IFrameUi.BeginOpenDtmUiParameters(function);

            return SignalExecutionExtension.StartExecution<IFrameUi, IFrameUi.BeginOpenDtmUiParameters, VoidSignalResult>(
                IFrameUi.BeginOpenDtmUi,
                parameter,
                Logger,
                IncomingSignalConnector,
                (ProgressCallback)null,
                callback,
                asyncState);
        }
        /// <summary>
        /// Synchronously waits for the pending asynchronous call to complete.
        /// </summary>
        /// <param name="asyncResult">The reference to the pending asynchronous request to finish</param>
        public void EndOpenDtmUi(IAsyncResult asyncResult)
        {
            SignalExecutionExtension.EndExecution<IFrameUi, IFrameUi.BeginOpenDtmUiParameters, VoidSignalResult>(
                IFrameUi.BeginOpenDtmUi,
                ThrowIfCalledOnGuiThread,
                Logger,
                asyncResult);
        }
        /// <summary>
        /// The Device Type Manager calls this function to close its own user interface which was opened with the Begin-
        /// OpenDtmUi(). This function will asynchronously request the shut down of the user interface.Interaction with the
        /// Device Type Manager is not possible with a user interface which is shutting down. From some arbitrary point in time
        /// between the call of this function and the completion indicated through the return of the EndCloseDtmUi() all resources
        /// created and allocated for the UI are to be released completely.
        /// </summary>
        /// <param name="invokeId"></param>
        public IAsyncResult BeginCloseDtmUi(InvokeId invokeId, AsyncCallback callback, object asyncState)
        {
            var parameter = new IFrameUi.BeginCloseDtmUiParameters(invokeId);

            return SignalExecutionExtension.StartExecution<IFrameUi, IFrameUi.BeginCloseDtmUiParameters, VoidSignalResult>(
                IFrameUi.BeginCloseDtmUi,
                parameter,
                Logger,
                IncomingSignalConnector,
                (ProgressCallback)null,
                callback,
                asyncState);
        }
        /// <summary>
        /// Synchronously waits for the pending asynchronous call to complete.
        /// </summary>
        /// <param name="asyncResult">The reference to the pending asynchronous request to finish</param>
        public void EndCloseDtmUi(IAsyncResult asyncResult)
        {
            SignalExecutionExtension.EndExecution<IFrameUi, IFrameUi.BeginCloseDtmUiParameters, VoidSignalResult>(
                IFrameUi.BeginCloseDtmUi,
                ThrowIfCalledOnGuiThread,
                Logger,
                asyncResult);
        }
        /// <summary>
        /// The device type manager calls this function to open its own user interface modally.
        /// This may be required to perform some configuration task. Frame application processing is blocked until the
        /// user interface has been closed by the Device Type Manager's user.
        /// </summary>
        /// <param name="function">The user interface that should be opened</param>
        /// <param name="callback">is an optional callback that the frame application calls when the function is finished. If the user closes the FdtUI the event OnClose() is raised the Device Type Manager may provide the
        /// "ClosedButton" information, which button was pressed to close the dialog (if the user closes the FdtUI the event
        /// OnClose() is raised((signal released)) the stream must be closed by the device type manager).</param>
        /// <param name="asyncState">A user-provided object that distinguishes this async request from other requests.</param>
        public IAsyncResult BeginOpenDtmUiModal(UiFunction function, AsyncCallback callback, object asyncState)
        {
            var parameter = new IFrameUi.BeginOpenDtmUiModalParameters(function);

            return SignalExecutionExtension.StartExecution<IFrameUi, IFrameUi.BeginOpenDtmUiModalParameters, FunctionResult>(
                IFrameUi.BeginOpenDtmUiModal,
                parameter,
                Logger,
                IncomingSignalConnector,
                (ProgressCallback)null,
                callback,
                asyncState);
        }
        /// <summary>
        /// Synchronously waits for the pending asynchronous call to complete.
        /// </summary>
        /// <param name="asyncResult">The reference to the pending asynchronous request to finish</param>
        /// <returns>The optional function result.</returns>
        public FunctionResult EndOpenDtmUiModal(IAsyncResult asyncResult)
        {
            return SignalExecutionExtension.EndExecution<IFrameUi, IFrameUi.BeginOpenDtmUiModalParameters, FunctionResult>(
                IFrameUi.BeginOpenDtmUiModal,
                ThrowIfCalledOnGuiThread,
                Logger,
                asyncResult);
        }
        #endregion

        #region Fdt.Frame.IPhysicalTopology
        /// <summary>
        /// The Device Type Manager may add a connection element by calling this method.
        /// Should the process activity of adding the new connection be aborted. This could be started Before or after calling this
        /// method. Device Type Manager should not save the project file after calling this method.
        /// <remarks>Only available to CommManager</remarks>
        /// </summary>
        /// <param name="newConnection">The new connection element to add.</param>
        /// <param name="callback">is an optional callback that the frame application calls when the function is finished</param>
        /// <param name="asyncState">A user-provided object that distinguishes this async request from other requests.</param>
        public IAsyncResult BeginAddConnection(Connection newConnection, AsyncCallback callback, object asyncState)
        {
            var parameter = new IPhysicalTopology.BeginAddConnectionParameters(newConnection);

            return SignalExecutionExtension.StartExecution<IPhysicalTopology, IPhysicalTopology.BeginAddConnectionParameters, VoidSignalResult>(
                IPhysicalTopology.BeginAddConnection,
                parameter,
                Logger,
                IncomingSignalConnector,
                (ProgressCallback)null,
                callback,
                asyncState);
        }
        /// <summary>
        /// Synchronously waits for the pending asynchronous call to complete.
        /// </summary>
        /// <param name="asyncResult">The reference to the pending asynchronous request to finish</param>
        public void EndAddConnection(IAsyncResult asyncResult)
        {
            SignalExecutionExtension.EndExecution<IPhysicalTopology, IPhysicalTopology.BeginAddConnectionParameters, VoidSignalResult>(
                IPhysicalTopology.BeginAddConnection,
                Logger,
                asyncResult);
        }
        /// <summary>
        /// The Device Type Manager may move the end of a connection element from its current connection point to a different
        /// connection point, via calling this method.
        /// This could be required for instance, when the DTM is running in an online mode and scan results show, that there is
        /// actually a different physical connection between the HostDTM and the DTM the the end of the connection (workstation
        /// and DTMs were plugedin somewhere else).
        /// Device Type Manager should not save the project file after calling this method.
        /// Should the process activity of moving the end of the connection be aborted. This could be started Before or after
        /// calling this method..
        /// <remarks>Only available to CommManager</remarks>
        /// </summary>
        /// <param name="oldConnection">The connection in its original form.</param>
        /// <param name="newConnection">The connection including the modified connection end.</param>
        /// <param name="callback">is an optional callback that the frame application calls when the function is finished</param>
        /// <param name="asyncState">A user-provided object that distinguishes this async request from other requests.</param>
        public IAsyncResult BeginMoveConnection(Connection oldConnection, Connection newConnection, AsyncCallback callback, object asyncState)
        {
            var parameter = new IPhysicalTopology.BeginMoveConnectionParameters(oldConnection, newConnection);

            return SignalExecutionExtension.StartExecution<IPhysicalTopology, IPhysicalTopology.BeginMoveConnectionParameters, VoidSignalResult>(
                IPhysicalTopology.BeginMoveConnection,
                parameter,
                Logger,
                IncomingSignalConnector,
                (ProgressCallback)null,
                callback,
                asyncState);
        }
        /// <summary>
        /// Synchronously waits for the pending asynchronous call to complete.
        /// </summary>
        /// <param name="asyncResult">The reference to the pending asynchronous request to finish</param>
        public void EndMoveConnection(IAsyncResult asyncResult)
        {
            SignalExecutionExtension.EndExecution<IPhysicalTopology, IPhysicalTopology.BeginMoveConnectionParameters, VoidSignalResult>(
                IPhysicalTopology.BeginMoveConnection,
                Logger,
                asyncResult);
        }
        /// <summary>
        /// The Device Type Manager may remove connection element from the topology by calling this method.
        /// Device Type Manager should not save the project file after calling this method. Should the process activity of removing
        /// the connection be aborted. This could be started Before or after calling this method.
        /// <remarks>Only available to CommManager</remarks>
        /// </summary>
        /// <param name="oldConnection">The connection element to remove.</param>
        /// <param name="callback">is an optional callback that the frame application calls when the function is finished</param>
        /// <param name="asyncState">A user-provided object that distinguishes this async request from other requests.</param>
        public IAsyncResult BeginRemoveConnection(Connection oldConnection, AsyncCallback callback, object asyncState)
        {
            var parameter = new IPhysicalTopology.BeginRemoveConnectionParameters(oldConnection);

            return SignalExecutionExtension.StartExecution<IPhysicalTopology, IPhysicalTopology.BeginRemoveConnectionParameters, VoidSignalResult>(
                IPhysicalTopology.BeginRemoveConnection,
                parameter,
                Logger,
                IncomingSignalConnector,
                (ProgressCallback)null,
                callback,
                asyncState);
        }
        /// <summary>
        /// Synchronously waits for the pending asynchronous call to complete.
        /// </summary>
        /// <param name="asyncResult">The reference to the pending asynchronous request to finish</param>
        public void EndRemoveConnection(IAsyncResult asyncResult)
        {
            SignalExecutionExtension.EndExecution<IPhysicalTopology, IPhysicalTopology.BeginRemoveConnectionParameters, VoidSignalResult>(
                IPhysicalTopology.BeginRemoveConnection,
                Logger,
                asyncResult);
        }
        /// <summary>
        /// The Device Type Manager may get all directly connected connections from a specific topology node.
        /// </summary>
        /// <param name="device">Topology node for which the connections should be determined. In most cases this will be the device
        /// itself. In case of TELRALOR being a subordinate network of a TELRALOR modem two HIP tags will be provided, one for the HIP provider and
        /// one for the TELRALOR modem. But the TELRALOR provider will provide the information about its connection to the device.</param>
        /// <param name="callback">is an optional callback that the frame application calls when the function is finished.</param>
        /// <param name="asyncState">A user-provided object that distinguishes this async request from other requests.</param>
        public IAsyncResult BeginGetConnections(TopologyNode device, AsyncCallback callback, object asyncState)
        {
            var parameter = new IPhysicalTopology.BeginGetConnectionsParameters(device);

            return SignalExecutionExtension.StartExecution<IPhysicalTopology, IPhysicalTopology.BeginGetConnectionsParameters, FdtList<Connection>>(
                IPhysicalTopology.BeginGetConnections,
                parameter,
                Logger,
                IncomingSignalConnector,
                (ProgressCallback)null,
                callback,
                asyncState);
        }
        /// <summary>
        /// Synchronously waits for the pending asynchronous call to complete.
        /// </summary>
        /// <param name="asyncResult">The reference to the pending asynchronous request to finish</param>
        public FdtList<Connection> EndGetConnections(IAsyncResult asyncResult)
        {
            return SignalExecutionExtension.EndExecution<IPhysicalTopology, IPhysicalTopology.BeginGetConnectionsParameters, FdtList<Connection>>(
                IPhysicalTopology.BeginGetConnections,
                Logger,
                asyncResult);
        }
        #endregion

        #region Fdt.Frame.ITopology
        /// <summary>
        /// Gets nodes of the parent topology (the Communication DTMs of the superior communication layers) by calling this
        /// method.
        /// </summary>
        /// <returns>Returns all information necessary for the Device Type Manager to access the parents of the Protocol DTM. </returns>
        /// <remarks>Called by Protocol DTM</remarks>
        public ParentTopologyNodes GetParentNodes()
        {
            return SignalExecutionExtension.Execute<ITopology, ParentTopologyNodes>(ITopology.GetParentNodes, Logger, IncomingSignalConnector);
        }
        /// <summary>
        /// The Device Type Manager may get the installed DTMs from the frame application by calling this method.
        /// </summary>
        /// <param name="channelReference">The instance necessary to reference a specific channel. This is the reference which may be provided
        /// to a function call on a Device DTM</param>
        /// <returns>Returns all information necessary to get the sub-topology (lower communication layers and equipment) of a
        /// Communication DTM or to address a Device DTM</returns>
        public ChildTopologyNodes GetChildNodes(ChannelReference channelReference)
        {
            var parameter = new ITopology.GetChildNodesParameters(channelReference);

            return SignalExecutionExtension.Execute<ITopology, ITopology.GetChildNodesParameters, ChildTopologyNodes>(
                ITopology.GetChildNodes,
                parameter,
                Logger,
                IncomingSignalConnector);
        }
        /// <summary>
        /// The Device Type Manager may get the installed DTMs from the frame application by calling this method.
        /// </summary>
        /// <param name="siblingFilter">Provides a filter for the process.</param>
        /// <returns>Returns all information necessary to get the neighbouring topology i.e. other equipment beneath the same
        /// Communication DTM or other Communication Server DTMs which are not child nodes from the topology</returns>
        public SiblingTopologyNodes GetSiblingNodes(SiblingFilter siblingFilter)
        {
            var parameter = new ITopology.GetSiblingNodesParameters(siblingFilter);

            return SignalExecutionExtension.Execute<ITopology, ITopology.GetSiblingNodesParameters, SiblingTopologyNodes>(
                ITopology.GetSiblingNodes,
                parameter,
                Logger,
                IncomingSignalConnector);
        }
        /// <summary>
        /// This function provides a list of all available services e.g. DTM of an enterprise service if necessary.
        /// </summary>
        /// <returns>The list of available DTM types</returns>
        public FdtList<DtmInfo> GetDtmInfoList()
        {
            return SignalExecutionExtension.Execute<ITopology, FdtList<DtmInfo>>(ITopology.GetDtmInfoList, Logger, IncomingSignalConnector);
        }
        /// <summary>
        /// Provides the necessary database ident-number for a specific device. 
        /// </summary>
        /// <param name="typeId">TypeId of the device to be identified.</param>
        /// <param name="busCategory">The <BusCategory> object must be set.</param>
        /// <returns>Returns a collection of identification properties for a specific physical device. Currently, there is no unique
        /// meaning for the "MacAddress" field.</returns>
        public FdtList<DeviceIdentInfo> GetDeviceIdentInfo(Guid typeId, BusCategory busCategory)
        {
            var parameter = new ITopology.GetDeviceIdentInfoParameters(typeId, busCategory);

            return SignalExecutionExtension.Execute<ITopology, ITopology.GetDeviceIdentInfoParameters, FdtList<DeviceIdentInfo>>(
                ITopology.GetDeviceIdentInfo,
                parameter,
                Logger,
                IncomingSignalConnector);
        }
        /// <summary>
        /// The Device Type Manager may add an instance of a newly created DTM to the topology and to the project by calling
        /// this method.
        /// This allows manual creation of DTM instances as well as manual/automatic scanning in online mode (if the mode is
        /// supported by the FDT frame application).
        /// </summary>
        /// <param name="dtmTypeInfo">All necessary information of the DTM to be added to the Device Type Manager (it must be created there)</param>
        /// <param name="destinationChannel">When a Communication DTM instance is added as child: all information necessary to
        /// reference a specific channel to which the child should be added. Null if a DTM of another category is
        /// added as child</param>
        /// <param name="dtmSystemTagOfNewPredecessor">The node is added as successor to this specific DTMs node. If that DTMs
        /// ChannelReference has been provided, the node will be added below this channel. If the value Guid.Empty is provided, the
        /// node will be added as first child under the channel. If the ChannelReference is null and an element is referenced
        /// (meaning its not a root element), the new instance will be added directly as successor to the referenced element.</param>
        /// <param name="callback">is an optional callback that the frame application calls when the function is finished</param>
        /// <param name="asyncState">A user-provided object that distinguishes this async request from other requests.</param>
        public IAsyncResult BeginAddChild(TypeInfo dtmTypeInfo, ChannelReference destinationChannel, Guid dtmSystemTagOfNewPredecessor, AsyncCallback callback, object asyncState)
        {
            var parameter = new ITopology.BeginAddChildParameters(dtmTypeInfo, destinationChannel, dtmSystemTagOfNewPredecessor);

            return SignalExecutionExtension.StartExecution<ITopology, ITopology.BeginAddChildParameters, Guid>(
                ITopology.BeginAddChild,
                parameter,
                Logger,
                IncomingSignalConnector,
                (ProgressCallback)null,
                callback,
                asyncState);
        }
        /// <summary>
        /// Synchronously waits for the pending asynchronous call to complete.
        /// </summary>
        /// <param name="asyncResult">The reference to the pending asynchronous request to finish</param>
        /// <returns>The unique identifier for that the DTM instance inside the frame application(GUID).</returns>
        public Guid EndAddChild(IAsyncResult asyncResult)
        {
            return SignalExecutionExtension.EndExecution<ITopology, ITopology.BeginAddChildParameters, Guid>(
                ITopology.BeginAddChild,
                Logger,
                asyncResult);
        }
        /// <summary>
        /// The Device Type Manager may reposition the child of a Communication DTM (the whole subtree of a Communication DTM)
        /// within the same channel (the subnetwork/subordinate layer) of a Communication DTM or it may move a device directly
        /// beneath a Communication DTM by calling this method.
        /// </summary>
        /// <param name="dtmSystemTagOfChildtoReposition">the DTM instance which must be moved.</param>
        /// <param name="dtmSystemTagOfNewPredecessor">nstance to which the Child should become successor. Predecessor is similar, like the
        /// successor, but within the SAME channel. The provided new predecessor may be the ParentDTM or a ChildDTM of the
        /// ParentDTM.</param>
        /// <param name="callback">is an optional callback that the frame application calls when the function is finished</param>
        /// <param name="asyncState">A user-provided object that distinguishes this async request from other requests.</param>
        public IAsyncResult BeginRepositionChild(Guid dtmSystemTagOfChildtoReposition, Guid dtmSystemTagOfNewPredecessor, AsyncCallback callback, object asyncState)
        {
            var parameter = new ITopology.BeginRepositionChildParameters(dtmSystemTagOfChildtoReposition, dtmSystemTagOfNewPredecessor);

            return SignalExecutionExtension.StartExecution<ITopology, ITopology.BeginRepositionChildParameters, VoidSignalResult>(
                ITopology.BeginRepositionChild,
                parameter,
                Logger,
                IncomingSignalConnector,
                (ProgressCallback)null,
                callback,
                asyncState);
        }
        /// <summary>
        /// Synchronously waits for the pending asynchronous call to complete.
        /// </summary>
        /// <param name="asyncResult">The reference to the pending asynchronous request to finish</param>
        public void EndRepositionChild(IAsyncResult asyncResult)
        {
            SignalExecutionExtension.EndExecution<ITopology, ITopology.BeginRepositionChildParameters, VoidSignalResult>(
                ITopology.BeginRepositionChild,
                Logger,
                asyncResult);
        }
        /// <summary>
        /// The Device Type Manager may instruct the frame application to remove a child (a device DTM) from a communication DTM.
        /// This may be required in online mode when a physical device does not respond or has been removed from the
        /// network in has been replaced by a new device (replace off device DTM by device DTM).
        /// </summary>
        /// <param name="dtmSystemTag">The DTM instance which - it {the parent} has been changed </param>
        /// <param name="sourceChannel">The DTM instance where some childs are added, moved, removed etc.</param>
        /// <param name="callback">is an optional callback that the frame application calls when the function is finished</param>
        /// <param name="asyncState">A user-provided object that distinguishes this async request from other requests.</param>
        public IAsyncResult BeginRemoveChild(Guid dtmSystemTag, ChannelReference sourceChannel, AsyncCallback callback, object asyncState)
        {
            var parameter = new ITopology.BeginRemoveChildParameters(dtmSystemTag, sourceChannel);

            return SignalExecutionExtension.StartExecution<ITopology, ITopology.BeginRemoveChildParameters, VoidSignalResult>(
                ITopology.BeginRemoveChild,
                parameter,
                Logger,
                IncomingSignalConnector,
                (ProgressCallback)null,
                callback,
                asyncState);
        }
        /// <summary>
        /// Synchronously waits for the pending asynchronous call to complete.
        /// </summary>
        /// <param name="asyncResult">The reference to the pending asynchronous request to finish</param>
        public void EndRemoveChild(IAsyncResult asyncResult)
        {
            SignalExecutionExtension.EndExecution<ITopology, ITopology.BeginRemoveChildParameters, VoidSignalResult>(
                ITopology.BeginRemoveChild,
                Logger,
                asyncResult);
        }
        /// <summary>
        /// The Device Type Manager may move a child (a device DTM instance) from a communication DTM instance with its
        /// subtree (i.e. Device DTM including all subordinated Device DTMs and/or Communication DTMs including its subtree to
        /// another one within the topology by calling this method.
        /// This may be required in online mode when a device is moved from one network to another in the real, physical world.
        /// </summary>
        /// <param name="dtmSystemTag">The DTM instance (in the SourceChannel) whose <b>ParentDtm</b> has been changed</param>
        /// <param name="sourceChannel">The source is the <B>parent</B> where the childs of the <b>source</b>.<br />Child was connected to</param>
        /// <param name="destinationChannel">All information necessary to reference a specific channel (a DTM is connected on this
        /// channel) to which the child should be added </param>
        /// <param name="dtmSystemTagOfNewPredecessor">is added as <b>successor</b> to this specific DTMs (predecessor) node. If that predecessor
        /// DTMs ChannelReference has been provided, the node will be added below this channel. If the value Guid.Empty is
        /// provided, the node will be added as first child under the destination channel.</param>
        /// <param name="callback">is an optional callback that the frame application calls when the function is finished</param>
        /// <param name="asyncState">A user-provided object that distinguishes this async request from other requests.</param>
        public IAsyncResult BeginMoveChild(Guid dtmSystemTag, ChannelReference sourceChannel, ChannelReference destinationChannel, 
            Guid dtmSystemTagOfNewPredecessor, AsyncCallback callback, object asyncState)
        {
            var parameter = new ITopology.BeginMoveChildParameters(dtmSystemTag, sourceChannel, destinationChannel, dtmSystemTagOfNewPredecessor);

            return SignalExecutionExtension.StartExecution<ITopology, ITopology.BeginMoveChildParameters, VoidSignalResult>(
                ITopology.BeginMoveChild,
                parameter,
                Logger,
                IncomingSignalConnector,
                (ProgressCallback)null,
                callback,
                asyncState);
        }
        /// <summary>
        /// Synchronously waits for the pending asynchronous call to complete.
        /// </summary>
        /// <param name="asyncResult">The reference to the pending asynchronous request to finish</param>
        public void EndMoveChild(IAsyncResult asyncResult)
        {
            SignalExecutionExtension.EndExecution<ITopology, ITopology.BeginMoveChildParameters, VoidSignalResult>(
                ITopology.BeginMoveChild,
                Logger,
                asyncResult);
        }
        /// <summary>
        /// The Device Type Manager calls this function to get the correct interface to a specific DTM instance within the
        /// Frame Application.
        /// The device type manager is free to get the DTM and to handover it to the Device Type Manager. Device Type Manager
        /// should not release the DTM. Releasing the DTM will be part of Unregistering the DTM.
        /// <example>
        /// DeviceDtm deviceDtm = (DeviceDtm)bus.GetDeviceDtm() ;
        /// <br/><br/>
        ///   if (deviceDtm != null)
        /// <br/>
        ///   {
        /// <br/>
        ///      deviceDtm.Navigation.DtmParentNavigation = this ;
        /// <br/>
        ///  }
        /// </example>
        /// </summary>
        /// <param name="dtmSystemTag">The unique identifier for that DTM inside the frame application.</param>
        /// <param name="callback">Is an optional callback that the frame application calls when the function is finished</param>
        /// <param name="asyncState">A user-provided object that distinguishes this async request from other requests.</param>
        /// <returns>Returns reference to DTM</returns>
        public IAsyncResult BeginGetDtm(Guid dtmSystemTag, AsyncCallback callback, object asyncState)
        {
            var parameter = new ITopology.BeginGetDtmParameters(dtmSystemTag);

            return SignalExecutionExtension.StartExecution<ITopology, ITopology.BeginGetDtmParameters, IDtmProxy>(
                ITopology.BeginGetDtm,
                parameter,
                Logger,
                IncomingSignalConnector,
                (ProgressCallback)null,
                callback,
                asyncState);
        }
        /// <summary>
        /// Synchronously waits for the pending asynchronous call to complete.
        /// </summary>
        /// <param name="asyncResult">The reference to the pending asynchronous request to finish</param>
        /// <returns>Returns reference to DTM</returns>
        public IDtmProxy EndGetDtm(IAsyncResult asyncResult)
        {
            return SignalExecutionExtension.EndExecution<ITopology, ITopology.BeginGetDtmParameters, IDtmProxy>(
                ITopology.BeginGetDtm,
                Logger,
                asyncResult);
        }
        /// <summary>
        /// The Device Type Manager may get all the types of DTM instances currently supported (the object types with which a
        /// device can be instantiated), e.g. all device DTMs for the communication DTMs master module.
        /// </summary>
        /// <param name="dtmInfo">The predecessor DTM of the elements to collect must be provided. This may be used for filtering, in most
        /// cases it will be the communication DTM which has been selected.</param>
        /// <param name="progress">the optional callback that the Device DTM calls to report progress. </param>
        /// <param name="callback">is an optional callback that the frame application calls when the function is finished</param>
        /// <param name="asyncState">A user-provided object that distinguishes this async request from other requests.</param>
        public IAsyncResult BeginGetSupportedTypes(DtmInfo dtmInfo, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            var parameter = new ITopology.BeginGetSupportedTypesParameters(dtmInfo);
            
            return SignalExecutionExtension.StartExecution<ITopology, ITopology.BeginGetSupportedTypesParameters, FdtList<TypeInfo>>(
                ITopology.BeginGetSupportedTypes,
                parameter,
                Logger,
                IncomingSignalConnector,
                progress,
                callback,
                asyncState);
        }
        /// <summary>
        /// Synchronously waits for the pending asynchronous call to complete.
        /// </summary>
        /// <param name="asyncResult">The reference to the pending asynchronous request to finish</param>
        /// <returns>List of information about an existing DTM type</returns>
        public FdtList<TypeInfo> EndGetSupportedTypes(IAsyncResult asyncResult)
        {
            return SignalExecutionExtension.EndExecution<ITopology, ITopology.BeginGetSupportedTypesParameters, FdtList<TypeInfo>>(
                ITopology.BeginGetSupportedTypes,
                Logger,
                asyncResult);
        }
        #endregion

        #region Fdt.Frame.IProcessImageValidation
        /// <summary>
        /// The Device Type Manager may instruct the frame application to check the newly entered/changed process image
        /// definition. Type checking of all input and output signal mappings will be done. It checks parameters for existence, bit
        /// length and bit number. The appropriate parameters and attributes (usually defined within SubUnitDescription and also
        /// some other PlugInDescription attributes) are initiated.
        /// </summary>
        /// <param name="processImageInfo">The process data structure that should be validated</param>
        /// <param name="progress">Is an optional callback that the frame application calls when the function is finished. This parameter
        /// may be null</param>
        /// <param name="callback">is an optional callback that the frame application calls when the function is finished</param>
        /// <param name="asyncState">A user-provided object that distinguishes this async request from other requests.</param>
        public IAsyncResult BeginValidateProcessImage(ProcessImageInfo processImageInfo, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            var parameter = new IProcessImageValidation.BeginValidateProcessImageParameters(processImageInfo);

            return SignalExecutionExtension.StartExecution<IProcessImageValidation, IProcessImageValidation.BeginValidateProcessImageParameters, bool>(
                IProcessImageValidation.BeginValidateProcessImage,
                parameter,
                Logger,
                IncomingSignalConnector,
                progress,
                callback,
                asyncState);
        }
        /// <summary>
        /// This function allows to cancel the validation (see BeginValidateProcessImage)
        /// </summary>
        /// <param name="asyncResult">the result</param>
        public void CancelValidateProcessImage(IAsyncResult asyncResult)
        {
            SignalExecutionExtension.Execute<IProcessImageValidation, VoidSignalResult>(
                IProcessImageValidation.CancelValidateProcessImage, 
                asyncResult, 
                Logger, 
                IncomingSignalConnector);
        }
        /// <summary>
        /// Synchronously waits for the pending asynchronous call to complete.
        /// </summary>
        /// <param name="asyncResult">The reference to the pending asynchronous request to finish</param>
        /// <returns>True if the validation was successful; false if the validation was unsuccessful</returns>
        public bool EndValidateProcessImage(IAsyncResult asyncResult)
        {
            return SignalExecutionExtension.EndExecution<IProcessImageValidation, IProcessImageValidation.BeginValidateProcessImageParameters, bool>(
                IProcessImageValidation.BeginValidateProcessImage,
                Logger,
                asyncResult);
        }
        #endregion
    }
}
