/*
 * Handles the frame topology calls for this TopologyManager part: each Process method casts the
 * incoming signal to its typed form, reads the frame's ITopology interface and copies the
 * parameters into locals. The move, remove, reposition and supported-types calls pass three
 * delegates to _SignalProcessor.StartNestedAsyncSignal: one that checks the inputs, one that calls
 * the frame's Begin method, and one that calls the matching End method and sets the signal result.
 * The child-node, device-ident and DTM-info calls instead check their inputs up front, run the
 * frame call through SignalExecutionExtension.Execute, and reject a null result before setting it.
 * The move and remove checks read the channel table _CommunicationChannelInstances and the
 * per-child lock counts in _ChildDtmLockState under _SyncObject, and the reposition checks look up
 * channels under the same lock.
 */
using System;
using ErrorEventArgs = Fdt.Frame.ErrorEventArgs;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Core.Signals;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.ITopology;
using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Exceptions;
using Fdt.Frame;
using Fdt.Datatypes;
using Func = System.Func<object>;
using MaintenanceType = Fdt.Postmaster.MaintenanceType;
using ParameterCategory = Fdt.Postmaster.ParameterCategory;

namespace Fdt.Dtm.CommonComponent.Core.Managers
{
    #region TopologyManager

    /// <summary>
    /// Manager that managed the topology of a DTM.
    /// </summary>
    internal sealed partial class TopologyManager : ISignalConnector
    {
        #region Implementation of TopologyService

