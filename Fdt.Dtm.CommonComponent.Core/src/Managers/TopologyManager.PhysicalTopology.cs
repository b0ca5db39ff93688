/*
 * Carries out incoming custom-code signals by forwarding each one to the matching topology
 * interface of the frame and writing the frame's answer back onto the signal. The parent and
 * sibling node queries run at once: they check that the frame's ITopology is present, run the call
 * through the FdtSignal wrapper with the logger and outgoing signal connector, and reject a null
 * answer. The physical topology connection operations instead start a nested asynchronous signal
 * through _SignalProcessor, handing it a lambda of null checks, a lambda that calls the frame's
 * Begin method and a lambda that calls the matching End method and completes the signal. The
 * channel controller signals change local channel state and save persistent data before
 * completing.
 */
namespace Fdt.Dtm.CommonComponent.Core.Managers
{
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	
	using Fdt.Dtm.CommonComponent.Contract;
	using Fdt.Dtm.CommonComponent.Contract.Topology;
	using Fdt.Dtm.CommonComponent.Core.Signals;
	using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
	using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
	using Fdt.Frame;
	
	using CustomCodeSignal = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal;
	using FdtSignal = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal;
	
	/// <summary>
	/// Contains the signal callbacks used for signals which use topology specific frame interfaces
	/// </summary>
	internal sealed partial class TopologyManager: ISignalConnector
	{
		/// <summary>
		/// Processes the topology GetParentNodes call.
		/// </summary>
		/// <param name="processingSignal">
		/// The signal.
		/// </param>
		private void ProcessTopologyGetParentNodesCall(ISignal processingSignal)
		{
			// Cast turns the generic signal into its typed form; the result is later set on this
			// typed signal, not on processingSignal.
			Signal<VoidSignalParameters, ParentTopologyNodes> signal =
				CustomCodeSignal.CommonComponent.Frame.ITopology.GetParentNodes.Cast(processingSignal);
	
			// The interface is read on every call, so a frame that offers no Topology interface
			// fails here with an FdtOperationFailedException built by ExceptionFactory.
			ITopology frameTopologyInterface = _FrameInterface.Topology;
	        
			if (frameTopologyInterface == null)
			{
				throw ExceptionFactory.FdtOperationFailedException(
					this,
					_Logger,
					"The frame Topology interface is not available.");
			}
			
			// The method group is passed rather than called, so the FdtSignal wrapper makes the
			// actual frame call together with the logger and outgoing signal connector.
			ParentTopologyNodes result = FdtSignal.Frame.ITopology.GetParentNodes.Execute(
				frameTopologyInterface.GetParentNodes,
				_Logger,
				_LifetimeManager.ExecutionEngine.OutgoingSignalConnector,
				null,
				true);
			// A null answer from the frame is turned into a failure, so this signal never
			// completes with a null result.
			if (result == null)
			{
				throw ExceptionFactory.FdtOperationFailedException(
					this,
					_Logger,
					"The frame Topology interface GetParentNodes() call returned null.");
			}
			
			// Reached only when the interface existed and the frame returned a non-null result.
			signal.SetExecutionResult(result);
		}
	
		/// <summary>
		/// Processes the topology GetSiblingNodes call.
		/// </summary>
		/// <param name="processingSignal">
		/// The signal.
		/// </param>
		private void ProcessTopologyGetSiblingNodesCall(ISignal processingSignal)
		{
			Signal<CustomCodeSignal.CommonComponent.Frame.ITopology.GetSiblingNodesParameters, SiblingTopologyNodes> signal =
				CustomCodeSignal.CommonComponent.Frame.ITopology.GetSiblingNodes.Cast(processingSignal);
	
			ITopology frameTopologyInterface = _FrameInterface.Topology;
	        
			if (frameTopologyInterface == null)
			{
				throw ExceptionFactory.FdtOperationFailedException(
					this,
					_Logger,
					"The frame Topology interface is not available.");
			}
	
			// The filter is copied into a local so the lambda below captures this value rather
			// than reading the signal again when it runs.
			SiblingFilter siblingFilter = signal.Parameters.SiblingFilter;
			// A lambda is needed here, unlike GetParentNodes, because the frame call takes the
			// filter as an argument.
			SiblingTopologyNodes result = FdtSignal.Frame.ITopology.GetSiblingNodes.Execute(
				() => frameTopologyInterface.GetSiblingNodes(siblingFilter),
				_Logger,
				_LifetimeManager.ExecutionEngine.OutgoingSignalConnector,
				null,
				true);
			if (result == null)
			{
				throw ExceptionFactory.FdtOperationFailedException(
					this,
					_Logger,
					"The frame Topology interface GetSiblingNodes() call returned null.");
			}
			
			signal.SetExecutionResult(result);
		}
		
