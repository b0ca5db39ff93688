/*
 * Bridges device-data, messaging, hardware-scan and instance-data calls between the DTM code
 * component and the frame's DTM proxy. Calls from the code component arrive as custom-code
 * signals. Each Begin handler unpacks the proxy and its arguments, then asks _SignalProcessor to
 * start a nested outgoing FDT signal; that signal's completion delegate calls the matching End
 * method and stores the result on the original signal. Each Cancel handler passes the cancelling
 * signal to _SignalProcessor.CancelNestedOperation, and the async result handed back goes to the
 * proxy's Cancel method. The two event handlers work in the other direction: FDT signals raised on
 * the proxy side are validated and then re-raised toward the code component through the
 * interaction controller's incoming connector.
 */
using System;
using System.Windows;
using System.Linq;

using Fdt.Datatypes;
using Fdt.Datatypes.Drawing;
using Fdt.Datatypes.Infrastructure.DtmOperations;
using Fdt.Datatypes.Frame.DtmProxy;
using Fdt.Datatypes.Primitives;
using Fdt.Exceptions;
using Fdt.Datatypes.Frame.Managers;
using Fdt.Frame;
using Fdt.Interfaces;
using Fdt.Managers;
using Fdt.Dtm.DataAccess;
using Fdt.Contexts;

using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Datatypes.Infrastructure;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy;
using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame.DtmProxy;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Core.Managers.TopologyManagement;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;

using CustomCodeDtmProxy = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy;
using FdtSignalDtmProxy = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame.DtmProxy;

namespace Fdt.Dtm.CommonComponent.Core.Managers
{
    #region Brief Description

    /// <summary>
    /// Topology manager, acts as a central interface for topology 
    /// management
    /// </summary>
    #endregion
    internal sealed partial class TopologyManager : ISignalConnector
    {
        #region DtmProxy Calls

