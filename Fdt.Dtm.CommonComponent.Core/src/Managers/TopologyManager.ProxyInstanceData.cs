/*
 * Bridges instance-data and network-data calls between the component's own signals and the
 * original DTM proxy, in both directions. Each handler casts the generic ISignal to its typed
 * signal, reads the parameters, validates them, forwards the call and finishes by calling
 * SetExecutionResult on that signal. Outgoing calls go to the original proxy through the execution
 * engine's OutgoingSignalConnector. Asynchronous read and write calls go through _SignalProcessor
 * as nested async signals, which later cancel handlers address by their cancelling signal. Change
 * events go the other way, raised on a signal adapter through _InteractionController's
 * IncomingSignalConnector.
 */
using System;
using System.Linq;
using Fdt.Dtm.CommonComponent.Core.Managers.TopologyManagement;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Core.Signals;
using DtmProxyCancelSignalParameters = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.DtmProxyCancelSignalParameters;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.DataAccess;
using Fdt.Frame;
using IInstanceData = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.IInstanceData;
using INetworkData = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.INetworkData;
using FdtSignalDtmProxy = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame.DtmProxy;

namespace Fdt.Dtm.CommonComponent.Core.Managers
{
	internal sealed partial class TopologyManager : ISignalConnector
	{
        #region Instance Data
        /// <summary>
        /// Begins an asynchronous read on the original proxy and completes the incoming BeginRead
        /// signal with the ResponseInfo list from EndRead. The incoming signal, the outgoing
        /// FdtSignal BeginRead descriptor and three delegates are all handed to
        /// StartNestedAsyncSignal.
        /// </summary>
        private void ProcessDtmProxyInstanceDataBeginReadCall(ISignal processingSignal)
        {
			Signal<IInstanceData.BeginReadParameters, FdtList<ResponseInfo>> signal = IInstanceData.BeginRead.Cast(processingSignal);
			IDtmProxy originalDtmProxy = signal.Parameters.OriginalDtmProxy;
			FdtList<ReadRequest> readRequests = signal.Parameters.ReadRequests;

			// The three lambdas are not run here; StartNestedAsyncSignal decides when to invoke
			// them. The parameters are captured in local variables so that each lambda sees the
			// values read from this signal.
			_SignalProcessor.StartNestedAsyncSignal(FdtSignalDtmProxy.IInstanceData.BeginRead, signal, _Logger,_LifetimeManager.ExecutionEngine,

				// Init
				() =>
				{
					// A null request list is rejected with FdtOperationFailedException, but only
					// when the signal processor invokes this Init delegate, not when this method
					// is called. An empty list is not rejected.
					if (readRequests == null)
					{
						throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The readRequests parameter is null.");
					}
				},

				// Begin Async
				(progressCallback, asyncCallback) => originalDtmProxy.InstanceData.BeginRead(readRequests, progressCallback, asyncCallback, null),

				// Callback
				asyncResult =>
				{
					// The completion path applies CheckParameters to the async result, then calls
					// EndRead on the same proxy that started the read. Only after that is the
					// outcome stored on the original signal.
					CheckParameters(asyncResult);
					FdtList<ResponseInfo> endResult = originalDtmProxy.InstanceData.EndRead(asyncResult);
					signal.SetExecutionResult(endResult);
				}
			);
        }

