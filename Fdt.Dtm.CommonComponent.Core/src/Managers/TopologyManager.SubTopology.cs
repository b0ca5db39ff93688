/*
 * Handles the sub-topology signals of a child communication channel: validating and performing the
 * addition, removal and repositioning of child DTMs, and setting children's addresses. It also
 * checks an AddressInfo against network data. Each handler unpacks the signal parameters and calls
 * _SignalProcessor.StartNestedAsyncSignal with three parts: an init action that checks state, a
 * begin action that forwards to
 * _LifetimeManager.DeviceModel.ChildCommunicationChannel.SubTopology, and a callback that calls
 * the matching End method and sets the signal result. Validate handlers store their outcome with
 * SetChildValidationResult. The add, remove and reposition handlers pass the same arguments to
 * CheckAndClearChildValidationResult before the device model is called. _ChildDtmLockState, keyed
 * by DTM system tag, is read as an in-use count.
 */
namespace Fdt.Dtm.CommonComponent.Core.Managers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Contract;
    using Core.Signals;
    using Core.SignalExecution;
    using Exceptions;
    using Fdt.Communication;
    using Infrastructure;
    using Infrastructure.Logging;
    using Managers.LifetimeManagement;
    using Network;
    using Signals;
    using static Signals.CustomCodeSignal.DeviceModel.ChildCommunicationChannel;
    using static Signals.FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ISubTopology;

    /// <summary>
    /// Defines an instance of the internal DTM core IFDT framework Topology Manager.
    /// </summary>
    internal sealed partial class TopologyManager : ISignalConnector
    {
        #region Private Methods

        /// <summary>
        /// Checks the validity of the argument <paramref name="addressInfo"/>.
        /// </summary>
        /// <exception cref="FdtInvalidValueException">Thrown when invalid deviceAddressInfo.DeviceAddresses was found.</exception>
        /// <exception cref="FdtInvalidValueException">Thrown when couldn't find a NetworkData Id for the DeviceAddress Id.</exception>
        private void CheckAddressInfoIDs(AddressInfo addressInfo, IDeviceRoleContainer roleContainer)
        {
            // A null DeviceAddresses list skips every check below, while an empty list is
            // rejected. Only a populated list is matched against network data.
            if (addressInfo.DeviceAddresses != null)
            {
                if (!addressInfo.DeviceAddresses.Any())
                {
                    throw ExceptionFactory.FdtInvalidValueException(this,
                                                                    _Logger,
                                                                    "The DeviceAddresses property is an empty list.");
                }
                // Sorting by Id and taking the first element tests the smallest id. For ids 3, 0
                // and 5, the first after ordering is 0, so the call throws.
                if (addressInfo.DeviceAddresses.OrderBy(x => x.Id).First().Id == 0)
                {
                    throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The DeviceAddress Id zero is not allowed.");
                }
                // Network data info is fetched for addressInfo.ProtocolId, so device address ids
                // are compared only with the items of that protocol.
                INetworkData networkDataInterface = roleContainer.DeviceModelRoleAccess.NetworkData;
                // The device model call runs inside SignalExecutionExtension.Execute under the
                // DeviceModel GetNetworkDataInfo signal, with the logger and the outgoing signal
                // connector passed along.
                NetworkDataInfo nwDataInfo =
                    Core.SignalExecution.SignalExtensions.SignalExecutionExtension.Execute(Signals.CustomCodeSignal.DeviceModel.INetworkData.GetNetworkDataInfo, () =>
                                                                               networkDataInterface.GetNetworkDataInfo
                                                                                   (addressInfo.ProtocolId),
                                                                           _Logger,
                                                                           _InteractionController.
                                                                               OutgoingSignalConnector);
                // The fetched info goes through CheckNetworkDataInfo before its NetworkDataItems
                // list is searched below.
                CheckNetworkDataInfo(nwDataInfo);

                // Each address needs its own match. With address ids 1 and 2 and network data ids
                // 1 and 3, id 1 passes and id 2 throws.
                foreach (DeviceAddress deviceAddress in addressInfo.DeviceAddresses)
                {
                    // Only items that are NetworkData count as a match. Other NetworkDataItem
                    // kinds in the list are skipped by the predicate.
                    if (!nwDataInfo.NetworkDataItems.Exists(delegate(NetworkDataItem item)
                                                                {
                                                                    return
                                                                        item is NetworkData &&
                                                                        (item as NetworkData).Id ==
                                                                        deviceAddress.Id;
                                                                }))
                    {
                        throw ExceptionFactory.FdtInvalidValueException(
                            "Couldn't find a NetworkData Id for the DeviceAddress Id");
                    }
                }
            }
        }

        #endregion Private Methods

        #region Custom Code Signal Callback Methods

        /// <summary>
        /// Asks the device model whether a child DTM may be added. If CheckChildTypeInfo rejects
        /// the type, the answer is false and the device model is never called.
        /// </summary>
        private void ProcessBeginValidateAddChildCall(ISignal processingSignal)
        {
            // The typed signal's parameters are copied into locals so the closures passed below
            // capture plain values.
            var signal = BeginValidateAddChild.Cast(processingSignal);
            System.String channelId = signal.Parameters.ChannelId;
            System.Guid dtmSystemTag = signal.Parameters.DtmSystemTag;
            System.Guid dtmSystemTagOfPredecessor = signal.Parameters.DtmSystemTagOfPredecessor;
            TypeInfo typeInfo = signal.Parameters.TypeInfo;

            // Only a type accepted by CheckChildTypeInfo reaches the device model. Otherwise the
            // else branch answers synchronously.
            if (CheckChildTypeInfo(typeInfo))
            {
                // The progress callback handed to the begin action is not forwarded, and the
                // device model receives null as its state object.
                _SignalProcessor.StartNestedAsyncSignal(
                    IChildSubtopology.BeginValidateAddChild,
                    signal,
                    _Logger,
                    _InteractionController,
                    initNestedAsyncSignalAction: () =>
                                          {
                                              // The parameter checks run under _SyncObject, so
                                              // they do not interleave with other handlers that
                                              // change channel state under the same lock.
                                              lock (_SyncObject)
                                              {
                                                  CheckParameters(channelId, dtmSystemTag,
                                                                  dtmSystemTagOfPredecessor, typeInfo);
                                              }
                                          },
                    beginNestedAsyncSignalAction: (progressCallback, asyncCallback) =>
                                           _LifetimeManager.DeviceModel.ChildCommunicationChannel.SubTopology.
                                               BeginValidateAddChild(
                                                   channelId, typeInfo,
                                                   dtmSystemTag, dtmSystemTagOfPredecessor,
                                                   asyncCallback,
                                                   null),
                    nestedSignalCallbackAction: delegate(IAsyncResult asyncResult)
                                              {
                                                  // A null async result throws here before
                                                  // EndValidateAddChild is called.
                                                  CheckParameters(asyncResult);

                                                  Boolean returnValue = _LifetimeManager.DeviceModel.ChildCommunicationChannel.SubTopology.EndValidateAddChild(
                                                      asyncResult);

                                                  // The device model's answer is stored against all
                                                  // four arguments. These are the same arguments that
                                                  // the add handler later passes to
                                                  // CheckAndClearChildValidationResult.
                                                  SetChildValidationResult(returnValue, channelId,
                                                                       dtmSystemTag, dtmSystemTagOfPredecessor, typeInfo);

                                                  // The Boolean answer becomes the result of the
                                                  // original signal.
                                                  signal.SetExecutionResult(returnValue);
                                              }
                    );
            }
            else
            {
                // Even without a device model call, the signal is bracketed by BeginProcessSignal
                // and EndProcessSignal on its identifier, with the result set in between.
                _SignalProcessor.BeginProcessSignal((object)signal.Identifier);

                // Records a false outcome for the same four arguments, as the async path does
                // after a negative answer.
                SetChildValidationResult(false, channelId, dtmSystemTag, dtmSystemTagOfPredecessor,
                                         typeInfo);
                signal.SetExecutionResult(false);

                _SignalProcessor.EndProcessSignal((object)signal.Identifier);
            }
        }

        /// <summary>
        /// Performs the addition. The child is registered on the channel before the device model is
        /// told, and it is taken off again if the operation ends with an unhandled exception.
        /// </summary>
        private void ProcessBeginChildAddedCall(ISignal processingSignal)
        {
            var signal = BeginChildAdded.Cast(processingSignal);
            System.String channelId = signal.Parameters.ChannelId;
            System.Guid dtmSystemTag = signal.Parameters.DtmSystemTag;
            System.Guid dtmSystemTagOfPredecessor = signal.Parameters.DtmSystemTagOfPredecessor;
            TypeInfo typeInfo = signal.Parameters.TypeInfo;

            // This handler is the only one here that supplies finishNestedAsyncSignalAction, which
            // it uses to undo the channel change on failure.
            _SignalProcessor.StartNestedAsyncSignal(
                IChildSubtopology.BeginChildAdded,
                signal,
                _Logger,
                _InteractionController,
                initNestedAsyncSignalAction: () =>
                                      {
                                          lock (_SyncObject)
                                          {
                                              CheckParameters(channelId, dtmSystemTag,
                                                              dtmSystemTagOfPredecessor, typeInfo);
                                              // Consumes the stored validation outcome for the
                                              // same four arguments before the channel is changed.
                                              CheckAndClearChildValidationResult(channelId, dtmSystemTag,
                                                                      dtmSystemTagOfPredecessor, typeInfo);
                                              // From this point, the child is listed on the
                                              // channel while the device model's BeginChildAdded
                                              // is still running.
                                              AddChildDtmToChannel(channelId, dtmSystemTag);
                                          }
                                      },
                beginNestedAsyncSignalAction: (progressCallback, asyncCallback) =>
                                       _LifetimeManager.DeviceModel.ChildCommunicationChannel.SubTopology.
                                           BeginChildAdded(channelId, typeInfo, dtmSystemTag,
                                                           dtmSystemTagOfPredecessor, asyncCallback,
                                                           null),
                nestedSignalCallbackAction: delegate(IAsyncResult asyncResult)
                                          {
                                              CheckParameters(asyncResult);
                                              _LifetimeManager.DeviceModel.ChildCommunicationChannel.
                                                  SubTopology.
                                                  EndChildAdded(asyncResult);
                                              // The add has no return value, so
                                              // VoidSignalResult.Value marks success.
                                              signal.SetExecutionResult(VoidSignalResult.Value);
                                          },
                finishNestedAsyncSignalAction: delegate(Exception unhandledException)
                                        {
                                            // A null exception means the operation finished
                                            // normally, and the child stays on the channel.
                                            if (unhandledException != null)
                                            {
                                                lock(_SyncObject)
                                                {
                                                    // The failure may have happened before
                                                    // AddChildDtmToChannel ran, for example in
                                                    // CheckParameters. So the child is removed only if
                                                    // it is actually listed.
                                                    if(IsChildDtmAdded(channelId, dtmSystemTag))
                                                    {
                                                        RemoveChildDtmFromChannel(channelId, dtmSystemTag);
                                                    }
                                                }
                                                // The exception itself is set as the signal result.
                                                signal.SetExecutionResult(unhandledException);
                                            }
                                        }
                );
        }

        /// <summary>
        /// Asks the device model whether a child may be removed, after refusing locally when the
        /// child's lock count shows that it is in use.
        /// </summary>
        private void ProcessBeginValidateRemoveChildCall(ISignal processingSignal)
        {
            var signal = BeginValidateRemoveChild.Cast(processingSignal);
            System.String channelId = signal.Parameters.ChannelId;
            System.Guid dtmSystemTag = signal.Parameters.DtmSystemTag;

            _SignalProcessor.StartNestedAsyncSignal(
                IChildSubtopology.BeginValidateRemoveChild,
                signal,
                _Logger,
                _InteractionController,
                initNestedAsyncSignalAction: () =>
                                      {
                                          lock (_SyncObject)
                                          {
                                              // Uses the overload with a Boolean third argument
                                              // set to true, as the remove and reposition handlers
                                              // do. The add path passes false.
                                              CheckParameters(channelId, dtmSystemTag, true);

                                              // A lock count above zero means the child is in use.
                                              // A count of 2 throws here, while 0 lets validation
                                              // continue to the device model.
                                              if (_ChildDtmLockState[dtmSystemTag] > 0)
                                              {
                                                  throw
                                                      ExceptionFactory.FdtOperationFailedException(this, _Logger,
                                                                                                   "The child DTM cannot be removed because it is in use. Channel Id: {0}, DtmSystemTag: {1}",
                                                                                                   channelId,
                                                                                                   dtmSystemTag);
                                              }
                                          }
                                      },
                beginNestedAsyncSignalAction: (progressCallback, asyncCallback) =>
                                       _LifetimeManager.DeviceModel.ChildCommunicationChannel.SubTopology.
                                           BeginValidateRemoveChild(
                                               channelId,
                                               dtmSystemTag,
                                               asyncCallback,
                                               null),
                nestedSignalCallbackAction: delegate(IAsyncResult asyncResult)
                                          {
                                              // A null async result throws before
                                              // EndValidateRemoveChild is reached.
                                              CheckParameters(asyncResult);

                                              Boolean returnValue =
                                                  _LifetimeManager.DeviceModel.ChildCommunicationChannel.SubTopology.
                                                      EndValidateRemoveChild(asyncResult);

                                              // Stored against the channel id and system tag only,
                                              // which are the two arguments the remove handler
                                              // passes to CheckAndClearChildValidationResult.
                                              SetChildValidationResult(returnValue, channelId, dtmSystemTag);

                                              signal.SetExecutionResult(returnValue);
                                          }
                );
        }

        /// <summary>
        /// Performs the removal. It repeats the in-use check, consumes the stored validation
        /// outcome, and takes the child off the channel only once the device model confirms.
        /// </summary>
        private void ProcessBeginChildRemovedCall(ISignal processingSignal)
        {
            var signal = BeginChildRemoved.Cast(processingSignal);
            System.String channelId = signal.Parameters.ChannelId;
            System.Guid dtmSystemTag = signal.Parameters.DtmSystemTag;

            _SignalProcessor.StartNestedAsyncSignal(
                IChildSubtopology.BeginChildRemoved,
                signal,
                _Logger,
                _InteractionController,
                initNestedAsyncSignalAction: () =>
                                      {
                                          lock (_SyncObject)
                                          {
                                              CheckParameters(channelId, dtmSystemTag, true);

                                              // The in-use check is repeated, so a removal is
                                              // refused while the count is above zero even when
                                              // validation had passed.
                                              if (_ChildDtmLockState[dtmSystemTag] > 0)
                                              {
                                                  throw
                                                      ExceptionFactory.FdtOperationFailedException(this, _Logger,
                                                                                                   "The child DTM cannot be removed because it is in use. Channel Id: {0}, DtmSystemTag: {1}",
                                                                                                   channelId,
                                                                                                   dtmSystemTag);
                                              }

                                              // Consumes the outcome stored by the remove
                                              // validation for this channel and tag. This happens
                                              // only after the in-use check has passed.
                                              CheckAndClearChildValidationResult(channelId, dtmSystemTag);
                                          }
                                      },
                beginNestedAsyncSignalAction: (progressCallback, asyncCallback) =>
                                       _LifetimeManager.DeviceModel.ChildCommunicationChannel.SubTopology.
                                           BeginChildRemoved(channelId,
                                                             dtmSystemTag, asyncCallback, null),
                nestedSignalCallbackAction:
                    delegate(IAsyncResult asyncResult)
                        {
                            CheckParameters(asyncResult);
                            _LifetimeManager.DeviceModel.ChildCommunicationChannel.SubTopology.
                                           EndChildRemoved(asyncResult);
                            // Reached only after EndChildRemoved returns without throwing. If it
                            // throws, the child stays listed on the channel.
                            RemoveChildDtmFromChannel(channelId, dtmSystemTag);
                                                  signal.SetExecutionResult(
                                                      VoidSignalResult.Value);
                        }
                );
        }

        /// <summary>
        /// Asks the device model whether a child may be moved behind another predecessor. A channel
        /// with a single child is refused locally.
        /// </summary>
        private void ProcessBeginValidateRepositionChildCall(ISignal processingSignal)
        {
            var signal = BeginValidateRepositionChild.Cast(processingSignal);
            System.String channelId = signal.Parameters.ChannelId;
            System.Guid dtmSystemTag = signal.Parameters.DtmSystemTag;
            System.Guid dtmSystemTagOfPredecessor = signal.Parameters.DtmSystemTagOfPredecessor;

            _SignalProcessor.StartNestedAsyncSignal(
                IChildSubtopology.BeginValidateRepositionChild,
                signal,
                _Logger,
                _InteractionController,
                initNestedAsyncSignalAction: () =>
                                      {
                                          lock (_SyncObject)
                                          {
                                              // Channel, tag and predecessor are all checked with
                                              // the Boolean overload set to true.
                                              CheckParameters(channelId, dtmSystemTag,
                                                              dtmSystemTagOfPredecessor,
                                                              true);

                                              // A lone child has no other position. A count of 1
                                              // throws, while a count of 2 or more goes on to the
                                              // device model.
                                              if (GetCountOfChannelChildren(channelId) == 1)
                                              {
                                                  throw
                                                      ExceptionFactory.FdtOperationFailedException(
                                                          this,
                                                          _Logger,
                                                          "The child DTM cannot be repositioned because it is only one child on the channel. Channel Id: {0}, DtmSystemTag: {1}",
                                                          channelId,
                                                          dtmSystemTag);
                                              }
                                          }
                                      },
                beginNestedAsyncSignalAction:
                    (progressCallback, asyncCallback) =>
                    _LifetimeManager.DeviceModel.ChildCommunicationChannel.SubTopology.
                        BeginValidateRepositionChild(
                            channelId,
                            dtmSystemTag,
                            dtmSystemTagOfPredecessor,
                            asyncCallback,
                            null),
                nestedSignalCallbackAction: delegate(IAsyncResult asyncResult)
                                          {
                                              CheckParameters(asyncResult);

                                              Boolean returnValue =
                                                  _LifetimeManager.DeviceModel.ChildCommunicationChannel
                                                      .SubTopology.
                                                      EndValidateRepositionChild(asyncResult);

                                              // Stored against channel, tag and predecessor, which
                                              // match the arguments the reposition handler passes
                                              // to CheckAndClearChildValidationResult.
                                              SetChildValidationResult(returnValue, channelId, dtmSystemTag, dtmSystemTagOfPredecessor);

                                              signal.SetExecutionResult(returnValue);
                                          }
                );
        }

        /// <summary>
        /// Performs the repositioning after consuming the stored validation outcome, then saves
        /// persistent data.
        /// </summary>
        private void ProcessBeginChildRepositionedCall(ISignal processingSignal)
        {
            var signal = BeginChildRepositioned.Cast(processingSignal);
            System.String channelId = signal.Parameters.ChannelId;
            System.Guid dtmSystemTag = signal.Parameters.DtmSystemTag;
            System.Guid dtmSystemTagOfPredecessor = signal.Parameters.DtmSystemTagOfPredecessor;

            _SignalProcessor.StartNestedAsyncSignal(
                IChildSubtopology.BeginChildRepositioned,
                signal,
                _Logger,
                _InteractionController,
                initNestedAsyncSignalAction: () =>
                                      {
                                          lock (_SyncObject)
                                          {
                                              // Repeats the same three-argument check as the
                                              // reposition validation before the stored outcome is
                                              // consumed.
                                              CheckParameters(channelId, dtmSystemTag, dtmSystemTagOfPredecessor, true);
                                              CheckAndClearChildValidationResult(channelId,
                                                                                 dtmSystemTag,
                                                                                 dtmSystemTagOfPredecessor);
                                          }
                                      },
                beginNestedAsyncSignalAction: (progressCallback, asyncCallback) =>
                                       _LifetimeManager.DeviceModel.ChildCommunicationChannel.SubTopology.
                                           BeginChildRepositioned(
                                               channelId,
                                               dtmSystemTag, dtmSystemTagOfPredecessor, asyncCallback,
                                               null),
                nestedSignalCallbackAction:
                    delegate(IAsyncResult asyncResult)
                        {
                            CheckParameters(asyncResult);
                            _LifetimeManager.DeviceModel.ChildCommunicationChannel.SubTopology.
                                           EndChildRepositioned(
                                               asyncResult);
                                                  // SavePersistentData runs only after
                                                  // EndChildRepositioned returns without throwing, so
                                                  // a failed reposition does not trigger a save.
                                                  SavePersistentData();
                                                  signal.SetExecutionResult(
                                                      VoidSignalResult.Value);
                                              }
                );
        }

        /// <summary>
        /// Forwards a list of per-child addresses to the device model, then verifies that the
        /// returned list holds exactly one valid entry for each requested DTM system tag.
        /// </summary>
        private void ProcessBeginSetChildrenAddressesCall(ISignal processingSignal)
        {
            var signal = BeginSetChildrenAddresses.Cast(processingSignal);
            // The ChannelId parameter is passed on unchanged as the first argument of the device
            // model call.
            System.String portMode = signal.Parameters.ChannelId;
            FdtList<DeviceAddressInfo> addressList = signal.Parameters.AddressList;
            SetDeviceAddressMethod setAddressMode = signal.Parameters.SetAddressMode;
            // Both closures share this set. The init action fills it with the requested tags and
            // the callback removes each returned tag, so whatever remains names children left
            // without an answer.
            HashSet<Guid> dtmSystemTags = new HashSet<Guid>();

            // This is the only handler in this code that forwards progressCallback to the device
            // model.
            _SignalProcessor.StartNestedAsyncSignal(
                IChildSubtopology.BeginSetChildrenAddresses,
                signal,
                _Logger,
                _InteractionController,
                initNestedAsyncSignalAction: () =>
                                      {
                                          // The init action runs before the device model call, so
                                          // a malformed request is rejected without reaching it.
                                          foreach (DeviceAddressInfo item in addressList)
                                          {
                                              if (item == null)
                                              {
                                                  throw
                                                      ExceptionFactory.FdtInvalidDataObjectException(this, _Logger,
                                                                                                     "BeginSetChildrenAddresses() was called with missing DeviceAddressInfo");
                                              }
                                              // Each requested tag must already be a key of
                                              // _ChildDtmLockState.
                                              if (!_ChildDtmLockState.ContainsKey(item.DtmSystemTag))
                                              {
                                                  throw
                                                      ExceptionFactory.FdtInvalidDataObjectException(this, _Logger,
                                                                                                     "BeginSetChildrenAddresses() was called with invalid DtmSystemTag {0}",
                                                                                                     item.DtmSystemTag);
                                              }
                                              // HashSet.Add returns false for a repeated tag, so
                                              // two entries for one child are refused.
                                              if (!dtmSystemTags.Add(item.DtmSystemTag))
                                              {
                                                  throw
                                                      ExceptionFactory.FdtInvalidDataObjectException(this, _Logger,
                                                                                                     "BeginSetChildrenAddresses() was called with duplicate address objects for the same DtmSystemTag");
                                              }
                                          }
                                      },
                beginNestedAsyncSignalAction: (progressCallback, asyncCallback) =>
                                       _LifetimeManager.DeviceModel.ChildCommunicationChannel.SubTopology.
                                           BeginSetChildrenAddresses(
                                               portMode,
                                               addressList, setAddressMode, progressCallback,
                                               asyncCallback,
                                               null),
                nestedSignalCallbackAction: delegate(IAsyncResult asyncResult)
                                          {
                                              // A null async result throws before
                                              // EndSetChildrenAddresses is reached.
                                              CheckParameters(asyncResult);

                                              FdtList<DeviceAddressInfo> returnValue =
                                                  _LifetimeManager.DeviceModel.ChildCommunicationChannel.SubTopology.
                                                      EndSetChildrenAddresses(
                                                          asyncResult);
                                              // Each returned entry is checked in turn. The first
                                              // failure throws, and no result is set.
                                              foreach (DeviceAddressInfo item in returnValue)
                                              {
                                                  if (item == null)
                                                  {
                                                      throw
                                                          ExceptionFactory.FdtInvalidDataObjectException(this, _Logger,
                                                                                                         "EndSetChildrenAddresses() returned missing DeviceAddressInfo");
                                                  }
                                                  // An entry with no address is accepted. Only an
                                                  // address whose Id is zero is refused, which is the
                                                  // same rule CheckAddressInfoIDs applies.
                                                  if (item.Address != null && item.Address.Id == 0)
                                                  {
                                                      throw
                                                          ExceptionFactory.FdtInvalidValueException(this, _Logger,
                                                                                                    "EndSetChildrenAddresses() returned a DeviceAddress ID zero");
                                                  }
                                                  // Returned tags must also be keys of
                                                  // _ChildDtmLockState, the same rule applied to the
                                                  // request.
                                                  if (!_ChildDtmLockState.ContainsKey(item.DtmSystemTag))
                                                  {
                                                      throw
                                                          ExceptionFactory.FdtInvalidDataObjectException(this, _Logger,
                                                                                                         "EndSetChildrenAddresses() returned invalid DtmSystemTag {0}",
                                                                                                         item.
                                                                                                             DtmSystemTag);
                                                  }
                                                  // Remove fails for a tag returned twice or one that
                                                  // was never requested. For a request with A and B, a
                                                  // reply of A, A throws on the second A.
                                                  if (!dtmSystemTags.Remove(item.DtmSystemTag))
                                                  {
                                                      throw
                                                          ExceptionFactory.FdtInvalidDataObjectException(this, _Logger,
                                                                                                         "EndSetChildrenAddresses() returned duplicate address objects for the same DtmSystemTag {0}",
                                                                                                         item.
                                                                                                             DtmSystemTag);
                                                  }
                                              }
                                              // Leftover tags were requested but not answered. A
                                              // reply with only A, for a request of A and B,
                                              // leaves B and throws, naming the first remaining
                                              // tag.
                                              if (dtmSystemTags.Count > 0)
                                              {
                                                  throw
                                                      ExceptionFactory.FdtInvalidDataObjectException(this, _Logger,
                                                                                                     "EndSetChildrenAddresses() returned no address object for DtmSystemTag {0}",
                                                                                                     dtmSystemTags.
                                                                                                         First());
                                              }
                                              // The returned list is passed on as the signal
                                              // result without changes.
                                              signal.SetExecutionResult(returnValue);
                                          }
                );
        }

        #endregion Custom Code Signal Callback Methods

        #region Check operation parameters

        /// <summary>
        /// Shared guard for every nested callback here, so a null IAsyncResult throws instead of
        /// being handed to an End method.
        /// </summary>
        private void CheckParameters(IAsyncResult checkingAsyncResult)
        {
            if (checkingAsyncResult == null)
            {
                throw
                    ExceptionFactory.FdtInvalidReferenceException(this,
                                                                  _Logger,
                                                                  "Invalid IAsyncResult object was found.");
            }
        }

        #endregion Check operation parameters

        #region Add child helpers

        /// <summary>
		/// Checks the validity of the argument <paramref name="channelId"/>, <paramref name="dtmSystemTag"/>, 
        /// <paramref name="dtmSystemTagOfPredecessor"/> and <paramref name="typeInfo"/>.
		/// </summary>
		/// <exception cref="FdtOperationFailedException">Thrown when parameter 'typeInfo' is null.</exception>
		private void CheckParameters(System.String channelId, System.Guid dtmSystemTag, System.Guid dtmSystemTagOfPredecessor,
                                                                TypeInfo typeInfo)
        {
            // Channel, tag and predecessor checks are delegated with false as the Boolean
            // argument. Remove and reposition handlers pass true.
            CheckParameters(channelId, dtmSystemTag, dtmSystemTagOfPredecessor, false);

			// typeInfo is checked only after the delegated checks, so a request that fails those
			// checks reports that failure before a null type is noticed.
			if (typeInfo == null)
			{
				throw ExceptionFactory.FdtOperationFailedException(this, 
                                                                   _Logger, 
                                                                   "The parameter 'typeInfo' is null. Channel Id: {0}, DtmSystemTag: {1}",
                                                                   channelId, dtmSystemTag);
			}
		}

        #endregion Add child helpers
    }
}