        /// <summary>
        /// Processes <see cref="Fdt.Dtm.CommonComponent.Core.Signals.ICustomCodeSignal"/> coming from the DTM code component
        /// </summary>
        /// <param name="processingSignal">Incoming signal</param>
        private void ProcessDtmProxyDeviceDataBeginReadCall(ISignal processingSignal)
        {
            // Cast gives the typed BeginRead signal, whose Parameters carry the original DTM proxy
            // and the read requests; the same signal is passed below as the parent of the nested
            // call.
            var signal = CustomCodeDtmProxy.IDeviceData.BeginRead.Cast(processingSignal);

            // Proxy and requests are captured in locals so the three delegates below close over
            // them; the begin and completion delegates reach the same proxy, so EndRead is called
            // on the object whose BeginRead produced the async result.
            var dtmProxy = signal.Parameters.OriginalDtmProxy;
            var readRequests = signal.Parameters.ReadRequests;

            // The nested signal is typed by the FDT device-data interface with an
            // FdtList<ResponseInfo> result. Arguments in order: the outgoing signal definition,
            // the parent custom-code signal, the logger, the execution engine, an init delegate
            // that throws FdtOperationFailedException on a null request list, a begin delegate
            // that passes the processor's progress and async callbacks and a null state to
            // BeginRead, and a completion delegate.
            _SignalProcessor.StartNestedAsyncSignal<FdtSignalDtmProxy.IDeviceData, FdtList<ResponseInfo>>(
                FdtSignalDtmProxy.IDeviceData.BeginRead,
                signal, _Logger,
                _LifetimeManager.ExecutionEngine,
                () => { if (readRequests == null) { throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The readRequests parameter is null."); } },
                ((progressCallback, asyncCallback) => dtmProxy.DeviceData.BeginRead(readRequests, progressCallback, asyncCallback, null)),
                (asyncResult) =>
                {
                    // CheckParameters runs on the async result before it is handed to EndRead.
                    CheckParameters(asyncResult);

                    // The incoming signal gets its result only here in the completion delegate,
                    // not when BeginRead returns, so the code component sees the response list
                    // once the proxy has finished the read.
                    var readResult = dtmProxy.DeviceData.EndRead(asyncResult);
                    signal.SetExecutionResult(readResult);
                });
        }

        /// <summary>
        /// Processes <see cref="Fdt.Dtm.CommonComponent.Core.Signals.ICustomCodeSignal"/> coming from the DTM code component
        /// </summary>
        /// <param name="processingSignal">Incoming signal</param>
        private void ProcessDtmProxyDeviceDataCancelReadCall(ISignal processingSignal)
        {
            // CancelRead carries no read arguments, only the original proxy and the signal being
            // cancelled.
            var signal = CustomCodeDtmProxy.IDeviceData.CancelRead.Cast(processingSignal);

            var dtmProxy = signal.Parameters.OriginalDtmProxy;

            // The processor is given the signal to cancel and a delegate taking an async result;
            // whatever async result the processor supplies is passed unchanged to the proxy's
            // CancelRead.
            _SignalProcessor.CancelNestedOperation(
                signal.Parameters.CancellingSignal,
                (asyncResult) =>
                {
                    // The proxy call is wrapped in the outgoing CancelRead FDT signal and sent
                    // through the execution engine's outgoing connector with the caller's device
                    // role container.
                    FdtSignalDtmProxy.IDeviceData.CancelRead.Execute(() => dtmProxy.DeviceData.CancelRead(asyncResult), _Logger,
                        signalConnector: _LifetimeManager.ExecutionEngine.OutgoingSignalConnector,
                        roleContainer: signal.DeviceRoleContainer);
                }
            );

            // The cancel signal is completed with a void result as soon as CancelNestedOperation
            // returns, without waiting for any outcome of the read.
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Processes <see cref="Fdt.Dtm.CommonComponent.Core.Signals.ICustomCodeSignal"/> coming from the DTM code component
        /// </summary>
        /// <param name="processingSignal">Incoming signal</param>
        private void ProcessDtmProxyDeviceDataBeginWriteCall(ISignal processingSignal)
        {
            // Write path: same shape as the read path, with WriteRequests taking the place of
            // ReadRequests.
            var signal = CustomCodeDtmProxy.IDeviceData.BeginWrite.Cast(processingSignal);

            var dtmProxy = signal.Parameters.OriginalDtmProxy;
            var writeRequests = signal.Parameters.WriteRequests;

            // Same nested pattern and FdtList<ResponseInfo> result type as BeginRead; a null write
            // request list is rejected in the init delegate, and BeginWrite/EndWrite replace the
            // read methods.
            _SignalProcessor.StartNestedAsyncSignal<FdtSignalDtmProxy.IDeviceData, FdtList<ResponseInfo>>(
                FdtSignalDtmProxy.IDeviceData.BeginWrite,
                signal, _Logger,
                _LifetimeManager.ExecutionEngine,
                () => { if (writeRequests == null) {  throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The writeRequests parameter is null."); } },
                ((progressCallback, asyncCallback) => dtmProxy.DeviceData.BeginWrite(writeRequests, progressCallback, asyncCallback, null)),
                (asyncResult) =>
                {
                    // As in the read path, the async result is checked first, and the EndWrite
                    // response list then becomes the incoming signal's result.
                    CheckParameters(asyncResult);

                    var writeResult = dtmProxy.DeviceData.EndWrite(asyncResult);
                    signal.SetExecutionResult(writeResult);
                });
        }

        /// <summary>
        /// Processes <see cref="Fdt.Dtm.CommonComponent.Core.Signals.ICustomCodeSignal"/> coming from the DTM code component
        /// </summary>
        /// <param name="processingSignal">Incoming signal</param>
        private void ProcessDtmProxyDeviceDataCancelWriteCall(ISignal processingSignal)
        {
            // Typed CancelWrite signal, holding the original proxy and the signal to cancel.
            var signal = CustomCodeDtmProxy.IDeviceData.CancelWrite.Cast(processingSignal);

            var dtmProxy = signal.Parameters.OriginalDtmProxy;

            // Mirrors the CancelRead handler: the async result handed to the delegate goes to the
            // proxy's CancelWrite, inside the outgoing CancelWrite signal.
            _SignalProcessor.CancelNestedOperation(
                signal.Parameters.CancellingSignal,
                (asyncResult) =>
                {
                    FdtSignalDtmProxy.IDeviceData.CancelWrite.Execute(() => dtmProxy.DeviceData.CancelWrite(asyncResult), _Logger,
                        signalConnector: _LifetimeManager.ExecutionEngine.OutgoingSignalConnector,
                        roleContainer: signal.DeviceRoleContainer);
                }
            );

            // Void result set right after the cancel request, as for CancelRead.
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Processes <see cref="Fdt.Dtm.CommonComponent.Core.Signals.ICustomCodeSignal"/> coming from the DTM code component
        /// </summary>
        /// <param name="processingSignal">Incoming signal</param>
        private void ProcessDtmProxyDeviceDataGetModifiedInDeviceCall(ISignal processingSignal)
        {
            // Synchronous getter: no nested async signal is started, and the value is returned
            // within this call.
            var signal = CustomCodeDtmProxy.IDeviceData.GetModifiedInDevice.Cast(processingSignal);

            // Here Parameters is the DTM proxy itself, not a parameter object with
            // OriginalDtmProxy as in the other device-data handlers.
            var dtmProxy = signal.Parameters;
            // The ModifiedInDevice property is read inside the outgoing Get signal's Execute, and
            // the value returned by Execute is what the code component receives.
            var result = FdtSignalDtmProxy.IDeviceData.ModifiedInDevice.Get.Execute
                (() => dtmProxy.DeviceData.ModifiedInDevice, _Logger,
                    signalConnector: _LifetimeManager.ExecutionEngine.OutgoingSignalConnector,
                    roleContainer: signal.DeviceRoleContainer);
            signal.SetExecutionResult(result);
        }

        /// <summary>
        /// Processes the data info changed event coming from the DTM proxy
        /// </summary>
        /// <param name="processingSignal">Incoming signal</param>
        private void ProcessDtmProxyDeviceDataDataInfoChangedEventCall(ISignal processingSignal)
        {
            // The incoming signal here is an FDT signal raised from the proxy side; its parameters
            // name the adapter that raises the event toward the code component.
            var signal = FdtSignalDtmProxy.IDeviceData.DataInfoChanged.Cast(processingSignal);

            var deviceDataSignalAdapter = signal.Parameters.DeviceDataSignalAdapter;

            var dtmSystemTag = signal.Parameters.DtmSystemTag;
            var changedAccessibleData = signal.Parameters.ChangedAccessibleData;
            // Both checks run before anything is forwarded, so a Guid.Empty tag or a null change
            // list ends in FdtOperationFailedException and the adapter raises no event.
            if (dtmSystemTag == Guid.Empty)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The dtmSystemTag parameter is empty.");
            }
            if (changedAccessibleData == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The changedAccessibleData parameter is null.");
            }

            // The event is re-raised as a custom-code signal through the interaction controller's
            // incoming connector, not through the execution engine's outgoing connector that the
            // calls to the proxy use.
            CustomCodeDtmProxy.IDeviceData.DataInfoChanged.Execute(
                () => deviceDataSignalAdapter.RaiseDataInfoChangedEvent(dtmSystemTag, changedAccessibleData), _Logger,
                signalConnector: _InteractionController.IncomingSignalConnector,
                roleContainer: signal.DeviceRoleContainer);

            // The FDT signal is completed with a void result only after the adapter call has
            // returned.
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Processes the modified in device changed event coming from the DTM proxy
        /// </summary>
        /// <param name="processingSignal">Incoming signal</param>
        private void ProcessDtmProxyDeviceDataModifiedInDeviceChangedEventCall(ISignal processingSignal)
        {
            // Typed ModifiedInDeviceChanged signal carrying the adapter, the system tag and the
            // modifiedOnline value.
            var signal = FdtSignalDtmProxy.IDeviceData.ModifiedInDeviceChanged.Cast(processingSignal);

            var deviceDataSignalAdapter = signal.Parameters.DeviceDataSignalAdapter;
            var dtmSystemTag = signal.Parameters.DtmSystemTag;
            // Only the system tag is validated; modifiedOnline is forwarded as received.
            var modifiedOnline = signal.Parameters.ModifiedOnline;
            if (dtmSystemTag == Guid.Empty)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The dtmSystemTag parameter is empty.");
            }

            // Forwarded the same way as DataInfoChanged, through the interaction controller's
            // incoming connector, with the tag and value passed unchanged to the adapter.
            CustomCodeDtmProxy.IDeviceData.ModifiedInDeviceChanged.Execute(
                () => deviceDataSignalAdapter.RaiseModifiedInDeviceChangedEvent(dtmSystemTag, modifiedOnline), _Logger,
                signalConnector: _InteractionController.IncomingSignalConnector,
                roleContainer: signal.DeviceRoleContainer);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Processes <see cref="Fdt.Dtm.CommonComponent.Core.Signals.ICustomCodeSignal"/> coming from the DTM code component
        /// </summary>
        /// <param name="processingSignal">Incoming signal</param>
        private void ProcessDtmProxyDtmMessagingBeginSendMessagesCall(ISignal processingSignal)
        {
            // Messaging calls read the requests from Parameters.Requests; the nested signal is
            // typed by the messaging interface with an FdtList<DtmResponseMessage> result.
            var signal = CustomCodeDtmProxy.IDtmMessaging.BeginSendMessages.Cast(processingSignal);

            var dtmProxy = signal.Parameters.OriginalDtmProxy;
            var requestMessages = signal.Parameters.Requests;

            // Same nested pattern as BeginRead: a null request list is rejected in the init
            // delegate, and BeginSendMessages receives the processor's callbacks and a null state.
            _SignalProcessor.StartNestedAsyncSignal<FdtSignalDtmProxy.IDtmMessaging, FdtList<DtmResponseMessage>>(
                FdtSignalDtmProxy.IDtmMessaging.BeginSendMessages,
                signal, _Logger,
                _LifetimeManager.ExecutionEngine,
                () => { if (requestMessages == null) { throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The requestMessages parameter is null."); } },
                ((progressCallback, asyncCallback) => dtmProxy.DtmMessaging.BeginSendMessages(requestMessages, progressCallback, asyncCallback, null)),
                (asyncResult) =>
                {
                    // The async result is checked, then EndSendMessages supplies the response
                    // messages set on the incoming signal.
                    CheckParameters(asyncResult);

                    var sendMessagesResult = dtmProxy.DtmMessaging.EndSendMessages(asyncResult);
                    signal.SetExecutionResult(sendMessagesResult);
                });
        }

        /// <summary>
        /// Processes <see cref="Fdt.Dtm.CommonComponent.Core.Signals.ICustomCodeSignal"/> coming from the DTM code component
        /// </summary>
        /// <param name="processingSignal">Incoming signal</param>
        private void ProcessDtmProxyDtmMessagingCancelSendMessagesCall(ISignal processingSignal)
        {
            // Typed CancelSendMessages signal, holding the original proxy and the signal to
            // cancel.
            var signal = CustomCodeDtmProxy.IDtmMessaging.CancelSendMessages.Cast(processingSignal);

            var dtmProxy = signal.Parameters.OriginalDtmProxy;

            // The async result given to the delegate is passed to the proxy's CancelSendMessages.
            _SignalProcessor.CancelNestedOperation(
                signal.Parameters.CancellingSignal,
                (asyncResult) =>
                {
                    // Unlike the device-data cancel handlers, this Execute call passes no role
                    // container.
                    FdtSignalDtmProxy.IDtmMessaging.CancelSendMessages.Execute(() => dtmProxy.DtmMessaging.CancelSendMessages(asyncResult), _Logger,
                        signalConnector: _LifetimeManager.ExecutionEngine.OutgoingSignalConnector);
                }
            );

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Processes <see cref="Fdt.Dtm.CommonComponent.Core.Signals.ICustomCodeSignal"/> coming from the DTM code component
        /// </summary>
        /// <param name="processingSignal">Incoming signal</param>
        private void ProcessDtmProxyDtmMessagingGetPrivateMessageTypesCall(ISignal processingSignal)
        {
            // Synchronous getter for the private message types of the original proxy's messaging
            // interface.
            var signal = CustomCodeDtmProxy.IDtmMessaging.GetPrivateMessageTypes.Cast(processingSignal);

            var parameters = signal.Parameters;

            // The property is read inside the outgoing Get signal; no role container is passed.
            var result = FdtSignalDtmProxy.IDtmMessaging.PrivateMessageTypes.Get.Execute
                (() => parameters.OriginalDtmProxy.DtmMessaging.PrivateMessageTypes, _Logger,
                    signalConnector: _LifetimeManager.ExecutionEngine.OutgoingSignalConnector);

            signal.SetExecutionResult(result);
        }

        /// <summary>
        /// Processes <see cref="Fdt.Dtm.CommonComponent.Core.Signals.ICustomCodeSignal"/> coming from the DTM code component
        /// </summary>
        /// <param name="processingSignal">Incoming signal</param>
        private void ProcessDtmProxyHardwareInformationBeginHardwareScanCall(ISignal processingSignal)
        {
            // Hardware scan takes a protocol id from the parameters alongside the original proxy.
            var signal = CustomCodeDtmProxy.IHardwareInformation.BeginHardwareScan.Cast(processingSignal);

            var dtmProxy = signal.Parameters.OriginalDtmProxy;
            var protocolId = signal.Parameters.ProtocolId;

            // Only the interface type is given as a type argument here. A Guid.Empty protocol id
            // is rejected in the init delegate before the begin delegate passes the id to
            // BeginHardwareScan.
            _SignalProcessor.StartNestedAsyncSignal<FdtSignalDtmProxy.IHardwareInformation>(
                FdtSignalDtmProxy.IHardwareInformation.BeginHardwareScan,
                signal, _Logger,
                _LifetimeManager.ExecutionEngine,
                () => { if (protocolId == Guid.Empty) { throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The protocolId parameter is empty."); } },
                ((progressCallback, asyncCallback) => dtmProxy.HardwareInformation.BeginHardwareScan(protocolId, progressCallback, asyncCallback, null)),
                (asyncResult) =>
                {
                    // The async result is checked before EndHardwareScan is called.
                    CheckParameters(asyncResult);

                    // The value returned by EndHardwareScan becomes the incoming signal's result.
                    var deviceScanInfo = dtmProxy.HardwareInformation.EndHardwareScan(asyncResult);
                    signal.SetExecutionResult(deviceScanInfo);
                });
        }

        /// <summary>
        /// Processes <see cref="Fdt.Dtm.CommonComponent.Core.Signals.ICustomCodeSignal"/> coming from the DTM code component
        /// </summary>
        /// <param name="processingSignal">Incoming signal</param>
        private void ProcessDtmProxyHardwareInformationCancelHardwareScanCall(ISignal processingSignal)
        {
            // Cancel for a running hardware scan; the Execute call below passes no role container.
            var signal = CustomCodeDtmProxy.IHardwareInformation.CancelHardwareScan.Cast(processingSignal);

            var dtmProxy = signal.Parameters.OriginalDtmProxy;

            _SignalProcessor.CancelNestedOperation(
                signal.Parameters.CancellingSignal,
                (asyncResult) =>
                {
                    FdtSignalDtmProxy.IHardwareInformation.CancelHardwareScan.Execute(() => dtmProxy.HardwareInformation.CancelHardwareScan(asyncResult), _Logger,
                        signalConnector: _LifetimeManager.ExecutionEngine.OutgoingSignalConnector);
                }
            );

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Processes <see cref="Fdt.Dtm.CommonComponent.Core.Signals.ICustomCodeSignal"/> coming from the DTM code component
        /// </summary>
        /// <param name="processingSignal">Incoming signal</param>
        private void ProcessDtmProxyInstanceDataBeginGetDataInfoCall(ISignal processingSignal)
        {
            // GetDataInfo on instance data needs only the original proxy from the parameters.
            var signal = CustomCodeDtmProxy.IInstanceData.BeginGetDataInfo.Cast(processingSignal);

            var dtmProxy = signal.Parameters.OriginalDtmProxy;

            // Null is passed as the init delegate, since BeginGetDataInfo takes only the callbacks
            // and a state, leaving nothing to check.
            _SignalProcessor.StartNestedAsyncSignal<FdtSignalDtmProxy.IInstanceData>(
                FdtSignalDtmProxy.IInstanceData.BeginGetDataInfo,
                signal, _Logger,
                _LifetimeManager.ExecutionEngine,
                null,
                ((progressCallback, asyncCallback) => dtmProxy.InstanceData.BeginGetDataInfo(progressCallback, asyncCallback, null)),
                (asyncResult) =>
                {
                    // The async result is checked, then EndGetDataInfo supplies the data info set
                    // on the incoming signal.
                    CheckParameters(asyncResult);

                    var dataInfo = dtmProxy.InstanceData.EndGetDataInfo(asyncResult);
                    signal.SetExecutionResult(dataInfo);
                });
        }

        /// <summary>
        /// Processes <see cref="Fdt.Dtm.CommonComponent.Core.Signals.ICustomCodeSignal"/> coming from the DTM code component
        /// </summary>
        /// <param name="processingSignal">Incoming signal</param>
        private void ProcessDtmProxyInstanceDataCancelGetDataInfoCall(ISignal processingSignal)
        {
            // Typed CancelGetDataInfo signal for instance data.
            var signal = CustomCodeDtmProxy.IInstanceData.CancelGetDataInfo.Cast(processingSignal);

            var dtmProxy = signal.Parameters.OriginalDtmProxy;

            _SignalProcessor.CancelNestedOperation(
                signal.Parameters.CancellingSignal,
                (asyncResult) =>
                {
                    // The supplied async result goes to the instance data's CancelGetDataInfo,
                    // with the caller's role container.
                    FdtSignalDtmProxy.IInstanceData.CancelGetDataInfo.Execute(() => dtmProxy.InstanceData.CancelGetDataInfo(asyncResult), _Logger,
                        signalConnector: _LifetimeManager.ExecutionEngine.OutgoingSignalConnector,
                        roleContainer: signal.DeviceRoleContainer);
                }
            );

            // Void result set once the cancel request has been handed to the processor.
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        #endregion
    }
}
