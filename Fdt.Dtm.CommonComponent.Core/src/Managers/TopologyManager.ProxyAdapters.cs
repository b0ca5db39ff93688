/*
 * Manages the child communication channels and the registries of DTM proxy adapters for the
 * topology manager. SetChannelsConfiguration validates and builds the whole channel set, merges it
 * into the live instances with ApplyChannelsConfiguration under _SyncObject, and then raises
 * ChannelsChanged asynchronously once the lock is released. SetSupportedProtocols changes the
 * protocol list of one existing channel. Proxy and role-access adapters live in lazily created
 * dictionaries that allow one undisposed adapter per key, and dispose callbacks remove those
 * entries. The Process methods unwrap an incoming adapter signal, forward the call to the wrapped
 * IDtmProxy through the outgoing signal connector, and store the result on the signal.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Topology;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Core.Managers.TopologyManagement;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.Channels;
using Fdt.Frame;
using ChannelsSignals = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.IChannels;
using DtmProxySignals = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame.DtmProxy.IDtmProxy;
using DtmProxyCustomSignals = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy;
using DtmProxyAdapterSignal = Fdt.Dtm.CommonComponent.Core.Signals.Signal<Fdt.Frame.IDtmProxy, Fdt.Dtm.CommonComponent.Core.Signals.VoidSignalResult>;
using DtmProxyGetDtmSystemTagResultAdapterSignal = Fdt.Dtm.CommonComponent.Core.Signals.Signal<Fdt.Frame.IDtmProxy, System.Guid>;
using DtmProxyGetDtmSystemGuiLabelResultAdapterSignal = Fdt.Dtm.CommonComponent.Core.Signals.Signal<Fdt.Frame.IDtmProxy, string>;
using DtmProxyGetDtmTypeResultAdapterSignal = Fdt.Dtm.CommonComponent.Core.Signals.Signal<Fdt.Frame.IDtmProxy, Fdt.TypeInfo>;

namespace Fdt.Dtm.CommonComponent.Core.Managers
{
	internal sealed partial class TopologyManager : ISignalConnector
	{
		/// <summary>
		/// Replaces the whole channel set. A null or empty input leaves ChannelItems unset and
		/// passes an empty map to ApplyChannelsConfiguration, which then removes every existing
		/// channel, or throws if any of them has child DTMs.
		/// </summary>
		private void SetChannelsConfiguration(IEnumerable<CommunicationChannelConfiguration> channelConfigurations)
		{
			CommunicationChannelInfo channelInfo = new CommunicationChannelInfo();
			Dictionary<string, CommunicationChannelInstance> newChannels = new Dictionary<string, CommunicationChannelInstance>();
			Dictionary<string, FdtList<BusCategory>> protocols = new Dictionary<string, FdtList<BusCategory>>();

			if (_LifetimeManager.DeviceModel.ChildCommunicationChannel == null)
			{
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The device model doesn't implement communication channel. The IDeviceModel.ChildCommunicationChannel property shall return implementation of the communication channel.");
			}

			// Only DTM categories other than Host and Generic get past this check.
			if (_ConfigurationManager.GetDeviceTypeCategory() == DtmCategory.Host || _ConfigurationManager.GetDeviceTypeCategory() == DtmCategory.Generic)
			{
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "It is possible to configure channels only for Communication, Gateway or CompositeDevice DTMs");
			}

			if (channelConfigurations != null && channelConfigurations.Count() != 0)
			{
				channelInfo.ChannelItems = new FdtList<ChannelItem>();

				foreach (CommunicationChannelConfiguration configuration in channelConfigurations)
				{
					// Each configuration's protocols are checked before anything is built, so one
					// invalid entry throws before any shared state changes.
					CheckChannelProtocols(configuration.Id, configuration.InitiallySupportedProtocols);
					CommunicationChannelItem channel = new CommunicationChannelItem
					{
						Id = configuration.Id,
						Label = configuration.Label,
						Descriptor = configuration.Description,
					};

					// An item is added for every configuration, but a repeated Id creates no
					// second instance, so the first configuration's protocols are the ones used
					// for that Id.
					channelInfo.ChannelItems.Add(channel);

					// The protocols are copied into a new list, so later changes to the caller's
					// collection do not reach the channel instance.
					FdtList<BusCategory> initialProtocols = new FdtList<BusCategory>();
					initialProtocols.AddRange(configuration.InitiallySupportedProtocols);

					if (!newChannels.ContainsKey(configuration.Id))
					{
						protocols.Add(configuration.Id, initialProtocols);
						newChannels.Add(configuration.Id, new CommunicationChannelInstance(initialProtocols));
					}
				}
			}

			try
			{
				// A VerifyException is rethrown as an ArgumentException for channelConfigurations,
				// with the verification message as the reason.
				channelInfo.Verify();
			}
			catch (VerifyException e)
			{
				throw ExceptionFactory.ArgumentException(this, _Logger, e, "channelConfigurations", "Verification of channel configurations failed. Reason: {0}", e.Message);
			}

			// Merging the instances and publishing the info happen under one lock. If
			// ApplyChannelsConfiguration throws, _CommunicationChannelInfos keeps its previous
			// value.
			lock (_SyncObject)
			{
				ApplyChannelsConfiguration(newChannels);
				_CommunicationChannelInfos = channelInfo;
			}

			// The event is raised only after the lock is released and runs asynchronously on the
			// outgoing connector. It carries the locally built channelInfo, not the field.
			SignalExecutionExtension.AsyncExecute<ChannelsSignals>(ChannelsSignals.ChannelsChanged,
				signal =>
				{
					OutgoingEventInvoker.Channels.RaiseChannelsChangedEvent(_ConfigurationManager.DtmSystemTag, channelInfo);
				},
				_Logger,
				ExecutionEngine.OutgoingSignalConnector,
				null);
		}

		/// <summary>
		/// Replaces one channel's protocol list. While child DTMs are attached, every protocol the
		/// channel supports now must still appear in the new list, matched on both ProtocolId and
		/// CommunicationType. For example, a channel supporting {A} with one child accepts {A, B}
		/// but rejects {B} because A is missing.
		/// </summary>
		private void SetSupportedProtocols(string channelId, IEnumerable<BusCategory> supportedProtocols)
		{
			if (string.IsNullOrEmpty(channelId))
			{
				throw ExceptionFactory.ArgumentException(this, _Logger, "channelId", "The channelId cannot be null or an empty string.");
			}

			lock (_SyncObject)
			{
				if (!_CommunicationChannelInstances.ContainsKey(channelId))
				{
					throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "Updating supported protocols for this channelId failed. Reason: There is no channel available for the requested Id or the channel is not of type CommunicationChannelItem. ChannelId: {0}", channelId);
				}

				if (_CommunicationChannelInstances[channelId].AddedChildDtms.Count > 0)
				{
					foreach (BusCategory protocol in _CommunicationChannelInstances[channelId].SupportedProtocols)
					{
						bool found = false;
						foreach (BusCategory newProtocol in supportedProtocols)
						{
							if (newProtocol.ProtocolId == protocol.ProtocolId && newProtocol.CommunicationType == protocol.CommunicationType)
							{
								found = true;
								break;
							}
						}

						if (!found)
						{
							throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "It is necessary to support BusCategory ID: {1} while some child DTMs are added to channel. Channel Id: {0}", channelId, protocol.ProtocolId);
						}
					}
				}

				// The general protocol rules are applied only after the child DTM rule has passed.
				CheckChannelProtocols(channelId, supportedProtocols);

				FdtList<BusCategory> channelProtocols = new FdtList<BusCategory>();
				channelProtocols.AddRange(supportedProtocols);

				// A fresh list replaces the old one instead of changing it in place.
				_CommunicationChannelInstances[channelId].SupportedProtocols = channelProtocols;
			}

			SignalExecutionExtension.AsyncExecute<ChannelsSignals>(ChannelsSignals.ChannelsChanged,
				signal =>
				{
					// _CommunicationChannelInfos is read when the asynchronous signal runs, not
					// when this method returns.
					OutgoingEventInvoker.Channels.RaiseChannelsChangedEvent(_ConfigurationManager.DtmSystemTag, _CommunicationChannelInfos);
				},
				_Logger,
				ExecutionEngine.OutgoingSignalConnector,
				null);
		}

		/// <summary>
		/// Throws an ArgumentException for a null or empty list. Each channel protocol must have
		/// CommunicationType Supported, and its ProtocolId must match a Supported entry in the
		/// DTM's active device type bus categories. Unlike the other checks in this file, the DTM
		/// side is matched on ProtocolId alone.
		/// </summary>
		private void CheckChannelProtocols(string channelId, IEnumerable<BusCategory> channelProtocols)
		{
			if (channelProtocols == null || channelProtocols.Count() == 0)
			{
				throw ExceptionFactory.ArgumentException(this, _Logger, "channelProtocols", "The list of channel protocols cannot be null or an empty collection.");
			}

			IEnumerable<BusCategory> dtmProtocols = _ConfigurationManager.GetActiveDeviceTypeBusCategories();
			foreach (BusCategory channelBusCategory in channelProtocols)
			{
				if (channelBusCategory.CommunicationType != BusCategory.CategoryType.Supported)
				{
					throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The channel communication protocols shall be set only as \"Supported\". Channel: {0}, Protocol: {1}", channelId, channelBusCategory.ProtocolName);
				}

				bool found = false;
				foreach (BusCategory dtmBusCategory in dtmProtocols)
				{
					if (channelBusCategory.ProtocolId == dtmBusCategory.ProtocolId && dtmBusCategory.CommunicationType == BusCategory.CategoryType.Supported)
					{
						found = true;
						break;
					}
				}

				if (!found)
				{
					throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The channel communication protocol was not found in the DTM supported protocols. Channel: {0}, Protocol: {1}", channelId, channelBusCategory.ProtocolName);
				}
			}
		}

		/// <summary>
		/// Merges the new channels into _CommunicationChannelInstances. An existing channel that is
		/// missing from the new set is dropped, unless it has child DTMs, in which case the method
		/// throws. An existing channel that is kept reuses its instance, which keeps its child DTM
		/// list. Its current protocols must all appear in the new list whether or not it has
		/// children, and the extra protocols are appended to it. Channels that exist only in the
		/// new set are added as new instances. Matched keys are removed from the newChannels
		/// argument.
		/// </summary>
		private void ApplyChannelsConfiguration(Dictionary<string, CommunicationChannelInstance> newChannels)
		{
			Dictionary<string, CommunicationChannelInstance> newConfiguration = new Dictionary<string, CommunicationChannelInstance>();
			List<KeyValuePair<FdtList<BusCategory>, FdtList<BusCategory>>> pendingProtocols = new List<KeyValuePair<FdtList<BusCategory>, FdtList<BusCategory>>>();
			foreach (KeyValuePair<string, CommunicationChannelInstance> channel in _CommunicationChannelInstances)
			{
				if (!newChannels.ContainsKey(channel.Key))
				{
					if (channel.Value.AddedChildDtms.Count > 0)
					{
						throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The existing channel has some child DTMs and cannot be removed. Channel Id: {0}", channel.Key);
					}
				}
				else
				{

					// Starts as a copy of the new protocols. Each one that matches a current
					// protocol is removed, leaving only the additions. For example, current {A}
					// and new {A, B} leaves {B}, and channel X then ends with {A, B}.
					FdtList<BusCategory> protocols = new FdtList<BusCategory>();
					protocols.AddRange(newChannels[channel.Key].SupportedProtocols);
					for (int i = 0; i < _CommunicationChannelInstances[channel.Key].SupportedProtocols.Count; i++)
					{
						bool found = false;
						foreach (BusCategory newProtocol in newChannels[channel.Key].SupportedProtocols)
						{
							if (_CommunicationChannelInstances[channel.Key].SupportedProtocols[i].ProtocolId == newProtocol.ProtocolId && _CommunicationChannelInstances[channel.Key].SupportedProtocols[i].CommunicationType == newProtocol.CommunicationType)
							{
								found = true;
								protocols.Remove(newProtocol);
								break;
							}
						}

						if (!found)
						{
							throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The existing channel has supported protocols which can't removed. Channel Id: {0} BusCategory ID: {1}", channel.Key, _CommunicationChannelInstances[channel.Key].SupportedProtocols[i].ProtocolId);
						}
					}

					if (protocols.Count > 0)
					{
						// The append is deferred, so a throw for a later channel leaves no earlier
						// channel's list partly extended.
						pendingProtocols.Add(new KeyValuePair<FdtList<BusCategory>, FdtList<BusCategory>>(_CommunicationChannelInstances[channel.Key].SupportedProtocols, protocols));
					}

					newConfiguration.Add(channel.Key, _CommunicationChannelInstances[channel.Key]);
					newChannels.Remove(channel.Key);
				}
			}

			// Lists are extended only after every existing channel has passed its checks.
			foreach (KeyValuePair<FdtList<BusCategory>, FdtList<BusCategory>> pending in pendingProtocols)
			{
				pending.Key.AddRange(pending.Value);
			}

			foreach (var channel in newChannels)
			{
				newConfiguration.Add(channel.Key, channel.Value);
			}

			// The merged map replaces the field in one assignment. The caller holds _SyncObject.
			_CommunicationChannelInstances = newConfiguration;
		}

		#region DtmProxy

		/// <summary>
		/// Looks up the live adapter for a system tag. The field is read once into a local so the
		/// null check and the lock use the same object. False means the dictionary has not been
		/// created yet or the tag is absent.
		/// </summary>
		private bool TryGetDtmProxySignalAdapter(Guid dtmSystemTag, out DtmProxySignalAdapter dtmProxySignalAdapter)
		{
			Dictionary<Guid, DtmProxySignalAdapter> dtmProxies = _DtmProxies;
			if (dtmProxies != null)
			{
				lock (dtmProxies)
				{
					return _DtmProxies.TryGetValue(dtmSystemTag, out dtmProxySignalAdapter);
				}
			}

			dtmProxySignalAdapter = null;
			return false;
		}

		/// <summary>
		/// Registers a new adapter for a system tag. An existing entry that is already disposed is
		/// replaced. An entry that is still live causes a throw, so each tag has at most one
		/// undisposed adapter.
		/// </summary>
		private DtmProxySignalAdapter CreateDtmProxySignalAdapter(Guid dtmSystemTag, IDtmProxy dtmProxy)
		{
			if (_DtmProxies == null)
			{
				// CompareExchange publishes a dictionary only while the field is still null, so
				// racing callers end up sharing the same instance.
				Interlocked.CompareExchange(ref _DtmProxies, new Dictionary<Guid, DtmProxySignalAdapter>(), null);
			}

			DtmProxySignalAdapter dtmProxySignalAdapter;

			Dictionary<Guid, DtmProxySignalAdapter> dtmProxies = _DtmProxies;

			lock (dtmProxies)
			{
				if (_DtmProxies.TryGetValue(dtmSystemTag, out dtmProxySignalAdapter))
				{
					if (dtmProxySignalAdapter.IsDisposed)
					{
						_DtmProxies.Remove(dtmSystemTag);
					}
					else
					{
						throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The DTM proxy for DtmSystemTag='{0}' is already obtained and not yet disposed. Only one DTM proxy instance can be obtained for the same DtmSystemTag.", dtmSystemTag);
					}
				}

				dtmProxySignalAdapter = new DtmProxySignalAdapter(_Logger, dtmSystemTag, dtmProxy, _InteractionController, ExecutionEngine);

				// The callback lets the adapter remove its own entry when it is disposed.
				dtmProxySignalAdapter.OnDisposed = OnDtmProxyDisposed;

				_DtmProxies.Add(dtmSystemTag, dtmProxySignalAdapter);
			}

			return dtmProxySignalAdapter;
		}

		/// <summary>
		/// Called back by an adapter when it is disposed, to drop its entry. Does nothing if no
		/// dictionary was ever created.
		/// </summary>
		private void OnDtmProxyDisposed(Guid dtmSystemTag)
		{
			Dictionary<Guid, DtmProxySignalAdapter> dtmProxies = _DtmProxies;

			if (dtmProxies != null)
			{
				lock (dtmProxies)
				{
					_DtmProxies.Remove(dtmSystemTag);
				}
			}
		}

		/// <summary>
		/// Throws if any registered proxy adapter is still undisposed. Entries already disposed but
		/// still present are tolerated.
		/// </summary>
		private void CheckAllDtmProxiesReleased()
		{
			Dictionary<Guid, DtmProxySignalAdapter> dtmProxies = _DtmProxies;

			if (dtmProxies != null)
			{
				lock (dtmProxies)
				{
					if (_DtmProxies.Count > 0)
					{
						foreach (DtmProxySignalAdapter dtmProxy in new List<DtmProxySignalAdapter>(_DtmProxies.Values))
						{
							if (!dtmProxy.IsDisposed)
							{
								throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The DeviceModel is released, but some IDtmProxy instance was not disposed.");
							}
						}
					}
				}
			}
		}

		#endregion

		#region DtmProxyRoleAccess

		/// <summary>
		/// Works like TryGetDtmProxySignalAdapter, keyed by the pair of system tag and role id.
		/// </summary>
		private bool TryGetDtmProxyRoleAccessSignalAdapter(Guid dtmSystemTag, Guid roleId, out DtmProxyRoleAccessSignalAdapter dtmProxyRoleAccessSignalAdapter)
		{
			Dictionary<DtmRoleAccessProxyKey, DtmProxyRoleAccessSignalAdapter> dtmRoleProxies = _DtmRoleProxies;
			if (dtmRoleProxies != null)
			{
				lock (dtmRoleProxies)
				{
					DtmRoleAccessProxyKey key = new DtmRoleAccessProxyKey(dtmSystemTag, roleId);
					return _DtmRoleProxies.TryGetValue(key, out dtmProxyRoleAccessSignalAdapter);
				}
			}

			dtmProxyRoleAccessSignalAdapter = null;
			return false;
		}

		/// <summary>
		/// Registers a role-access adapter under the pair of system tag and role id. The same role
		/// can therefore be held once per proxy tag, and a disposed entry is replaced while a live
		/// one causes a throw.
		/// </summary>
		private DtmProxyRoleAccessSignalAdapter CreateDtmProxyRoleAccessSignalAdapter(Guid dtmSystemTag, Guid roleId, IDtmProxyRoleAccess dtmProxyRoleAccess)
		{
			if (_DtmRoleProxies == null)
			{
				Interlocked.CompareExchange(ref _DtmRoleProxies, new Dictionary<DtmRoleAccessProxyKey, DtmProxyRoleAccessSignalAdapter>(), null);
			}

			DtmProxyRoleAccessSignalAdapter dtmProxyRoleAccessSignalAdapter;

			Dictionary<DtmRoleAccessProxyKey, DtmProxyRoleAccessSignalAdapter> dtmRoleProxies = _DtmRoleProxies;

			lock (dtmRoleProxies)
			{
				DtmRoleAccessProxyKey key = new DtmRoleAccessProxyKey(dtmSystemTag, roleId);

				if (_DtmRoleProxies.TryGetValue(key, out dtmProxyRoleAccessSignalAdapter))
				{
					if (dtmProxyRoleAccessSignalAdapter.IsDisposed)
					{
						_DtmRoleProxies.Remove(key);
					}
					else
					{
						throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The DTM RoleAccess proxy for RoleId='{0}' is already obtained via DTM proxy with DtmSystemTag='{1}' and not yet disposed. Only one DTM RoleAccess proxy instance can be obtained for the same RoleId and form the same DTM proxy.", roleId, dtmSystemTag);
					}
				}

				dtmProxyRoleAccessSignalAdapter = new DtmProxyRoleAccessSignalAdapter(_Logger, roleId, dtmProxyRoleAccess, dtmSystemTag, _InteractionController, ExecutionEngine);

				// The callback supplies both tag and role, so the adapter can rebuild its own key
				// when it is disposed.
				dtmProxyRoleAccessSignalAdapter.OnRoleDisposed = OnDtmProxyRoleAccessDisposed;

				_DtmRoleProxies.Add(key, dtmProxyRoleAccessSignalAdapter);
			}

			return dtmProxyRoleAccessSignalAdapter;
		}

		/// <summary>
		/// Rebuilds the composite key to remove the disposed role-access adapter.
		/// </summary>
		private void OnDtmProxyRoleAccessDisposed(Guid dtmSystemTag, Guid roleId)
		{
			Dictionary<DtmRoleAccessProxyKey, DtmProxyRoleAccessSignalAdapter> dtmRoleProxies = _DtmRoleProxies;

			if (dtmRoleProxies != null)
			{
				lock (dtmRoleProxies)
				{
					DtmRoleAccessProxyKey key = new DtmRoleAccessProxyKey(dtmSystemTag, roleId);
					_DtmRoleProxies.Remove(key);
				}
			}
		}

		/// <summary>
		/// Throws if any registered role-access adapter has not been disposed.
		/// </summary>
		private void CheckAllDtmRoleProxiesReleased()
		{
			Dictionary<DtmRoleAccessProxyKey, DtmProxyRoleAccessSignalAdapter> dtmRoleProxies = _DtmRoleProxies;

			if (dtmRoleProxies != null)
			{
				lock (dtmRoleProxies)
				{
					if (_DtmRoleProxies.Count > 0)
					{
						foreach (DtmProxyRoleAccessSignalAdapter dtmProxyRoleAccess in new List<DtmProxyRoleAccessSignalAdapter>(_DtmRoleProxies.Values))
						{
							if (!dtmProxyRoleAccess.IsDisposed)
							{
								throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The DeviceModel is released, but some IDtmProxyRoleAccess instance was not disposed.");
							}
						}
					}
				}
			}
		}

		#endregion

		#region DtmProxy

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		private void ProcessDtmProxyDisposeCall(ISignal processingSignal)
		{
			DtmProxyAdapterSignal dtmProxyAdapterSignal = DtmProxyCustomSignals.Dispose.Cast(processingSignal);

			IDtmProxy originalDtmProxy = dtmProxyAdapterSignal.Parameters;

			if (_InteractionController.HasDtmProxyRunningOperations(originalDtmProxy))
			{
				IDeviceRoleContainer deviceRoleContainer = originalDtmProxy as IDeviceRoleContainer;
				if (deviceRoleContainer != null)
				{
					throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "Cannot dispose IDtmProxyRoleAccess instance due to still running operations. RoleId={0}, InstanceId={1}", deviceRoleContainer.RoleId, deviceRoleContainer.SignalAdapterInstanceId);
				}

				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "Cannot dispose IDtmProxy instance due to still running operations.");
			}

			// Dispose is executed synchronously through the outgoing connector, with the signal's
			// role container as context.
			SignalExecutionExtension.Execute<DtmProxySignals>(DtmProxySignals.Dispose,
			                              () =>
				                              {
					                              originalDtmProxy.Dispose();
				                              },
			                              _Logger,
			                              _LifetimeManager.ExecutionEngine.OutgoingSignalConnector,
			                              dtmProxyAdapterSignal.DeviceRoleContainer,
			                              true);

			// Setting the void result completes the incoming signal after the wrapped proxy has
			// been disposed.
			dtmProxyAdapterSignal.SetExecutionResult(VoidSignalResult.Value);
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		private void ProcessDtmProxyGetDtmSystemTagCall(ISignal processingSignal)
		{
			DtmProxyGetDtmSystemTagResultAdapterSignal dtmProxyGetDtmSystemTagAdapterSignal = DtmProxyCustomSignals.GetDtmSystemTag.Cast(processingSignal);

			IDtmProxy originalDtmProxy = dtmProxyGetDtmSystemTagAdapterSignal.Parameters;

			Guid result = SignalExecutionExtension.Execute<DtmProxySignals, Guid>(DtmProxySignals.DtmSystemTag.Get,
			                                                           () => originalDtmProxy.DtmSystemTag,
			                                                           _Logger,
			                                                           _LifetimeManager.ExecutionEngine.OutgoingSignalConnector,
			                                                           null,
			                                                           true);

			dtmProxyGetDtmSystemTagAdapterSignal.SetExecutionResult(result);
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		private void ProcessDtmProxyGetDtmSystemGuiLabelCall(ISignal processingSignal)
		{
			DtmProxyGetDtmSystemGuiLabelResultAdapterSignal dtmProxyGetDtmSystemGuiLabelAdapterSignal = DtmProxyCustomSignals.GetDtmSystemGuiLabel.Cast(processingSignal);

			IDtmProxy originalDtmProxy = dtmProxyGetDtmSystemGuiLabelAdapterSignal.Parameters;

			string result = SignalExecutionExtension.Execute<DtmProxySignals, string>(DtmProxySignals.DtmSystemGuiLabel.Get,
			                                                                  () => originalDtmProxy.DtmSystemGuiLabel,
			                                                                  _Logger,
			                                                                  _LifetimeManager.ExecutionEngine.OutgoingSignalConnector,
			                                                                  null,
			                                                                  true);

			dtmProxyGetDtmSystemGuiLabelAdapterSignal.SetExecutionResult(result);
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		private void ProcessDtmProxyGetDtmTypeCall(ISignal processingSignal)
		{
			DtmProxyGetDtmTypeResultAdapterSignal dtmProxyGetDtmTypeAdapterSignal = DtmProxyCustomSignals.GetDtmType.Cast(processingSignal);

			IDtmProxy originalDtmProxy = dtmProxyGetDtmTypeAdapterSignal.Parameters;

			TypeInfo result = SignalExecutionExtension.Execute<DtmProxySignals, TypeInfo>(DtmProxySignals.DtmType.Get,
			                                                          () => originalDtmProxy.DtmType,
			                                                          _Logger,
			                                                          _LifetimeManager.ExecutionEngine.OutgoingSignalConnector,
			                                                          null,
			                                                          true);

			dtmProxyGetDtmTypeAdapterSignal.SetExecutionResult(result);
		}

		#endregion
	}
}