        #region Call Processing implementation
        /// <summary>
        /// Moves a child DTM from one channel of this DTM to another, optionally after a given
        /// predecessor. The parameters are read into locals before the delegates are built, so the
        /// checking, Begin and End delegates all use the same values. The checks inside the
        /// delegate run in a fixed order, and the first failure throws. The order is: interface
        /// present, non-empty child tag, both channel references and their ChannelIds non-null,
        /// both channels tagged with this DTM's own tag, distinct ChannelIds, both channels known,
        /// child present on the source, predecessor (if any) present on the destination, and the
        /// child not online.
        /// </summary>
        private void ProcessTopologyBeginMoveChildCall(ISignal processingSignal)
        {
            #region preparation
            // cast the incoming signal to signal with BeginMoveChild parameter  and void return value type
            Signal<BeginMoveChildParameters, VoidSignalResult> signal
                = BeginMoveChild.Cast(processingSignal);
            
            // get frame topology interface
            Fdt.Frame.ITopology frameTopologyInterface = _FrameInterface.Topology;

            // declare needed parameter for this method call
            Guid dtmSystemTag = signal.Parameters.DtmSystemTag;
            // The source and destination references may be null here; null is only rejected inside
            // the checking delegate.
            Fdt.Communication.ChannelReference sourceChannel  = signal.Parameters.SourceChannel;
            Fdt.Communication.ChannelReference destinationChannel  = signal.Parameters.DestinationChannel;
            // Guid.Empty means no predecessor is requested, and the predecessor check further down
            // is then skipped.
            Guid dtmSystemTagOfPredecessor = signal.Parameters.DtmSystemTagOfNewPredecessor;

            #endregion

            // start the nested signal execution
            _SignalProcessor.StartNestedAsyncSignal(
                Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame.ITopology.BeginMoveChild, signal, _Logger,
                (IInteractionController)_LifetimeManager.ExecutionEngine,
                delegate()
                {
                    #region  pre execution check block
                    // Unlike the synchronous calls at the end of the file, this and the following
                    // checks run inside the delegate handed to the signal processor, not before
                    // StartNestedAsyncSignal is called.
                    if (frameTopologyInterface == null)
                        throw ExceptionFactory.FdtOperationFailedException(
                            this, _Logger,
                            "The frame ITopology interface is not available."
                            );

                    if (dtmSystemTag == Guid.Empty)
                        throw ExceptionFactory.FdtInvalidDataObjectException(
                            this, _Logger,
                            "The 'dtmSystemTag' parameter is an empty Guid."
                            );

                    if (sourceChannel == null)
                        throw ExceptionFactory.FdtInvalidDataObjectException(
                            this, _Logger,
                            "The 'sourceChannel' parameter is null."
                            );

                    if (destinationChannel == null)
                        throw ExceptionFactory.FdtOperationFailedException(
                            this, _Logger,
                            "The 'destinationChannel' parameter is null."
                            );

                    // The ChannelId null checks come before the lookups keyed by ChannelId under
                    // the lock, so none of those lookups is made with a null key.
                    if (sourceChannel.ChannelId == null)
                        throw ExceptionFactory.FdtInvalidDataObjectException(
                            this, _Logger,
                            "The 'sourceChannel' parameter contains invalid ChannelId. The ChannelId is null."
                        );

                    if (destinationChannel.ChannelId == null)
                        throw ExceptionFactory.FdtInvalidDataObjectException(
                            this, _Logger,
                            "The 'destinationChannel' parameter contains invalid ChannelId. The ChannelId is null."
                        );

                    // Both channels must carry the DtmSystemTag held by _ConfigurationManager. For
                    // example, if the source carries this DTM's tag but the destination carries
                    // another DTM's tag, the source check passes and the destination check below
                    // throws.
                    if (sourceChannel.DtmSystemTag != _ConfigurationManager.DtmSystemTag)
                        throw ExceptionFactory.FdtInvalidDataObjectException(
                            this, _Logger,
                            "The 'sourceChannel' parameter contains wrong DtmSystemTag: '{0}', Current DtmSystemTag: '{1}'.",
                            sourceChannel.DtmSystemTag, _ConfigurationManager.DtmSystemTag
                            );

                    if (destinationChannel.DtmSystemTag != _ConfigurationManager.DtmSystemTag)
                        throw ExceptionFactory.FdtInvalidDataObjectException(
                            this, _Logger,
                            "The 'destinationChannel' parameter contains wrong DtmSystemTag: '{0}', Current DtmSystemTag: '{1}'.",
                            destinationChannel.DtmSystemTag, _ConfigurationManager.DtmSystemTag
                            );

                    // A move within one channel is rejected here. Reordering children inside a
                    // single channel is handled by the reposition call further down, which
                    // requires the child and predecessor to share a channel.
                    if (sourceChannel.ChannelId == destinationChannel.ChannelId)
                        throw ExceptionFactory.FdtInvalidDataObjectException(
                            this, _Logger,
                            "The 'sourceChannel' and destinationChannel' parameters contains the same ChannelId."
                        );

                    // The lock covers only these table lookups. The frame's BeginMoveChild call
                    // runs in a separate delegate, outside this lock.
                    lock (_SyncObject)
                    {
                        // The source ChannelId must be a key in the channel table; an unknown id
                        // throws before the child is looked up on that channel.
                        if (!_CommunicationChannelInstances.ContainsKey(sourceChannel.ChannelId))
                        {
                            throw ExceptionFactory.FdtInvalidDataObjectException(
                                this, _Logger,
                                "The 'sourceChannel' parameter contains invalid ChannelId: '{0}'.",
                                sourceChannel.ChannelId
                            );
                        }

                        if (!_CommunicationChannelInstances.ContainsKey(destinationChannel.ChannelId))
                        {
                            throw ExceptionFactory.FdtInvalidDataObjectException(
                                this, _Logger,
                                "The 'destinationChannel' parameter contains invalid ChannelId: '{0}'.",
                                destinationChannel.ChannelId
                            );
                        }

                        // The child must appear in the source channel's AddedChildDtms list. A
                        // child attached to some other channel of this DTM fails here even though
                        // both channels are valid.
                        if (!_CommunicationChannelInstances[sourceChannel.ChannelId].AddedChildDtms.Contains(dtmSystemTag))
                        {
                            throw ExceptionFactory.FdtInvalidDataObjectException(
                                this, _Logger,
                                "The child DTM with the DtmSystemTag '{0}' cannot be moved. " +
                                "The DTM not found on the specified source channel.", dtmSystemTag);
                        }

                        // The && short-circuits, so an empty predecessor never reaches
                        // ChannelContainsDtmSystemTag. For example, a predecessor tag that is
                        // present only on the source channel throws here, because only the
                        // destination channel is searched.
                        if (dtmSystemTagOfPredecessor != Guid.Empty && !ChannelContainsDtmSystemTag(destinationChannel.ChannelId, dtmSystemTagOfPredecessor))
                        {
                            throw ExceptionFactory.FdtInvalidDataObjectException(
                                this, _Logger,
                                "The parameter 'dtmSystemTagOfPredecessor' is invalid. " +
                                "The child with specified DtmSystemTag isn't exist on channel. " +
                                "Channel Id: {0}, DtmSystemTagOfPredecessor: {1}",
                                destinationChannel.ChannelId, dtmSystemTagOfPredecessor
                            );
                        }

                        // The lock count is read with TryGetValue, so a child with no entry in
                        // _ChildDtmLockState counts as not online.
                        int childDtmLockCount;
                        // The move is blocked only when an entry exists and its count is above
                        // zero. For example, a count of 2 throws, while a count of 0 or a missing
                        // entry lets the move proceed.
                        if (_ChildDtmLockState.TryGetValue(dtmSystemTag, out childDtmLockCount) && childDtmLockCount > 0)
                        {
                            throw ExceptionFactory.FdtInvalidStateException(
                                this, _Logger,
                                "The child DTM with the DtmSystemTag '{0}' cannot be moved. " +
                                "The DTM is currently online.", dtmSystemTag);
                        }
                    }
                    #endregion
                },
                (progressCallback, asyncCallback) => frameTopologyInterface.BeginMoveChild(dtmSystemTag, sourceChannel, destinationChannel, dtmSystemTagOfPredecessor, asyncCallback, null),
                delegate(IAsyncResult asyncResult)
                {
                    // CheckParameters is given the async result before EndMoveChild is called.
                    CheckParameters(asyncResult);
                    // EndMoveChild finishes the frame operation started by BeginMoveChild. If it
                    // throws, the void result below is never set.
                    frameTopologyInterface.EndMoveChild(asyncResult);

                    // The void result is set only after EndMoveChild has returned without an
                    // exception.
                    signal.SetExecutionResult(VoidSignalResult.Value);
                },
                null,
                null,
                false);
        }

