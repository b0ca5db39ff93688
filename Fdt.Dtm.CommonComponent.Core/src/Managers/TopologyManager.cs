/*
 * Connects a DTM's device model to the frame: it handles signals for private messaging and port
 * queries and keeps the per-channel lists of child DTMs and their lock counts. Execute routes each
 * incoming signal to the shared SignalProcessor, either synchronously or asynchronously. The
 * Process methods forward work to the device model's connectors through nested async signals and
 * write the results back onto the signal. InitializeMessageTypes must run before any message
 * check, because it creates the type set and its lock object. SetPersistentData loads channel
 * data, can remap child tags during a clone, and seeds the child lock counters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using Fdt.Communication;
using Fdt.Datatypes;
using Fdt.Dtm.Channels;
using Fdt.Dtm.CommonComponent.Core.Managers.TopologyManagement;
using Fdt.Dtm.CommonComponent.Core.Signals;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel;
using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm;
using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame;
using Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.Network;
using Fdt.Exceptions;
using Fdt.Frame;
using Fdt.Interfaces;

namespace Fdt.Dtm.CommonComponent.Core.Managers
{
	internal sealed partial class TopologyManager : ISignalConnector
	{
		#region Fields

		/// <summary>
		/// Stores all types that can be handled by device model.
		/// </summary>
		private HashSet<Type> _KnownMessageTypes;

		/// <summary>
		/// Synchronization object for <see cref="_KnownMessageTypes"/>.
		/// </summary>
		private object _KnownMessageTypesSyncObject;

		/// Logger used for logging global common component messages
		private readonly DtmLogger _Logger;

		/// Component used for processing signals
		private readonly SignalProcessor _SignalProcessor;

		/// <summary>
		/// Supplies the context for nested device-model calls and the outgoing connector that wraps
		/// direct device-model calls.
		/// </summary>
		private readonly InteractionController<InteractionControllerState> _InteractionController;

		/// <summary>
		/// Channel controller signal processing adapter
		/// </summary>
		private readonly ChannelControllerSignalAdapter _ChannelControllerSignalAdapter;

		/// Interface for communicating with frame.
		private Frame.IFrame _FrameInterface;

		/// Stores some configuration data.
		private readonly ConfigurationManager _ConfigurationManager;

		/// <summary>
		/// Gives access to the device model and to the execution engine used for frame calls.
		/// </summary>
		private readonly LifetimeManager _LifetimeManager;

		/// Synchronization object for component fields.
		private readonly object _SyncObject;

		/// Information about communication channels supported by this DTM.
		private CommunicationChannelInfo _CommunicationChannelInfos;

		/// Information about all communication channel instances supported by this DTM.
		private Dictionary<string, CommunicationChannelInstance> _CommunicationChannelInstances;

		/// Lock state of child DTMs
		private readonly Dictionary<Guid, int> _ChildDtmLockState;

		/// <summary>
		/// List of proxies for child DTMs. Key is the DTM system tag of the child DTM.
		/// </summary>
		private Dictionary<Guid, DtmProxySignalAdapter> _DtmProxies;

		/// <summary>
		/// Proxies for accessing roles of child DTMs.
		/// </summary>
		private Dictionary<DtmRoleAccessProxyKey, DtmProxyRoleAccessSignalAdapter> _DtmRoleProxies;

		/// <summary>
		/// Result of last child validation
		/// </summary>
		private ChildValidationResult _LastChildValidationResult;
		#endregion

		/// <summary>
		/// Signal types listed in SynchronousSignals run through the synchronous path. Every other
		/// type is started asynchronously, with false passed as the last flag. A null container
		/// throws before the signal is inspected.
		/// </summary>
		public void Execute(SignalExecutionContainer signalExecutionContainer)
		{
			if (signalExecutionContainer == null)
			{
				throw new ArgumentNullException("signalExecutionContainer");
			}

			if (SynchronousSignals.Contains(signalExecutionContainer.Signal.Type))
			{
				_SignalProcessor.StartSynchronousSignalProcessing(signalExecutionContainer.Signal.Identifier, signalExecutionContainer);
			}
			else
			{
				_SignalProcessor.StartAsynchronousSignalProcessing(signalExecutionContainer.Signal.Identifier, signalExecutionContainer, false);
			}
		}

		#region Public Properties
		/// <summary>
		/// Set from outside, because the constructor does not assign it.
		/// </summary>
		public ExecutionEngine ExecutionEngine { get; set; }
		
		/// Invokes outgoing events.
		public OutgoingEventInvoker OutgoingEventInvoker { get; set; }
		
		/// <summary>
		/// Created once in the constructor and never replaced, so callers always get the same
		/// adapter instance.
		/// </summary>
		public ChannelControllerSignalAdapter ChannelControllerSignalAdapter
		{
			get { return _ChannelControllerSignalAdapter; }
		}

		#endregion

		#region Internal Methods
		#region Device Communication

		#region IDtmMessaging called by Common Component
		/// Set a list of known message types.
		public void InitializeMessageTypes()
		{
			// Message types are fetched from the device model's connector, so there must be a
			// device model to query.
			if (_LifetimeManager.DeviceModel == null)
			{
				throw ExceptionFactory.InvalidOperationException(this, _Logger, "DeviceModel is null.");
			}

			// Both objects are replaced on every call. This clears any earlier set, and it also
			// supplies the lock object that the Check methods and CreateDtmMessageTypes need.
			// Locking on a null object throws, so those methods fail until this has run.
			_KnownMessageTypes = new HashSet<Type>();
			_KnownMessageTypesSyncObject = new object();

			StoreKnownMessageTypes();
		}
		#endregion
		#endregion

		/// <summary>
		/// Set persistent container containing all data.
		/// </summary>
		/// <param name="topologyPersistentData">Container containing topology persistent data.</param>
		/// <param name="isCloned">Indicating whether is SetPersistentData called by Clone method or by Commissining.</param>
		/// <param name="newChildTopology">Child topology used in clone operation.</param>
		public void SetPersistentData(TopologyPersistentData topologyPersistentData, bool isCloned, FdtList<ChangedTopologyNodes> newChildTopology)
		{
			// This is checked outside the lock. Loading is refused once any channel instance
			// exists, so persistent data can be set only on an empty manager.
			if (_CommunicationChannelInstances.Count > 0)
			{
				throw ExceptionFactory.FdtOperationFailedException(
					this,
					_Logger,
					"Cannot set persistent data of topology manager because there are already configured channels.");
			}

			lock (_SyncObject)
			{
				_CommunicationChannelInfos = topologyPersistentData.CommunicationChannelInfos;
				_CommunicationChannelInstances = topologyPersistentData.GetCommunicationChannelInstances();
				// Frame topology replaces the loaded child list of any channel for which the frame
				// reports at least one child. This needs _FrameInterface to be set already.
				SetAddedChildDtmsForCommunicationChannelInstances();

				// A clone gives the children new system tags. Each change removes the old tag from
				// its channel and adds the new one, and the changes are counted per channel.
				if (isCloned)
				{
					Dictionary<string, int> childChangesPerChannel = new Dictionary<string, int>();

					if (newChildTopology != null)
					{
						// It makes no sense if one set operation is there twice
						newChildTopology.Verify();

						foreach (ChangedTopologyNodes childChange in newChildTopology)
						{
							ChannelReference oldParentInfo = childChange.OldTopologyNode.ParentInfo;

							CommunicationChannelInstance communicationChannel;
							// The change locates its channel through the old parent reference. The
							// old tag must be present and is removed here, before the new tag is
							// checked.
							if (!_CommunicationChannelInstances.TryGetValue(oldParentInfo.ChannelId, out communicationChannel))
							{
								throw ExceptionFactory.FdtOperationFailedException(
									this,
									_Logger,
									"The newChildTopology contains channel reference that cannot be found on parent DTM. ChannelId: {0}, DtmSystemTag: {1}",
									oldParentInfo.ChannelId,
									oldParentInfo.DtmSystemTag);
							}
							else if (!communicationChannel.AddedChildDtms.Remove(childChange.OldTopologyNode.DtmSystemTag))
							{
								throw ExceptionFactory.FdtOperationFailedException(
									this,
									_Logger,
									"The newChildTopology contains child DTM system tag that cannot be found on parent DTM. DtmSystemTag: {0}",
									childChange.OldTopologyNode.DtmSystemTag);
							}

							// A new tag is accepted only if it differs from the old one, is not
							// Guid.Empty and is not already on the same channel.
							if (childChange.OldTopologyNode.DtmSystemTag == childChange.NewTopologyNode.DtmSystemTag)
							{
								throw ExceptionFactory.FdtOperationFailedException(
									this,
									_Logger,
									"The newChildTopology contains child DTM system tag that is not uptodate. DtmSystemTag: {0} - new DTM system tag is the same.",
									childChange.OldTopologyNode.DtmSystemTag);
							}
							else if (childChange.NewTopologyNode.DtmSystemTag == Guid.Empty)
							{
								throw ExceptionFactory.FdtOperationFailedException(
									this,
									_Logger,
									"The newChildTopology contains child DTM system tag that is not uptodate. DtmSystemTag: {0} - new DTM system tag is empty Guid.",
									childChange.OldTopologyNode.DtmSystemTag);
							}
							else if (communicationChannel.AddedChildDtms.Contains(childChange.NewTopologyNode.DtmSystemTag))
							{
								throw ExceptionFactory.FdtOperationFailedException(
									this,
									_Logger,
									"The newChildTopology contains child with specified new DTM system tag that is already available on parent DTM. DtmSystemTag: {0} - new DTM system tag is duplicated.",
									childChange.NewTopologyNode.DtmSystemTag);
							}

							// Child DTM tag is valid, we can add it to the DTM channel
							System.Diagnostics.Debug.Assert(!communicationChannel.AddedChildDtms.Contains(childChange.NewTopologyNode.DtmSystemTag));
							communicationChannel.AddedChildDtms.Add(childChange.NewTopologyNode.DtmSystemTag);

							// Counts the changes per channel id. For example, two changes on
							// channel "A" leave childChangesPerChannel["A"] equal to 2.
							childChangesPerChannel[oldParentInfo.ChannelId] = childChangesPerChannel.ContainsKey(oldParentInfo.ChannelId)
								? childChangesPerChannel[oldParentInfo.ChannelId] + 1
								: 1;
						}
					}

					// Verify that all children has been changed
					foreach (KeyValuePair<string, CommunicationChannelInstance> communicationChannel in _CommunicationChannelInstances)
					{
						// A remap keeps the child count unchanged, so the count must equal the
						// changes applied. Example: channel "A" has 2 children and only 1 change.
						// After the loop "A" still has 2 tags, so 1 does not equal 2 and this
						// throws. A channel with children but no changes at all also throws.
						int childCount = communicationChannel.Value.AddedChildDtms.Count;
						if (childCount > 0)
						{
							if (!childChangesPerChannel.ContainsKey(communicationChannel.Key))
							{
								throw ExceptionFactory.FdtOperationFailedException(
									this,
									_Logger,
									"The newChildTopology doesn't contains any child changes for channel with ChannelId: {0}.",
									communicationChannel.Key);
							}
							else if (childChangesPerChannel[communicationChannel.Key] != childCount)
							{
								throw ExceptionFactory.FdtOperationFailedException(
									this,
									_Logger,
									"The newChildTopology doesn't contains changes for every child on channel with ChannelId: {0}.",
									communicationChannel.Key);
							}
						}
					}
				}
			}

			Dictionary<string, FdtList<BusCategory>> busCategoriesByChannel = new Dictionary<string, FdtList<BusCategory>>();

			// Every child tag gets a lock counter starting at 0. Dictionary.Add throws if a tag is
			// already present, for example when the same tag sits on two channels.
			foreach (KeyValuePair<string, CommunicationChannelInstance> communicationChannel in _CommunicationChannelInstances)
			{
				busCategoriesByChannel.Add(communicationChannel.Key, communicationChannel.Value.SupportedProtocols);

				foreach (Guid addedChildDtm in communicationChannel.Value.AddedChildDtms)
				{
					_ChildDtmLockState.Add(addedChildDtm, 0);
				}
			}

			// Save persistent data changed by the clone operation
			if (isCloned)
			{
				// Called only for clones. The delegate must have been set beforehand, otherwise
				// invoking it throws.
				SavePersistentData();
			}
		}

		/// <summary>
		/// Gets data that shall be read from actual instance state.
		/// </summary>
		/// <returns>Container containing the persistent data.</returns>
		public TopologyPersistentData GetPersistentData()
		{
			// Wraps the live channel info and instance dictionary in a container.
			return new TopologyPersistentData(_CommunicationChannelInfos, _CommunicationChannelInstances);
		}

		/// <summary>
		/// Gets or sets an action for saving persistent data that need to be persisted during clone procedure.
		/// </summary>
		public Action SavePersistentData { private get; set; }

		#endregion

		#region device communication

		/// <summary>
		/// Handles IDtmMessaging.BeginSendMessages. The request list is checked first, then passed
		/// to the connector's BeginProcessMessages. The end callback turns the connector's
		/// responses into the signal result.
		/// </summary>
		private void ProcessBeginSendMessages(ISignal processingSignal)
		{
			Signal<FdtSignal.Dtm.IDtmMessaging.BeginSendMessagesParameters, FdtList<DtmResponseMessage>> signal = FdtSignal.Dtm.IDtmMessaging.BeginSendMessages.Cast(processingSignal);
			FdtList<DtmRequestMessage> requests = signal.Parameters.Requests;

			// Without a message connector, the failure is raised at once instead of starting a
			// nested operation.
			if (_LifetimeManager.DeviceModel.DtmMessageConnector == null)
			{
				throw ExceptionFactory.FdtOperationFailedException(
					this,
					_Logger,
					"Device model doesn't provide a DTM Message connector. Begin of messages processing is not possible.");
			}

			_SignalProcessor.StartNestedAsyncSignal(
				IDtmMessageConnector.BeginProcessMessages,
				signal,
				_Logger,
				_InteractionController,
				() => { CheckRequestMessageTypes(requests); },
				(progressCallback, callback) => _LifetimeManager.DeviceModel.DtmMessageConnector.BeginProcessMessages(requests, progressCallback, callback, null),
				asyncResult =>
				{
					IEnumerable<DtmResponseMessage> responses = _LifetimeManager.DeviceModel.DtmMessageConnector.EndProcessMessages(asyncResult);

					FdtList<DtmResponseMessage> responseList = null;
					// A null or empty response set becomes a null result. Type checks and copying
					// happen only when at least one response exists.
					if (responses != null && responses.Count() > 0)
					{
						CheckResponseMessageTypes(responses);

						responseList = new FdtList<DtmResponseMessage>();
						responseList.AddRange(responses);
					}

					signal.SetExecutionResult(responseList);
				},
				null,
				null,
				false);
		}

		/// <summary>
		/// Cancels the nested operation started for the signal named in CancellingSignal. The
		/// delegate receives that operation's IAsyncResult and passes it to the connector.
		/// </summary>
		private void ProcessCancelSendMessages(ISignal processingSignal)
		{
			Signal<CancelSignalParameters, VoidSignalResult> signal = FdtSignal.Dtm.IDtmMessaging.CancelSendMessages.Cast(processingSignal);

			if (_LifetimeManager.DeviceModel.DtmMessageConnector == null)
			{
				throw ExceptionFactory.FdtCancelFailedException(
					this,
					_Logger,
					"Device model doesn't provide a DTM Message connector. Cancellation of messages processing is not possible.");
			}

			_SignalProcessor.CancelNestedOperation(
				signal.Parameters.CancellingSignal,
				(IAsyncResult asyncResult) =>
				{
					IDtmMessageConnector.CancelProcessMessages.Execute(
						() =>
						{
							_LifetimeManager.DeviceModel.DtmMessageConnector.CancelProcessMessages(asyncResult);
						},
						_Logger,
						_InteractionController.OutgoingSignalConnector,
						null,
						true);
				});

			// The void result is set as soon as cancellation has been requested through the signal
			// processor.
			signal.SetExecutionResult(VoidSignalResult.Value);
		}

		/// <summary>
		/// Reports the registered message types, grouped by CreateDtmMessageTypes.
		/// </summary>
		private void ProcessGetPrivateMessageTypes(ISignal processingSignal)
		{
			Signal<VoidSignalParameters, DtmMessageTypes> signal = FdtSignal.Dtm.IDtmMessaging.PrivateMessageTypes.Get.Cast(processingSignal);

			DtmMessageTypes result = CreateDtmMessageTypes();

			signal.SetExecutionResult(result);
		}

		/// <summary>
		/// Checks whether specified messages are known in context of this device instance.
		/// </summary>
		/// <param name="requests">Request messages that will be check. Shall not be the null.</param>
		private void CheckRequestMessageTypes(IEnumerable<DtmRequestMessage> requests)
		{
			// Null or empty input throws. Matching uses the exact runtime type, so a subclass of a
			// registered type is rejected unless it is registered itself.
			lock (_KnownMessageTypesSyncObject)
			{
				if (requests == null || !requests.Any())
				{
					throw ExceptionFactory.FdtOperationFailedException(
						this,
						_Logger,
						"Messages cannot be processed. Collection with request messages is null or empty.");
				}

				foreach (DtmRequestMessage message in requests)
				{
                    if (!(_KnownMessageTypes.Contains(message.GetType())))
                    {
                        throw ExceptionFactory.FdtOperationFailedException(
                            this,
                            _Logger,
                            "Messages cannot be processed. Some specified request message types are unknown. Please return all known message types using IDtmMessageConnector.KnownMessageTypes property.");
                    }
				}
			}
		}

		/// <summary>
		/// Checks whether specified messages are known in context of this device instance.
		/// </summary>
		/// <param name="responses">Request messages that will be check. Can be the null reference.</param>
		private void CheckResponseMessageTypes(IEnumerable<DtmResponseMessage> responses)
		{
			// Uses the same exact-type rule as requests. The caller in ProcessBeginSendMessages
			// passes only a non-empty set.
			lock (_KnownMessageTypesSyncObject)
			{
				foreach (DtmResponseMessage message in responses)
				{
					if (!(_KnownMessageTypes.Contains(message.GetType())))
					{
						throw ExceptionFactory.FdtOperationFailedException(
							this,
							_Logger,
							"Messages cannot be processed. Some specified response message types are unknown. Please return all known message types using IDtmMessageConnector.KnownMessageTypes property.");
					}
				}
			}
		}

		/// <summary>
		/// Checks whether specified messages are known in context of this device instance.
		/// </summary>
		/// <param name="events">Request messages that will be check. Can be the null reference.</param>
		private void CheckEventMessageTypes(IEnumerable<DtmEventMessage> events)
		{
			// Uses the same exact-type rule for event messages.
			lock (_KnownMessageTypesSyncObject)
			{
				foreach (DtmEventMessage message in events)
				{
					if (!(_KnownMessageTypes.Contains(message.GetType())))
					{
						throw ExceptionFactory.FdtOperationFailedException(
							this,
							_Logger,
							"Messages cannot be processed. Some specified event message types are unknown. Please return all known message types using IDtmMessageConnector.KnownMessageTypes property.");
					}
				}
			}
		}

		/// <summary>
		/// Asks the connector for its known types through the KnownMessageTypes wrapper. A missing
		/// connector or a null collection leaves the set empty, and then every request check fails.
		/// </summary>
		private void StoreKnownMessageTypes()
		{
			IEnumerable<Type> knownMessageTypes = null;
			if (_LifetimeManager.DeviceModel.DtmMessageConnector != null)
			{
				knownMessageTypes = IDtmMessageConnector.KnownMessageTypes.Get.Execute(
					() => _LifetimeManager.DeviceModel.DtmMessageConnector.KnownMessageTypes,
					_Logger,
					_InteractionController.OutgoingSignalConnector,
					null,
					true);
			}

			if (knownMessageTypes != null)
			{
				lock (_KnownMessageTypesSyncObject)
				{
					foreach (Type knownMessageType in knownMessageTypes)
					{
						// A null element or a type outside the three message hierarchies throws.
						// Types added before the bad element stay in the set.
						if (knownMessageType == null)
						{
							throw ExceptionFactory.FdtOperationFailedException(
								this,
								_Logger,
								"The collection IUserInterfaceConnector.KnownMessageTypes contains null elements.");
						}

						// IsSubclassOf is false for the base class itself, so DtmRequestMessage,
						// DtmResponseMessage and DtmEventMessage are never accepted directly.
						if (knownMessageType.IsSubclassOf(typeof(DtmRequestMessage))
							|| knownMessageType.IsSubclassOf(typeof(DtmResponseMessage))
							|| knownMessageType.IsSubclassOf(typeof(DtmEventMessage)))
						{
							_KnownMessageTypes.Add(knownMessageType);
						}
						else
						{
							throw ExceptionFactory.FdtOperationFailedException(
								this,
								_Logger,
								"The collection received from IDtmMessageConnector.KnownMessageTypes shall contains only types that are inherited from DtmRequestMessage, DtmResponseMessage or DtmEventMessage.");
						}
					}
				}
			}
		}

		/// <summary>
		/// Sorts each stored type into request, response or event lists by its base class. Each
		/// entry is recorded by its assembly-qualified name.
		/// </summary>
		private DtmMessageTypes CreateDtmMessageTypes()
		{
			DtmMessageTypes result = new DtmMessageTypes();

			var eventMessageTypes = new FdtList<MessageType>();

			var requestMessageTypes = new FdtList<MessageType>();

			var responseMessageTypes = new FdtList<MessageType>();
			lock (_KnownMessageTypesSyncObject)
			{
				foreach (Type type in _KnownMessageTypes)
				{
					// Request is tested first and response second. Anything else must be an event,
					// which StoreKnownMessageTypes guarantees by admitting only the three kinds.
					if (type.IsSubclassOf(typeof(DtmRequestMessage)))
					{
						requestMessageTypes.Add(new MessageType(type.AssemblyQualifiedName));
					}
					else if (type.IsSubclassOf(typeof(DtmResponseMessage)))
					{
						responseMessageTypes.Add(new MessageType(type.AssemblyQualifiedName));
					}
					else
					{
						System.Diagnostics.Debug.Assert(type.IsSubclassOf(typeof(DtmEventMessage)));
						eventMessageTypes.Add(new MessageType(type.AssemblyQualifiedName));
					}
				}
			}

			// An empty list is never assigned, so a category with no types keeps the value the new
			// DtmMessageTypes already has.
			if (requestMessageTypes.Count > 0)
			{
				result.RequestMessageTypes = requestMessageTypes;
			}

			if (responseMessageTypes.Count > 0)
			{
				result.ResponseMessageTypes = responseMessageTypes;
			}

			if (eventMessageTypes.Count > 0)
			{
				result.EventMessageTypes = eventMessageTypes;
			}

			return result;
		}

		#endregion device communication

		#region ports

		/// <summary>
		/// Handles IPorts.BeginGetPortInfo. There is no pre-check, which is why the validation
		/// delegate is empty. The PortInfo from EndGetPortInfo becomes the signal result unchanged.
		/// </summary>
		private void ProcessBeginGetPortInfo(ISignal processingSignal)
		{
			Signal<VoidSignalParameters, PortInfo> signal = Signals.FdtSignal.Dtm.IPorts.BeginGetPortInfo.Cast(processingSignal);

			// The missing Ports interface is reported before any nested operation starts.
			if (_LifetimeManager.DeviceModel.Ports == null)
			{
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The device model has no Ports interface.");
			}

			_SignalProcessor.StartNestedAsyncSignal(
				Signals.CustomCodeSignal.DeviceModel.IPorts.BeginGetPortInfo,
				signal,
				_Logger,
				_InteractionController,
				() => { },
				(progressCallback, callback) => _LifetimeManager.DeviceModel.Ports.BeginGetPortInfo(callback, null),
				asyncResult =>
				{
					PortInfo portInfo = _LifetimeManager.DeviceModel.Ports.EndGetPortInfo(asyncResult);

					signal.SetExecutionResult(portInfo);
				},
				null,
				null,
				false);
		}

		#endregion ports

		/// <summary>
		/// All four dependencies are required. The manager starts with no channels, no child lock
		/// counters and no proxies.
		/// </summary>
		public TopologyManager(
			DtmLogger logger,
			InteractionController<InteractionControllerState> interactionController,
			LifetimeManager lifetimeManager,
			ConfigurationManager configurationManager)
		{
			if (logger == null)
			{
				throw new ArgumentNullException("logger");
			}
			if (interactionController == null)
			{
				throw new ArgumentNullException("interactionController");
			}
			if (lifetimeManager == null)
			{
				throw new ArgumentNullException("lifetimeManager");
			}
			if (configurationManager == null)
			{
				throw new ArgumentNullException("configurationManager");
			}

			_Logger = logger;
			_LifetimeManager = lifetimeManager;
			// The name "TopologyManager" is handed to the processor together with the logger.
			_SignalProcessor = new SignalProcessor(_Logger, "TopologyManager");
			_InteractionController = interactionController;
			_ChannelControllerSignalAdapter = new ChannelControllerSignalAdapter(_Logger, interactionController);
			_ConfigurationManager = configurationManager;

			_CommunicationChannelInfos = new CommunicationChannelInfo();
			_CommunicationChannelInstances = new Dictionary<string, CommunicationChannelInstance>();
			_ChildDtmLockState = new Dictionary<Guid, int>();

			_SyncObject = new object();

			_DtmProxies = null;
			_DtmRoleProxies = null;
			_LastChildValidationResult = null;

			// Runs after every field is assigned, so the handlers it configures find their state
			// ready.
			ConfigureSignalProcessing();

			_Logger.LogVerbose(this, "Topology manager created.");
		}

		/// <summary>
		/// Asks the frame for the children of each channel item of this DTM, using the DTM's own
		/// system tag and the item id. The result becomes the channel's child tag list.
		/// </summary>
		private void SetAddedChildDtmsForCommunicationChannelInstances()
		{
			if (_CommunicationChannelInfos.ChannelItems != null)
			{
				foreach (CommunicationChannelItem communicationChannelItem in _CommunicationChannelInfos.ChannelItems)
				{
					// The call is wrapped by the GetChildNodes signal and routed through the
					// execution engine's outgoing connector.
					var childTopologyResult = Signals.FdtSignal.Frame.ITopology.GetChildNodes.Execute(
						() => _FrameInterface.Topology.GetChildNodes(new ChannelReference(_ConfigurationManager.DtmSystemTag, communicationChannelItem.Id)),
						_Logger,
						_LifetimeManager.ExecutionEngine.OutgoingSignalConnector,
						null,
						true);

					if (childTopologyResult.TopologyNodes != null)
					{
						List<Guid> dtmSystemTags = new List<Guid>();
						foreach (TopologyNode topologyNode in childTopologyResult.TopologyNodes)
						{
							dtmSystemTags.Add(topologyNode.DtmSystemTag);
						}

						// An empty topology keeps the list loaded from persistent data instead of
						// clearing it. The indexer throws if no instance exists for the item id.
						if (dtmSystemTags.Count > 0)
						{
							_CommunicationChannelInstances[communicationChannelItem.Id].AddedChildDtms = dtmSystemTags;
						}
					}
				}
			}
		}

		/// <summary>
		/// An unknown channel id throws rather than returning false.
		/// </summary>
		public bool HasChildDtm(string channelId, Guid dtmSystemTag)
		{
			lock (_SyncObject)
			{
				if (!_CommunicationChannelInstances.ContainsKey(channelId))
				{
					throw ExceptionFactory.FdtConfigurationErrorException(this, _Logger, "Specified communication channel is not found. Channel Id: {0}", channelId);
				}

				return _CommunicationChannelInstances[channelId].AddedChildDtms.Contains(dtmSystemTag);
			}
		}

		/// <summary>
		/// Keeps a counter per child. Locking adds one and unlocking subtracts one, with no
		/// clamping at zero. Example: two locks and one unlock leave 1. Guid.Empty is ignored
		/// without error.
		/// </summary>
		public void SetChildDtmLock(string channelId, Guid dtmSystemTag, bool locked)
		{
			if (dtmSystemTag != Guid.Empty)
			{
				lock (_SyncObject)
				{
					if (!_CommunicationChannelInstances.ContainsKey(channelId))
					{
						throw ExceptionFactory.FdtConfigurationErrorException(this, _Logger, "Specified communication channel is not found. Channel Id: {0}", channelId);
					}

					if (!_CommunicationChannelInstances[channelId].AddedChildDtms.Contains(dtmSystemTag))
					{
						throw ExceptionFactory.FdtInvalidDataObjectException(this, _Logger, "Specified Child DTM is not found. System tag: {0}", dtmSystemTag.ToString());
					}

					// The counter exists only for children seeded in SetPersistentData. A tag that
					// is on the channel but has no counter is rejected instead of being created
					// here.
					if (!_ChildDtmLockState.ContainsKey(dtmSystemTag))
					{
						throw ExceptionFactory.FdtInvalidDataObjectException(this, _Logger, "Specified Child DTM is not attached to channel. System tag: {0}", dtmSystemTag.ToString());
					}

					if (locked)
					{
						_ChildDtmLockState[dtmSystemTag]++;
					}
					else
					{
						_ChildDtmLockState[dtmSystemTag]--;
					}
				}
			}
		}
	}
}