        /// <summary>
        /// Cancels a read started by the BeginRead handler. The cancelling signal in the parameters
        /// tells CancelNestedOperation which nested operation to cancel, and the lambda receives
        /// that operation's async result so the proxy can cancel it.
        /// </summary>
        private void ProcessDtmProxyInstanceDataCancelReadCall(ISignal processingSignal)
        {
        	Signal<DtmProxyCancelSignalParameters, VoidSignalResult> signal = IInstanceData.CancelRead.Cast(processingSignal);
            IDtmProxy originalDtmProxy = signal.Parameters.OriginalDtmProxy;

            _SignalProcessor.CancelNestedOperation(signal.Parameters.CancellingSignal, asyncResult =>
            {
            	FdtSignalDtmProxy.IInstanceData.CancelRead.Execute(() => originalDtmProxy.InstanceData.CancelRead(asyncResult), _Logger,
					_LifetimeManager.ExecutionEngine.OutgoingSignalConnector, signal.DeviceRoleContainer,
					true);
            });

			// The cancel signal completes with a void result as soon as CancelNestedOperation
			// returns.
			signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Mirrors the read handler for writes: the WriteRequests list goes to BeginWrite, and
        /// EndWrite's ResponseInfo list becomes the signal's result.
        /// </summary>
        private void ProcessDtmProxyInstanceDataBeginWriteCall(ISignal processingSignal)
        {
			Signal<IInstanceData.BeginWriteParameters, FdtList<ResponseInfo>> signal = IInstanceData.BeginWrite.Cast(processingSignal);
			IDtmProxy originalDtmProxy = signal.Parameters.OriginalDtmProxy;
			FdtList<WriteRequest> writeRequests = signal.Parameters.WriteRequests;

			_SignalProcessor.StartNestedAsyncSignal(FdtSignalDtmProxy.IInstanceData.BeginWrite, signal, _Logger,_LifetimeManager.ExecutionEngine,

				// Init
				() =>
				{
					// As with reads, only a null list fails in Init; an empty list is passed to
					// BeginWrite.
					if (writeRequests == null)
					{
						throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The writeRequests parameter is null.");
					}
				},

				// Begin Async
				(progressCallback, asyncCallback) => originalDtmProxy.InstanceData.BeginWrite(writeRequests, progressCallback, asyncCallback, null),

				// Callback
				asyncResult =>
				{
					CheckParameters(asyncResult);
					FdtList<ResponseInfo> endResult = originalDtmProxy.InstanceData.EndWrite(asyncResult);
					signal.SetExecutionResult(endResult);
				}
			);
        }

        /// <summary>
        /// Cancels a nested write through the same CancelNestedOperation path used for reads, with
        /// CancelWrite in place of CancelRead.
        /// </summary>
        private void ProcessDtmProxyInstanceDataCancelWriteCall(ISignal processingSignal)
        {
        	Signal<DtmProxyCancelSignalParameters, VoidSignalResult> signal = IInstanceData.CancelWrite.Cast(processingSignal);
            IDtmProxy originalDtmProxy = signal.Parameters.OriginalDtmProxy;

            _SignalProcessor.CancelNestedOperation(signal.Parameters.CancellingSignal, asyncResult =>
            {
            	FdtSignalDtmProxy.IInstanceData.CancelWrite.Execute(() => originalDtmProxy.InstanceData.CancelWrite(asyncResult), _Logger,
					_LifetimeManager.ExecutionEngine.OutgoingSignalConnector, signal.DeviceRoleContainer,
					true);
            });
            
			signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// A synchronous getter: the signal's parameters are the proxy itself, not a parameters
        /// object, so nothing needs validating.
        /// </summary>
        private void ProcessDtmProxyInstanceDataGetModifiedInDtmCall(ISignal processingSignal)
        {
        	Signal<IDtmProxy, ModificationInDtm> signal = IInstanceData.GetModifiedInDtm.Cast(processingSignal);
            IDtmProxy originalDtmProxy = signal.Parameters;

            // The property read runs inside the outgoing ModifiedInDtm Get signal, and its value
            // is returned unchanged as the signal's result.
            ModificationInDtm endResult = FdtSignalDtmProxy.IInstanceData.ModifiedInDtm.Get.Execute(() => originalDtmProxy.InstanceData.ModifiedInDtm, _Logger,
				_LifetimeManager.ExecutionEngine.OutgoingSignalConnector, signal.DeviceRoleContainer,
				true);
            
			signal.SetExecutionResult(endResult);
        }

        /// <summary>
        /// Handles a data-info change reported by the proxy side. The signal carries the
        /// DtmProxyInstanceDataSignalAdapter on which the event is raised, so no proxy lookup takes
        /// place here.
        /// </summary>
        private void ProcessDtmProxyInstanceDataDataInfoChangedEventCall(ISignal processingSignal)
        {
			Signal<FdtSignalDtmProxy.IInstanceData.DataInfoChangedParameters, VoidSignalResult> signal = FdtSignalDtmProxy.IInstanceData.DataInfoChanged.Cast(processingSignal);
        	DtmProxyInstanceDataSignalAdapter instanceDataSignalAdapter = signal.Parameters.InstanceDataSignalAdapter;
			Guid dtmSystemTag = signal.Parameters.DtmSystemTag;
			FdtList<IdReference> changedAccessibleData = signal.Parameters.ChangedAccessibleData;

			// Guid.Empty is rejected as a system tag, and the changed-data list must not be null.
			// An empty list passes both checks, so an event with zero changed items is still
			// raised.
			if (dtmSystemTag == Guid.Empty)
			{
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The dtmSystemTag parameter is empty.");
			}
			if (changedAccessibleData == null)
			{
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The changedAccessibleData parameter is null.");
			}

			// The event is raised through the interaction controller's incoming connector, not the
			// execution engine's outgoing one, because this notification travels towards the
			// component's own consumers.
			IInstanceData.DataInfoChanged.Execute(
				() => instanceDataSignalAdapter.RaiseDataInfoChangedEvent(dtmSystemTag, changedAccessibleData),
				_Logger, _InteractionController.IncomingSignalConnector, signal.DeviceRoleContainer, true);

			signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Same flow as DataInfoChanged, but it raises the data-value event; the validation rules
        /// are the same, and an empty list is again accepted.
        /// </summary>
        private void ProcessDtmProxyInstanceDataDataValueChangedEventCall(ISignal processingSignal)
        {
			Signal<FdtSignalDtmProxy.IInstanceData.DataValueChangedParameters, VoidSignalResult> signal = FdtSignalDtmProxy.IInstanceData.DataValueChanged.Cast(processingSignal);
			DtmProxyInstanceDataSignalAdapter instanceDataSignalAdapter = signal.Parameters.InstanceDataSignalAdapter;
			Guid dtmSystemTag = signal.Parameters.DtmSystemTag;
			FdtList<IdReference> changedAccessibleData = signal.Parameters.ChangedAccessibleData;

			if(dtmSystemTag == Guid.Empty)
			{
            	throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The dtmSystemTag parameter is empty.");
			}
            if(changedAccessibleData == null)
			{
            	throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The changedAccessibleData parameter is null.");
			}

			IInstanceData.DataValueChanged.Execute(
				() => instanceDataSignalAdapter.RaiseDataValueChangedEvent(dtmSystemTag, changedAccessibleData),
				_Logger, _InteractionController.IncomingSignalConnector, signal.DeviceRoleContainer, true);
            
			signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Forwards the modified-state change. Only the system tag is checked; the Boolean flag is
        /// passed on as received, so both true and false raise the event.
        /// </summary>
        private void ProcessDtmProxyInstanceDataModifiedInDtmChangedEventCall(ISignal processingSignal)
        {
        	Signal<FdtSignalDtmProxy.IInstanceData.ModifiedInDtmChangedParameters, VoidSignalResult> signal = FdtSignalDtmProxy.IInstanceData.ModifiedInDtmChanged.Cast(processingSignal);
			DtmProxyInstanceDataSignalAdapter instanceDataSignalAdapter = signal.Parameters.InstanceDataSignalAdapter;
			Guid dtmSystemTag = signal.Parameters.DtmSystemTag;
			Boolean modifiedInDtm = signal.Parameters.ModifiedInDtm;

			if (dtmSystemTag == Guid.Empty)
			{
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The dtmSystemTag parameter is empty.");
			}
			
			IInstanceData.ModifiedInDtmChanged.Execute(
				() => instanceDataSignalAdapter.RaiseModifiedInDtmChangedEvent(dtmSystemTag, modifiedInDtm),
				_Logger, _InteractionController.IncomingSignalConnector, signal.DeviceRoleContainer, true);
            
			signal.SetExecutionResult(VoidSignalResult.Value);
        }
        #endregion

        #region Network Data
        /// <summary>
        /// Reads the address information for one protocol from the original proxy and returns it as
        /// the signal result.
        /// </summary>
        private void ProcessDtmProxyNetworkDataGetAddressInfoCall(ISignal processingSignal)
        {
            Signal<INetworkData.GetAddressInfoParameters, Dtm.Network.AddressInfo> signal = INetworkData.GetAddressInfo.Cast(processingSignal);
            IDtmProxy originalDtmProxy = signal.Parameters.OriginalDtmProxy;
			Guid protocolId = signal.Parameters.ProtocolId;
			
			// An empty protocol id fails before the proxy is contacted, so no outgoing
			// GetAddressInfo signal is produced for it.
			if(protocolId == Guid.Empty)
			{
            	throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The protocolId parameter is empty.");
			}
            
			Dtm.Network.AddressInfo endResult = FdtSignalDtmProxy.INetworkData.GetAddressInfo.Execute(() => originalDtmProxy.NetworkData.GetAddressInfo(protocolId), _Logger,
				_LifetimeManager.ExecutionEngine.OutgoingSignalConnector, signal.DeviceRoleContainer,
				true);
            
			signal.SetExecutionResult(endResult);
        }

        /// <summary>
        /// Same pattern as GetAddressInfo, returning the proxy's NetworkDataInfo for the given
        /// protocol id.
        /// </summary>
        private void ProcessDtmProxyNetworkDataGetNetworkDataInfoCall(ISignal processingSignal)
        {
            Signal<INetworkData.GetNetworkDataInfoParameters, Dtm.Network.NetworkDataInfo> signal = INetworkData.GetNetworkDataInfo.Cast(processingSignal);
            IDtmProxy originalDtmProxy = signal.Parameters.OriginalDtmProxy;
			Guid protocolId = signal.Parameters.ProtocolId;
			
			if(protocolId == Guid.Empty)
			{
            	throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The protocolId parameter is empty.");
			}
            
			Dtm.Network.NetworkDataInfo endResult = FdtSignalDtmProxy.INetworkData.GetNetworkDataInfo.Execute(() => originalDtmProxy.NetworkData.GetNetworkDataInfo(protocolId), _Logger,
				_LifetimeManager.ExecutionEngine.OutgoingSignalConnector, signal.DeviceRoleContainer,
				true);
            
			signal.SetExecutionResult(endResult);
        }

        /// <summary>
        /// Writes device addresses to the original proxy. Only a null AddressInfo is rejected; its
        /// contents are forwarded without inspection.
        /// </summary>
        private void ProcessDtmProxyNetworkDataSetAddressInfoCall(ISignal processingSignal)
        {
        	Signal<INetworkData.SetAddressInfoParameters, VoidSignalResult> signal = INetworkData.SetAddressInfo.Cast(processingSignal);
            IDtmProxy originalDtmProxy = signal.Parameters.OriginalDtmProxy;
			Dtm.Network.AddressInfo deviceAddresses = signal.Parameters.DeviceAddresses;
			
			if(deviceAddresses == null)
			{
            	throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The deviceAddresses parameter is null.");
			}
			
			FdtSignalDtmProxy.INetworkData.SetAddressInfo.Execute(() => originalDtmProxy.NetworkData.SetAddressInfo(deviceAddresses), _Logger,
				_LifetimeManager.ExecutionEngine.OutgoingSignalConnector, signal.DeviceRoleContainer,
				true);
            
			signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Writes network data to the original proxy after two checks on the incoming object.
        /// </summary>
        private void ProcessDtmProxyNetworkDataSetNetworkDataCall(ISignal processingSignal)
        {
        	Signal<INetworkData.SetNetworkDataParameters, VoidSignalResult> signal = INetworkData.SetNetworkData.Cast(processingSignal);
            IDtmProxy originalDtmProxy = signal.Parameters.OriginalDtmProxy;
			Dtm.Network.NetworkData networkData = signal.Parameters.NetworkData;
			if (networkData == null)
			{
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The networkData parameter is null.");
			}
	
			// A null document collection is allowed, but an empty one is not. For example,
			// DeviceInformationDocuments = null passes, a collection with no items throws
			// FdtOperationFailedException, and a collection holding one document passes.
			if (networkData.DeviceInformationDocuments != null && networkData.DeviceInformationDocuments.Any() == false)
			{
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "DeviceInformationDocuments is empty.");
			}
			
			FdtSignalDtmProxy.INetworkData.SetNetworkData.Execute(() => originalDtmProxy.NetworkData.SetNetworkData(networkData), _Logger, 
													 _LifetimeManager.ExecutionEngine.OutgoingSignalConnector, signal.DeviceRoleContainer,
													 true);
            
			signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Reads the proxy's active-protocol list through the outgoing ActiveProtocols Get signal
        /// and returns that list as the result.
        /// </summary>
        private void ProcessDtmProxyNetworkDataGetActiveProtocolsCall(ISignal processingSignal)
        {
			Signal<INetworkData.GetActiveProtocolsParameters, FdtList<BusCategory>> signal = INetworkData.GetActiveProtocols.Cast(processingSignal);
            IDtmProxy originalDtmProxy = signal.Parameters.OriginalDtmProxy;
            
			FdtList<BusCategory> endResult = FdtSignalDtmProxy.INetworkData.ActiveProtocols.Get.Execute(() => originalDtmProxy.NetworkData.ActiveProtocols, _Logger,
				_LifetimeManager.ExecutionEngine.OutgoingSignalConnector, signal.DeviceRoleContainer,
				true);
            
			signal.SetExecutionResult(endResult);
        }

        /// <summary>
        /// Assigns the active-protocol list on the original proxy. The value is passed to the
        /// setter as received, without any check in this handler.
        /// </summary>
        private void ProcessDtmProxyNetworkDataSetActiveProtocolsCall(ISignal processingSignal)
        {
        	Signal<INetworkData.SetActiveProtocolsParameters, VoidSignalResult> signal = INetworkData.SetActiveProtocols.Cast(processingSignal);
            IDtmProxy originalDtmProxy = signal.Parameters.OriginalDtmProxy;
			FdtList<BusCategory> activeProtocols = signal.Parameters.ActiveProtocols;
            
			// The property assignment sits inside the lambda, so it runs under the outgoing
			// ActiveProtocols Set signal and not before it.
			FdtSignalDtmProxy.INetworkData.ActiveProtocols.Set.Execute(() => originalDtmProxy.NetworkData.ActiveProtocols = activeProtocols, _Logger,
				_LifetimeManager.ExecutionEngine.OutgoingSignalConnector, signal.DeviceRoleContainer,
				true);
            
			signal.SetExecutionResult(VoidSignalResult.Value);
        }
        #endregion
    }
}
