/*
 * Handles the frame's enable, disable and stop communication signals, and the child channel's
 * connect, cancel and disconnect signals. Enabling checks the parent channel proxy against the
 * DTM's category and, when a parent channel is needed, reads its supported protocols and keeps the
 * proxies. It then builds a ParentCommunicationChannel and hands it to the DtmComponent, calls the
 * device model's StartCommunication, and records whether the child side, the parent side or both
 * use sequential communication. Stopping checks that no parent connection, online operation or
 * scan request is still active, cleans up the connections and clears the parent channel that
 * enabling set. Child connect and disconnect keep DtmConnection objects in step with the device
 * model's asynchronous calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Fdt;
using Fdt.Communication;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Topology;
using Fdt.Dtm.CommonComponent.Core.Managers.CommunicationManagement;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Core.Signals;
using ICommunicationController = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.ICommunicationController;
using IChildCommunication = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.ChildCommunicationChannel.IChildCommunication;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using DtmSignal = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.IDtm;
using ParentChannelSignal = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.ICommunicationChannel.ParentChannel;
using ChildCommunicationSignal = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ICommunication;
using CommonComponentSignal = Fdt.Dtm.CommonComponent.Core.Signals.InternalSignal.CommonComponent;

namespace Fdt.Dtm.CommonComponent.Core.Managers
{
	internal sealed partial class CommunicationManager : ISignalConnector
	{
		/// <summary>
		/// Maps the internal state machine state to the public OnlineState. Several internal states
		/// fold into one public value: CommunicationAllowed, NotConnected and Standby all give
		/// Offline. An enum value not listed here throws ArgumentOutOfRangeException.
		/// </summary>
		internal static OnlineState ConvertOnlineState(DtmOnlineState state, bool deviceTypeCheckFailed)
		{
			switch (state)
			{
				case DtmOnlineState.CommunicationAllowed:
				case DtmOnlineState.NotConnected:
				case DtmOnlineState.Standby:
					return OnlineState.Offline;
				case DtmOnlineState.Disturbed:
					return OnlineState.Disturbed;
				case DtmOnlineState.Connecting:
					return OnlineState.Connecting;
				case DtmOnlineState.Connected:
				case DtmOnlineState.CheckingDevice:
					return OnlineState.Connected;
				case DtmOnlineState.Online:
					// Callers pass true when the device type check was rejected. So Online with a
					// rejected check is reported as Disconnecting, and Online with any other
					// result is reported as Online.
					return deviceTypeCheckFailed ? OnlineState.Disconnecting : OnlineState.Online;
				case DtmOnlineState.Disconnecting:
					return OnlineState.Disconnecting;
				case DtmOnlineState.CommunicationNotAllowed:
				case DtmOnlineState.Inactive:
					return OnlineState.Undefined;
				default:
					throw new ArgumentOutOfRangeException("state");
			}
		}

		/// <summary>
		/// Its incoming and outgoing signal connectors are the routes used below for internal
		/// signals and for calls into custom code.
		/// </summary>
		public InteractionController<DtmOnlineState> InteractionController
		{
			get
			{
				return _InteractionController;
			}
		}

		#region Child channel

		#region [Child] Unregister connection

		/// <summary>
		/// The removal runs as an asynchronous internal signal on the incoming connector, not
		/// inline on the caller's thread. childConnection is captured by the lambda until that
		/// signal runs.
		/// </summary>
		private void UnregisterChildConnection(DtmConnection childConnection)
		{
			SignalExecutionExtension.AsyncExecute(
				CommonComponentSignal.CommunicationManager.UnregisterChildConnection,
				s =>
				{
					_ParentConnection.UnregisterChildConnection(childConnection);
				},
				_Logger,
				_InteractionController.IncomingSignalConnector);
		}

		#endregion

		#region [User] EnableCommunication

		/// <summary>
		/// Process the Dtm.EnableCommunication signal.
		/// </summary>
		private void ProcessEnableCommunication(ISignal processingSignal)
		{
			// The parameters are validated before anything is stored. For a non-communication DTM,
			// a null proxy or a null Communication object is rejected before the try block.
			Signal<DtmSignal.EnableCommunicationParameters, VoidSignalResult> enableCommunicationSignal = DtmSignal.EnableCommunication.Cast(processingSignal);
			CheckEnableCommunicationParameters(enableCommunicationSignal.Parameters);
			// This stays null for a communication DTM and is passed on as null to
			// CreateParentCommunicationChannel.
			IEnumerable<BusCategory> parentChannelSupportedProtocols = null;
			try
			{
				// Device, remote and gateway DTMs talk through a parent channel, so they need a
				// proxy. A pure communication DTM must not get one.
				if (_ConfigurationManager.GetDeviceTypeCategory() != DtmCategory.Communication)
				{
					// When we have a DTM that uses the parent channel then parameter CommunicationChannelProxy
					// shall not be null and the supported protocols shall be read and stored.
					if (enableCommunicationSignal.Parameters.CommunicationChannelProxy == null)
					{
						throw ExceptionFactory.FdtInvalidCommunicationChannelException(this, _Logger, "The parent communication channel cannot be null.");
					}

					// Read and store the supported protocols. This operation can be disturbed or can fail.
					parentChannelSupportedProtocols = SignalExecutionExtension.Execute(ParentChannelSignal.SupportedProtocols.Get,
						() => enableCommunicationSignal.Parameters.CommunicationChannelProxy.SupportedProtocols,
						_Logger,
						_LifetimeManager.ExecutionEngine.OutgoingSignalConnector,
						logCallScope: true);

					// Check whether we support any of the provided protocols.
					CheckSupportedProtocols(parentChannelSupportedProtocols);

					// The protocols are stored only after CheckSupportedProtocols has accepted
					// them. A rejected channel leaves the field as it was.
					_ParentChannelSupportedProtocols = parentChannelSupportedProtocols;

					// Store the parent channel proxy.
					_OriginalParentChannelCommunicationProxy = enableCommunicationSignal.Parameters.CommunicationChannelProxy.Communication;
					// The scanning and subscription proxies may be null. Only their presence
					// matters later, when CreateParentCommunicationChannel chooses which adapters
					// to build.
					_OriginalParentChannelScanningProxy = enableCommunicationSignal.Parameters.CommunicationChannelProxy.Scanning;
					_OriginalParentChannelSubscriptionProxy = enableCommunicationSignal.Parameters.CommunicationChannelProxy.Subscription;
				}
				else
				{
					// When we have a communication DTM then parameter CommunicationChannelProxy
					// shall be null. 
					if(enableCommunicationSignal.Parameters.CommunicationChannelProxy != null)
					{
						// A communication DTM that is given a proxy is rejected rather than having
						// the proxy ignored.
						throw ExceptionFactory.FdtInvalidCommunicationChannelException(this, _Logger, "The parent communication channel shall be null for communication DTM.");
					}

					// Clearing all three proxies means the parent channel built below for a
					// communication DTM gets only the communication adapter.
					_OriginalParentChannelCommunicationProxy = null;
					_OriginalParentChannelScanningProxy = null;
					_OriginalParentChannelSubscriptionProxy = null;
				}
			}
			catch (FdtOperationFailedException)
			{
				// Exceptions that are already of the expected kinds pass through unchanged, so
				// they are not wrapped a second time by the generic handler.
				throw;
			}
			catch (FdtInvalidCommunicationChannelException)
			{
				throw;
			}
			catch (Exception ex)
			{
				// Any other failure, for example an exception thrown while the proxy's
				// SupportedProtocols is read, becomes an invalid communication channel exception.
				throw ExceptionFactory.FdtInvalidCommunicationChannelException(this, _Logger, ex, "Cannot read supported protocols from the parent communication channel.");
			}

			try
			{
				// The channel is assigned to the DtmComponent before StartCommunication runs. This
				// order matters because the category switch below reads
				// DtmComponent.ParentCommunicationChannel.UseSequentialCommunication.
				ParentCommunicationChannel parentCommunicationChannel = CreateParentCommunicationChannel(_OriginalParentChannelScanningProxy,_OriginalParentChannelSubscriptionProxy,parentChannelSupportedProtocols, _Logger, _InteractionController);
				_LifetimeManager.DtmComponent.ParentCommunicationChannel = parentCommunicationChannel;

				// Invoke the corresponding custom code.
				SignalExecutionExtension.Execute(ICommunicationController.StartCommunication,
					() =>
					{
						// Invoke the custom code that starts the communication.
						_LifetimeManager.DeviceModel.CommunicationController.StartCommunication(enableCommunicationSignal.Parameters.ConnectMode, enableCommunicationSignal.Parameters.DeviceTypeCheckMode);
						// Store the device type check mode.
						_ParentConnection.SetDeviceTypeCheckMode(enableCommunicationSignal.Parameters.DeviceTypeCheckMode);

						// Check the kind of DTM.
						switch (_ConfigurationManager.GetDeviceTypeCategory())
						{

							// A pure communication DTM only sets the child flag. The parent flag
							// is left unchanged.
							case DtmCategory.Communication:
								// For a pure communication DTM only the child side is active.
								// We determine if sequential communication shall be used.
								_UseChildSequentialCommunication = _LifetimeManager.DeviceModel.ChildCommunicationChannel.UseSequentialCommunication;
								break;

							// Gateways read the child flag only when the device model has child
							// channels. They always read the parent flag.
							case DtmCategory.StandaloneGateway:
							case DtmCategory.StandaloneGatewayChild:
							case DtmCategory.StandaloneGatewayParent:
								// For stand-alone gateways we determine if sequential communication
								// shall be used on their child side only if they have child communication.
								if (_LifetimeManager.DeviceModel.HasIChannels)
								{
									_UseChildSequentialCommunication = _LifetimeManager.DeviceModel.ChildCommunicationChannel.UseSequentialCommunication;
								}
								// We determine if sequential communication shall be used on their parent
								// side.
								_UseParentSequentialCommunication = _LifetimeManager.DtmComponent.ParentCommunicationChannel.UseSequentialCommunication;
								break;

							case DtmCategory.Device:
							case DtmCategory.Remote:
								// For embedded/remote DTMs only the parent side is active.
								// We determine if sequential communication shall be used
								// on their parent side.
								_UseParentSequentialCommunication = _LifetimeManager.DtmComponent.ParentCommunicationChannel.UseSequentialCommunication;
								break;

							// An unknown category ends up in the generic catch below. It is
							// reported as FdtOperationFailedException and the parent channel is
							// cleared.
							default:
								throw new NotImplementedException("Unknown device type category");
						}

						// The result is set only after StartCommunication and the category switch
						// have succeeded.
						enableCommunicationSignal.SetExecutionResult(VoidSignalResult.Value);

						// Register for the OnDeviceStatusChange event.
						if (_LifetimeManager.DeviceModel.HasIOnlineOperations)
						{
							// The handler added here is removed again in
							// ProcessDisableCommunication.
							_LifetimeManager.DeviceModel.OnlineOperations.DeviceStatusChanged += OnDeviceStatusChanged;
						}
					},
					_Logger,
					_InteractionController.OutgoingSignalConnector,
					logCallScope: true);
			}
			catch (FdtInvalidStateException)
			{
				// Every failure path clears the parent channel, so a failed enable leaves no
				// channel on the DtmComponent. Invalid-state and invalid-channel exceptions are
				// rethrown as they are. All others are wrapped.
				_LifetimeManager.DtmComponent.ParentCommunicationChannel = null;
				throw;
			}
			catch (FdtInvalidCommunicationChannelException)
			{
				_LifetimeManager.DtmComponent.ParentCommunicationChannel = null;
				throw;
			}
			catch (Exception ex)
			{
				_LifetimeManager.DtmComponent.ParentCommunicationChannel = null;
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, ex, "The device model failed to enable communication.");
			}

		}
		/// <summary>
		/// Picks a constructor overload based on which of the two proxies is non-null. The
		/// communication adapter is always included. The proxies themselves are not passed on: each
		/// adapter is built from the logger and the interaction controller. Because the four
		/// branches cover every combination, the result is never null. Example: scanning non-null
		/// and subscription null gives a channel with the communication and scanning adapters only.
		/// </summary>
		public static ParentCommunicationChannel CreateParentCommunicationChannel(IScanning scanningProxy, ISubscription subscriptionProxy, IEnumerable<BusCategory> parentChannelSupportedProtocols, DtmLogger logger, InteractionController<DtmOnlineState> interactionController)
		{
			bool hasScanning = scanningProxy != null;
			bool hasSubscription = subscriptionProxy != null;

			ParentCommunicationChannel parentCommunicationChannel=null;

			if (!hasScanning && !hasSubscription)
			{
				parentCommunicationChannel = new ParentCommunicationChannel(
					interactionController,
					new ParentCommunicationSignalAdapter(logger, interactionController),
					parentChannelSupportedProtocols);
			}
			else if (hasScanning && !hasSubscription)
			{
				parentCommunicationChannel = new ParentCommunicationChannel(
					interactionController,
					new ParentCommunicationSignalAdapter(logger, interactionController),
					new ParentScanningSignalAdapter(logger, interactionController),
					parentChannelSupportedProtocols);
			}
			else if (!hasScanning && hasSubscription)
			{
				parentCommunicationChannel = new ParentCommunicationChannel(
					interactionController,
					new ParentCommunicationSignalAdapter(logger, interactionController),
					new ParentSubscriptionSignalAdapter(logger, interactionController),
					parentChannelSupportedProtocols);
			}
			else if (hasScanning && hasSubscription)
			{
				parentCommunicationChannel = new ParentCommunicationChannel(
					interactionController,
					new ParentCommunicationSignalAdapter(logger, interactionController),
					new ParentScanningSignalAdapter(logger, interactionController),
					new ParentSubscriptionSignalAdapter(logger, interactionController),
					parentChannelSupportedProtocols);
			}
			return parentCommunicationChannel;
		}

		#endregion

		#region [User] DisableCommunication

		/// <summary>
		/// Clears StopCommunicationRequested and unsubscribes from device status changes through
		/// the custom-code signal. It then runs the internal Finalize signal, whose body here is
		/// empty, on the incoming connector, and only after that reports success.
		/// </summary>
		private void ProcessDisableCommunication(ISignal processingSignal)
		{
			Signal<VoidSignalParameters, VoidSignalResult> disableCommunicationSignal = DtmSignal.DisableCommunication.Cast(processingSignal);

			// Invoke the custom code that disables the communication.
			SignalExecutionExtension.Execute(ICommunicationController.DisableCommunication,
				() =>
				{
					// Unregister from the OnDeviceStatusChange event.
					_OnlineStateMachine.StopCommunicationRequested = false;
					// This mirrors the subscription made during enable. It is guarded by the same
					// HasIOnlineOperations check.
					if (_LifetimeManager.DeviceModel.HasIOnlineOperations)
					{
						_LifetimeManager.DeviceModel.OnlineOperations.DeviceStatusChanged -= OnDeviceStatusChanged;
					}
				},
				_Logger,
				_InteractionController.OutgoingSignalConnector,
				logCallScope: true);

			// Clean up, release the settings, abort everything ala disturb.
			SignalExecutionExtension.Execute(CommonComponentSignal.CommunicationManager.Finalize,
				() =>
				{
				},
				_Logger,
				_InteractionController.IncomingSignalConnector,
				logCallScope: true);

			// The result is set only after both signals have executed without throwing.
			disableCommunicationSignal.SetExecutionResult(VoidSignalResult.Value);
		}

		#endregion

		#region [User] StopCommunication

		/// <summary>
		/// StopCommunicationRequested is set before the device model's BeginStopCommunication
		/// starts. The completion lambda first ends the custom call. It then requires that the
		/// parent connection is closed and not in transition, and that no online operation or scan
		/// request is active. After that it cleans up child connections, then the parent
		/// connection, then aborted state, and finally clears the parent channel. An exception
		/// thrown by any of these checks stops the remaining steps.
		/// </summary>
		private void ProcessBeginStopCommunication(ISignal processingSignal)
		{
			Signal<VoidSignalParameters, VoidSignalResult> beginStopCommunicationSignal = DtmSignal.StopCommunication.Begin.Cast(processingSignal);

			_OnlineStateMachine.StopCommunicationRequested = true;

			// Invoke the corresponding custom code.
			_SignalProcessor.StartNestedAsyncSignal(ICommunicationController.StopCommunication.Begin,
				beginStopCommunicationSignal,
				_Logger,
				_InteractionController,
				null,
				(progressCallback, asyncCallback) => _LifetimeManager.DeviceModel.CommunicationController.BeginStopCommunication(progressCallback, asyncCallback, null),
				asyncResult =>
				{
					_LifetimeManager.DeviceModel.CommunicationController.EndStopCommunication(asyncResult);

					// These checks run after EndStopCommunication, so they test the state that the
					// custom code left behind.
					if (_ParentConnection.IsConnectionEstablished())
					{
						throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The one from parent connection was not closed correctly.");
					}
					if (_ParentConnection.HasActiveParentConnections())
					{
						throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The parent channel is still connecting or disconnecting.");
					}

					CheckActiveOnlineOperations();
					CheckActiveScanRequests();

					// Child connections are cleaned up before the parent connection.
					CleanupChildConnections();

					CleanupParentConnection(_ParentConnection);

					CleanupAbortedState(_ParentConnection);

					// Cleanup parent communication channel
					_LifetimeManager.DtmComponent.ParentCommunicationChannel = null;

					// Success is reported only after every check and cleanup step has passed.
					beginStopCommunicationSignal.SetExecutionResult(VoidSignalResult.Value);
				},
				null,
				null);
		}

		/// <summary>
		/// The work happens in the Begin completion. This handler only runs an empty custom-code
		/// signal and then sets the result.
		/// </summary>
		private void ProcessEndStopCommunication(ISignal processingSignal)
		{
			Signal<VoidSignalParameters, VoidSignalResult> endStopCommunicationSignal = DtmSignal.StopCommunication.End.Cast(processingSignal);

			// Invoke the custom code that handles the end of stop communication.
			SignalExecutionExtension.Execute(ICommunicationController.StopCommunication.End,
				() => { },
				_Logger,
				_InteractionController.OutgoingSignalConnector,
				logCallScope: true);

			endStopCommunicationSignal.SetExecutionResult(VoidSignalResult.Value);
		}

		#endregion

		/// <summary>
		/// A parent channel is accepted when at least one active device type entry marked Required
		/// has the same ProtocolId as a parent entry marked Supported. Example: the device requires
		/// protocol P and the parent lists P as Supported, so the check passes. If the parent lists
		/// P with any other type, there is no match. An empty list from either side throws.
		/// </summary>
		private void CheckSupportedProtocols(IEnumerable<BusCategory> supportedProtocols)
		{
			bool supported = false;
			foreach (BusCategory activeDeviceTypeBusCategory in _ConfigurationManager.GetActiveDeviceTypeBusCategories())
			{
				foreach (BusCategory supportedProtocol in supportedProtocols)
				{
					if (supportedProtocol.ProtocolId == activeDeviceTypeBusCategory.ProtocolId)
					{
						if (activeDeviceTypeBusCategory.CommunicationType == BusCategory.CategoryType.Required && supportedProtocol.CommunicationType == BusCategory.CategoryType.Supported)
						{
							supported = true;
							// The first match ends the inner loop, and the check below then ends
							// the outer loop.
							break;
						}
					}
				}
				if (supported)
				{
					break;
				}
			}

			if (!supported)
			{
				throw ExceptionFactory.FdtInvalidCommunicationChannelException(this, _Logger, "The parent communication channel doesn't provide communication protocol that is required for this device DTM.");
			}
		}

		/// <summary>
		/// Check the EnableCommunicationParameters parameters.
		/// </summary>
		private void CheckEnableCommunicationParameters(DtmSignal.EnableCommunicationParameters parameters)
		{
			// Check that parent proxy is not null.
			if (_ConfigurationManager.GetDeviceTypeCategory() != DtmCategory.Communication)
			{
				// This check applies only to DTMs that use a parent channel. A communication DTM
				// skips both null checks.
				if (parameters.CommunicationChannelProxy == null)
				{
					throw ExceptionFactory.FdtInvalidCommunicationChannelException(this, _Logger, "The parent communication channel proxy cannot be null.");
				}

				if (parameters.CommunicationChannelProxy.Communication == null)
				{
					throw ExceptionFactory.FdtInvalidCommunicationChannelException(this, _Logger, "The Communication object from parent communication channel proxy cannot be null.");
				}
			}

			// Check that communication object from device model is not null.
			if (_LifetimeManager.DeviceModel.CommunicationController == null)
			{
				// Every category needs the device model's CommunicationController, because enable
				// calls StartCommunication on it.
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The device model shall return correct IDeviceModel.Communication property.");
			}
		}

		#endregion

		#region Child communication

		/// <summary>
		/// Check the ConnectParameters.
		/// </summary>
		private void CheckBeginConnectParameters(ChildCommunicationSignal.BeginConnectParameters parameters)
		{
			// The checks run in this order: abort callback, child DTM existence, an empty
			// ProtocolId, and protocol support. Only the last one throws ConnectRefused. The
			// others throw OperationFailed.
			if (parameters.AbortCallback == null)
			{
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The parameter AbortCallback cannot be null.");
			}

			string channelId = parameters.ChannelId;
			// An empty DtmSystemTag skips the check that the child exists. A non-empty tag must
			// name a child DTM on that channel.
			if (parameters.Request.DtmSystemTag != Guid.Empty)
			{
				if (!_TopologyManager.HasChildDtm(channelId, parameters.Request.DtmSystemTag))
				{
					throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The channel '{0}' has no child DTM '{1}'.", channelId, parameters.Request.DtmSystemTag);
				}
			}
			if (parameters.Request.ProtocolId.Equals(Guid.Empty))
			{
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The ProtocolId of the ConnectRequest for channel '{0}' is empty.", channelId);
			}

			// An unsupported protocol is reported as a refused connect, not as a failed operation.
			if (!_TopologyManager.IsProtocolSupported(channelId, parameters.Request.ProtocolId))
			{
				throw ExceptionFactory.FdtConnectRefusedException(this, _Logger, "The channel '{0}' doesn't support ProtocolId {1}.", channelId, parameters.Request.ProtocolId);
			}
		}

		#region [User] BeginConnect

		/// <summary>
		/// Process the BeginConnect signal.
		/// </summary>
		private void ProcessChildBeginConnect(ISignal processingSignal)
		{
			// Runs as a nested asynchronous signal. The preparation step validates the parameters,
			// removes aborted connections for the same channel and tag, adds a pending
			// DtmConnection and begins it. Then the device model's BeginConnect runs. The
			// completion calls EndConnect and binds the connection to the returned
			// CommunicationReference. The captured childConnection is shared by all the lambdas.
			Signal<ChildCommunicationSignal.BeginConnectParameters, ConnectResponse> childBeginConnectSignal = ChildCommunicationSignal.BeginConnect.Cast(processingSignal);
			string channelId = childBeginConnectSignal.Parameters.ChannelId;
			Guid dtmSystemTag = childBeginConnectSignal.Parameters.Request.DtmSystemTag;
			ConnectRequest request = childBeginConnectSignal.Parameters.Request;
			DtmConnection childConnection = null;

			// Invoke the corresponding custom code.
			_SignalProcessor.StartNestedAsyncSignal(IChildCommunication.BeginConnect,
				childBeginConnectSignal,
				_Logger,
				_InteractionController,
				() =>
				{
					CheckBeginConnectParameters(childBeginConnectSignal.Parameters);

					// Aborted connections for the same channel and tag are cleared before the new
					// pending one is added.
					CleanupAbortedChildConnections(channelId, dtmSystemTag);

					childConnection = AddPendingChildConnection(
						channelId,
						dtmSystemTag,
						childBeginConnectSignal.Parameters.AbortCallback
						);

					try
					{
						childConnection.BeginConnect();
					}
					catch (Exception ex)
					{
						// Any failure to begin the connection is reported with the connection's
						// description.
						throw ExceptionFactory.FdtOperationFailedException(this, _Logger, ex, "Cannot connect. {0}", childConnection.GetConnectionDescription());
					}
				},
				(progressCallback, asyncCallback) => _LifetimeManager.DeviceModel.ChildCommunicationChannel.Communication.BeginConnect(channelId, request, progressCallback, AbortCallbackFromChildChannelDtm, asyncCallback, null),
				asyncResult =>
				{
					ConnectResponse response = _LifetimeManager.DeviceModel.ChildCommunicationChannel.Communication.EndConnect(asyncResult);
					ConnectChildDtm(childConnection, response.CommunicationReference);
					childBeginConnectSignal.SetExecutionResult(response);
				},
				unhandledException =>
				{
					// Cleanup child connection.
					if (unhandledException != null)
					{
						// childConnection is still null when validation or cleanup failed before
						// the pending connection was added. In that case there is nothing to undo.
						if (childConnection != null)
						{
							CleanupPendingChildConnection(childConnection);
							childConnection.Release();
						}

						// The exception becomes the signal's result, so the requester gets the
						// failure.
						childBeginConnectSignal.SetExecutionResult(unhandledException);
					}
				});
		}

		#endregion

		#region [User] CancelConnect

		/// <summary>
		/// Process the CancelConnect signal.
		/// </summary>
		private void ProcessChildCancelConnect(ISignal processingSignal)
		{
			// Cancels the nested BeginConnect named by CancellingSignal. The device model's
			// CancelConnect receives that operation's async result. The cancel signal itself
			// succeeds straight away.
			Signal<CancelSignalParameters, VoidSignalResult> childCancelConnectSignal = ChildCommunicationSignal.CancelConnect.Cast(processingSignal);

			_SignalProcessor.CancelNestedOperation(childCancelConnectSignal.Parameters.CancellingSignal,
				asyncResult =>
				{
					// Invoke the corresponding custom code.
					SignalExecutionExtension.Execute(IChildCommunication.CancelConnect,
						() => _LifetimeManager.DeviceModel.ChildCommunicationChannel.Communication.CancelConnect(asyncResult),
						_Logger,
						_InteractionController.OutgoingSignalConnector,
						logCallScope: true);
				}
				);

			childCancelConnectSignal.SetExecutionResult(VoidSignalResult.Value);
		}

		#endregion

		#region [User] BeginDisconnect

		/// <summary>
		/// Process the BeginDisconnect signal.
		/// </summary>
		private void ProcessChildBeginDisconnect(ISignal processingSignal)
		{
			// The connection is found by CommunicationReference and must belong to the requested
			// channel. Example: a reference that belongs to channel A, sent in a request for
			// channel B, fails. An aborted connection fails with ConnectionAbortedException.
			Signal<ChildCommunicationSignal.BeginDisconnectParameters, DisconnectResponse> childBeginDisconnectSignal = ChildCommunicationSignal.BeginDisconnect.Cast(processingSignal);
			DisconnectRequest request = childBeginDisconnectSignal.Parameters.Request;
			DtmConnection childConnection = GetChildConnection(request.CommunicationReference);
			if (childConnection.ChannelId != childBeginDisconnectSignal.Parameters.ChannelId)
			{
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
					string.Format(CultureInfo.InvariantCulture, "The CommunicationReference of the DisconnectRequest on channel '{0}' belongs to channel '{1}'.",
					childBeginDisconnectSignal.Parameters.ChannelId,
					childConnection.ChannelId));
			}
			if (childConnection.IsAborted)
			{
				throw ExceptionFactory.FdtConnectionAbortedException(this, _Logger, "The Connection {0} on channel '{1}' is aborted.", childConnection.CommunicationReference, childConnection.ChannelId);
			}

			childConnection.BeginDisconnect(request.AbortPendingTransactions);

			// When AbortPendingTransactions is true then the pending transactions are aborted and the DisconnectRequest proceeded immediately.
			if (request.AbortPendingTransactions)
			{
				// Invoke the corresponding custom code.
				ExecuteChildBeginDisconnect(childConnection, childBeginDisconnectSignal);
			}
			// Otherwise, queue the signal and processed when destination Dtm has no pending transactions.
			else
			{
				// The disconnect waits on the connection until its pending transactions finish.
				// The queue is then nudged so that a signal already waiting can run.
				childConnection.SetPendingDisconnect(childBeginDisconnectSignal, ExecuteChildBeginDisconnect);
				
				// Try to process next queued signal (if any) - so that it's possible 
				// to trigger what has been queued.
				_SignalProcessor.TryBeginProcessSignal(childBeginDisconnectSignal.Identifier);
			}
		}

		#endregion

		#endregion
	}
}