		/// <summary>
		/// Processes the physical topology begin add connection call.
		/// </summary>
		/// <param name="processingSignal">
		/// The signal.
		/// </param>
		private void ProcessPhysicalTopologyBeginAddConnectionCall(ISignal processingSignal)
		{
			Signal<CustomCodeSignal.CommonComponent.Frame.IPhysicalTopology.BeginAddConnectionParameters, VoidSignalResult>
				signal = CustomCodeSignal.CommonComponent.Frame.IPhysicalTopology.BeginAddConnection.Cast(processingSignal);
	
			// Both values are taken into locals when the signal is started; the lambdas below
			// capture these locals, so they use the interface and connection seen at this moment.
			IPhysicalTopology framePhysicalTopologyInterface = _FrameInterface.PhysicalTopology;
			Connection newConnection = signal.Parameters.NewConnection;
			
			// The first lambda holds the null checks, the second starts the frame operation and
			// hands on asyncCallback so the frame can report completion (progressCallback is not
			// used and the state is null), and the third finishes it.
			_SignalProcessor
				.StartNestedAsyncSignal<FdtSignal.Frame.IPhysicalTopology>(
					FdtSignal.Frame.IPhysicalTopology.BeginAddConnection,
					signal,
					_Logger,
					_LifetimeManager.ExecutionEngine,
					() =>
						{
							// Unlike the query handlers, these checks are not made before the call
							// but are handed over as a lambda to StartNestedAsyncSignal.
							if (framePhysicalTopologyInterface == null)
							{
								throw ExceptionFactory.FdtOperationFailedException(
									this,
									_Logger,
									"The frame IPhysicalTopology interface is not available.");
							}
							
							if (newConnection == null)
							{
								throw ExceptionFactory.FdtOperationFailedException(
									this,
									_Logger,
									"The 'newConnection' parameter is null.");
							}
						},
					(progressCallback, asyncCallback) => framePhysicalTopologyInterface.BeginAddConnection(
						newConnection,
						asyncCallback,
						null),
					asyncResult =>
						{
							// The same asyncResult is checked and then handed to EndAddConnection,
							// pairing it with the BeginAddConnection call above.
							CheckParameters(asyncResult);
							
							framePhysicalTopologyInterface.EndAddConnection(asyncResult);
							
							// The operation returns no data, so the shared VoidSignalResult.Value
							// marks success.
							signal.SetExecutionResult(VoidSignalResult.Value);
						},
					null,
					null,
					false);
		}
		
