/*
 * Continues TopologyManager's forwarding of DTM proxy calls, covering network-data events, ports,
 * process data and reporting. It also answers communication-channel queries from the manager's own
 * state. Proxy-bound calls follow the same shape as the instance-data handlers: cast the signal,
 * validate, run the call inside an outgoing FdtSignal, then set the result. Begin/End operations
 * are wrapped by _SignalProcessor.StartNestedAsyncSignal, and cancellation goes through
 * CancelNestedOperation. Change events are raised on signal adapters through
 * _InteractionController's incoming connector. The channel handlers read
 * _CommunicationChannelInfos and _CommunicationChannelInstances and check each requested channel
 * id against the latter before answering.
 */
namespace Fdt.Dtm.CommonComponent.Core.Managers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Fdt.Dtm.Channels;
    using Fdt.Dtm.CommonComponent.Contract;
    using Fdt.Dtm.CommonComponent.Core.Managers.TopologyManagement;
    using Fdt.Dtm.CommonComponent.Core.Signals;
    using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal;
    using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm;
    using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal;
    using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent;
    using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
    using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
    using Fdt.Dtm.CommonComponent.Core.SignalExecution;
    using Fdt.Dtm.CommunicationChannel;
    using Fdt.Dtm.CommunicationChannel.ChannelProxy;
    using Fdt.Dtm.CommunicationChannel.Config;
    using Fdt.Dtm.CommunicationChannel.Config.ControlElementConfig;
    using Fdt.Dtm.IO;
    using Fdt.Dtm.Network;
    using Fdt.Dtm.Network.ChildStation;
    using Fdt.Frame;
    using ChildStationNode = Fdt.Dtm.Network.ChildStation.ChildStationNode;
    using CommunicationChannelDataType = Fdt.Dtm.CommunicationChannel.CommunicationChannelDataType;
    using IDtmLogger = Contract.IDtmLogger;
    using PortNode = Fdt.Dtm.Network.Port.PortNode;
    using PowerNode = Fdt.Dtm.Network.Power.PowerNode;
    using SWCJunction = Fdt.Dtm.Network.SWCJunction.SWCJunction;

    /// <summary>
    /// Processes topology signals and executes related topology logic.
    /// </summary>
    internal sealed partial class TopologyManager : ISignalConnector
    {
        #region DtmProxy Network Data

        /// <summary>
        /// Raises an address-change event from the proxy side on the network-data signal adapter.
        /// Unlike the instance-data events, each failed check here throws its own exception type.
        /// </summary>
        private void ProcessDtmProxyNetworkDataAddressInfoChangedEventCall(ISignal processingSignal)
        {
            var topologySignal = FdtSignal.Frame.DtmProxy.INetworkData.AddressInfoChanged.Cast(processingSignal);
            DtmProxyNetworkDataSignalAdapter networkDataSignalAdapter = topologySignal.Parameters.NetworkDataSignalAdapter;
            Guid dtmSystemTag = topologySignal.Parameters.DtmSystemTag;
            Guid protocolId = topologySignal.Parameters.ProtocolId;
            FdtList<IdReference> changedDeviceAddresses = topologySignal.Parameters.ChangedDeviceAddresses;

            // The checks run in a fixed order and the first failure wins. For example, an empty
            // system tag together with a null list reports FdtInvalidValueException for
            // dtmSystemTag; a valid tag and protocol with a null list reports
            // FdtInvalidReferenceException.
            if (dtmSystemTag == Guid.Empty)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The dtmSystemTag parameter is empty.");
            }
            if (protocolId == Guid.Empty)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The protocolId parameter is empty.");
            }
            else if (changedDeviceAddresses == null)
            {
                throw ExceptionFactory.FdtInvalidReferenceException(this, _Logger, "The changedDeviceAddresses parameter is null.");
            }
            else if (!changedDeviceAddresses.Any())
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The changedDeviceAddresses parameter is an empty list.");
            }

            // The adapter raises the event inside the CustomCodeSignal AddressInfoChanged signal
            // on the incoming connector. The signal completes with a void result only after
            // Execute returns.
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.INetworkData.AddressInfoChanged.Execute(() => networkDataSignalAdapter.RaiseAddressInfoChangedEvent(dtmSystemTag, protocolId, changedDeviceAddresses), _Logger, _InteractionController.IncomingSignalConnector, topologySignal.DeviceRoleContainer);
            topologySignal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Same validation chain and exception types as AddressInfoChanged, applied to the changed
        /// network-data items before the adapter raises NetworkDataInfoChanged.
        /// </summary>
        private void ProcessDtmProxyNetworkDataNetworkDataInfoChangedEventCall(ISignal processingSignal)
        {
            var topologySignal = FdtSignal.Frame.DtmProxy.INetworkData.NetworkDataInfoChanged.Cast(processingSignal);
            DtmProxyNetworkDataSignalAdapter networkDataSignalAdapter = topologySignal.Parameters.NetworkDataSignalAdapter;
            Guid dtmSystemTag = topologySignal.Parameters.DtmSystemTag;
            Guid protocolId = topologySignal.Parameters.ProtocolId;
            FdtList<IdReference> changedNetworkDataItems = topologySignal.Parameters.ChangedNetworkDataItems;

            if (dtmSystemTag == Guid.Empty)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The dtmSystemTag parameter is empty.");
            }
            if (protocolId == Guid.Empty)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The protocolId parameter is empty.");
            }
            else if (changedNetworkDataItems == null)
            {
                throw ExceptionFactory.FdtInvalidReferenceException(this, _Logger, "The changedNetworkDataItems parameter is null.");
            }
            else if (!changedNetworkDataItems.Any())
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The changedNetworkDataItems parameter is an empty list.");
            }

            CustomCodeSignal.CommonComponent.Frame.DtmProxy.INetworkData.NetworkDataInfoChanged.Execute(() => networkDataSignalAdapter.RaiseNetworkDataInfoChangedEvent(dtmSystemTag, protocolId, changedNetworkDataItems), _Logger, _InteractionController.IncomingSignalConnector, topologySignal.DeviceRoleContainer);
            topologySignal.SetExecutionResult(VoidSignalResult.Value);
        }
        #endregion

        #region DtmProxy Ports

        /// <summary>
        /// Starts the proxy's asynchronous port-info query as a nested signal and completes the
        /// incoming signal with the PortInfo from EndGetPortInfo.
        /// </summary>
        private void ProcessDtmProxyPortsBeginGetPortInfoCall(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.Frame.DtmProxy.IPorts.BeginGetPortInfo.Cast(processingSignal);
            IDtmProxy originalDtmProxy = signal.Parameters.OriginalDtmProxy;

            // Null is passed as the Init delegate because this call has no parameters to validate.
            _SignalProcessor.StartNestedAsyncSignal(
                 FdtSignal.Frame.DtmProxy.IPorts.BeginGetPortInfo,
                 signal,
                 _Logger,
                 _LifetimeManager.ExecutionEngine,
                 null,
                 (progressCallback, asyncCallback) =>
                 {
                     // progressCallback is received but not forwarded, because BeginGetPortInfo is
                     // called with only the completion callback and a null state.
                     return originalDtmProxy.Ports.BeginGetPortInfo(asyncCallback, null);
                 },
                 (asyncResult) =>
                 {
                     CheckParameters(asyncResult);
                     PortInfo portInfo = originalDtmProxy.Ports.EndGetPortInfo(asyncResult);
                     signal.SetExecutionResult(portInfo);
                 });
        }
        #endregion

        #region DtmProxy ProcessData

        /// <summary>
        /// Starts an asynchronous process-data query for one protocol and completes the signal with
        /// the ProcessDataInfo from EndGetProcessData.
        /// </summary>
        private void ProcessDtmProxyProcessDataBeginGetProcessDataCall(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.Frame.DtmProxy.IProcessData.BeginGetProcessData.Cast(processingSignal);
            IDtmProxy originalDtmProxy = signal.Parameters.OriginalDtmProxy;
            Guid protocolId = signal.Parameters.ProtocolId;

            _SignalProcessor.StartNestedAsyncSignal(
                FdtSignal.Frame.DtmProxy.IProcessData.BeginGetProcessData,
                signal,
                _Logger,
                _LifetimeManager.ExecutionEngine,
                () =>
                {
                    // The empty-protocol check lives in the Init delegate, so it runs when the
                    // signal processor invokes Init, not when this method is called.
                    if (protocolId == Guid.Empty)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The protocolId parameter is empty.");
                    }
                },
                (progressCallback, asyncCallback) =>
                {
                    // As with ports, the progress callback is not passed to the proxy; only the
                    // completion callback and a null state are.
                    return originalDtmProxy.ProcessData.BeginGetProcessData(protocolId, asyncCallback, null);
                },
                (asyncResult) =>
                {
                    CheckParameters(asyncResult);
                    ProcessDataInfo processInfos = originalDtmProxy.ProcessData.EndGetProcessData(asyncResult);
                    signal.SetExecutionResult(processInfos);
                });
        }

        /// <summary>
        /// Synchronously sets the lock state of one IO signal on the original proxy; all validation
        /// happens before the outgoing signal is created.
        /// </summary>
        private void ProcessDtmProxyProcessDataSetIoSignalInfoCall(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.Frame.DtmProxy.IProcessData.SetIOSignalInfo.Cast(processingSignal);
            IDtmProxy originalDtmProxy = signal.Parameters.OriginalDtmProxy;
            Guid protocolId = signal.Parameters.ProtocolId;
            string signalId = signal.Parameters.Id;
            string frameApplicationTag = signal.Parameters.FrameApplicationTag;
            bool isLocked = signal.Parameters.IsLocked;

            // The string checks use IsNullOrEmpty, so "" and null fail while a whitespace-only id
            // such as " " passes. isLocked is not validated, and the first failing check decides
            // the message.
            if (protocolId == Guid.Empty)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The protocolId parameter is empty.");
            }
            else if (string.IsNullOrEmpty(signalId))
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The signalId parameter is empty.");
            }
            else if (string.IsNullOrEmpty(frameApplicationTag))
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The frameApplicationTag parameter is empty.");
            }

            // Unlike the instance-data handlers, no trailing Boolean argument is given to Execute
            // here.
            FdtSignal.Frame.DtmProxy.IProcessData.SetIOSignalInfo.Execute(() => originalDtmProxy.ProcessData.SetIOSignalInfo(protocolId, signalId, frameApplicationTag, isLocked), _Logger, _LifetimeManager.ExecutionEngine.OutgoingSignalConnector, signal.DeviceRoleContainer);
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Raises a process-data change event from the proxy side through the process-data signal
        /// adapter.
        /// </summary>
        private void ProcessDtmProxyProcessDataProcessDataChangedEventCall(ISignal processingSignal)
        {
            var signal = FdtSignal.Frame.DtmProxy.IProcessData.ProcessDataChanged.Cast(processingSignal);
            DtmProxyProcessDataSignalAdapter processDataSignalAdapter = signal.Parameters.ProcessDataSignalAdapter;
            Guid dtmSystemTag = signal.Parameters.DtmSystemTag;
            Guid protocolId = signal.Parameters.ProtocolId;
            FdtList<IdReference> changedIOSignalInfos = signal.Parameters.ChangedIOSignalInfos;

            if (dtmSystemTag == Guid.Empty)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The dtmSystemTag parameter is empty.");
            }
            if (protocolId == Guid.Empty)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The protocolId parameter is empty.");
            }
            else if (changedIOSignalInfos == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The changedIOSignalInfos parameter is null.");
            }


            // The event is raised through the incoming connector, so it reaches the component side
            // rather than the original proxy.
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IProcessData.ProcessDataChanged.Execute(
                () => processDataSignalAdapter.RaiseProcessDataChangedEvent(dtmSystemTag, protocolId, changedIOSignalInfos), _Logger, _InteractionController.IncomingSignalConnector, signal.DeviceRoleContainer);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }
        #endregion

        #region DtmProxy Reporting

        /// <summary>
        /// Starts asynchronous report generation on the original proxy and completes the signal
        /// with the report path string that EndGenerateReport returns.
        /// </summary>
        private void ProcessDtmProxyReportingBeginGenerateReportCall(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.Frame.DtmProxy.IReporting.BeginGenerateReport.Cast(processingSignal);
            IDtmProxy originalDtmProxy = signal.Parameters.OriginalDtmProxy;
            int reportId = signal.Parameters.ReportId;
            Uri directoryPath = signal.Parameters.DirectoryPath;

            _SignalProcessor.StartNestedAsyncSignal(
                 FdtSignal.Frame.DtmProxy.IReporting.BeginGenerateReport,
                 signal,
                 _Logger,
                 _LifetimeManager.ExecutionEngine,
                 () =>
                 {
                     // Only the directory is validated; reportId is passed through whatever its
                     // value, including zero or negative numbers.
                     if (directoryPath == null)
                     {
                         throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The directoryPath parameter is null.");
                     }
                 },
                 (progressCallback, asyncCallback) =>
                 {
                     // Unlike the port and process-data calls, report generation does forward
                     // progressCallback to the proxy.
                     return originalDtmProxy.Reporting.BeginGenerateReport(reportId, directoryPath, progressCallback, asyncCallback, null);
                 },
                 (asyncResult) =>
                 {
                     CheckParameters(asyncResult);
                     string reportPath = originalDtmProxy.Reporting.EndGenerateReport(asyncResult);
                     signal.SetExecutionResult(reportPath);
                 });
        }

        /// <summary>
        /// Cancels a report run started as a nested signal; the cancelling signal selects the
        /// operation, and the lambda hands its async result to CancelGenerateReport.
        /// </summary>
        private void ProcessDtmProxyReportingCancelGenerateReportCall(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.Frame.DtmProxy.IReporting.CancelGenerateReport.Cast(processingSignal);
            IDtmProxy originalDtmProxy = signal.Parameters.OriginalDtmProxy;

            _SignalProcessor.CancelNestedOperation(signal.Parameters.CancellingSignal,
                (asyncResult) =>
                {
                    FdtSignal.Frame.DtmProxy.IReporting.CancelGenerateReport.Execute(() => originalDtmProxy.Reporting.CancelGenerateReport(asyncResult), _Logger, _LifetimeManager.ExecutionEngine.OutgoingSignalConnector, signal.DeviceRoleContainer);
                });

            // Completes as soon as CancelNestedOperation returns, as the instance-data cancel
            // handlers do.
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// The signal's parameters are the proxy itself; the Reports property is read inside the
        /// outgoing Get signal and returned as the result.
        /// </summary>
        private void ProcessDtmProxyReportingGetReportsCall(ISignal processingSignal)
        {
            var signal = CustomCodeSignal.CommonComponent.Frame.DtmProxy.IReporting.GetReports.Cast(processingSignal);
            IDtmProxy originalDtmProxy = signal.Parameters;

            var reports = FdtSignal.Frame.DtmProxy.IReporting.Reports.Get.Execute(() => originalDtmProxy.Reporting.Reports, _Logger, _LifetimeManager.ExecutionEngine.OutgoingSignalConnector, signal.DeviceRoleContainer);
            signal.SetExecutionResult(reports);
        }
        #endregion

        #region ICommunicationChannel Self Forwarding

        /// <summary>
        /// Answers from the manager's own channel information; the result is the value returned by
        /// Clone(), not the stored _CommunicationChannelInfos instance itself.
        /// </summary>
        private void ProcessGetCommunicationChannelInfo(ISignal processingSignal)
        {
            var channelInfoGet = FdtSignal.Dtm.IChannels.CommunicationChannelInfos.Get.Cast(processingSignal);
            channelInfoGet.SetExecutionResult(_CommunicationChannelInfos.Clone());
        }

        /// <summary>
        /// Returns the ids of the channel items that are CommunicationChannelItem instances, or an
        /// empty list when ChannelItems is null.
        /// </summary>
        private void ProcessGetCommunicationChannels(ISignal processingSignal)
        {
            var channelsGet = FdtSignal.Dtm.IChannels.CommunicationChannels.Get.Cast(processingSignal);

            // OfType drops items of other types and null entries; for items
            // [CommunicationChannelItem "A", another item type, CommunicationChannelItem "B"] the
            // result yields "A" and "B". The Select result is deferred, so it is evaluated
            // whenever the consumer enumerates it.
            var communicationChannelItemIds = _CommunicationChannelInfos.ChannelItems != null ? _CommunicationChannelInfos.ChannelItems.OfType<CommunicationChannelItem>().Select(c => c.Id) : new List<string>();
            
            channelsGet.SetExecutionResult(communicationChannelItemIds);
        }

        /// <summary>
        /// Only validates that the channel id is a key of _CommunicationChannelInstances; on
        /// success the signal completes with a void result.
        /// </summary>
        private void ProcessGetCommunication(ISignal processingSignal)
        {
            var communicationGet = FdtSignal.Dtm.ICommunicationChannel.ChildChannel.Communication.Cast(processingSignal);
            
            string channelId = communicationGet.Parameters;
            // An unknown id raises FdtConfigurationErrorException, with the id appended to the
            // message.
            if (!_CommunicationChannelInstances.ContainsKey(channelId))
            {
                throw ExceptionFactory.FdtConfigurationErrorException(this, _Logger, "Invalid communication channel id: " + channelId);
            }

            communicationGet.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Reports whether the device model implements scanning for child channels, after checking
        /// that the requested channel exists.
        /// </summary>
        private void ProcessGetScanning(ISignal processingSignal)
        {
            var scanningGet = FdtSignal.Dtm.ICommunicationChannel.ChildChannel.Scanning.Cast(processingSignal);

            string channelId = scanningGet.Parameters;
            if (!_CommunicationChannelInstances.ContainsKey(channelId))
            {
                throw ExceptionFactory.FdtConfigurationErrorException(this, _Logger, "Invalid communication channel id: " + channelId);
            }
            
            // The answer comes from the device model, not from the channel instance, so every
            // valid channel id gets the same value; the id only affects whether an exception is
            // thrown.
            bool isScanningImplemented = this._LifetimeManager.DeviceModel.ChildCommunicationChannel.Scanning != null;
            scanningGet.SetExecutionResult(isScanningImplemented);
        }

        /// <summary>
        /// Same shape as ProcessGetScanning, but it tests the device model's Subscription member
        /// instead of Scanning.
        /// </summary>
        private void ProcessGetSubscription(ISignal processingSignal)
        {
            var subscriptionGet = FdtSignal.Dtm.ICommunicationChannel.ChildChannel.Subscription.Cast(processingSignal);

            string channelId = subscriptionGet.Parameters;
            if (!_CommunicationChannelInstances.ContainsKey(channelId))
            {
                throw ExceptionFactory.FdtConfigurationErrorException(this, _Logger, "Invalid communication channel id: " + channelId);
            }

            bool isSubscriptionImplemented = this._LifetimeManager.DeviceModel.ChildCommunicationChannel.Subscription != null;
            subscriptionGet.SetExecutionResult(isSubscriptionImplemented);
        }

        /// <summary>
        /// Only confirms the channel id is known and then completes with a void result; no
        /// sub-topology data is read here.
        /// </summary>
        private void ProcessGetSubTopology(ISignal processingSignal)
        {
            var subTopologyGet = FdtSignal.Dtm.ICommunicationChannel.ChildChannel.SubTopology.Cast(processingSignal);

            string channelId = subTopologyGet.Parameters;
            if (!_CommunicationChannelInstances.ContainsKey(channelId))
            {
                throw ExceptionFactory.FdtConfigurationErrorException(this, _Logger, "Invalid communication channel id: " + channelId);
            }

            subTopologyGet.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Looks up the validated channel instance and returns a clone of its SupportedProtocols
        /// value.
        /// </summary>
        private void ProcessGetSupportedProtocols(ISignal processingSignal)
        {
            var supportedProtocolsGet = FdtSignal.Dtm.ICommunicationChannel.ChildChannel.SupportedProtocols.Cast(processingSignal);
            string channelId = supportedProtocolsGet.Parameters;
            if (!_CommunicationChannelInstances.ContainsKey(channelId))
            {
                throw ExceptionFactory.FdtConfigurationErrorException(this, _Logger, "Invalid communication channel id: " + channelId);
            }

            var channelInstance = _CommunicationChannelInstances[channelId];
            var addressInfo = channelInstance.SupportedProtocols;
            // Clone() is returned instead of the instance's own object, so the result is not the
            // reference held by the channel instance.
            supportedProtocolsGet.SetExecutionResult(addressInfo.Clone());
        }
        #endregion
    }
}
