/*
 * Defines static descriptors for the signals exchanged with a device model's user interface
 * functions and with a child communication channel, grouped in nested classes. Each descriptor is
 * created once from a name string and, optionally, a SignalFeatures flag. Most are then given a
 * list of expected exception types and a CreateDefaultException lambda. That lambda casts the
 * untyped processing signal back to its typed signal and builds an FdtOperationFailedException or
 * FdtCancelFailedException. The message carries the signal's FullName and, for connect, disconnect
 * and communication-request calls, the channel id. Small immutable classes carry the arguments of
 * signals that need more than one value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fdt.Communication;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.Functions;
using Fdt.Dtm.Ui;
using Fdt.Frame;
using Fdt.Interfaces;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
    internal static partial class FdtSignal
    {
        
        internal static partial class Dtm
        {
            
            internal static partial class Ui
            {
              
                
                internal partial class IDtmUiFunction
                {
                    /// <summary>
                    /// Argument bundle for the Init signal group. All ten values are set once by
                    /// the internal constructor and exposed through getters with private setters,
                    /// so code outside this class can read them but cannot reassign them after
                    /// construction.
                    /// </summary>
                    public class InitParameters
                    {
                        public string DtmRootPath { get; private set; }
                        public int FunctionId { get; private set; }
                        public string InitData { get; private set; }
                        public TypeInfo DtmTypeInfo { get; private set; }
                        public Fdt.Dtm.IDtmUiMessaging DtmUiMessaging { get; private set; }
                        public UserInfo UserInfo { get; private set; }
                        public IFrame Frame { get; private set; }
                        /// <summary>
                        /// Holds the handler supplied by the caller. It is separate from the static
                        /// CloseMeRequestCallback action signal of the same name, which the static
                        /// constructor below registers.
                        /// </summary>
                        public CloseMeRequestHandler CloseMeRequestCallback { get; private set; }
                        public System.Guid InvokeId { get; private set; }
                        public bool ShowIdentificationArea { get; private set; }

                        /// <summary>
                        /// Copies each argument into its property with no validation. Null
                        /// references and an empty Guid pass through unchanged to whatever consumes
                        /// the Init signal. The internal access modifier limits construction to
                        /// this assembly.
                        /// </summary>
                        internal InitParameters(string dtmRootPath, int functionId, string initData, TypeInfo dtmTypeInfo,
                           Fdt.Dtm.IDtmUiMessaging dtmUiMessaging, UserInfo userInfo, IFrame frame, 
                           CloseMeRequestHandler closeMeRequestCallback, System.Guid invokeId, bool showIdentificationArea)
                        {
                            this.DtmRootPath = dtmRootPath;
                            this.FunctionId = functionId;
                            this.InitData = initData;
                            this.DtmTypeInfo = dtmTypeInfo;
                            this.DtmUiMessaging = dtmUiMessaging;
                            this.UserInfo = userInfo;
                            this.Frame = frame;
                            this.CloseMeRequestCallback = closeMeRequestCallback;
                            this.InvokeId = invokeId;
                            this.ShowIdentificationArea = showIdentificationArea;
                        }
                    }


                    /// <summary>
                    /// Runs once, before first use of any static member of IDtmUiFunction. Each
                    /// group must be assigned before its Begin part is configured, because reading
                    /// Init.Begin or Close.Begin while the field is still null would throw a
                    /// NullReferenceException inside the type initializer.
                    /// </summary>
                    static IDtmUiFunction()
                    {
                        // Init is an asynchronous signal group with InitParameters as input and
                        // VoidSignalResult as result. Expected exceptions and the
                        // default-exception factory are attached to its Begin part, not to the
                        // group itself.
                        Init = new AsyncSignalGroup<IDtmUiFunction, InitParameters, VoidSignalResult>("Init");
                        // Six Fdt exception types are declared as expected for Init.Begin: invalid
                        // reference, invalid state, operation failed, user permissions, invalid
                        // value and invalid type id.
                        Init.Begin.ExpectedExceptions = new List<Type>()
                                                   {
                                                       typeof(FdtInvalidReferenceException),
                                                       typeof(FdtInvalidStateException),
                                                       typeof(FdtOperationFailedException),
                                                       typeof(FdtInvalidUserPermissionsException),
                                                       typeof(FdtInvalidValueException),
                                                       typeof(FdtInvalidTypeIdException),
                                                   };
                        // The lambda reads the static Init field when it is invoked, not when it
                        // is created, so by then the field holds the group assigned above. Cast
                        // turns the untyped processing signal into the typed Init.Begin signal to
                        // reach FullName. The returned FdtOperationFailedException wraps
                        // innerException, with FullName as the {0} argument of the message.
                        Init.Begin.CreateDefaultException =
                            (processingSignal, innerException) =>
                            {
                                var signal = Init.Begin.Cast(processingSignal);
                                return ExceptionFactory.FdtOperationFailedException(innerException,
                                                                                   "The user interface has raised an exception during the {0} call.",
                                                                                   signal.FullName);
                            };

                        // Close takes no parameter type, only FunctionResult as its result type,
                        // whereas Init also carries InitParameters.
                        Close = new AsyncSignalGroup<IDtmUiFunction, FunctionResult>("Close");
                        // Compared with Init, this list drops the user-permission, invalid-value
                        // and type-id exceptions. It adds the dataset-lock,
                        // commit-transaction-failed and cannot-close-UI exceptions, so six types
                        // in all.
                        Close.Begin.ExpectedExceptions = new List<Type>()
                                                   {
                                                       typeof(FdtInvalidReferenceException),
                                                       typeof(FdtInvalidStateException),
                                                       typeof(FdtOperationFailedException),
                                                       typeof(FdtLockDatasetException),
                                                       typeof(FdtCommitTransactionFailedException),
                                                       typeof(FdtCannotCloseUiException)
                                                   };
                        // Same wrapping as Init's factory, but the cast goes through Close.Begin,
                        // so FullName is taken from the Close signal.
                        Close.Begin.CreateDefaultException =
                            (processingSignal, innerException) =>
                            {
                                var signal = Close.Begin.Cast(processingSignal);
                                return ExceptionFactory.FdtOperationFailedException(innerException,
                                                                                   "The user interface has raised an exception during the {0} call.",
                                                                                   signal.FullName);
                            };
                        // Property signal groups for a string label and a TraceEventType level.
                        // Neither is given expected exceptions or a default-exception factory in
                        // this constructor.
                        DtmSystemGuiLabel = new PropertySignalGroup<IDtmUiFunction, string>("DtmSystemGuiLabel");
                        TraceLevel = new PropertySignalGroup<IDtmUiFunction, TraceEventType>("TraceLevel");
                        // Action signal flagged WaitOnShutdown. Every action signal in the Ui
                        // classes here carries that flag, while the communication AbortCallback
                        // below does not.
                        CloseMeRequestCallback = new ActionSignalType<IDtmUiFunction>("CloseMeRequestCallback", SignalFeatures.WaitOnShutdown);
                    }
                }

              
                
                
                /// <summary>
                /// Holds two plain SignalType descriptors rather than signal groups, so expected
                /// exceptions and default factories are set on the descriptors directly instead of
                /// on a Begin part.
                /// </summary>
                internal class IDtmUiControlFunction
                {
                    /// <summary>
                    /// CreateControl takes a DtmOperationWaitContext and returns an untyped object.
                    /// ControlLoaded has no parameter type and returns VoidSignalResult.
                    /// </summary>
                    public static readonly SignalType<IDtmUiControlFunction, DtmOperationWaitContext, object> CreateControl;
                    public static readonly SignalType<IDtmUiControlFunction, VoidSignalResult> ControlLoaded;

                    /// <summary>
                    /// Assigns each descriptor before configuring it, for the same null-field
                    /// reason as the IDtmUiFunction constructor.
                    /// </summary>
                    static IDtmUiControlFunction()
                    {
                        CreateControl = new SignalType<IDtmUiControlFunction, DtmOperationWaitContext, object>("CreateControl");
                        // Only invalid-state and operation-failed exceptions are declared as
                        // expected here, a narrower set than for Init or Close.
                        CreateControl.ExpectedExceptions = new List<Type>()
                                                   {
                                                       typeof(FdtInvalidStateException),
                                                       typeof(FdtOperationFailedException),
                                                   };
                        // Casts with CreateControl.Cast to read FullName and wraps innerException
                        // in an FdtOperationFailedException using the same message as the Init and
                        // Close factories.
                        CreateControl.CreateDefaultException =
                            (processingSignal, innerException) =>
                            {
                                var signal = CreateControl.Cast(processingSignal);
                                return ExceptionFactory.FdtOperationFailedException(innerException,
                                                                                   "The user interface has raised an exception during the {0} call.",
                                                                                   signal.FullName);
                            };

                        // Created without a SignalFeatures argument, like CreateControl, so
                        // neither carries the WaitOnShutdown flag used by the action signals.
                        ControlLoaded = new SignalType<IDtmUiControlFunction, VoidSignalResult>("ControlLoaded");
                        ControlLoaded.ExpectedExceptions = new List<Type>()
                                                   {
                                                       typeof(FdtInvalidStateException),
                                                       typeof(FdtOperationFailedException),
                                                   };
                        // Mirrors the CreateControl factory, but the cast goes through
                        // ControlLoaded.
                        ControlLoaded.CreateDefaultException =
                            (processingSignal, innerException) =>
                            {
                                var signal = ControlLoaded.Cast(processingSignal);
                                return ExceptionFactory.FdtOperationFailedException(innerException,
                                                                                   "The user interface has raised an exception during the {0} call.",
                                                                                   signal.FullName);
                            };
                    }
                }

                
                
                
                
                /// <summary>
                /// Declares no members, so no signals are registered under this class.
                /// </summary>
                internal class IDtmUiFunctionModal
                {
                }

                
                
                
                
                
                
                /// <summary>
                /// Its fields use static field initializers instead of a static constructor. They
                /// run in textual order when the type initializes, and none of these descriptors is
                /// given expected exceptions or a default-exception factory.
                /// </summary>
                internal class IDtmUiFunctionNonModal
                {
                    /// <summary>
                    /// StandardActions and CustomActions are read-only property signals whose value
                    /// type is VoidSignalResult, so reading them yields no data value.
                    /// </summary>
                    public static readonly ReadonlyPropertySignalGroup<IDtmUiFunctionNonModal, VoidSignalResult> StandardActions
                        = new ReadonlyPropertySignalGroup<IDtmUiFunctionNonModal, VoidSignalResult>("StandardActions");
                    public static readonly ReadonlyPropertySignalGroup<IDtmUiFunctionNonModal, VoidSignalResult> CustomActions
                        = new ReadonlyPropertySignalGroup<IDtmUiFunctionNonModal, VoidSignalResult>("CustomActions");
                    /// <summary>
                    /// Read-only property whose value is a UiOperationMode.
                    /// </summary>
                    public static readonly ReadonlyPropertySignalGroup<IDtmUiFunctionNonModal, UiOperationMode> OperationMode
                       = new ReadonlyPropertySignalGroup<IDtmUiFunctionNonModal, UiOperationMode>("OperationMode");
                    /// <summary>
                    /// The three change notifications are action signals carrying no payload type.
                    /// Each is flagged WaitOnShutdown.
                    /// </summary>
                    public static readonly ActionSignalType<IDtmUiFunctionNonModal> DataSourceChanged
                       = new ActionSignalType<IDtmUiFunctionNonModal>("DataSourceChanged", SignalFeatures.WaitOnShutdown);
                    public static readonly ActionSignalType<IDtmUiFunctionNonModal> ParametersSummaryStateChanged
                       = new ActionSignalType<IDtmUiFunctionNonModal>("ParametersSummaryStateChanged", SignalFeatures.WaitOnShutdown);
                    public static readonly ActionSignalType<IDtmUiFunctionNonModal> ServiceModeActiveChanged
                       = new ActionSignalType<IDtmUiFunctionNonModal>("ServiceModeActiveChanged", SignalFeatures.WaitOnShutdown);
                    /// <summary>
                    /// CurrentDataSource and CurrentParameterSummaryState are read-only properties
                    /// yielding DataSource and ParametersSummaryState values. They sit alongside
                    /// the DataSourceChanged and ParametersSummaryStateChanged notifications
                    /// declared above.
                    /// </summary>
                    public static readonly ReadonlyPropertySignalGroup<IDtmUiFunctionNonModal, DataSource> CurrentDataSource
                       = new ReadonlyPropertySignalGroup<IDtmUiFunctionNonModal, DataSource>("CurrentDataSource");
                    public static readonly ReadonlyPropertySignalGroup<IDtmUiFunctionNonModal, ParametersSummaryState> CurrentParameterSummaryState
                       = new ReadonlyPropertySignalGroup<IDtmUiFunctionNonModal, ParametersSummaryState>("CurrentParameterSummaryState");
                }

                
                /// <summary>
                /// Groups an invoke signal for a StandardActionId, a read-only list of
                /// StandardActionItem and a change notification for that list.
                /// </summary>
                internal class IStandardActions
                {
                    /// <summary>
                    /// Wraps the single StandardActionId passed to InvokeStandardAction. The
                    /// getter's setter is private, so the id is fixed after construction.
                    /// </summary>
                    public class InvokeStandardActionParameters
                    {
                        public StandardActionId ActionId { get; private set; }
                       
                        /// <summary>
                        /// Public constructor, unlike the internal ones on the other parameter
                        /// classes here. It stores the id without any check.
                        /// </summary>
                        public InvokeStandardActionParameters(StandardActionId action)
                        {
                            this.ActionId = action;
                        }
                    }

                    public static readonly SignalType<IStandardActions, InvokeStandardActionParameters, VoidSignalResult> InvokeStandardAction;
                    public static readonly ReadonlyPropertySignalGroup<IStandardActions, FdtList<StandardActionItem>> ActionItemSet;
                    public static readonly ActionSignalType<IStandardActions> StandardActionItemSetChanged;

                    /// <summary>
                    /// Creates InvokeStandardAction before setting its expected exceptions and
                    /// factory, so the field is non-null when configured.
                    /// </summary>
                    static IStandardActions()
                    {
                        // Carries WaitOnShutdown, the same flag used by the action signals in
                        // these Ui classes.
                        InvokeStandardAction = new SignalType<IStandardActions, InvokeStandardActionParameters, VoidSignalResult>("InvokeStandardAction", SignalFeatures.WaitOnShutdown);
                        // FdtOperationFailedException is the only type declared as expected here.
                        InvokeStandardAction.ExpectedExceptions = new List<Type>()
                                                   {
                                                       typeof(FdtOperationFailedException)
                                                   };
                        // Casts through InvokeStandardAction to read FullName and wraps
                        // innerException in an FdtOperationFailedException with the shared UI
                        // message.
                        InvokeStandardAction.CreateDefaultException =
                            (processingSignal, innerException) =>
                            {
                                var signal = InvokeStandardAction.Cast(processingSignal);
                                return ExceptionFactory.FdtOperationFailedException(innerException,
                                                                                   "The user interface has raised an exception during the {0} call.",
                                                                                   signal.FullName);
                            };
                        // The item set is a read-only property yielding
                        // FdtList<StandardActionItem>. StandardActionItemSetChanged is an action
                        // signal flagged WaitOnShutdown.
                        ActionItemSet = new ReadonlyPropertySignalGroup<IStandardActions, FdtList<StandardActionItem>>("ActionItemSet");
                        StandardActionItemSetChanged = new ActionSignalType<IStandardActions>("StandardActionItemSetChanged", SignalFeatures.WaitOnShutdown);
                        
                    }
                }

                
                /// <summary>
                /// Same three-signal layout as IStandardActions, but actions are identified by an
                /// int instead of a StandardActionId.
                /// </summary>
                internal class IApplicationSpecificActions
                {
                    public class InvokeApplicationSpecificActionParameters
                    {
                        /// <summary>
                        /// Plain int action id, stored as given, so zero or negative values are not
                        /// rejected here.
                        /// </summary>
                        public int ActionId { get; private set; }
                        
                        public InvokeApplicationSpecificActionParameters(int actionId)
                        {
                            this.ActionId = actionId;
                        }
                    }

                    public static readonly SignalType<IApplicationSpecificActions, InvokeApplicationSpecificActionParameters, VoidSignalResult> InvokeApplicationSpecificAction;
                    public static readonly ReadonlyPropertySignalGroup<IApplicationSpecificActions, FdtList<ApplicationSpecificActionItem>> ApplicationSpecificActionItemSet;
                    public static readonly ActionSignalType<IApplicationSpecificActions> ApplicationSpecificActionItemSetChanged;

                    static IApplicationSpecificActions()
                    {
                        // Configured after creation in the same order as InvokeStandardAction. It
                        // carries WaitOnShutdown and declares only FdtOperationFailedException as
                        // expected.
                        InvokeApplicationSpecificAction = new SignalType<IApplicationSpecificActions, InvokeApplicationSpecificActionParameters, VoidSignalResult>("InvokeApplicationSpecificAction", SignalFeatures.WaitOnShutdown);
                        InvokeApplicationSpecificAction.ExpectedExceptions = new List<Type>()
                                                   {
                                                       typeof(FdtOperationFailedException)
                                                   };
                        // The factory casts through InvokeApplicationSpecificAction and produces
                        // the same operation-failed wrapper with FullName as the message argument.
                        InvokeApplicationSpecificAction.CreateDefaultException =
                            (processingSignal, innerException) =>
                            {
                                var signal = InvokeApplicationSpecificAction.Cast(processingSignal);
                                return ExceptionFactory.FdtOperationFailedException(innerException,
                                                                                   "The user interface has raised an exception during the {0} call.",
                                                                                   signal.FullName);
                            };
                        // The item set is a read-only property yielding
                        // FdtList<ApplicationSpecificActionItem>. Its change notification is
                        // flagged WaitOnShutdown.
                        ApplicationSpecificActionItemSet = new ReadonlyPropertySignalGroup<IApplicationSpecificActions, FdtList<ApplicationSpecificActionItem>>("ApplicationSpecificActionSet");
                        ApplicationSpecificActionItemSetChanged = new ActionSignalType<IApplicationSpecificActions>("ApplicationSpecificActionItemSetChanged", SignalFeatures.WaitOnShutdown);

                    }

                }


            }

          
            internal static partial class ICommunicationChannel
            {
                /// <summary>
                /// The signals here refer to this suffix group and its members: "Dtm.ICommunicationChannel.ChildChannel"
                /// </summary>
                internal partial class ChildChannel
                {
                    /// <summary>
                    /// Each of these five signals takes a String parameter and is registered under
                    /// a name ending in ".Get". Results differ: VoidSignalResult for Communication
                    /// and SubTopology, bool for Scanning and Subscription, and
                    /// FdtList&lt;BusCategory&gt; for SupportedProtocols. They are set by field
                    /// initializers and given no expected exceptions or default factories.
                    /// </summary>
                    public static readonly SignalType<ChildChannel, String, VoidSignalResult> Communication = new SignalType<ChildChannel, String, VoidSignalResult>("Communication.Get");
                    public static readonly SignalType<ChildChannel, String, bool> Scanning = new SignalType<ChildChannel, String, bool>("Scanning.Get");
                    public static readonly SignalType<ChildChannel, String, bool> Subscription = new SignalType<ChildChannel, String, bool>("Subscription.Get");
                    public static readonly SignalType<ChildChannel, String, VoidSignalResult> SubTopology = new SignalType<ChildChannel, String, VoidSignalResult>("SubTopology.Get");
                    public static readonly SignalType<ChildChannel, String, FdtList<BusCategory>> SupportedProtocols = new SignalType<ChildChannel, String, FdtList<BusCategory>>("SupportedProtocols.Get");

                    /// <summary>
                    /// The Signals here refer to this suffix group and its members:  "Dtm.ICommunicationChannel.ChildChannel.ICommunication"
                    /// </summary>
                    internal class ICommunication
                    {
                        /// <summary>
                        /// Arguments for BeginConnect. The ChannelId stored here is read by the
                        /// BeginConnect default-exception factory to label the failure message.
                        /// </summary>
                        public class BeginConnectParameters
                        {
                            public String ChannelId { get; private set; }
                            public ConnectRequest Request { get; private set; }
                            /// <summary>
                            /// Callback carried with the connect request. It is distinct from the
                            /// static AbortCallback action signal declared on ICommunication below.
                            /// </summary>
                            public AbortCallback AbortCallback { get; private set; }

                            /// <summary>
                            /// Stores the three arguments as given, with no null or empty checks on
                            /// channelId or request.
                            /// </summary>
                            internal BeginConnectParameters(String channelId, ConnectRequest request, AbortCallback abortCallback)
                            {
                                this.ChannelId = channelId;
                                this.Request = request;
                                this.AbortCallback = abortCallback;
                            }
                        }

                        /// <summary>
                        /// Arguments for BeginCommunicationRequest. Both ChannelId and
                        /// CommunicationReference are read by that signal's default-exception
                        /// factory.
                        /// </summary>
                        public class BeginCommunicationRequestParameters
                        {
                            public String ChannelId { get; private set; }
                            /// <summary>
                            /// The request is a list of TransactionRequest, and the matching signal
                            /// returns an FdtList&lt;TransactionResponse&gt;.
                            /// </summary>
                            public FdtList<TransactionRequest> Request { get; private set; }
                            public Guid CommunicationReference { get; private set; }

                            internal BeginCommunicationRequestParameters(String channelId, FdtList<TransactionRequest> request,
                                                                         Guid communicationReference)
                            {
                                this.ChannelId = channelId;
                                this.Request = request;
                                this.CommunicationReference = communicationReference;
                            }
                        }

                        /// <summary>
                        /// Arguments for BeginDisconnect. Its ChannelId is read by that signal's
                        /// default-exception factory.
                        /// </summary>
                        public class BeginDisconnectParameters
                        {
                            public String ChannelId { get; private set; }
                            public DisconnectRequest Request { get; private set; }

                            internal BeginDisconnectParameters(String channelId, DisconnectRequest request)
                            {
                                this.ChannelId = channelId;
                                this.Request = request;
                            }
                        }

                        /// <summary>
                        /// The Begin descriptors take their own parameter classes, while the two
                        /// Cancel descriptors share CancelSignalParameters. All of them are
                        /// assigned in the static constructor.
                        /// </summary>
                        public static readonly SignalType<ICommunication, BeginConnectParameters,
                            ConnectResponse> BeginConnect;

                        public static readonly SignalType<ICommunication, CancelSignalParameters,
                            VoidSignalResult> CancelConnect;

                        public static readonly SignalType<ICommunication, BeginCommunicationRequestParameters,
                            FdtList<TransactionResponse>> BeginCommunicationRequest;

                        public static readonly SignalType<ICommunication, CancelSignalParameters,
                            VoidSignalResult> CancelCommunicationRequest;

                        public static readonly SignalType<ICommunication, BeginDisconnectParameters,
                            DisconnectResponse> BeginDisconnect;

                        /// <summary>
                        /// Action signal created without any SignalFeatures, unlike the
                        /// WaitOnShutdown action signals in the Ui classes.
                        /// </summary>
                        public static readonly ActionSignalType<ICommunication> AbortCallback;

                        /// <summary>
                        /// Creates and configures each descriptor in turn. Every creation precedes
                        /// its configuration, so each ExpectedExceptions assignment targets a
                        /// non-null field.
                        /// </summary>
                        static ICommunication()
                        {
                            // BeginConnect, BeginCommunicationRequest and BeginDisconnect are
                            // flagged ProcessAsynchronously. The two Cancel signals are created
                            // without that flag.
                            BeginConnect = new SignalType<ICommunication, BeginConnectParameters,
                                                ConnectResponse>("BeginConnect", SignalFeatures.ProcessAsynchronously);
                            
                            #region BeginConnect Exceptions
                            // Seven expected types. Beyond the common reference, state and
                            // operation-failed exceptions, connect also expects cancellation,
                            // connect-refused, communication-error and configuration-error
                            // exceptions.
                            BeginConnect.ExpectedExceptions = new List<Type>()
                                                      {
                                                          typeof(FdtInvalidReferenceException),
                                                          typeof(FdtInvalidStateException),
                                                          typeof(FdtOperationFailedException),
                                                          typeof(FdtOperationCancelledException),
                                                          typeof(FdtConnectRefusedException),
                                                          typeof(FdtCommunicationErrorException),
                                                          typeof(FdtConfigurationErrorException)
                                                      };

                            // Casting through BeginConnect gives typed access to Parameters. For a
                            // signal whose ChannelId is "ch1", the message arguments are the
                            // signal's FullName for {0} and "ch1" for {1}.
                            BeginConnect.CreateDefaultException =
                                (processingSignal, innerException) =>
                                {
                                    var signal = BeginConnect.Cast(processingSignal);
                                    return ExceptionFactory.FdtOperationFailedException(innerException,
                                                                                       "The device model has raised an exception during the {0} call. Channel Id: {1}",
                                                                                       signal.FullName,
                                                                                       signal.Parameters.ChannelId);
                                };
                            #endregion

                            // Cancel signals take CancelSignalParameters and return
                            // VoidSignalResult.
                            CancelConnect = new SignalType<ICommunication, CancelSignalParameters,
                                                 VoidSignalResult>("CancelConnect");

                            #region CancelConnect Exception
                            // Only reference, state and cancel-failed exceptions are expected, so
                            // an operation-failed exception is not in this list.
                            CancelConnect.ExpectedExceptions = new List<Type>()
                                                      {
                                                          typeof(FdtInvalidReferenceException),
                                                          typeof(FdtInvalidStateException),
                                                          typeof(FdtCancelFailedException),
                                                      };
                            // Produces an FdtCancelFailedException rather than an operation-failed
                            // one. The message uses only FullName, since none of the
                            // CancelSignalParameters fields are read.
                            CancelConnect.CreateDefaultException =
                                (processingSignal, innerException) =>
                                {
                                    var signal = CancelConnect.Cast(processingSignal);
                                    return ExceptionFactory.FdtCancelFailedException(innerException,
                                                                                    "The device model has raised an exception during the {0} call.",
                                                                                    signal.FullName);
                                };
                            #endregion

                            // The response type is FdtList<TransactionResponse>, matching the
                            // request list carried in BeginCommunicationRequestParameters.
                            BeginCommunicationRequest = new SignalType<ICommunication, BeginCommunicationRequestParameters,
                                                            FdtList<TransactionResponse>>("BeginCommunicationRequest",
                                                                                            SignalFeatures.
                                                                                                ProcessAsynchronously);

                            #region BeginCommunicationRequest Exception
                            // Adds communication-error and connection-aborted to the common three.
                            // Unlike BeginConnect and BeginDisconnect, it lists no cancellation
                            // exception.
                            BeginCommunicationRequest.ExpectedExceptions = new List<Type>()
                                                      {
                                                          typeof(FdtInvalidReferenceException),
                                                          typeof(FdtInvalidStateException),
                                                          typeof(FdtOperationFailedException),
                                                          typeof(FdtCommunicationErrorException),
                                                          typeof(FdtConnectionAbortedException),
                                                      };

                            // The message takes three arguments. For ChannelId "ch1" and a
                            // CommunicationReference Guid g, {1} becomes "ch1" and {2} becomes g,
                            // with FullName as {0}.
                            BeginCommunicationRequest.CreateDefaultException =
                                (processingSignal, innerException) =>
                                {
                                    var signal = BeginCommunicationRequest.Cast(processingSignal);
                                    return ExceptionFactory.FdtOperationFailedException(innerException,
                                                                                       "The device model has raised an exception during the {0} call. Channel Id: {1}, Communication Reference: {2}",
                                                                                       signal.FullName,
                                                                                       signal.Parameters.ChannelId,
                                                                                       signal.Parameters.
                                                                                           CommunicationReference);
                                };
                            #endregion

                            // Configured exactly like CancelConnect, with the same expected list
                            // and the same cancel-failed wrapper.
                            CancelCommunicationRequest = new SignalType<ICommunication, CancelSignalParameters,
                                                              VoidSignalResult>("CancelCommunicationRequest");

                            #region CancelCommunicationRequest Exception
                            CancelCommunicationRequest.ExpectedExceptions = new List<Type>()
                                                      {
                                                          typeof(FdtInvalidReferenceException),
                                                          typeof(FdtInvalidStateException),
                                                          typeof(FdtCancelFailedException),
                                                      };
                            // Casts through CancelCommunicationRequest so FullName names this
                            // signal, not CancelConnect.
                            CancelCommunicationRequest.CreateDefaultException =
                                (processingSignal, innerException) =>
                                {
                                    var signal = CancelCommunicationRequest.Cast(processingSignal);
                                    return ExceptionFactory.FdtCancelFailedException(innerException,
                                                                                    "The device model has raised an exception during the {0} call.",
                                                                                    signal.FullName);
                                };
                            #endregion

                            // BeginDisconnect returns a DisconnectResponse and is flagged
                            // ProcessAsynchronously, like the other Begin signals.
                            BeginDisconnect = new SignalType<ICommunication, BeginDisconnectParameters,
                                                  DisconnectResponse>("BeginDisconnect",
                                                                      SignalFeatures.ProcessAsynchronously);

                            #region BeginDisconnect Exception
                            // Six expected types, combining BeginConnect's cancellation and
                            // communication-error entries with BeginCommunicationRequest's
                            // connection-aborted entry.
                            BeginDisconnect.ExpectedExceptions = new List<Type>()
                                                      {
                                                          typeof(FdtInvalidReferenceException),
                                                          typeof(FdtInvalidStateException),
                                                          typeof(FdtOperationFailedException),
                                                          typeof(FdtOperationCancelledException),
                                                          typeof(FdtCommunicationErrorException),
                                                          typeof(FdtConnectionAbortedException),
                                                      };
                            // Same message shape as BeginConnect, with FullName for {0} and
                            // Parameters.ChannelId for {1}, but the cast goes through
                            // BeginDisconnect.
                            BeginDisconnect.CreateDefaultException =
                                (processingSignal, innerException) =>
                                {
                                    var signal = BeginDisconnect.Cast(processingSignal);
                                    return ExceptionFactory.FdtOperationFailedException(innerException,
                                                                                       "The device model has raised an exception during the {0} call. Channel Id: {1}",
                                                                                       signal.FullName,
                                                                                       signal.Parameters.ChannelId);
                                };
                            #endregion

                            // Registered last and given no expected exceptions or default factory.
                            AbortCallback = new ActionSignalType<ICommunication>("AbortCallback");
                        }
                    }
                    
                     
                    /// <summary>
                    /// The signals here refer to this suffix group and its members:
                    /// "Dtm.ICommunicationChannel.ChildChannel.ISubTopology"
                    /// </summary>
                    internal partial class ISubTopology
                    {
                        /// <summary>
                        /// Seven descriptors are declared here. The three validate signals return
                        /// Boolean, the three notification signals return VoidSignalResult, and
                        /// BeginSetChildrenAddresses returns an FdtList&lt;DeviceAddressInfo&gt;.
                        /// </summary>
                        public static readonly SignalType<ISubTopology, BeginValidateAddChildParameters, 
                                                            Boolean> BeginValidateAddChild;
                        public static readonly SignalType<ISubTopology, BeginChildAddedParameters,
                                                            VoidSignalResult> BeginChildAdded;
                        public static readonly SignalType<ISubTopology, BeginValidateRemoveChildParameters,
                                                            Boolean> BeginValidateRemoveChild;
                        public static readonly SignalType<ISubTopology, BeginChildRemovedParameters,
                                                            VoidSignalResult> BeginChildRemoved;
                        public static readonly SignalType<ISubTopology, BeginValidateRepositionChildParameters,
                                                            Boolean> BeginValidateRepositionChild;
                        public static readonly SignalType<ISubTopology, BeginChildRepositionedParameters,
                                                            VoidSignalResult> BeginChildRepositioned;
                        public static readonly SignalType<ISubTopology, BeginSetChildrenAddressesParameters, 
                                                            FdtList<DeviceAddressInfo>> BeginSetChildrenAddresses;
                    }
                }
            }
        }
    }
}