        /// <summary>
        /// Removes a child DTM from one of this DTM's channels through the frame's BeginRemoveChild
        /// and EndRemoveChild calls. The checks follow the same pattern as the move call, but with
        /// only a source channel. Here the channel's DtmSystemTag is checked before its ChannelId
        /// is null-checked. The child must be listed on that channel and must not be online.
        /// </summary>
        private void ProcessTopologyBeginRemoveChildCall(ISignal processingSignal)
        {
            #region preparation
            // cast the incoming signal to signal with BeginRemoveChild parameter  and void return value type
            Signal<BeginRemoveChildParameters, VoidSignalResult> signal
                = BeginRemoveChild.Cast(processingSignal);

            // get frame topology interface
            Fdt.Frame.ITopology frameTopologyInterface = _FrameInterface.Topology;

            // declare needed parameter for this method call
            Guid dtmSystemTag = signal.Parameters.DtmSystemTag;
            // This is the only channel parameter for a remove; no destination or predecessor is
            // involved.
            Fdt.Communication.ChannelReference sourceChannel = signal.Parameters.SourceChannel;
            #endregion

            // start the nested signal execution
            _SignalProcessor.StartNestedAsyncSignal(
                Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame.ITopology.BeginRemoveChild, signal, _Logger,
                (IInteractionController)_LifetimeManager.ExecutionEngine,
                delegate()
                {
                    #region  pre execution check block
                    // A missing frame interface raises FdtInvalidDataObjectException in this
                    // method, while the move and reposition calls raise
                    // FdtOperationFailedException for the same condition.
                    if (frameTopologyInterface == null)
                        throw ExceptionFactory.FdtInvalidDataObjectException(
                            this, _Logger,
                            "The frame Topology interface is not available."
                            );

                    if (dtmSystemTag == Guid.Empty)
                        throw ExceptionFactory.FdtInvalidDataObjectException(
                            this, _Logger,
                            "The DtmSystemTag parameter is an empty Guid." 
                            );

                    if (sourceChannel == null)
                        throw ExceptionFactory.FdtInvalidDataObjectException(
                            this, _Logger,
                            "The SourceChannel parameter is null."
                            );

                    // The channel must belong to this DTM; a reference tagged with another DTM's
                    // tag throws before its ChannelId is examined.
                    if (sourceChannel.DtmSystemTag != _ConfigurationManager.DtmSystemTag)
                        throw ExceptionFactory.FdtInvalidDataObjectException(
                            this, _Logger,
                            "Invalid value of parameter \"sourceChannel\": ChannelReference.DtmSystemTag does not match the DtmSystemTag of the DTM providing the channels."
                        );

                    // The null ChannelId check must stay ahead of the table lookups inside the
                    // lock, which use ChannelId as the key.
                    if (sourceChannel.ChannelId == null)
                        throw ExceptionFactory.FdtInvalidDataObjectException(
                            this, _Logger,
                            "Invalid value of parameter \"sourceChannel\": ChannelReference.Id can not be null."
                        );

                    lock (_SyncObject)
                    {
                    // The ContainsKey test comes first, so an unknown ChannelId throws with a
                    // specific message. Only then is the channel instance fetched.
                    if (!_CommunicationChannelInstances.ContainsKey(sourceChannel.ChannelId))
                        throw ExceptionFactory.FdtInvalidDataObjectException(
                            this, _Logger,
                            "Invalid value of parameter \"sourceChannel\": ChannelReference.Id was not found in the list of kown channels."
                        );

                    CommunicationChannelInstance currentCommunicationChannelInstance;
                    // The return value of TryGetValue is ignored. The key was confirmed by
                    // ContainsKey just above, under the same lock, so the lookup finds it.
                    _CommunicationChannelInstances.TryGetValue(sourceChannel.ChannelId, out currentCommunicationChannelInstance);

                    // The child must be in this channel's AddedChildDtms; a child attached to
                    // another channel of this DTM is rejected.
                    if (!currentCommunicationChannelInstance.AddedChildDtms.Contains(dtmSystemTag))
                        throw ExceptionFactory.FdtInvalidDataObjectException(
                            this, _Logger,
                            "Invalid value of parameter \"dtmSystemTag\": No Dtm found in the specified source channel."
                        );

                    // The count starts at 0. TryGetValue also leaves it at 0 when the child has no
                    // entry, so children never locked count as offline.
                    int currentDtmLockCount = 0;
                    _ChildDtmLockState.TryGetValue(dtmSystemTag, out currentDtmLockCount);
                    
                    // Any count above zero blocks removal. For example, a child with a count of 1
                    // throws FdtInvalidStateException with its tag in the message.
                    if (currentDtmLockCount > 0)
                        throw ExceptionFactory.FdtInvalidStateException(
                            this, _Logger,
                            "The child DTM with the DtmSystemTag {0} cannot be removed: The DTM is currently online.",
                            dtmSystemTag.ToString());
                    }

                    #endregion
                },
                (progressCallback, asyncCallback) => frameTopologyInterface.BeginRemoveChild(dtmSystemTag, sourceChannel, asyncCallback, null),
                delegate(IAsyncResult asyncResult)
                {
                    CheckParameters(asyncResult);
                    frameTopologyInterface.EndRemoveChild(asyncResult);

                    // set void result type
                    signal.SetExecutionResult(VoidSignalResult.Value);
                },
                null, null, false);
        }