		/// <summary>
		/// Processes the physical topology begin get connections call.
		/// </summary>
		/// <param name="processingSignal">
		/// The signal.
		/// </param>
		private void ProcessPhysicalTopologyBeginGetConnectionsCall(ISignal processingSignal)
		{
			Signal<CustomCodeSignal.CommonComponent.Frame.IPhysicalTopology.BeginGetConnectionsParameters, FdtList<Connection>> signal =
				CustomCodeSignal.CommonComponent.Frame.IPhysicalTopology.BeginGetConnections.Cast(processingSignal);
	
			// Same pattern as adding a connection, but the input is a device node and the result
			// is a list of connections.
			IPhysicalTopology framePhysicalTopologyInterface = _FrameInterface.PhysicalTopology;
			TopologyNode device = signal.Parameters.Device;
			
			_SignalProcessor
				.StartNestedAsyncSignal<FdtSignal.Frame.IPhysicalTopology>(
					FdtSignal.Frame.IPhysicalTopology.BeginGetConnections,
					signal,
					_Logger,
					_LifetimeManager.ExecutionEngine,
					() =>
						{
							if (framePhysicalTopologyInterface == null)
							{
								throw ExceptionFactory.FdtOperationFailedException(
									this,
									_Logger,
									"The frame IPhysicalTopology interface is not available.");
							}
							
							// The device is the only argument, so it is the only one that must be
							// non-null besides the interface.
							if (device == null)
							{
								throw ExceptionFactory.FdtOperationFailedException(
									this,
									_Logger,
									"The 'device' parameter is null.");
							}
						},
					(progressCallback, asyncCallback) => framePhysicalTopologyInterface.BeginGetConnections(
						device,
						asyncCallback,
						null),
					asyncResult =>
						{
							CheckParameters(asyncResult);
							
							// EndGetConnections supplies the list that becomes the signal's
							// result.
							FdtList<Connection> result = framePhysicalTopologyInterface.EndGetConnections(asyncResult);
							
							signal.SetExecutionResult(result);
						},
					null,
					null,
					false);
		}
	
		/// <summary>
		/// Processes the physical topology begin move connection call.
		/// </summary>
		/// <param name="processingSignal">
		/// The signal.
		/// </param>
		private void ProcessPhysicalTopologyBeginMoveConnectionCall(ISignal processingSignal)
		{
			Signal<CustomCodeSignal.CommonComponent.Frame.IPhysicalTopology.BeginMoveConnectionParameters, VoidSignalResult>
				signal = CustomCodeSignal.CommonComponent.Frame.IPhysicalTopology.BeginMoveConnection.Cast(processingSignal);
	
			// Moving needs both connections; they are captured here and passed to the frame as old
			// first, then new.
			IPhysicalTopology framePhysicalTopologyInterface = _FrameInterface.PhysicalTopology;
			Connection oldConnection = signal.Parameters.OldConnection;
			Connection newConnection = signal.Parameters.NewConnection;
			
			_SignalProcessor
				.StartNestedAsyncSignal<FdtSignal.Frame.IPhysicalTopology>(
					FdtSignal.Frame.IPhysicalTopology.BeginMoveConnection,
					signal,
					_Logger,
					_LifetimeManager.ExecutionEngine,
					() =>
						{
							if (framePhysicalTopologyInterface == null)
							{
								throw ExceptionFactory.FdtOperationFailedException(
									this,
									_Logger,
									"The frame IPhysicalTopology interface is not available.");
							}
							
							// newConnection is checked before oldConnection, so when both are null
							// the reported message names 'newConnection'.
							if (newConnection == null)
							{
								throw ExceptionFactory.FdtOperationFailedException(
									this,
									_Logger,
									"The 'newConnection' parameter is null.");
							}
							
							if (oldConnection == null)
							{
								throw ExceptionFactory.FdtOperationFailedException(
									this,
									_Logger,
									"The 'oldConnection' parameter is null.");
							}
						},
					(progressCallback, asyncCallback) => framePhysicalTopologyInterface.BeginMoveConnection(
						oldConnection,
						newConnection,
						asyncCallback,
						null),
					asyncResult =>
						{
							// Completion mirrors the add case: check the async result, call
							// EndMoveConnection with it, then report a void result.
							CheckParameters(asyncResult);
							
							framePhysicalTopologyInterface.EndMoveConnection(asyncResult);
							
							signal.SetExecutionResult(VoidSignalResult.Value);
						},
					null,
					null,
					false);
		}
	
