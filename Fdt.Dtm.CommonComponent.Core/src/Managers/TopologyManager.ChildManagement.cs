/*
 * Implements the child-management part of TopologyManager. It checks channel and child identifiers
 * against _CommunicationChannelInstances, and keeps each channel's list of added child DTMs in
 * step with _ChildDtmLockState. It also enforces a validate-then-act protocol: a validation stores
 * its outcome in _LastChildValidationResult, and the matching action must find an equal,
 * successful record, which it then consumes. A separate table decides which child type infos fit
 * this DTM's category. The two event handlers forward BeginAddChild and BeginGetDtm to the frame's
 * ITopology interface through the signal processor, each passing a pre-check, a begin call and an
 * end call as delegates. Shared state is read and written under _SyncObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Fdt.Communication;
using Fdt.Dtm.CommonComponent.Core.Managers.TopologyManagement;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.Signals;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.ITopology;
using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Exceptions;
using Fdt.Frame;

namespace Fdt.Dtm.CommonComponent.Core.Managers
{
    /// <summary>
    /// Handles the IFrame.DTM.ITopology interface calls.
    /// </summary>
    internal sealed partial class TopologyManager: ISignalConnector
    {
        #region Private methods

        /// <summary>
        /// Checks the input parameters.
        /// </summary>
        /// <exception cref="InvalidDataObjectException">Thrown if input data is invalid.</exception>
        private void CheckParameters(string channelId, Guid dtmSystemTag, Guid dtmSystemTagOfPredecessor,
                                     bool dtmSystemTagShallExistOnChannel = true)
        {
            // The tag checks run first, so an empty channel id, an empty tag or an unknown channel
            // is reported before anything about the predecessor.
            CheckParameters(channelId, dtmSystemTag, dtmSystemTagShallExistOnChannel);

            // A child cannot be placed after itself.
            if (dtmSystemTag == dtmSystemTagOfPredecessor)
            {
                throw ExceptionFactory.FdtInvalidDataObjectException(this, _Logger,
                                                                     "The parameter 'dtmSystemTagOfPredecessor' value is "
                                                                     + "invalid. The value shall be different from the "
                                                                     + "'dtmSystemTag' parameter.");
            }

            // Guid.Empty means there is no predecessor, so only a non-empty predecessor must
            // already be on the channel. The empty test must come first, because
            // ChannelContainsDtmSystemTag throws on Guid.Empty.
            if (dtmSystemTagOfPredecessor != Guid.Empty
                && !ChannelContainsDtmSystemTag(channelId, dtmSystemTagOfPredecessor))
            {
                throw ExceptionFactory.FdtInvalidDataObjectException(this, _Logger,
                                                                     "The parameter 'dtmSystemTagOfPredecessor' is "
                                                                     + "invalid. The child with specified DtmSystemTag "
                                                                     + "isn't exist on channel. Channel Id: {0}, "
                                                                     + "DtmSystemTagOfPredecessor: {1}",
                                                                     channelId, dtmSystemTagOfPredecessor);
            }
        }

        /// <summary>
        /// Checks the input parameters.
        /// </summary>
        /// <exception cref="InvalidDataObjectException">Thrown if input data is invalid.</exception>
        private void CheckParameters(string channelId, Guid dtmSystemTag, bool dtmSystemTagShallExistOnChannel = true)
        {
            // The flag chooses the rule. True requires the tag to be present already, and false
            // requires it to be absent. For example, passing false for a tag that the channel
            // already holds gives true != false, so the call throws with "is already".
            if (ChannelContainsDtmSystemTag(channelId, dtmSystemTag) != dtmSystemTagShallExistOnChannel)
            {
                // The word is inserted into the message so that one text covers both failure
                // directions.
                string not = dtmSystemTagShallExistOnChannel ? "isn't" : "is already";
                throw ExceptionFactory.FdtInvalidDataObjectException(this, _Logger,
                                                                     "The parameter 'dtmSystemTag' is invalid. The child with "
                                                                     + "specified DtmSystemTag {0} exist on channel. Channel Id: "
                                                                     + "{1}, DtmSystemTag: {2}", not, channelId, dtmSystemTag);
            }
        }

        private bool ChannelContainsDtmSystemTag(string channelId, Guid dtmSystemTag)
        {
            // Argument checks come before any lookup. An empty channel id fails the operation,
            // whereas an empty tag is reported as invalid data.
            if (String.IsNullOrEmpty(channelId))
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                                                                   "The parameter 'channelId' is an empty or null string.");
            }

            if (dtmSystemTag == Guid.Empty)
            {
                throw ExceptionFactory.FdtInvalidDataObjectException(this, _Logger,
                                                                     "The parameter 'dtmSystemTag' is invalid.");
            }

            // A device model without child channels is a configuration error, and it is raised
            // before the channel dictionary is consulted.
            if (_LifetimeManager.DeviceModel.ChildCommunicationChannel == null)
            {
                throw ExceptionFactory.FdtConfigurationErrorException(this, _Logger,
                                                                      "The device model doesn't provide any communication"
                                                                      + " channels.");
            }

            CommunicationChannelInstance channelInstance;
            // An unknown channel id throws rather than returning false, so callers get false only
            // for a known channel that lacks the tag.
            if (!_CommunicationChannelInstances.TryGetValue(channelId, out channelInstance))
            {
                throw ExceptionFactory.FdtConfigurationErrorException(this, _Logger,
                                                                      "The specified channel is not found: {0}", channelId);
            }

            return channelInstance.AddedChildDtms.Contains(dtmSystemTag);
        }

        private string GetChannelIdByChildDtmSystemTag(Guid dtmSystemTag)
        {
            // If no channel holds the tag, FirstOrDefault yields a default pair whose Key is null.
            // If several channels hold it, the first one enumerated wins.
            return _CommunicationChannelInstances
                .FirstOrDefault(entry => entry.Value.AddedChildDtms.Contains(dtmSystemTag))
                .Key;
        }

        /// <summary>
        /// Gets number of channel's children.
        /// </summary>
        private int GetCountOfChannelChildren(string channelId)
        {
            // This applies the same channel id checks as ChannelContainsDtmSystemTag, but it skips
            // the tag and device-model checks.
            if (String.IsNullOrEmpty(channelId))
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                                                                   "The parameter 'channelId' is an empty or null string.");
            }

            CommunicationChannelInstance info;
            if (!_CommunicationChannelInstances.TryGetValue(channelId, out info))
            {
                throw ExceptionFactory.FdtConfigurationErrorException(this, _Logger,
                                                                      "The specified channel is not found: {0}", channelId);
            }

            // The count is the number of child DTM tags currently recorded for the channel.
            return info.AddedChildDtms.Count;
        }

        /// <summary>
        /// Sets the child validation result.
        /// </summary>
        private void SetChildValidationResult(bool validationResult, string channelId, Guid dtmSystemTag,
                                              Guid dtmSystemTagOfPredecessor, TypeInfo typeInfo)
        {
            // Only the latest validation is kept. Each overload replaces the stored record under
            // the lock, so a second validation overwrites the first before any action consumes it.
            lock (_SyncObject)
            {
                // This overload also records the type info, which the final check compares for add
                // validations.
                _LastChildValidationResult = new ChildValidationResult(validationResult, channelId, dtmSystemTag,
                                                                       dtmSystemTagOfPredecessor, typeInfo);
            }
        }

        /// <summary>
        /// Sets the child validation result.
        /// </summary>
        private void SetChildValidationResult(bool validationResult, string channelId, Guid dtmSystemTag,
                                              Guid dtmSystemTagOfPredecessor)
        {
            lock (_SyncObject)
            {
                // This overload also records the predecessor, without any type info.
                _LastChildValidationResult = new ChildValidationResult(validationResult, channelId, dtmSystemTag,
                                                                       dtmSystemTagOfPredecessor);
            }
        }

        /// <summary>
        /// Sets the child validation result.
        /// </summary>
        private void SetChildValidationResult(bool validationResult, string channelId, Guid dtmSystemTag)
        {
            lock (_SyncObject)
            {
                // This overload records only the channel and the child tag.
                _LastChildValidationResult = new ChildValidationResult(validationResult, channelId, dtmSystemTag);
            }
        }

        /// <summary>
        /// Checks the result of succeeded child validation.
        /// </summary>
        private void CheckAndClearChildValidationResult(string channelId, Guid dtmSystemTag,
                                                        Guid dtmSystemTagOfPredecessor, TypeInfo typeInfo)
        {
            // The expected record is built with a true result and the action's own arguments, in
            // the same form as the matching SetChildValidationResult overload.
            CheckAndClearChildValidationResult(new ChildValidationResult(true, channelId, dtmSystemTag,
                                                                         dtmSystemTagOfPredecessor,
                                                                         typeInfo));
        }

        /// <summary>
        /// Checks the result of succeeded child validation.
        /// </summary>
        private void CheckAndClearChildValidationResult(string channelId, Guid dtmSystemTag,
                                                        Guid dtmSystemTagOfPredecessor)
        {
            // This overload builds an expected record with a predecessor and no type info.
            CheckAndClearChildValidationResult(new ChildValidationResult(true, channelId, dtmSystemTag,
                                                                         dtmSystemTagOfPredecessor));
        }

        /// <summary>
        /// Checks the result of succeeded child validation.
        /// </summary>
        private void CheckAndClearChildValidationResult(string channelId, Guid dtmSystemTag)
        {
            // This overload builds an expected record from only the channel and the tag.
            CheckAndClearChildValidationResult(new ChildValidationResult(true, channelId, dtmSystemTag));
        }

        /// <summary>
        /// Checks the result of succeeded child validation.
        /// </summary>
        private void CheckAndClearChildValidationResult(ChildValidationResult expectedValidationResult)
        {
            // Reading, comparing and clearing all happen under one lock, so a validation stored by
            // another thread cannot slip in between the check and the clear.
            lock (_SyncObject)
            {
                ChildValidationResult lastValidationResult = _LastChildValidationResult;

                string validateMethodName = expectedValidationResult.ValidationMethodName;
                string actionMethodName = expectedValidationResult.ActionMethodName;

                // An action with no stored validation, whether none was made or the last one was
                // already consumed, is rejected.
                if (lastValidationResult == null)
                {
                    throw ExceptionFactory.FdtOperationFailedException(
                        "The ISubTopology.{0} method shall be called before to the ISubTopology.{1} method call.",
                        validateMethodName, actionMethodName);
                }

                string lastValidateMethodName = lastValidationResult.ValidationMethodName;

                // A stored validation of a different kind than the action expects is rejected, and
                // the message names the validation method that was actually called last.
                if (!lastValidationResult.EqualsByAction(expectedValidationResult))
                {
                    throw ExceptionFactory.FdtOperationFailedException(
                        "The ISubTopology.{0} method shall be called before to the ISubTopology.{1} method call, but the ISubTopology.{2} method was last called.",
                        validateMethodName, actionMethodName, lastValidateMethodName);
                }

                // The channel and the child tag must match the validated values exactly.
                // Validating tag A and then acting on tag B fails here.
                if (lastValidationResult.ChannelId != expectedValidationResult.ChannelId)
                {
                    throw ExceptionFactory.FdtOperationFailedException(
                        "The ISubTopology.{0} method is called with ChannelId='{1}', but '{2}' was last validated.",
                        actionMethodName, expectedValidationResult.ChannelId, lastValidationResult.ChannelId);
                }

                if (lastValidationResult.DtmSystemTag != expectedValidationResult.DtmSystemTag)
                {
                    throw ExceptionFactory.FdtOperationFailedException(
                        "The ISubTopology.{0} method is called with DtmSystemTag='{1}', but '{2}' was last validated.",
                        actionMethodName, expectedValidationResult.DtmSystemTag, lastValidationResult.DtmSystemTag);
                }

                // The predecessor is compared only for add and reposition validations, and the
                // type info id and category only for add validations. The other kinds are matched
                // on channel and tag alone.
                if (lastValidationResult.IsAddValidation || lastValidationResult.IsRepositionValidation)
                {
                    if (lastValidationResult.DtmSystemTagOfPredecessor !=
                        expectedValidationResult.DtmSystemTagOfPredecessor)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(
                            "The ISubTopology.{0} method is called with DtmSystemTagOfPredecessor='{1}', but '{2}' was " +
                            "last validated.", actionMethodName, expectedValidationResult.DtmSystemTagOfPredecessor,
                            lastValidationResult.DtmSystemTagOfPredecessor);
                    }

                    if (lastValidationResult.IsAddValidation)
                    {
                        if (lastValidationResult.TypeInfoId != expectedValidationResult.TypeInfoId)
                        {
                            throw ExceptionFactory.FdtOperationFailedException(
                                "The ISubTopology.{0} method is called with TypeInfo.Id='{1}', but '{2}' was last validated.",
                                actionMethodName, expectedValidationResult.TypeInfoId, lastValidationResult.TypeInfoId);
                        }

                        if (lastValidationResult.TypeInfoDtmCategory !=
                            expectedValidationResult.TypeInfoDtmCategory)
                        {
                            throw ExceptionFactory.FdtOperationFailedException(
                                "The ISubTopology.{0} method is called with TypeInfo.DtmCategory='{1}', but '{2}' was last validated.",
                                actionMethodName, expectedValidationResult.TypeInfoDtmCategory,
                                lastValidationResult.TypeInfoDtmCategory);
                        }
                    }
                }

                // The outcome is checked last, so a matching but negative validation gets its own
                // message. On any throw the stored record is left in place.
                if (lastValidationResult.ValidationResult == false)
                {
                    throw ExceptionFactory.FdtOperationFailedException(
                        "The ISubTopology.{0} method is called, however the last ISubTopology.{1} method call has " +
                        "returned false. Child DtmSystemTag='{2}'.", actionMethodName, validateMethodName,
                        lastValidationResult.DtmSystemTag);
                }

                // A successful check consumes the record. Each positive validation therefore
                // authorizes exactly one action, and a repeated action needs a fresh validation.
                _LastChildValidationResult = null;
            }
        }

        /// <summary>
        /// Checks the device type category.
        /// </summary>
        private bool CheckChildTypeInfo(TypeInfo childTypeInfo)
        {
            // The child rules by this DTM's category are as follows. Communication accepts only
            // DeviceTypeInfo. Device and TechnologyDtm accept anything except block and module
            // type infos. Gateway accepts only ModuleTypeInfo. ModuleDevice and BlockDevice accept
            // no children. For example, a Gateway given a DeviceTypeInfo returns false.
            switch (_ConfigurationManager.GetDeviceTypeCategory())
            {
                case DtmCategory.Communication:
                    {
                        if (!(childTypeInfo is DeviceTypeInfo))
                        {
                            return false;
                        }
                        break;
                    }
                case DtmCategory.Device:
                case DtmCategory.TechnologyDtm:
                    {
                        // A null type info passes here, because both type tests are false. It is
                        // rejected under Communication and Gateway.
                        if ((childTypeInfo is BlockTypeInfo) || (childTypeInfo is ModuleTypeInfo))
                        {
                            return false;
                        }
                        break;
                    }
                case DtmCategory.Gateway:
                    {
                        if (!(childTypeInfo is ModuleTypeInfo))
                        {
                            return false;
                        }
                        break;
                    }
                case DtmCategory.ModuleDevice:
                case DtmCategory.BlockDevice:
                    {
                        return false;
                    }
                // An unlisted category is treated as a program error rather than as an invalid
                // child, so it throws instead of returning false.
                default:
                    {
                        throw new InvalidOperationException("The DtmCategory value is unknown.");
                    }
            }

            return true;
        }

        /// <summary>
        /// Adds the specified child DTM to the specified channel of the child DTM. Creates entries in the internal DB.
        /// </summary>
        private void AddChildDtmToChannel(string channelId, Guid dtmSystemTag)
        {
            // Both collections are updated under one lock so that the channel's child list and the
            // lock-state table always name the same children.
            lock (_SyncObject)
            {
                // The channel is looked up by indexer, so an unknown channel id throws here
                // instead of being reported as an FDT exception.
                _CommunicationChannelInstances[channelId].AddedChildDtms.Add(dtmSystemTag);
                // A newly added child starts with a lock-state value of 0.
                _ChildDtmLockState.Add(dtmSystemTag, 0);
            }
        }

        /// <summary>
        /// Removes the specified child DTM from the specified channel of the child DTM. Changes entries in the internal DB.
        /// </summary>
        private void RemoveChildDtmFromChannel(string channelId, Guid dtmSystemTag)
        {
            lock (_SyncObject)
            {
                // A child missing from the channel is only logged, so removing it twice does no
                // harm beyond an error log entry. The lock-state entry is removed only together
                // with the channel entry.
                if (_CommunicationChannelInstances[channelId].AddedChildDtms.Contains(dtmSystemTag))
                {
                    _CommunicationChannelInstances[channelId].AddedChildDtms.Remove(dtmSystemTag);
                    _ChildDtmLockState.Remove(dtmSystemTag);
                }
                else
                {
                    _Logger.LogError(this,
                                     "The specified child DTM is not found and could not be removed. Channel Id: {0}, " +
                                     "DtmSystemTag: {1}", channelId, dtmSystemTag);
                }
            }
        }

        /// <summary>
        /// Checks is the specified child DTM added to the specified channel.
        /// </summary>
        private bool IsChildDtmAdded(string channelId, Guid dtmSystemTag)
        {
            bool isChildDtmAdded = false;
            lock (_SyncObject)
            {
                // ContainsKey is checked first, so an unknown channel yields false. Unlike
                // ChannelContainsDtmSystemTag, this method never throws for bad input and reads
                // the channels under the lock.
                if (_CommunicationChannelInstances.ContainsKey(channelId) &&
                    _CommunicationChannelInstances[channelId].AddedChildDtms.Contains(dtmSystemTag))
                {
                    isChildDtmAdded = true;
                }
            }

            return isChildDtmAdded;
        }

        #endregion Private methods

        #region Event handlers

        /// <summary>
        /// Is called if the ITopology.BeginAddChild interface method is called.
        /// </summary>
        private void ProcessTopologyBeginAddChildCall(ISignal processingSignal)
        {
            // The signal parameters are copied into locals, and the delegates below capture those
            // locals.
            Signal<BeginAddChildParameters, Guid> signal = BeginAddChild.Cast(processingSignal);

            // The frame's Topology is read once here. A null Topology is reported from inside the
            // pre-check delegate rather than at this point.
            IFrame frame = _FrameInterface;
            Fdt.Frame.ITopology frameTopologyInterface = frame.Topology;

            TypeInfo dtmTypeInfo = signal.Parameters.DtmTypeInfo;
            ChannelReference destinationChannel = signal.Parameters.DestinationChannel;
            Guid dtmSystemTagOfPredecessor = signal.Parameters.DtmSystemTagOfNewPredecessor;

            // The first delegate checks the arguments and throws on failure. The second starts the
            // frame call with the processor's callback. The third ends the call and stores the
            // result on the signal.
            _SignalProcessor.StartNestedAsyncSignal(Signals.FdtSignal.Frame.ITopology.BeginAddChild, signal, _Logger,
                                                    _LifetimeManager.ExecutionEngine,
                                                    () =>
                                                    {
                                                        // The checks run in order of cost: the interface and
                                                        // null arguments first, then the channel's owner,
                                                        // and the channel dictionary last under the lock.
                                                        if (frameTopologyInterface == null)
                                                        {
                                                            throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                                                                                                               "The frame "
                                                                                                               + "ITopology "
                                                                                                               + "interface is not available.");
                                                        }

                                                        if (dtmTypeInfo == null)
                                                        {
                                                            throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                                                                                                               "The 'dtmTypeInfo' parameter is null.");
                                                        }

                                                        if (destinationChannel == null)
                                                        {
                                                            throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                                                                                                               "The 'destinationChannel' parameter is null.");
                                                        }

                                                        if (destinationChannel.ChannelId == null)
                                                        {
                                                            throw ExceptionFactory.FdtInvalidDataObjectException(this, _Logger,
                                                                                                                 "The 'destinationChannel' parameter contains invalid ChannelId. The "
                                                                                                                 + "ChannelId is null.");
                                                        }

                                                        // The destination must be one of this DTM's own
                                                        // channels, so the channel reference must carry this
                                                        // DTM's system tag.
                                                        if (destinationChannel.DtmSystemTag != _ConfigurationManager.DtmSystemTag)
                                                        {
                                                            throw ExceptionFactory.FdtInvalidDataObjectException(this, _Logger,
                                                                                                                 "The 'destinationChannel' parameter contains wrong DtmSystemTag: "
                                                                                                                 + "'{0}', Current DtmSystemTag: '{1}'.",
                                                                                                                 destinationChannel.DtmSystemTag,
                                                                                                                 _ConfigurationManager.DtmSystemTag);
                                                        }

                                                        // The lock keeps the channel dictionary stable while
                                                        // both membership checks run.
                                                        lock (_SyncObject)
                                                        {
                                                            // Testing the key here reports an unknown channel as
                                                            // invalid data. Otherwise
                                                            // ChannelContainsDtmSystemTag would report it as a
                                                            // configuration error.
                                                            if (!_CommunicationChannelInstances.ContainsKey(destinationChannel.ChannelId))
                                                            {
                                                                throw ExceptionFactory.FdtInvalidDataObjectException(this, _Logger,
                                                                                                                     "The 'destinationChannel' parameter contains invalid ChannelId: '{0}'.",
                                                                                                                     destinationChannel.ChannelId);
                                                            }

                                                            // Guid.Empty means no predecessor. Any other
                                                            // predecessor must already be a child of the
                                                            // destination channel. The new child's tag is not
                                                            // known yet, so there is no check that it differs
                                                            // from the predecessor.
                                                            if (dtmSystemTagOfPredecessor != Guid.Empty
                                                                && !ChannelContainsDtmSystemTag(destinationChannel.ChannelId, dtmSystemTagOfPredecessor))
                                                            {
                                                                throw ExceptionFactory.FdtInvalidDataObjectException(this, _Logger,
                                                                                                                     "The parameter 'dtmSystemTagOfPredecessor' is invalid. The child with "
                                                                                                                     + "specified DtmSystemTag isn't exist on channel. Channel Id: {0}, "
                                                                                                                     + "DtmSystemTagOfPredecessor: {1}", destinationChannel.ChannelId,
                                                                                                                     dtmSystemTagOfPredecessor);
                                                            }
                                                        }
                                                    },
                                                    (progressCallback, asyncCallback) =>
                                                    frameTopologyInterface.BeginAddChild(dtmTypeInfo, destinationChannel,
                                                                                         dtmSystemTagOfPredecessor, asyncCallback,
                                                                                         null),
                                                    (asyncResult) =>
                                                    {
                                                        CheckParameters(asyncResult);
                                                        Guid dtmSystemTag = frameTopologyInterface.EndAddChild(asyncResult);
                                                        // The signal's result is the system tag that the
                                                        // frame assigned to the new child.
                                                        signal.SetExecutionResult(dtmSystemTag);
                                                    });
        }

        /// <summary>
        /// Is called if the ITopology.BeginGetDtm interface method is called.
        /// </summary>
        private void ProcessTopologyBeginGetDtmCall(ISignal processingSignal)
        {
            // The requested tag is copied before the signal starts, so the delegates all use the
            // same value.
            Signal<BeginGetDtmParameters, IDtmProxy> signal = BeginGetDtm.Cast(processingSignal);

            IFrame frame = _FrameInterface;
            Fdt.Frame.ITopology frameTopologyInterface = frame.Topology;

            Guid dtmSystemTag = signal.Parameters.DtmSystemTag;

            _SignalProcessor.StartNestedAsyncSignal(Signals.FdtSignal.Frame.ITopology.BeginGetDtm, signal, _Logger,
                                                    _LifetimeManager.ExecutionEngine,
                                                    () =>
                                                    {
                                                        if (frameTopologyInterface == null)
                                                        {
                                                            throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                                                                                                               "The frame "
                                                                                                               + "ITopology "
                                                                                                               + "interface is not available.");
                                                        }

                                                        // An empty tag is rejected before any frame call.
                                                        if (dtmSystemTag == Guid.Empty)
                                                        {
                                                            throw ExceptionFactory.FdtInvalidDataObjectException(this, _Logger,
                                                                                                                 "The dtmSystemTag parameter is an empty Guid.");
                                                        }

                                                        DtmProxySignalAdapter proxyAdapter;
                                                        // Only one live proxy is allowed per tag. An adapter
                                                        // that exists but is already disposed does not block
                                                        // a new request.
                                                        if (TryGetDtmProxySignalAdapter(dtmSystemTag, out proxyAdapter)
                                                            && !proxyAdapter.IsDisposed)
                                                        {
                                                            throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                                                                                                               "The DTM proxy for DtmSystemTag='{0}' is already obtained and not yet "
                                                                                                               + "disposed. Only one DTM proxy instance can be obtained for the same "
                                                                                                               + "DtmSystemTag.", dtmSystemTag);
                                                        }
                                                    },
                                                    (progressCallback, asyncCallback) =>
                                                    frameTopologyInterface.BeginGetDtm(dtmSystemTag, asyncCallback, null),
                                                    (asyncResult) =>
                                                    {
                                                        CheckParameters(asyncResult);
                                                        IDtmProxy realDtmProxy = frameTopologyInterface.EndGetDtm(asyncResult);

                                                        // A null proxy from the frame is reported as invalid
                                                        // data for the requested tag instead of being
                                                        // returned to the caller.
                                                        if (realDtmProxy == null)
                                                        {
                                                            throw ExceptionFactory.FdtInvalidDataObjectException(this, _Logger,
                                                                                                                 "The DTM proxy cannot be obtained by specified DtmSystemTag: '{0}'.",
                                                                                                                 dtmSystemTag);
                                                        }

                                                        // The caller receives the adapter created for this
                                                        // tag, not the frame's proxy.
                                                        DtmProxySignalAdapter proxyAdapter = CreateDtmProxySignalAdapter(dtmSystemTag, realDtmProxy);
                                                        signal.SetExecutionResult(proxyAdapter);
                                                    });
        }

        #endregion Event handlers
    }
}