        /// <summary>
        /// Changes a child's position within its current channel by naming a new predecessor.
        /// Guid.Empty as the predecessor skips all predecessor lookups. The checks do not use a
        /// channel reference; they find the child's channel from its tag. The predecessor, if
        /// given, must be on that same channel.
        /// </summary>
        private void ProcessTopologyBeginRepositionChildCall(ISignal processingSignal)
        {
            #region preparation
            // cast the incoming signal to signal with BeginRepositionChild parameter  and void return value type
            Signal<BeginRepositionChildParameters, VoidSignalResult> signal
                = BeginRepositionChild.Cast(processingSignal);

            // get frame topology interface
            Fdt.Frame.ITopology frameTopologyInterface = _FrameInterface.Topology;

            // declare needed parameter for this method call
            Guid dtmSystemTag = signal.Parameters.DtmSystemTagOfChildtoReposition;
            // Guid.Empty for the predecessor skips the predecessor lookups below.
            Guid dtmSystemTagOfPredecessor = signal.Parameters.DtmSystemTagOfNewPredecessor;
            #endregion

            // start the nested signal execution
            _SignalProcessor.StartNestedAsyncSignal(
                Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame.ITopology.BeginRepositionChild, signal, _Logger,
                (IInteractionController)_LifetimeManager.ExecutionEngine,
                delegate()
                {
                    #region  pre execution check block
                    if (frameTopologyInterface == null)
                        throw ExceptionFactory.FdtOperationFailedException(
                            this, _Logger,
                            "The frame ITopology interface is not available."
                        );

                    // This equality test runs before any lookup. For example, if both tags are
                    // Guid.Empty they are equal, so the call throws here rather than at the
                    // channel search.
                    if (dtmSystemTag == dtmSystemTagOfPredecessor)
                        throw ExceptionFactory.FdtInvalidDataObjectException(
                            this, _Logger,
                            "The parameter 'dtmSystemTagOfNewPredecessor' value is invalid. " +
                            "The value shall be different to the 'dtmSystemTagOfChildtoReposition' parameter."
                        );

                    lock (_SyncObject)
                    {
                        // The child's channel is found from its tag. A null or empty id means the
                        // child is not on any channel of this DTM.
                        string channelId = GetChannelIdByChildDtmSystemTag(dtmSystemTag);

                        if (string.IsNullOrEmpty(channelId))
                        {
                            throw ExceptionFactory.FdtInvalidDataObjectException(
                                this, _Logger,
                                "The parameter 'dtmSystemTagOfChildtoReposition' is invalid. " +
                                "The child with specified DtmSystemTag cannot be found on any channel. " +
                                "DtmSystemTag: {0}", dtmSystemTag
                            );
                        }

                        // The predecessor lookups run only when a predecessor is given.
                        if (dtmSystemTagOfPredecessor != Guid.Empty)
                        {
                            // The predecessor's channel is found the same way as the child's, so
                            // the two ids can be compared directly.
                            string channelIdOfPredecessor = GetChannelIdByChildDtmSystemTag(dtmSystemTagOfPredecessor);

                            if (string.IsNullOrEmpty(channelIdOfPredecessor))
                            {
                                throw ExceptionFactory.FdtInvalidDataObjectException(
                                    this, _Logger,
                                    "The parameter 'dtmSystemTagOfNewPredecessor' is invalid. " +
                                    "The child with specified DtmSystemTag cannot be found on any channel. " +
                                    "DtmSystemTag: {0}", dtmSystemTagOfPredecessor
                                );
                            }

                            // The child and predecessor must share a channel. For example, a child
                            // on channel "A" with a predecessor on channel "B" throws, and the
                            // message names both channels.
                            if (channelIdOfPredecessor != channelId)
                            {
                                throw ExceptionFactory.FdtInvalidDataObjectException(
                                    this, _Logger,
                                    "The parameter 'dtmSystemTagOfNewPredecessor' is invalid. " +
                                    "The child with specified DtmSystemTag belongs to an other channel. " +
                                    "DtmSystemTagOfChildtoReposition: {0}, Child ChannelId: {1}, " +
                                    "DtmSystemTagOfNewPredecessor: {2}, Predecessor ChannelId: {3}",
                                    dtmSystemTag, channelId, dtmSystemTagOfPredecessor, channelIdOfPredecessor
                                );
                            }
                        }
                    }
                    #endregion
                },
                (progressCallback, asyncCallback) => frameTopologyInterface.BeginRepositionChild(dtmSystemTag, dtmSystemTagOfPredecessor, asyncCallback, null),
                delegate(IAsyncResult asyncResult)
                {
                    // CheckParameters receives the async result before EndRepositionChild
                    // completes the frame call.
                    CheckParameters(asyncResult);
                    frameTopologyInterface.EndRepositionChild(asyncResult);

                    // set void result type
                    signal.SetExecutionResult(VoidSignalResult.Value);
                },
                null,
                null,
                false);
        }