		/// <summary>
		/// Processes the physical topology begin remove connection call.
		/// </summary>
		/// <param name="processingSignal">
		/// The signal.
		/// </param>
		private void ProcessPhysicalTopologyBeginRemoveConnectionCall(ISignal processingSignal)
		{
			Signal<CustomCodeSignal.CommonComponent.Frame.IPhysicalTopology.BeginRemoveConnectionParameters, VoidSignalResult>
				signal = CustomCodeSignal.CommonComponent.Frame.IPhysicalTopology.BeginRemoveConnection.Cast(processingSignal);
	
			// Removing needs only the existing connection, which is captured here for the lambdas.
			IPhysicalTopology framePhysicalTopologyInterface = _FrameInterface.PhysicalTopology;
			Connection oldConnection = signal.Parameters.OldConnection;
			
			_SignalProcessor
				.StartNestedAsyncSignal<FdtSignal.Frame.IPhysicalTopology>(
					FdtSignal.Frame.IPhysicalTopology.BeginRemoveConnection,
					signal,
					_Logger,
					_LifetimeManager.ExecutionEngine,
					() =>
						{
							if (framePhysicalTopologyInterface == null)
							{
								throw ExceptionFactory.FdtOperationFailedException(
									this,
									_Logger,
									"The frame IPhysicalTopology interface is not available.");
							}
							
							// Without this check a null connection would be passed on to the
							// frame's BeginRemoveConnection.
							if (oldConnection == null)
							{
								throw ExceptionFactory.FdtOperationFailedException(
									this,
									_Logger,
									"The 'oldConnection' parameter is null.");
							}
						},
					(progressCallback, asyncCallback) => framePhysicalTopologyInterface.BeginRemoveConnection(
						oldConnection,
						asyncCallback,
						null),
					asyncResult =>
						{
							// EndRemoveConnection must receive the asyncResult produced by the
							// matching BeginRemoveConnection call.
							CheckParameters(asyncResult);
							
							framePhysicalTopologyInterface.EndRemoveConnection(asyncResult);
							
							signal.SetExecutionResult(VoidSignalResult.Value);
						},
					null,
					null,
					false);
		}
	
		/// <summary>
		/// Processes the topology connection HLC set communication channels call.
		/// </summary>
		/// <param name="processingSignal">
		/// The signal.
		/// </param>
		private void ProcessSetCommunicationChannelsCall(ISignal processingSignal)
		{
			Signal<CustomCodeSignal.CommonComponent.IChannelController.SetCommunicationChannelsParameters, VoidSignalResult>
				signal = CustomCodeSignal.CommonComponent.IChannelController.SetCommunicationChannels.Cast(processingSignal);
	
			// The configurations are taken as given from the signal; this handler does no checks
			// of its own on them.
			IEnumerable<CommunicationChannelConfiguration> channelConfigurations = signal.Parameters.ChannelConfigurations;
			
			// Channel state is changed locally rather than through a frame interface, so this
			// handler runs at once with no nested signal.
			SetChannelsConfiguration(channelConfigurations);
	
			// Saving comes after applying, so the stored data holds the new configuration; if
			// SetChannelsConfiguration throws, nothing is saved and no result is set.
			SavePersistentData();
			
			signal.SetExecutionResult(VoidSignalResult.Value);
		}
	
		/// <summary>
		/// Processes the topology connection HLC set supported protocols call.
		/// </summary>
		/// <param name="processingSignal">
		/// The signal.
		/// </param>
		private void ProcessSetSupportedProtocolsCall(ISignal processingSignal)
		{
			Signal<CustomCodeSignal.CommonComponent.IChannelController.SetSupportedProtocolsParameters, VoidSignalResult> signal =
				CustomCodeSignal.CommonComponent.IChannelController.SetSupportedProtocols.Cast(processingSignal);
	
			// Protocols are set for one channel, named by channelId, unlike
			// SetCommunicationChannels which takes a whole set of configurations.
			string channelId = signal.Parameters.ChannelId;
			IEnumerable<BusCategory> supportedProtocols = signal.Parameters.SupportedProtocols;
			
			SetSupportedProtocols(channelId, supportedProtocols);
	
			// As with the channel configuration, the changed protocols are saved before the signal
			// is marked as done.
			SavePersistentData();
			
			signal.SetExecutionResult(VoidSignalResult.Value);
		}
	}
}
