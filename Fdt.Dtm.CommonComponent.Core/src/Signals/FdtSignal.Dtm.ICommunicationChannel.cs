/*
 * Declares the signal types for the child and parent sides of ICommunicationChannel and for the
 * device and instance custom configuration interfaces, nested by interface under FdtSignal.Dtm.
 * Each signal is a static readonly SignalType, ActionSignalType or property signal group, built
 * once by a field initializer or a static constructor from a name string and, for some, a
 * SignalFeatures flag. Small parameter classes carry each call's arguments and are fixed once
 * constructed. For many child-channel and device configuration signals, the static constructor
 * also attaches a list of expected exception types and a CreateDefaultException factory. That
 * factory wraps an inner exception in an FDT exception whose message names the signal and, where
 * the parameters have them, the channel id and system tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Fdt.Exceptions;
using Fdt.Communication;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.InfoBuilder;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.DataAccess;


namespace Fdt.Dtm.CommonComponent.Core.Signals
{
    internal static partial class FdtSignal
    {
        internal static partial class Dtm
        {
            internal static partial class ICommunicationChannel
            {
                internal partial class ChildChannel
                {

                    internal partial class ISubTopology
                    {
                        /// <summary>
                        /// Arguments for BeginValidateAddChild: the channel id, the child's
                        /// TypeInfo, its system tag and the system tag of its predecessor. Only the
                        /// constructor assigns them and the setters are private, so the values
                        /// cannot change after construction.
                        /// </summary>
                        public class BeginValidateAddChildParameters
                        {
                            public String ChannelId { get; private set; }
                            public TypeInfo TypeInfo { get; private set; }
                            public Guid DtmSystemTag { get; private set; }
                            public Guid DtmSystemTagOfPredecessor { get; private set; }

                            /// <summary>
                            /// Internal, so only code in this assembly can build the parameters.
                            /// Nothing is checked: a null channelId or typeInfo, or an empty Guid,
                            /// is stored exactly as passed.
                            /// </summary>
                            internal BeginValidateAddChildParameters(String channelId, TypeInfo typeInfo, Guid dtmSystemTag, Guid dtmSystemTagOfPredecessor)
                            {
                                this.ChannelId = channelId;
                                this.TypeInfo = typeInfo;
                                this.DtmSystemTag = dtmSystemTag;
                                this.DtmSystemTagOfPredecessor = dtmSystemTagOfPredecessor;
                            }
                        }
                        /// <summary>
                        /// Same four values as the validation parameters, carried by
                        /// BeginChildAdded. The two classes are kept apart because each SignalType
                        /// below is generic over its own parameter class.
                        /// </summary>
                        public class BeginChildAddedParameters
                        {
                            public String ChannelId { get; private set; }
                            public TypeInfo TypeInfo { get; private set; }
                            public Guid DtmSystemTag { get; private set; }
                            public Guid DtmSystemTagOfPredecessor { get; private set; }
                            /// <summary>
                            /// Stores the values unchecked, like the validation constructor.
                            /// </summary>
                            internal BeginChildAddedParameters(String channelId, TypeInfo typeInfo, Guid dtmSystemTag, Guid dtmSystemTagOfPredecessor)
                            {
                                this.ChannelId = channelId;
                                this.TypeInfo = typeInfo;
                                this.DtmSystemTag = dtmSystemTag;
                                this.DtmSystemTagOfPredecessor = dtmSystemTagOfPredecessor;
                            }
                        }
                        /// <summary>
                        /// Removal carries only the channel id and the child's system tag, with no
                        /// TypeInfo or predecessor. These two values are also all the default
                        /// exception message of BeginValidateRemoveChild reads.
                        /// </summary>
                        public class BeginValidateRemoveChildParameters
                        {
                            public String ChannelId { get; private set; }
                            public Guid DtmSystemTag { get; private set; }
                            internal BeginValidateRemoveChildParameters(String channelId, Guid dtmSystemTag)
                            {
                                this.ChannelId = channelId;
                                this.DtmSystemTag = dtmSystemTag;
                            }
                        }
                        /// <summary>
                        /// Parameters of BeginChildRemoved, with the same two values as the removal
                        /// validation.
                        /// </summary>
                        public class BeginChildRemovedParameters
                        {
                            public String ChannelId { get; private set; }
                            public Guid DtmSystemTag { get; private set; }
                            internal BeginChildRemovedParameters(String channelId, Guid dtmSystemTag)
                            {
                                this.ChannelId = channelId;
                                this.DtmSystemTag = dtmSystemTag;
                            }
                        }
                        /// <summary>
                        /// Repositioning carries the child's system tag and the tag of its new
                        /// predecessor, but no TypeInfo, since the child's type is not part of this
                        /// request.
                        /// </summary>
                        public class BeginValidateRepositionChildParameters
                        {
                            public String ChannelId { get; private set; }
                            public Guid DtmSystemTag { get; private set; }
                            public Guid DtmSystemTagOfPredecessor { get; private set; }
                            internal BeginValidateRepositionChildParameters(String channelId, Guid dtmSystemTag, Guid dtmSystemTagOfPredecessor)
                            {
                                this.ChannelId = channelId;
                                this.DtmSystemTag = dtmSystemTag;
                                this.DtmSystemTagOfPredecessor = dtmSystemTagOfPredecessor;
                            }
                        }
                        /// <summary>
                        /// Parameters of BeginChildRepositioned, with the same three values as the
                        /// repositioning validation.
                        /// </summary>
                        public class BeginChildRepositionedParameters
                        {
                            public String ChannelId { get; private set; }
                            public Guid DtmSystemTag { get; private set; }
                            public Guid DtmSystemTagOfPredecessor { get; private set; }
                            internal BeginChildRepositionedParameters(String channelId, Guid dtmSystemTag, Guid dtmSystemTagOfPredecessor)
                            {
                                this.ChannelId = channelId;
                                this.DtmSystemTag = dtmSystemTag;
                                this.DtmSystemTagOfPredecessor = dtmSystemTagOfPredecessor;
                            }
                        }

                        /// <summary>
                        /// Arguments for BeginSetChildrenAddresses. There is no system tag: the
                        /// request covers a list of address entries for the channel, applied in the
                        /// mode given by SetAddressMode.
                        /// </summary>
                        public class BeginSetChildrenAddressesParameters
                        {
                            public String ChannelId { get; private set; }
                            /// <summary>
                            /// Holds the list reference passed to the constructor; it is not copied
                            /// here.
                            /// </summary>
                            public FdtList<DeviceAddressInfo> AddressList { get; private set; }
                            public SetDeviceAddressMethod SetAddressMode { get; private set; }

                            /// <summary>
                            /// No check on the list, so a null or empty list is stored as given.
                            /// </summary>
                            internal BeginSetChildrenAddressesParameters(String channelId, FdtList<DeviceAddressInfo> addressList, SetDeviceAddressMethod setAddressMode)
                            {
                                this.ChannelId = channelId;
                                this.AddressList = addressList;
                                this.SetAddressMode = setAddressMode;
                            }
                        }

                        /// <summary>
                        /// Runs once, before the first use of ISubTopology's static members. It
                        /// first creates the seven signals, each with ProcessAsynchronously. The
                        /// three validation signals return bool, the three notification signals
                        /// return VoidSignalResult, and BeginSetChildrenAddresses returns an
                        /// address list. Only then does it set ExpectedExceptions and
                        /// CreateDefaultException on each. That order matters: setting either
                        /// property before the matching assignment would dereference a null field
                        /// and make the type initializer fail.
                        /// </summary>
                        static ISubTopology()
                        {
                            // The bool result is the answer to the add validation.
                            BeginValidateAddChild = new SignalType<ISubTopology, BeginValidateAddChildParameters, bool>("BeginValidateAddChild", SignalFeatures.ProcessAsynchronously);
                            // VoidSignalResult: the added notification returns nothing.
                            BeginChildAdded = new SignalType<ISubTopology, BeginChildAddedParameters, VoidSignalResult>("BeginChildAdded", SignalFeatures.ProcessAsynchronously);

                            BeginValidateRemoveChild = new SignalType<ISubTopology, BeginValidateRemoveChildParameters, bool>("BeginValidateRemoveChild", SignalFeatures.ProcessAsynchronously);
                            BeginChildRemoved = new SignalType<ISubTopology, BeginChildRemovedParameters, VoidSignalResult>("BeginChildRemoved", SignalFeatures.ProcessAsynchronously);

                            BeginValidateRepositionChild = new SignalType<ISubTopology, BeginValidateRepositionChildParameters, bool>("BeginValidateRepositionChild", SignalFeatures.ProcessAsynchronously);
                            BeginChildRepositioned = new SignalType<ISubTopology, BeginChildRepositionedParameters, VoidSignalResult>("BeginChildRepositioned", SignalFeatures.ProcessAsynchronously);

                            // The result type matches the list type in the parameters.
                            BeginSetChildrenAddresses = new SignalType<ISubTopology, BeginSetChildrenAddressesParameters, FdtList<DeviceAddressInfo>>("BeginSetChildrenAddresses", SignalFeatures.ProcessAsynchronously);

                            // Five exception types are declared as expected for add validation.
                            // The lists are built fresh per signal, so changing one list does not
                            // affect another signal's list.
                            BeginValidateAddChild.ExpectedExceptions = new List<Type> { typeof(FdtInvalidReferenceException), typeof(FdtInvalidStateException), typeof(FdtOperationFailedException), typeof(FdtConfigurationErrorException), typeof(FdtInvalidDataObjectException) };
                            // The factory receives the signal being processed and the inner
                            // exception. Cast gives typed access to
                            // BeginValidateAddChildParameters, and the result is an
                            // FdtOperationFailedException that keeps the inner exception. With
                            // channel id "Ch1" and system tag g, the message reads "... during the
                            // <FullName> call. Channel Id: Ch1, System tag: g". The lambda reads
                            // the static field when it runs, not when it is created, so by then
                            // the field is already assigned.
                            BeginValidateAddChild.CreateDefaultException = (processingSignal, innerException) =>
                            {
                                var castedSignal = BeginValidateAddChild.Cast(processingSignal);
                                return ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call. Channel Id: {1}, System tag: {2}", 
                                    castedSignal.FullName, castedSignal.Parameters.ChannelId, castedSignal.Parameters.DtmSystemTag);
                            };

                            // Seven expected types. Besides the validation set, this includes
                            // FdtLockDatasetException and FdtCommitTransactionFailedException,
                            // since the added notification is a step that locks and commits data.
                            BeginChildAdded.ExpectedExceptions = new List<Type> { typeof(FdtInvalidReferenceException), typeof(FdtInvalidStateException), typeof(FdtOperationFailedException), typeof(FdtLockDatasetException), typeof(FdtConfigurationErrorException), typeof(FdtCommitTransactionFailedException), typeof(FdtInvalidDataObjectException) };
                            // Same message shape as the add validation; only the cast target
                            // differs.
                            BeginChildAdded.CreateDefaultException = (processingSignal, innerException) =>
                            {
                                var castedSignal = BeginChildAdded.Cast(processingSignal);
                                return ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call. Channel Id: {1}, System tag: {2}",
                                    castedSignal.FullName, castedSignal.Parameters.ChannelId, castedSignal.Parameters.DtmSystemTag);
                            };

                            // The same five types as add validation, listed in a different order.
                            BeginValidateRemoveChild.ExpectedExceptions = new List<Type> { typeof(FdtInvalidReferenceException), typeof(FdtInvalidStateException), typeof(FdtOperationFailedException), typeof(FdtInvalidDataObjectException) ,typeof(FdtConfigurationErrorException) };
                            // Cast to the removal validation type, whose parameters still have
                            // ChannelId and DtmSystemTag for the message.
                            BeginValidateRemoveChild.CreateDefaultException = (processingSignal, innerException) =>
                            {
                                var castedSignal = BeginValidateRemoveChild.Cast(processingSignal);
                                return ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call. Channel Id: {1}, System tag: {2}",
                                    castedSignal.FullName, castedSignal.Parameters.ChannelId, castedSignal.Parameters.DtmSystemTag);
                            };

                            // Same seven types as the added notification.
                            BeginChildRemoved.ExpectedExceptions = new List<Type> { typeof(FdtInvalidReferenceException), typeof(FdtInvalidStateException), typeof(FdtOperationFailedException), typeof(FdtLockDatasetException), typeof(FdtConfigurationErrorException), typeof(FdtCommitTransactionFailedException), typeof(FdtInvalidDataObjectException) };
                            // Builds the same channel-and-tag message for the removed
                            // notification.
                            BeginChildRemoved.CreateDefaultException = (processingSignal, innerException) =>
                            {
                                var castedSignal = BeginChildRemoved.Cast(processingSignal);
                                return ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call. Channel Id: {1}, System tag: {2}",
                                    castedSignal.FullName, castedSignal.Parameters.ChannelId, castedSignal.Parameters.DtmSystemTag);
                            };

                            // The five validation types again, this time for repositioning.
                            BeginValidateRepositionChild.ExpectedExceptions = new List<Type> { typeof(FdtInvalidReferenceException), typeof(FdtInvalidStateException), typeof(FdtOperationFailedException), typeof(FdtInvalidDataObjectException), typeof(FdtConfigurationErrorException) };
                            // The predecessor tag is in the parameters, but the message leaves it
                            // out and shows only the channel id and the child's tag.
                            BeginValidateRepositionChild.CreateDefaultException = (processingSignal, innerException) =>
                            {
                                var castedSignal = BeginValidateRepositionChild.Cast(processingSignal);
                                return ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call. Channel Id: {1}, System tag: {2}",
                                    castedSignal.FullName, castedSignal.Parameters.ChannelId, castedSignal.Parameters.DtmSystemTag);
                            };

                            // Six expected types, including lock and commit failures for the
                            // repositioned notification.
                            BeginChildRepositioned.ExpectedExceptions = new List<Type> { typeof(FdtInvalidReferenceException), typeof(FdtInvalidStateException), typeof(FdtOperationFailedException), typeof(FdtLockDatasetException), typeof(FdtCommitTransactionFailedException), typeof(FdtInvalidDataObjectException) };
                            // Same message shape as the other notifications.
                            BeginChildRepositioned.CreateDefaultException = (processingSignal, innerException) =>
                            {
                                var castedSignal = BeginChildRepositioned.Cast(processingSignal);
                                return ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call. Channel Id: {1}, System tag: {2}",
                                    castedSignal.FullName, castedSignal.Parameters.ChannelId, castedSignal.Parameters.DtmSystemTag);
                            };

                            // The widest list in this constructor, with eight types. It is the
                            // only one here that includes FdtInvalidUserPermissionsException and
                            // FdtInvalidValueException.
                            BeginSetChildrenAddresses.ExpectedExceptions = new List<Type> { typeof(FdtInvalidReferenceException), typeof(FdtInvalidStateException), typeof(FdtOperationFailedException), typeof(FdtInvalidUserPermissionsException), 
                                    typeof(FdtInvalidValueException), typeof(FdtInvalidDataObjectException), typeof(FdtLockDatasetException), typeof(FdtCommitTransactionFailedException) };
                            // The message has only two placeholders because these parameters carry
                            // no system tag. Adding a third argument would need a matching {2} in
                            // the format string.
                            BeginSetChildrenAddresses.CreateDefaultException = (processingSignal, innerException) =>
                            {
                                var castedSignal = BeginSetChildrenAddresses.Cast(processingSignal);
                                return ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call. Channel Id: {1}", 
                                    castedSignal.FullName, castedSignal.Parameters.ChannelId);
                            };
                        }
                    }

                    /// <summary>
                    /// Child-side scanning signals: an asynchronous scan request and a cancel for
                    /// it, both configured in the static constructor.
                    /// </summary>
                    internal class IScanning
                    {
                        /// <summary>
                        /// Arguments for BeginScanRequest: the channel and the ScanRequest object,
                        /// stored as passed.
                        /// </summary>
                        public class BeginScanRequestParameters
                        {
                            public String ChannelId { get; private set; }
                            public ScanRequest Request { get; private set; }

                            internal BeginScanRequestParameters(String channelId, ScanRequest request)
                            {
                                this.ChannelId = channelId;
                                this.Request = request;
                            }
                        }

                        /// <summary>
                        /// Left unassigned at declaration; the static constructor assigns it before
                        /// any other static member is used. The result is a list of DeviceScanInfo.
                        /// </summary>
                        public static readonly SignalType<IScanning, BeginScanRequestParameters, FdtList<DeviceScanInfo>> BeginScanRequest;
                        /// <summary>
                        /// Uses the shared CancelSignalParameters type instead of its own parameter
                        /// class.
                        /// </summary>
                        public static readonly SignalType<IScanning, CancelSignalParameters, VoidSignalResult> CancelScanRequest;

                        static IScanning()
                        {
                            // The scan request is handled asynchronously; the cancel signal below
                            // is created without this flag.
                            BeginScanRequest = new SignalType<IScanning, BeginScanRequestParameters, FdtList<DeviceScanInfo>>("BeginScanRequest", SignalFeatures.ProcessAsynchronously);

                            // CancelSignal is processed immediately.
                            CancelScanRequest = new SignalType<IScanning, CancelSignalParameters, VoidSignalResult>("CancelScanRequest");

                            // Eight expected types. Besides the base set, this list includes
                            // cancellation and the communication and connection failures a scan
                            // can run into.
                            BeginScanRequest.ExpectedExceptions = new List<Type> { typeof(FdtInvalidReferenceException), typeof(FdtInvalidStateException), typeof(FdtOperationFailedException), typeof(FdtOperationCancelledException), typeof(FdtConfigurationErrorException), typeof(FdtCommunicationErrorException), typeof(FdtConnectRefusedException), typeof(FdtConnectionAbortedException) };
                            // Builds an FdtOperationFailedException with only the channel id,
                            // since the scan parameters have no system tag.
                            BeginScanRequest.CreateDefaultException = (processingSignal, innerException) =>
                            {
                                var castedSignal = BeginScanRequest.Cast(processingSignal);
                                return ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call. Channel Id: {1}", 
                                    castedSignal.FullName, castedSignal.Parameters.ChannelId);
                            };

                            // Three expected types, ending in FdtCancelFailedException.
                            CancelScanRequest.ExpectedExceptions = new List<Type> { typeof(FdtInvalidReferenceException), typeof(FdtInvalidStateException), typeof(FdtCancelFailedException) };
                            // Unlike the other factories, this one builds an
                            // FdtCancelFailedException, and its message has only the signal name,
                            // not any parameter value.
                            CancelScanRequest.CreateDefaultException = (processingSignal, innerException) =>
                            {
                                var castedSignal = CancelScanRequest.Cast(processingSignal);
                                return ExceptionFactory.FdtCancelFailedException(innerException, "The device model has raised an exception during the {0} call.", castedSignal.FullName);
                            };
                        }
                    }

                    /// <summary>
                    /// Child-side subscription signals. The fields are built by initializers, and
                    /// this class sets no exception list or default exception factory for them.
                    /// </summary>
                    internal class ISubscription
                    {
                        /// <summary>
                        /// Arguments for starting a subscription: the channel, the SubscribeRequest
                        /// and the callback, all stored without checks.
                        /// </summary>
                        public class BeginSubscriptionInitializationParameters
                        {
                            public String ChannelId { get; private set; }
                            public SubscribeRequest Request { get; private set; }
                            /// <summary>
                            /// The callback passed in with the request; the property holds it
                            /// unchanged.
                            /// </summary>
                            public SubscriptionCallback SubscriptionCallback { get; private set; }

                            internal BeginSubscriptionInitializationParameters(string channelId, SubscribeRequest request, SubscriptionCallback subscriptionCallback)
                            {
                                ChannelId = channelId;
                                Request = request;
                                SubscriptionCallback = subscriptionCallback;
                            }
                        }

                        /// <summary>
                        /// Arguments for ending a subscription: the channel and the
                        /// UnsubscribeRequest.
                        /// </summary>
                        public class BeginSubscriptionTerminationParameters
                        {
                            public String ChannelId { get; private set; }
                            public UnsubscribeRequest Request { get; private set; }

                            internal BeginSubscriptionTerminationParameters(String channelId, UnsubscribeRequest request)
                            {
                                ChannelId = channelId;
                                Request = request;
                            }
                        }

                        /// <summary>
                        /// Asynchronous, and it returns a SubscribeResponse.
                        /// </summary>
                        public static readonly SignalType<ISubscription, BeginSubscriptionInitializationParameters, SubscribeResponse> BeginSubscriptionInitialization 
                            = new SignalType<ISubscription, BeginSubscriptionInitializationParameters, SubscribeResponse>("BeginSubscriptionInitialization", SignalFeatures.ProcessAsynchronously);
                        /// <summary>
                        /// Asynchronous, and it returns an UnsubscribeResponse.
                        /// </summary>
                        public static readonly SignalType<ISubscription, BeginSubscriptionTerminationParameters, UnsubscribeResponse> BeginSubscriptionTermination
                            = new SignalType<ISubscription, BeginSubscriptionTerminationParameters, UnsubscribeResponse>("BeginSubscriptionTermination", SignalFeatures.ProcessAsynchronously);

                        /// <summary>
                        /// A plain action signal with just a name, no parameter class and no
                        /// features.
                        /// </summary>
                        public static readonly ActionSignalType<ISubscription> SubscriptionCallback
                            = new ActionSignalType<ISubscription>("SubscriptionCallback");
                    }
                }

                /// <summary>
                /// Parent-side signals. None of them use ProcessAsynchronously, and none get an
                /// exception list or default factory here. The two callbacks are the only ones that
                /// take features, namely WaitOnShutdown.
                /// </summary>
                internal class ParentChannel
                {
                    /// <summary>
                    /// One read-only property signal group named SupportedProtocols, whose value
                    /// type is a list of BusCategory.
                    /// </summary>
                    public static readonly ReadonlyPropertyActionSignalGroup<ParentChannel, FdtList<BusCategory>> SupportedProtocols
                        = new ReadonlyPropertyActionSignalGroup<ParentChannel, FdtList<BusCategory>>("SupportedProtocols");

                    internal class ICommunication
                    {
                        /// <summary>
                        /// Wraps the AbortMessage passed to AbortCallback, stored as given.
                        /// </summary>
                        public class AbortCallbackParameters
                        {
                            public AbortMessage AbortMessage { get; private set; }

                            internal AbortCallbackParameters(AbortMessage abortMessage)
                            {
                                this.AbortMessage = abortMessage;
                            }
                        }

                        /// <summary>
                        /// Connect, cancel and disconnect are action signals with a name only and
                        /// no result type argument.
                        /// </summary>
                        public static readonly ActionSignalType<ICommunication> BeginConnect 
                            = new ActionSignalType<ICommunication>("BeginConnect");
                        public static readonly ActionSignalType<ICommunication> CancelConnect
                            = new ActionSignalType<ICommunication>("CancelConnect");

                        /// <summary>
                        /// The only ICommunication action signal with a result type, a list of
                        /// TransactionResponse.
                        /// </summary>
                        public static readonly ActionSignalType<ICommunication, FdtList<TransactionResponse>> BeginCommunicationRequest 
                            = new ActionSignalType<ICommunication, FdtList<TransactionResponse>>("BeginCommunicationRequest");
                        public static readonly ActionSignalType<ICommunication> CancelCommunicationRequest 
                            = new ActionSignalType<ICommunication>("CancelCommunicationRequest");

                        public static readonly ActionSignalType<ICommunication> BeginDisconnect 
                            = new ActionSignalType<ICommunication>("BeginDisconnect");
                           
                        //Generic asynchronous callback method called by DTM/FrameGateway when an asynchronous communication
                        //process is aborted. The DTM must stop the asynchronous communication process.
                        //It is allowed to wait on shutdown, because DME does not wait on Abort.
                        public static readonly SignalType<ICommunication, AbortCallbackParameters, VoidSignalResult> AbortCallback 
                            = new SignalType<ICommunication, AbortCallbackParameters, VoidSignalResult>("AbortCallback", SignalFeatures.WaitOnShutdown);
                    }

                    /// <summary>
                    /// Parent-side counterparts of the child scanning names, as action signals. The
                    /// scan request has a DeviceScanInfo list result; the cancel has none.
                    /// </summary>
                    internal class IScanning
                    {
                        public static readonly ActionSignalType<IScanning, FdtList<DeviceScanInfo>> BeginScanRequest 
                            = new ActionSignalType<IScanning, FdtList<DeviceScanInfo>>("BeginScanRequest");
                        public static readonly ActionSignalType<IScanning> CancelScanRequest 
                            = new ActionSignalType<IScanning>("CancelScanRequest");
                    }

                    internal class ISubscription
                    {
                        /// <summary>
                        /// Wraps the TransactionResponse given to SubscriptionCallback. The
                        /// property keeps the spelling TranscationInfo, so callers must use that
                        /// name.
                        /// </summary>
                        public class SubscriptionCallbackParameters
                        {
                            public TransactionResponse TranscationInfo { get; private set; }

                            internal SubscriptionCallbackParameters(TransactionResponse transcationInfo)
                            {
                                this.TranscationInfo = transcationInfo;
                            }
                        }

                        /// <summary>
                        /// Action signals whose result types are the SubscribeResponse and
                        /// UnsubscribeResponse returned to the child side.
                        /// </summary>
                        public static readonly ActionSignalType<ISubscription, SubscribeResponse> BeginSubscriptionInitialization 
                            = new ActionSignalType<ISubscription, SubscribeResponse>("BeginSubscriptionInitialization");
                        public static readonly ActionSignalType<ISubscription, UnsubscribeResponse> BeginSubscriptionTermination
                            = new ActionSignalType<ISubscription, UnsubscribeResponse>("BeginSubscriptionTermination");

                        //Generic asynchronous callback method called by a gateway that subscribed on request or response information.
                        //It is allowed to wait on shutdown, because the callback might be executed as the result of the abortion of
                        //the subscribe request. Then the caller waits for the callback to be finished before the call is finished.
                        public static readonly SignalType<ISubscription, SubscriptionCallbackParameters, VoidSignalResult> SubscriptionCallback
                            = new SignalType<ISubscription, SubscriptionCallbackParameters, VoidSignalResult>("SubscriptionCallback", SignalFeatures.WaitOnShutdown);
                    }
                }
            }

            internal static partial class AccessControl
            {
                /// <summary>
                /// Custom configuration signals for the device. Both are asynchronous and get
                /// expected exceptions and default factories in the static constructor.
                /// </summary>
                internal class IDeviceCustomConfiguration
                {
                    /// <summary>
                    /// Has only two type arguments, the owner and DataInfo. The static constructor
                    /// assigns it.
                    /// </summary>
                    public static readonly SignalType<IDeviceCustomConfiguration, DataInfo> BeginGetAllDataInfo;
                    /// <summary>
                    /// Reuses the parameter class nested in ICustomConfiguration instead of
                    /// declaring its own.
                    /// </summary>
                    public static readonly SignalType<IDeviceCustomConfiguration, ICustomConfiguration.BeginEnableParametersParameters, VoidSignalResult> BeginEnableParameters;

                    /// <summary>
                    /// As in the other static constructors, both signals are created before their
                    /// exception settings are assigned.
                    /// </summary>
                    static IDeviceCustomConfiguration()
                    {
                        BeginGetAllDataInfo = new SignalType<IDeviceCustomConfiguration, DataInfo>("BeginGetAllDataInfo", SignalFeatures.ProcessAsynchronously);
                        BeginEnableParameters = new SignalType<IDeviceCustomConfiguration, ICustomConfiguration.BeginEnableParametersParameters, VoidSignalResult>("BeginEnableParameters", SignalFeatures.ProcessAsynchronously);

                        // Only the three base types are declared as expected.
                        BeginGetAllDataInfo.ExpectedExceptions = new List<Type> { typeof(FdtInvalidReferenceException), typeof(FdtInvalidStateException), typeof(FdtOperationFailedException) };
                        // The message has only the signal's full name, since this signal has no
                        // channel or tag to report.
                        BeginGetAllDataInfo.CreateDefaultException = (processingSignal, innerException) =>
                        {
                            var castedSignal = BeginGetAllDataInfo.Cast(processingSignal);
                            return ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call.", castedSignal.FullName);
                        };

                        // Adds invalid data object and user permission errors to the base three.
                        BeginEnableParameters.ExpectedExceptions = new List<Type> { typeof(FdtInvalidReferenceException), typeof(FdtInvalidStateException), typeof(FdtOperationFailedException), typeof(FdtInvalidDataObjectException), typeof(FdtInvalidUserPermissionsException) };
                        // Builds the same name-only message as BeginGetAllDataInfo, cast to the
                        // enable signal's type.
                        BeginEnableParameters.CreateDefaultException = (processingSignal, innerException) =>
                        {
                            var castedSignal = BeginEnableParameters.Cast(processingSignal);
                            return ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call.", castedSignal.FullName);
                        };
                    }
                }

                internal partial class IInstanceCustomConfiguration
                {
                    /// <summary>
                    /// The instance counterpart uses field initializers, has the same names and
                    /// type arguments as the device signals, and is also asynchronous.
                    /// </summary>
                    public static readonly SignalType<IInstanceCustomConfiguration, DataInfo> BeginGetAllDataInfo = new SignalType<IInstanceCustomConfiguration, DataInfo>("BeginGetAllDataInfo", SignalFeatures.ProcessAsynchronously);
                    /// <summary>
                    /// Shares ICustomConfiguration.BeginEnableParametersParameters with the device
                    /// variant, so both signals take the same arguments.
                    /// </summary>
                    public static readonly SignalType<IInstanceCustomConfiguration, ICustomConfiguration.BeginEnableParametersParameters, VoidSignalResult> BeginEnableParameters = new SignalType<IInstanceCustomConfiguration, ICustomConfiguration.BeginEnableParametersParameters, VoidSignalResult>("BeginEnableParameters", SignalFeatures.ProcessAsynchronously);
                }
            }
        }
    }
}