        /// <summary>
        /// Asks the frame for the TypeInfo list supported for a given DtmInfo, through the nested
        /// async signal pattern. Unlike the move, remove and reposition calls, it passes the
        /// progressCallback supplied by the signal processor on to BeginGetSupportedTypes.
        /// </summary>
        private void ProcessTopologyBeginGetSupportedTypesCall(ISignal processingSignal)
        {
            #region preparation
            // cast the incoming signal to signal with splitted out parameters and result type.
            Signal<BeginGetSupportedTypesParameters, FdtList<TypeInfo>> signal = BeginGetSupportedTypes.Cast(processingSignal);

            // get frame topology interface
            Fdt.Frame.ITopology frameTopologyInterface = _FrameInterface.Topology;

            // declare needed parameter for this method call
            DtmInfo dtmInfo = signal.Parameters.DtmInfo;
            #endregion

            // The checks here cover only the frame interface and a non-null dtmInfo. No channel or
            // lock state is involved, so _SyncObject is not taken.
            _SignalProcessor.StartNestedAsyncSignal(
                Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame.ITopology.BeginGetSupportedTypes, signal, _Logger, (IInteractionController)_LifetimeManager.ExecutionEngine,
                 delegate()
                {
                    #region .

                    if (frameTopologyInterface == null)
                        throw ExceptionFactory.FdtOperationFailedException(
                            this, _Logger,
                            "The frame Topology interface is not available."
                            );

                    // A null DtmInfo raises FdtOperationFailedException before
                    // BeginGetSupportedTypes is called with it.
                    if (dtmInfo == null)
                        throw ExceptionFactory.FdtOperationFailedException(
                            this, _Logger,
                            "The dtmInfo parameter cannot be null."
                            );
                    #endregion
                },
                (progressCallback, asyncCallback) => frameTopologyInterface.BeginGetSupportedTypes(dtmInfo, progressCallback, asyncCallback, null),
                delegate(IAsyncResult asyncResult)
                {
                    CheckParameters(asyncResult);
                    // The list returned by EndGetSupportedTypes becomes the signal result as it
                    // is. Unlike the synchronous calls below, it is not checked for null.
                    FdtList<TypeInfo> resultValue = frameTopologyInterface.EndGetSupportedTypes(asyncResult);
                    signal.SetExecutionResult(resultValue);
                }, null, null, false);
        }

