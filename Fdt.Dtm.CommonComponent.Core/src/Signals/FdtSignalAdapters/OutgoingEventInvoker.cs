/*
 * Holds settable callbacks grouped into one nested invoker per interface area. Each nested class
 * has Action properties that other code assigns, plus Raise or Event methods that call the Action
 * currently set. An OutgoingEventInvoker builds all ten nested invokers in its field initializers.
 * The fields are readonly, so these objects stay the same for its lifetime, while their Action
 * properties can be replaced at any time. No method here fails when no Action is assigned: the
 * call is simply dropped.
 */
using System;
using Fdt.Dtm.Functions;
using Fdt.Communication;
using Fdt.Dtm.Channels;

namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
    /// <summary>
    /// Has no behaviour beyond building the nested invokers. Callers reach an area through its
    /// field, for example invoker.Dtm.RaiseOnlineStateChangedEvent(tag, state, error), which runs
    /// OnlineStateChangedEventAction if it is set.
    /// </summary>
    internal sealed class OutgoingEventInvoker
    {
        /// <summary>
        /// The field initializers run at construction, so none of these fields is ever null.
        /// Because they are readonly they cannot be swapped, and only the Action properties inside
        /// them change.
        /// </summary>
        public readonly DtmOutgoingEventInvoker Dtm = new DtmOutgoingEventInvoker();
        public readonly FunctionsOutgoingEventInvoker Functions = new FunctionsOutgoingEventInvoker();
        public readonly OnlineOperationOutgoingEventInvoker OnlineOperation = new OnlineOperationOutgoingEventInvoker();
        public readonly DtmUiMessagingOutgoingEventInvoker DtmUiMessaging = new DtmUiMessagingOutgoingEventInvoker();
        public readonly ChannelsOutgoingEventInvoker Channels = new ChannelsOutgoingEventInvoker();
        public readonly NetworkDataOutgoingEventInvoker NetworkData = new NetworkDataOutgoingEventInvoker();
        public readonly ProcessDataOutgoingEventInvoker ProcessData = new ProcessDataOutgoingEventInvoker();
        public readonly ProcessImageOutgoingEventInvoker ProcessImage = new ProcessImageOutgoingEventInvoker();
        public readonly InstanceDataOutgoingEventInvoker InstanceData = new InstanceDataOutgoingEventInvoker();
        public readonly DeviceDataOutgoingEventInvoker DeviceData = new DeviceDataOutgoingEventInvoker();

        /// <summary>
        /// Four independent callbacks, each receiving the DTM system tag Guid first. Each Raise
        /// method passes its arguments on unchanged.
        /// </summary>
        public sealed class DtmOutgoingEventInvoker
        {
            /// <summary>
            /// Each setter replaces any earlier callback, so only one handler is held per event
            /// unless a multicast delegate, built by combining several Actions, is assigned.
            /// </summary>
            public Action<Guid, TypeInfo> ActiveTypeChangedEventAction { get; set; }
            public Action<Guid, OnlineState, CommunicationError> OnlineStateChangedEventAction { get; set; }
            public Action<Guid, DeviceTypeCheckResult> DeviceTypeCheckFinishedEventAction { get; set; }
            public Action<Guid, bool> CommunicationInProgressChangedEventAction { get; set; }

            public void RaiseActiveTypeChangedEvent(Guid dtmSystemTag, TypeInfo newType)
            {
                // The property is read once into a local. If another thread replaces or clears the
                // callback during the raise, either the callback read at that moment runs or, if
                // it was null, nothing runs. Every raise method in the nested classes below uses
                // the same pattern.
                Action<Guid, TypeInfo> eventInvoker = ActiveTypeChangedEventAction;
                if (eventInvoker != null)
                {
                    eventInvoker(dtmSystemTag, newType);
                }
            }

            public void RaiseOnlineStateChangedEvent(Guid dtmSystemTag, OnlineState onlineState, CommunicationError error)
            {
                Action<Guid, OnlineState, CommunicationError> eventInvoker = OnlineStateChangedEventAction;
                if (eventInvoker != null)
                {
                    // The error value is passed on exactly as given, with no check against
                    // onlineState.
                    eventInvoker(dtmSystemTag, onlineState, error);
                }
            }
            
            public void RaiseDeviceTypeCheckFinishedEvent(Guid dtmSystemTag, DeviceTypeCheckResult checkResult)
            {
                Action<Guid, DeviceTypeCheckResult> eventInvoker = DeviceTypeCheckFinishedEventAction;
                if (eventInvoker != null)
                {
                    eventInvoker(dtmSystemTag, checkResult);
                }
            }

            public void RaiseCommunicationInProgressChangedEvent(Guid dtmSystemTag, bool isCommunicating)
            {
                Action<Guid, bool> eventInvoker = CommunicationInProgressChangedEventAction;
                if (eventInvoker != null)
                {
                    eventInvoker(dtmSystemTag, isCommunicating);
                }
            }
        }

        /// <summary>
        /// Holds a single callback whose signature matches the one
        /// FunctionSignalAdapter.RaiseFunctionsChangedEvent takes.
        /// </summary>
        public sealed class FunctionsOutgoingEventInvoker
        {
            public Action<Guid, FunctionInfo> FunctionsChangedEventAction { get; set; }

            public void RaiseFunctionsChangedEvent(Guid dtmSystemTag, FunctionInfo functions)
            {
                Action<Guid, FunctionInfo> eventInvoker = FunctionsChangedEventAction;
                if (eventInvoker != null)
                {
                    eventInvoker(dtmSystemTag, functions);
                }
            }
        }
        
        /// <summary>
        /// Both callbacks share the signature (system tag, protocol id, changed references), so one
        /// handler can be assigned to both. The methods lack a Raise prefix but work the same way
        /// as the Raise methods.
        /// </summary>
        public sealed class NetworkDataOutgoingEventInvoker
        {
            public Action<Guid, Guid, FdtList<IdReference>> AddressInfoChangedEventAction { get; set; }
            public Action<Guid, Guid, FdtList<IdReference>> NetworkDataInfoChangedEventAction { get; set; }

            public void AddressInfoChangedEvent(Guid dtmSystemTag, Guid protocolId, FdtList<IdReference> changedDeviceAddresses)
            {
                Action<Guid, Guid, FdtList<IdReference>> eventInvoker = AddressInfoChangedEventAction;
                if (eventInvoker != null)
                {
                    eventInvoker(dtmSystemTag, protocolId, changedDeviceAddresses);
                }
            }

            public void NetworkDataInfoChangedEvent(Guid dtmSystemTag, Guid protocolId, FdtList<IdReference> changedNetworkDataItems)
            {
                Action<Guid, Guid, FdtList<IdReference>> eventInvoker = NetworkDataInfoChangedEventAction;
                if (eventInvoker != null)
                {
                    eventInvoker(dtmSystemTag, protocolId, changedNetworkDataItems);
                }
            }
        }

        /// <summary>
        /// A single callback of the same shape as the network data ones: system tag, protocol id
        /// and changed references.
        /// </summary>
        public sealed class ProcessDataOutgoingEventInvoker
        {
            public Action<Guid, Guid, FdtList<IdReference>> ProcessDataChangedEventAction { get; set; }
            
            public void ProcessDataChangedEvent(Guid dtmSystemTag, Guid protocolId, FdtList<IdReference> changedIoSignalInfos)
            {
                Action<Guid, Guid, FdtList<IdReference>> eventInvoker = ProcessDataChangedEventAction;
                if (eventInvoker != null)
                {
                    eventInvoker(dtmSystemTag, protocolId, changedIoSignalInfos);
                }
            }
        }

        /// <summary>
        /// Identifies the source by a string master id rather than by a Guid protocol id. The
        /// string is passed through without any check for null or empty.
        /// </summary>
        public sealed class ProcessImageOutgoingEventInvoker
        {
            public Action<Guid, string, FdtList<IdReference>> ProcessImageChangedEventAction { get; set; }

            public void ProcessImageChangedEvent(Guid dtmSystemTag, string masterId, FdtList<IdReference> changedProcessImageItems)
            {
                Action<Guid, string, FdtList<IdReference>> eventInvoker = ProcessImageChangedEventAction;
                if (eventInvoker != null)
                {
                    eventInvoker(dtmSystemTag, masterId, changedProcessImageItems);
                }
            }
        }

        /// <summary>
        /// Holds three callbacks whose signatures match the ones InstanceDataSignalAdapter's
        /// internal raise methods take: two for lists of changed references and one for the
        /// modified flag.
        /// </summary>
        public sealed class InstanceDataOutgoingEventInvoker
        {
            public Action<Guid, FdtList<IdReference>> DataInfoChangedEventAction { get; set; }
            public Action<Guid, FdtList<IdReference>> DataValueChangedEventAction { get; set; }
            public Action<Guid, bool> ModifiedInDtmChangedEventAction { get; set; }

            public void DataInfoChangedEvent(Guid dtmSystemTag, FdtList<IdReference> changedAccessibleData)
            {
                Action<Guid, FdtList<IdReference>> eventInvoker = DataInfoChangedEventAction;
                if (eventInvoker != null)
                {
                    eventInvoker(dtmSystemTag, changedAccessibleData);
                }
            }

            public void DataValueChangedEvent( Guid dtmSystemTag, FdtList<IdReference> changedAccessibleData )
            {
                Action<Guid, FdtList<IdReference>> eventInvoker = DataValueChangedEventAction;
                if( eventInvoker != null )
                {
                    eventInvoker( dtmSystemTag, changedAccessibleData );
                }
            }

            public void ModifiedInDtmChangedEvent( Guid dtmSystemTag, bool modifiedInDtm )
            {
                Action<Guid, bool> eventInvoker = ModifiedInDtmChangedEventAction;
                if( eventInvoker != null )
                {
                    eventInvoker( dtmSystemTag, modifiedInDtm );
                }
            }
        }

        /// <summary>
        /// Has a DataInfoChanged callback of the same shape as the instance data one, but no data
        /// value callback. Its boolean parameter is named modifiedOnline.
        /// </summary>
        public sealed class DeviceDataOutgoingEventInvoker
        {
            public Action<Guid, FdtList<IdReference>> DataInfoChangedEventAction { get; set; }
            public Action<Guid, bool> ModifiedInDeviceChangedEventAction { get; set; }

            public void DataInfoChangedEvent(Guid dtmSystemTag, FdtList<IdReference> changedAccessibleData)
            {
                Action<Guid, FdtList<IdReference>> eventInvoker = DataInfoChangedEventAction;
                if (eventInvoker != null)
                {
                    eventInvoker(dtmSystemTag, changedAccessibleData);
                }
            }

            public void ModifiedInDeviceChangedEvent( Guid dtmSystemTag, bool modifiedOnline )
            {
                Action<Guid, bool> eventInvoker = ModifiedInDeviceChangedEventAction;
                if( eventInvoker != null )
                {
                    eventInvoker( dtmSystemTag, modifiedOnline );
                }
            }
        }

        /// <summary>
        /// A single callback carrying the system tag and the new device status.
        /// </summary>
        public sealed class OnlineOperationOutgoingEventInvoker
        {
            public Action<Guid, DeviceStatus> DeviceStatusChangedEventAction { get; set; }

            public void RaiseDeviceStatusChangedEvent(Guid dtmSystemTag, DeviceStatus newDeviceStatus)
            {
                Action<Guid, DeviceStatus> eventInvoker = DeviceStatusChangedEventAction;
                if (eventInvoker != null)
                {
                    eventInvoker(dtmSystemTag, newDeviceStatus);
                }
            }
        }

        /// <summary>
        /// Unlike the other invokers, these callbacks carry no system tag, and the started and
        /// closed callbacks take no arguments at all. The signatures match those of
        /// DtmUiMessagingSignalAdapter's internal raise methods.
        /// </summary>
        public sealed class DtmUiMessagingOutgoingEventInvoker
        {
            public Action TransactionStartedEventAction { get; set; }
            public Action<FdtList<Frame.Storage.DataSubsetInfo>> TransactionCommittedEventAction { get; set; }
            public Action TransactionClosedEventAction { get; set; }
            public Action<FdtList<DtmEventMessage>> DtmSpecificEventOccurredEventAction { get; set; }

            public void RaiseTransactionStartedEvent()
            {
                Action eventInvoker = TransactionStartedEventAction;
                if (eventInvoker != null)
                {
                    eventInvoker();
                }
            }

            public void RaiseTransactionCommittedEvent(FdtList<Frame.Storage.DataSubsetInfo> subsetsChanged)
            {
                Action<FdtList<Frame.Storage.DataSubsetInfo>> eventInvoker = TransactionCommittedEventAction;
                if (eventInvoker != null)
                {
                    eventInvoker(subsetsChanged);
                }
            }

            public void RaiseTransactionClosedEvent()
            {
                Action eventInvoker = TransactionClosedEventAction;
                if (eventInvoker != null)
                {
                    eventInvoker();
                }
            }

            public void RaiseDtmSpecificEventOccurredEvent(FdtList<DtmEventMessage> eventMessages)
            {
                Action<FdtList<DtmEventMessage>> eventInvoker = DtmSpecificEventOccurredEventAction;
                if (eventInvoker != null)
                {
                    eventInvoker(eventMessages);
                }
            }
        }

        /// <summary>
        /// A single callback carrying the system tag and the communication channel info.
        /// </summary>
        public sealed class ChannelsOutgoingEventInvoker
        {
            public Action<Guid, CommunicationChannelInfo> ChannelsChangedEventAction { get; set; }

            public void RaiseChannelsChangedEvent(Guid dtmSystemTag, CommunicationChannelInfo communicationChannelInfo)
            {
                Action<Guid, CommunicationChannelInfo> eventInvoker = ChannelsChangedEventAction;
                if (eventInvoker != null)
                {
                    eventInvoker(dtmSystemTag, communicationChannelInfo);
                }
            }
        }
    }
}