        /// <summary>
        /// Reads the child nodes of a channel synchronously. Both checks happen directly in this
        /// method before the frame is called. The frame call is wrapped by
        /// SignalExecutionExtension.Execute with the execution engine's OutgoingSignalConnector. A
        /// null result from the frame is turned into FdtOperationFailedException instead of being
        /// set on the signal.
        /// </summary>
        private void ProcessTopologyGetChildNodesCall(ISignal processingSignal)
        {
            // cast the incoming signal to signal with splitted out parameters and result type.
            Signal<GetChildNodesParameters, ChildTopologyNodes> signal = GetChildNodes.Cast(processingSignal);

            // get frame topology interface
            Fdt.Frame.ITopology frameTopologyInterface = _FrameInterface.Topology;

            // This check runs directly in the method rather than in a delegate, so a missing
            // interface throws from ProcessTopologyGetChildNodesCall itself.
            if (frameTopologyInterface == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The frame Topology interface is not available.");
            }

            // get parameter containing the ChannelReference of the own DTM Instance
            var channelReference = signal.Parameters.ChannelReference;

            if (channelReference == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The ChannelReference parameter is null.");
            }

            // The frame's GetChildNodes call is passed to Execute as a lambda, so the frame is
            // called through Execute with the captured channelReference.
            ChildTopologyNodes result = Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions.SignalExecutionExtension.Execute(
                Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame.ITopology.GetChildNodes,
                () => frameTopologyInterface.GetChildNodes(channelReference),
                _Logger,
                _LifetimeManager.ExecutionEngine.OutgoingSignalConnector,
                null,
                true
                );

            // A null node set is never set as the result; the caller gets an exception instead.
            if (result == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The frame Topology interface GetChildNodes() call returned null.");
            }

            signal.SetExecutionResult(result);
        }

        /// <summary>
        /// Reads device identification info for a type and bus category synchronously. Both
        /// parameters are validated before the frame is called. A null list from the frame raises
        /// FdtOperationFailedException.
        /// </summary>
        private void ProcessTopologyGetDeviceIdentInfoCall(ISignal processingSignal)
        {
            // cast the incoming signal to signal with splitted out parameters and result type.
            Signal<GetDeviceIdentInfoParameters, FdtList<DeviceIdentInfo>> signal = GetDeviceIdentInfo.Cast(processingSignal);

            // get frame topology interface
            Fdt.Frame.ITopology frameTopologyInterface = _FrameInterface.Topology;

            if (frameTopologyInterface == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The frame Topology interface is not available.");
            }

            // get parameter containing the TypeId
            Guid typeId = signal.Parameters.TypeId;

            // An empty TypeId is rejected before BusCategory is examined, so a call with both
            // values missing reports only the TypeId.
            if (typeId == Guid.Empty)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The TypeId parameter is an empty Guid.");
            }

            // get parameter containing the BusCategory
            BusCategory busCategory = signal.Parameters.BusCategory;

            if (busCategory == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The BusCategory parameter is null.");
            }

            // The frame call runs through Execute with the captured typeId and busCategory, in the
            // same way as GetChildNodes above.
            FdtList<DeviceIdentInfo> result = Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions.SignalExecutionExtension.Execute(
                 Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame.ITopology.GetDeviceIdentInfo,
                 () => frameTopologyInterface.GetDeviceIdentInfo(typeId, busCategory),
                 _Logger,
                 _LifetimeManager.ExecutionEngine.OutgoingSignalConnector,
                 null,
                 true
                );

            // An empty list passes this check and is set as the result; only null is rejected
            // here.
            if (result == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The frame Topology interface GetDeviceIdentInfo() call returned null.");
            }

            signal.SetExecutionResult(result);
        }

        /// <summary>
        /// Reads the frame's DtmInfo list synchronously. It takes no parameters, so the only input
        /// check is on the frame interface.
        /// </summary>
        private void ProcessTopologyGetDtmInfoListCall(ISignal processingSignal)
        {
            // cast the incoming signal 
            var signal = GetDtmInfoList.Cast(processingSignal);

            // get frame topology interface
            Fdt.Frame.ITopology frameTopologyInterface = _FrameInterface.Topology;

            if (frameTopologyInterface == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The frame Topology interface is not available.");
            }

            FdtList<DtmInfo> result = Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions.SignalExecutionExtension.Execute(
               Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame.ITopology.GetDtmInfoList,
               () => frameTopologyInterface.GetDtmInfoList(),
               _Logger,
               _LifetimeManager.ExecutionEngine.OutgoingSignalConnector,
               null,
               true
               );

            // A null list is rejected first, so result.Count below is only read on a non-null
            // list.
            if (result == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The frame Topology interface GetDtmInfoList() call returned null.");
            }

            // An empty list is also rejected, unlike in GetDeviceIdentInfo. For example, a frame
            // that returns a list with zero entries causes FdtOperationFailedException, and no
            // result is set.
            if (result.Count == 0)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The frame Topology interface GetDtmInfoList() call returned an empty list.");
            }

            signal.SetExecutionResult(result);
        }
        #endregion
        #endregion
    }
    #endregion
}
