/*
 * Declares a fixed catalogue of signal descriptors for calls made to the frame application,
 * grouped in one nested class per frame interface, along with small parameter classes that carry
 * each call's arguments. Each descriptor is created once in a static readonly field from a signal
 * name and a set of SignalFeatures flags. Long-running calls also set ProcessAsynchronously, and
 * most of them list the exception types they expect, together with a factory that builds a
 * fallback exception. That factory runs only while a signal is being processed. It casts the
 * untyped processing signal back to its typed descriptor to read FullName, then wraps the inner
 * exception in an FdtOperationFailedException or an FdtCancelFailedException. Parameter objects
 * have internal constructors and private setters, so their values are fixed once they are built.
 */
using System;
using System.Collections.Generic;

namespace Fdt.Dtm.CommonComponent.Core.Signals {
    internal static partial class CustomCodeSignal {
    internal static partial class CommonComponent {
    internal partial class Frame {
        /// <summary>
        /// Holds the UI messaging descriptors. There is an asynchronous send paired with a cancel,
        /// a readonly property group for the supported message types, and four action signals for a
        /// DTM-specific event and for a transaction starting, committing and closing.
        /// </summary>
        internal class IDtmUiMessaging {
            /// <summary>
            /// Sends messages asynchronously. The parameters wrap a list of DtmRequestMessage, and
            /// the result is a list of DtmResponseMessage. ExpectedExceptions names four exception
            /// types, including cancellation. CreateDefaultException builds the fallback exception
            /// from the signal being processed and the inner exception.
            /// </summary>
            public static readonly SignalType<CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging, CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging.BeginSendMessagesParameters, FdtList<DtmResponseMessage>> BeginSendMessages = new SignalType<CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging, CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging.BeginSendMessagesParameters, FdtList<DtmResponseMessage>>("BeginSendMessages", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode) {
                ExpectedExceptions = new List<Type> {
                    typeof(FdtInvalidReferenceException),
                    typeof(FdtInvalidStateException),
                    typeof(FdtOperationFailedException),
                    typeof(FdtOperationCancelledException)
                },
                CreateDefaultException = (processingSignal, innerException) => {
                    // The lambda can refer to BeginSendMessages from inside that same field's
                    // initializer because its body runs only when the delegate is invoked, and by
                    // then the field has been assigned. Cast turns the untyped processing signal
                    // into the typed form so that FullName can be read.
                    var strongTypedSignal = BeginSendMessages.Cast(processingSignal);
                    // The {0} placeholder receives the signal's FullName, so the message names the
                    // exact frame call that failed. The inner exception is passed to the factory
                    // along with the message.
                    return Fdt.Dtm.CommonComponent.Infrastructure.Logging.ExceptionFactory.FdtOperationFailedException(innerException, "The frame application has raised an exception during the {0} call.", strongTypedSignal.FullName);
                }
            };
            /// <summary>
            /// Cancels an outstanding send. It is not flagged ProcessAsynchronously and returns
            /// VoidSignalResult. It takes the shared CancelSignalParameters type instead of a
            /// nested parameters class, and it lists FdtCancelFailedException where the begin
            /// signals list FdtOperationFailedException.
            /// </summary>
            public static readonly SignalType<CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging, CancelSignalParameters, VoidSignalResult> CancelSendMessages = new SignalType<CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging, CancelSignalParameters, VoidSignalResult>("CancelSendMessages", SignalFeatures.CustomCode) {
                ExpectedExceptions = new List<Type> {
                    typeof(FdtInvalidReferenceException),
                    typeof(FdtInvalidStateException),
                    typeof(FdtCancelFailedException)
                },
                CreateDefaultException = (processingSignal, innerException) => {
                    var strongTypedSignal = CancelSendMessages.Cast(processingSignal);
                    // Unlike the begin signals, the fallback here is an FdtCancelFailedException,
                    // which matches the last type in this signal's expected list. The message text
                    // is the same as theirs.
                    return Fdt.Dtm.CommonComponent.Infrastructure.Logging.ExceptionFactory.FdtCancelFailedException(innerException, "The frame application has raised an exception during the {0} call.", strongTypedSignal.FullName);
                }
            };
            /// <summary>
            /// Property group for the readonly UiMessageTypes value, typed DtmMessageTypes. It
            /// declares only CustomCode, so it has no asynchronous flag and no expected exceptions.
            /// </summary>
            public static readonly ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging, DtmMessageTypes> UiMessageTypes = new ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging, DtmMessageTypes>("UiMessageTypes", SignalFeatures.CustomCode);
            /// <summary>
            /// ActionSignalType takes only the owning group type, with no parameter or result type.
            /// The same applies to the three transaction signals that follow.
            /// </summary>
            public static readonly ActionSignalType<CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging> DtmSpecificEventOccurred = new ActionSignalType<CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging>("DtmSpecificEventOccurred", SignalFeatures.CustomCode);
            public static readonly ActionSignalType<CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging> TransactionClosed = new ActionSignalType<CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging>("TransactionClosed", SignalFeatures.CustomCode);
            public static readonly ActionSignalType<CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging> TransactionCommitted = new ActionSignalType<CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging>("TransactionCommitted", SignalFeatures.CustomCode);
            public static readonly ActionSignalType<CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging> TransactionStarted = new ActionSignalType<CustomCodeSignal.CommonComponent.Frame.IDtmUiMessaging>("TransactionStarted", SignalFeatures.CustomCode);
            /// <summary>
            /// Arguments for BeginSendMessages. The private setter keeps Requests from being
            /// replaced after construction.
            /// </summary>
            public class BeginSendMessagesParameters {
                public FdtList<DtmRequestMessage> Requests { get; private set; }

                /// <summary>
                /// Internal, so code outside this assembly can only receive these parameters and
                /// read them, not create them. No null check is made, so a null request list is
                /// stored as given.
                /// </summary>
                internal BeginSendMessagesParameters(FdtList<DtmRequestMessage> requests) {
                    this.Requests = requests;
                }

            }
        
        }

        /// <summary>
        /// Five readonly property groups whose value types are the frame interfaces IFrameUi,
        /// ITopology, IAuditTrail, IProcessImageValidation and IPhysicalTopology. Each group
        /// declares only CustomCode.
        /// </summary>
        internal class IFrameApplication {
            /// <summary>
            /// The value type here is Fdt.Frame.Ui.IFrameUi, the frame interface, not the nested
            /// IFrameUi descriptor class declared below. The fully qualified name keeps the two
            /// apart, and Topology relies on the same distinction.
            /// </summary>
            public static readonly ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.Frame.IFrameApplication, Fdt.Frame.Ui.IFrameUi> FrameUi = new ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.Frame.IFrameApplication, Fdt.Frame.Ui.IFrameUi>("FrameUi", SignalFeatures.CustomCode);
            public static readonly ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.Frame.IFrameApplication, Fdt.Frame.ITopology> Topology = new ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.Frame.IFrameApplication, Fdt.Frame.ITopology>("Topology", SignalFeatures.CustomCode);
            public static readonly ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.Frame.IFrameApplication, Fdt.Frame.IAuditTrail> AuditTrail = new ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.Frame.IFrameApplication, Fdt.Frame.IAuditTrail>("AuditTrail", SignalFeatures.CustomCode);
            public static readonly ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.Frame.IFrameApplication, Fdt.Frame.IProcessImageValidation> ProcessImageValidation = new ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.Frame.IFrameApplication, Fdt.Frame.IProcessImageValidation>("ProcessImageValidation", SignalFeatures.CustomCode);
            public static readonly ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.Frame.IFrameApplication, Fdt.Frame.IPhysicalTopology> PhysicalTopology = new ReadonlyPropertySignalGroup<CustomCodeSignal.CommonComponent.Frame.IFrameApplication, Fdt.Frame.IPhysicalTopology>("PhysicalTopology", SignalFeatures.CustomCode);
            }
        /// <summary>
        /// Descriptors for frame UI calls. Three asynchronous signals open a DTM UI, open one
        /// modally, or close one. Five ShowMessageBox variants and ShowProgress run without the
        /// asynchronous flag.
        /// </summary>
        internal class IFrameUi {
            /// <summary>
            /// Opens a DTM user interface for a UiFunction asynchronously and returns
            /// VoidSignalResult. Its expected exceptions and its fallback factory match those of
            /// BeginSendMessages.
            /// </summary>
            public static readonly SignalType<CustomCodeSignal.CommonComponent.Frame.IFrameUi, CustomCodeSignal.CommonComponent.Frame.IFrameUi.BeginOpenDtmUiParameters, VoidSignalResult> BeginOpenDtmUi = new SignalType<CustomCodeSignal.CommonComponent.Frame.IFrameUi, CustomCodeSignal.CommonComponent.Frame.IFrameUi.BeginOpenDtmUiParameters, VoidSignalResult>("BeginOpenDtmUi", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode) {
                ExpectedExceptions = new List<Type> {
                    typeof(FdtInvalidReferenceException),
                    typeof(FdtInvalidStateException),
                    typeof(FdtOperationFailedException),
                    typeof(FdtOperationCancelledException)
                },
                CreateDefaultException = (processingSignal, innerException) => {
                    var strongTypedSignal = BeginOpenDtmUi.Cast(processingSignal);
                    return Fdt.Dtm.CommonComponent.Infrastructure.Logging.ExceptionFactory.FdtOperationFailedException(innerException, "The frame application has raised an exception during the {0} call.", strongTypedSignal.FullName);
                }
            };
            /// <summary>
            /// Takes the same kind of argument as BeginOpenDtmUi, but its result type is
            /// Dtm.Functions.FunctionResult instead of VoidSignalResult.
            /// </summary>
            public static readonly SignalType<CustomCodeSignal.CommonComponent.Frame.IFrameUi, CustomCodeSignal.CommonComponent.Frame.IFrameUi.BeginOpenDtmUiModalParameters, Dtm.Functions.FunctionResult> BeginOpenDtmUiModal = new SignalType<CustomCodeSignal.CommonComponent.Frame.IFrameUi, CustomCodeSignal.CommonComponent.Frame.IFrameUi.BeginOpenDtmUiModalParameters, Dtm.Functions.FunctionResult>("BeginOpenDtmUiModal", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode) {
                ExpectedExceptions = new List<Type> {
                    typeof(FdtInvalidReferenceException),
                    typeof(FdtInvalidStateException),
                    typeof(FdtOperationFailedException),
                    typeof(FdtOperationCancelledException)
                },
                CreateDefaultException = (processingSignal, innerException) => {
                    var strongTypedSignal = BeginOpenDtmUiModal.Cast(processingSignal);
                    return Fdt.Dtm.CommonComponent.Infrastructure.Logging.ExceptionFactory.FdtOperationFailedException(innerException, "The frame application has raised an exception during the {0} call.", strongTypedSignal.FullName);
                }
            };
            /// <summary>
            /// Identifies the UI to close by an InvokeId rather than by a UiFunction, and returns
            /// nothing.
            /// </summary>
            public static readonly SignalType<CustomCodeSignal.CommonComponent.Frame.IFrameUi, CustomCodeSignal.CommonComponent.Frame.IFrameUi.BeginCloseDtmUiParameters, VoidSignalResult> BeginCloseDtmUi = new SignalType<CustomCodeSignal.CommonComponent.Frame.IFrameUi, CustomCodeSignal.CommonComponent.Frame.IFrameUi.BeginCloseDtmUiParameters, VoidSignalResult>("BeginCloseDtmUi", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode) {
                ExpectedExceptions = new List<Type> {
                    typeof(FdtInvalidReferenceException),
                    typeof(FdtInvalidStateException),
                    typeof(FdtOperationFailedException),
                    typeof(FdtOperationCancelledException)
                },
                CreateDefaultException = (processingSignal, innerException) => {
                    var strongTypedSignal = BeginCloseDtmUi.Cast(processingSignal);
                    return Fdt.Dtm.CommonComponent.Infrastructure.Logging.ExceptionFactory.FdtOperationFailedException(innerException, "The frame application has raised an exception during the {0} call.", strongTypedSignal.FullName);
                }
            };
            /// <summary>
            /// The five ShowMessageBox signals differ only in their parameter classes. Each class
            /// adds one argument, in the order of the WPF MessageBox.Show overloads: text, caption,
            /// button, icon and default result. All five return System.Windows.MessageBoxResult and
            /// declare no expected exception list.
            /// </summary>
            public static readonly SignalType<CustomCodeSignal.CommonComponent.Frame.IFrameUi, CustomCodeSignal.CommonComponent.Frame.IFrameUi.ShowMessageBox1Parameters, System.Windows.MessageBoxResult> ShowMessageBox1 = new SignalType<CustomCodeSignal.CommonComponent.Frame.IFrameUi, CustomCodeSignal.CommonComponent.Frame.IFrameUi.ShowMessageBox1Parameters, System.Windows.MessageBoxResult>("ShowMessageBox1", SignalFeatures.CustomCode);
            public static readonly SignalType<CustomCodeSignal.CommonComponent.Frame.IFrameUi, CustomCodeSignal.CommonComponent.Frame.IFrameUi.ShowMessageBox2Parameters, System.Windows.MessageBoxResult> ShowMessageBox2 = new SignalType<CustomCodeSignal.CommonComponent.Frame.IFrameUi, CustomCodeSignal.CommonComponent.Frame.IFrameUi.ShowMessageBox2Parameters, System.Windows.MessageBoxResult>("ShowMessageBox2", SignalFeatures.CustomCode);
            public static readonly SignalType<CustomCodeSignal.CommonComponent.Frame.IFrameUi, CustomCodeSignal.CommonComponent.Frame.IFrameUi.ShowMessageBox3Parameters, System.Windows.MessageBoxResult> ShowMessageBox3 = new SignalType<CustomCodeSignal.CommonComponent.Frame.IFrameUi, CustomCodeSignal.CommonComponent.Frame.IFrameUi.ShowMessageBox3Parameters, System.Windows.MessageBoxResult>("ShowMessageBox3", SignalFeatures.CustomCode);
            public static readonly SignalType<CustomCodeSignal.CommonComponent.Frame.IFrameUi, CustomCodeSignal.CommonComponent.Frame.IFrameUi.ShowMessageBox4Parameters, System.Windows.MessageBoxResult> ShowMessageBox4 = new SignalType<CustomCodeSignal.CommonComponent.Frame.IFrameUi, CustomCodeSignal.CommonComponent.Frame.IFrameUi.ShowMessageBox4Parameters, System.Windows.MessageBoxResult>("ShowMessageBox4", SignalFeatures.CustomCode);
            public static readonly SignalType<CustomCodeSignal.CommonComponent.Frame.IFrameUi, CustomCodeSignal.CommonComponent.Frame.IFrameUi.ShowMessageBox5Parameters, System.Windows.MessageBoxResult> ShowMessageBox5 = new SignalType<CustomCodeSignal.CommonComponent.Frame.IFrameUi, CustomCodeSignal.CommonComponent.Frame.IFrameUi.ShowMessageBox5Parameters, System.Windows.MessageBoxResult>("ShowMessageBox5", SignalFeatures.CustomCode);
            /// <summary>
            /// Returns an Fdt.Frame.Ui.IProgressUi, which is the same type that the IProgressUi
            /// parameter classes below carry as OriginalProgressUi.
            /// </summary>
            public static readonly SignalType<CustomCodeSignal.CommonComponent.Frame.IFrameUi, CustomCodeSignal.CommonComponent.Frame.IFrameUi.ShowProgressParameters, Fdt.Frame.Ui.IProgressUi> ShowProgress = new SignalType<CustomCodeSignal.CommonComponent.Frame.IFrameUi, CustomCodeSignal.CommonComponent.Frame.IFrameUi.ShowProgressParameters, Fdt.Frame.Ui.IProgressUi>("ShowProgress", SignalFeatures.CustomCode);
            /// <summary>
            /// This class and each parameter class after it store their arguments exactly as passed
            /// to the internal constructor. None of them checks for null or validates a value.
            /// </summary>
            public class BeginOpenDtmUiParameters {
                public Dtm.Functions.UiFunction Function { get; private set; }

                internal BeginOpenDtmUiParameters(Dtm.Functions.UiFunction function) {
                    this.Function = function;
                }

            }
            /// <summary>
            /// Its fields match BeginOpenDtmUiParameters, but the two types are distinct. An
            /// instance of one therefore cannot be used as the parameters of the other signal.
            /// </summary>
            public class BeginOpenDtmUiModalParameters {
                public Dtm.Functions.UiFunction Function { get; private set; }

                internal BeginOpenDtmUiModalParameters(Dtm.Functions.UiFunction function) {
                    this.Function = function;
                }

            }
            /// <summary>
            /// Carries only the InvokeId of the UI that BeginCloseDtmUi should close.
            /// </summary>
            public class BeginCloseDtmUiParameters {
                public InvokeId InvokeId { get; private set; }

                internal BeginCloseDtmUiParameters(InvokeId invokeId) {
                    this.InvokeId = invokeId;
                }

            }
            /// <summary>
            /// The smallest variant, with the message text alone.
            /// </summary>
            public class ShowMessageBox1Parameters {
                public System.String MessageBoxText { get; private set; }

                internal ShowMessageBox1Parameters(System.String messageBoxText) {
                    this.MessageBoxText = messageBoxText;
                }

            }
            /// <summary>
            /// Adds a caption to the text carried by ShowMessageBox1Parameters.
            /// </summary>
            public class ShowMessageBox2Parameters {
                public System.String MessageBoxText { get; private set; }
                public System.String Caption { get; private set; }

                internal ShowMessageBox2Parameters(System.String messageBoxText, System.String caption) {
                    this.MessageBoxText = messageBoxText;
                    this.Caption = caption;
                }

            }
            /// <summary>
            /// Adds a MessageBoxButton value, the WPF enum that selects which buttons the box
            /// offers.
            /// </summary>
            public class ShowMessageBox3Parameters {
                public System.String MessageBoxText { get; private set; }
                public System.String Caption { get; private set; }
                public System.Windows.MessageBoxButton Button { get; private set; }

                internal ShowMessageBox3Parameters(System.String messageBoxText, System.String caption, System.Windows.MessageBoxButton button) {
                    this.MessageBoxText = messageBoxText;
                    this.Caption = caption;
                    this.Button = button;
                }

            }
            /// <summary>
            /// Adds a MessageBoxImage value, the WPF enum that selects the icon shown.
            /// </summary>
            public class ShowMessageBox4Parameters {
                public System.String MessageBoxText { get; private set; }
                public System.String Caption { get; private set; }
                public System.Windows.MessageBoxButton Button { get; private set; }
                public System.Windows.MessageBoxImage Icon { get; private set; }

                internal ShowMessageBox4Parameters(System.String messageBoxText, System.String caption, System.Windows.MessageBoxButton button, System.Windows.MessageBoxImage icon) {
                    this.MessageBoxText = messageBoxText;
                    this.Caption = caption;
                    this.Button = button;
                    this.Icon = icon;
                }

            }
            /// <summary>
            /// The full argument set, matching the longest MessageBox.Show overload used here.
            /// </summary>
            public class ShowMessageBox5Parameters {
                public System.String MessageBoxText { get; private set; }
                public System.String Caption { get; private set; }
                public System.Windows.MessageBoxButton Button { get; private set; }
                public System.Windows.MessageBoxImage Icon { get; private set; }
                /// <summary>
                /// DefaultResult is a MessageBoxResult, the same enum that the ShowMessageBox5
                /// signal returns.
                /// </summary>
                public System.Windows.MessageBoxResult DefaultResult { get; private set; }

                internal ShowMessageBox5Parameters(System.String messageBoxText, System.String caption, System.Windows.MessageBoxButton button, System.Windows.MessageBoxImage icon, System.Windows.MessageBoxResult defaultResult) {
                    this.MessageBoxText = messageBoxText;
                    this.Caption = caption;
                    this.Button = button;
                    this.Icon = icon;
                    this.DefaultResult = defaultResult;
                }

            }
            /// <summary>
            /// Arguments for ShowProgress: the text to display and a handler for cancellation.
            /// </summary>
            public class ShowProgressParameters {
                public System.String Message { get; private set; }
                /// <summary>
                /// This class only holds the Fdt.Frame.Ui.CancelEventHandler and never invokes it.
                /// Whatever handles ShowProgress reads it from here.
                /// </summary>
                public Fdt.Frame.Ui.CancelEventHandler CancelCallback { get; private set; }

                internal ShowProgressParameters(System.String message, Fdt.Frame.Ui.CancelEventHandler cancelCallback) {
                    this.Message = message;
                    this.CancelCallback = cancelCallback;
                }

            }
        
        }

        /// <summary>
        /// Descriptors for calls on a progress UI, namely Dispose and UpdateProgress. Because these
        /// signals are static, each parameter class carries the Fdt.Frame.Ui.IProgressUi instance
        /// the call is aimed at.
        /// </summary>
        internal class IProgressUi {
            /// <summary>
            /// This is the only group that declares a constructor, a public parameterless one. The
            /// static descriptors do not depend on any instance of the group.
            /// </summary>
            public IProgressUi() {
            }
            /// <summary>
            /// Dispose is a static SignalType field here, not an IDisposable implementation. The
            /// class does not implement IDisposable, so a using block cannot be applied to it.
            /// </summary>
            public static readonly SignalType<CustomCodeSignal.CommonComponent.Frame.IProgressUi, CustomCodeSignal.CommonComponent.Frame.IProgressUi.DisposeParameters, VoidSignalResult> Dispose = new SignalType<CustomCodeSignal.CommonComponent.Frame.IProgressUi, CustomCodeSignal.CommonComponent.Frame.IProgressUi.DisposeParameters, VoidSignalResult>("Dispose", SignalFeatures.CustomCode);
            public static readonly SignalType<CustomCodeSignal.CommonComponent.Frame.IProgressUi, CustomCodeSignal.CommonComponent.Frame.IProgressUi.UpdateProgressParameters, VoidSignalResult> UpdateProgress = new SignalType<CustomCodeSignal.CommonComponent.Frame.IProgressUi, CustomCodeSignal.CommonComponent.Frame.IProgressUi.UpdateProgressParameters, VoidSignalResult>("UpdateProgress", SignalFeatures.CustomCode);
            /// <summary>
            /// OriginalProgressUi names the progress UI to dispose. It has the same type that
            /// ShowProgress returns.
            /// </summary>
            public class DisposeParameters {
                public Fdt.Frame.Ui.IProgressUi OriginalProgressUi { get; private set; }

                internal DisposeParameters(Fdt.Frame.Ui.IProgressUi progressUi) {
                    this.OriginalProgressUi = progressUi;
                }

            }
            /// <summary>
            /// Pairs the target progress UI with a ProgressInfo. Both are stored as given, in the
            /// same way as DisposeParameters.
            /// </summary>
            public class UpdateProgressParameters {
                public Fdt.Frame.Ui.IProgressUi OriginalProgressUi { get; private set; }
                public ProgressInfo ProgressInfo { get; private set; }

                internal UpdateProgressParameters(Fdt.Frame.Ui.IProgressUi progressUi, ProgressInfo progressInfo) {
                    this.OriginalProgressUi = progressUi;
                    this.ProgressInfo = progressInfo;
                }

            }
        
        }

        internal partial class ITopology {
            /// <summary>
            /// Adds a child to the topology asynchronously and returns a Guid. Unlike the UI
            /// signals, it does not list FdtOperationCancelledException. It adds permission, type
            /// id, data object, dataset lock and transaction commit failures, which makes its list
            /// the longest in this catalogue.
            /// </summary>
            public static readonly SignalType<CustomCodeSignal.CommonComponent.Frame.ITopology, CustomCodeSignal.CommonComponent.Frame.ITopology.BeginAddChildParameters, Guid> BeginAddChild = new SignalType<CustomCodeSignal.CommonComponent.Frame.ITopology, CustomCodeSignal.CommonComponent.Frame.ITopology.BeginAddChildParameters, Guid>("BeginAddChild", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode) {
                ExpectedExceptions = new List<Type> {
                    typeof(FdtInvalidReferenceException),
                    typeof(FdtInvalidStateException),
                    typeof(FdtOperationFailedException),
                    typeof(FdtInvalidUserPermissionsException),
                    typeof(FdtInvalidTypeIdException),
                    typeof(FdtInvalidDataObjectException),
                    typeof(FdtLockDatasetException),
                    typeof(FdtCommitTransactionFailedException)
                },
                CreateDefaultException = (processingSignal, innerException) => {
                    // Each factory casts through its own field. If this block is copied for a new
                    // signal and the field name is left unchanged, Cast is called on a different
                    // descriptor.
                    var strongTypedSignal = BeginAddChild.Cast(processingSignal);
                    return Fdt.Dtm.CommonComponent.Infrastructure.Logging.ExceptionFactory.FdtOperationFailedException(innerException, "The frame application has raised an exception during the {0} call.", strongTypedSignal.FullName);
                }
            };
            /// <summary>
            /// Gets an Fdt.Frame.IDtmProxy asynchronously. Its list adds only
            /// FdtInvalidDataObjectException to the reference, state and operation failures. It has
            /// none of the permission, lock or transaction types that the changing topology calls
            /// list.
            /// </summary>
            public static readonly SignalType<CustomCodeSignal.CommonComponent.Frame.ITopology, CustomCodeSignal.CommonComponent.Frame.ITopology.BeginGetDtmParameters, Fdt.Frame.IDtmProxy> BeginGetDtm = new SignalType<CustomCodeSignal.CommonComponent.Frame.ITopology, CustomCodeSignal.CommonComponent.Frame.ITopology.BeginGetDtmParameters, Fdt.Frame.IDtmProxy>("BeginGetDtm", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode) {
                ExpectedExceptions = new List<Type> {
                    typeof(FdtInvalidReferenceException),
                    typeof(FdtInvalidStateException),
                    typeof(FdtOperationFailedException),
                    typeof(FdtInvalidDataObjectException)
                },
                CreateDefaultException = (processingSignal, innerException) => {
                    var strongTypedSignal = BeginGetDtm.Cast(processingSignal);
                    return Fdt.Dtm.CommonComponent.Infrastructure.Logging.ExceptionFactory.FdtOperationFailedException(innerException, "The frame application has raised an exception during the {0} call.", strongTypedSignal.FullName);
                }
            };
            /// <summary>
            /// BeginMoveChild, BeginRemoveChild and BeginRepositionChild share one expected list,
            /// which is the BeginAddChild list without FdtInvalidTypeIdException. All three return
            /// VoidSignalResult.
            /// </summary>
            public static readonly SignalType<CustomCodeSignal.CommonComponent.Frame.ITopology, CustomCodeSignal.CommonComponent.Frame.ITopology.BeginMoveChildParameters, VoidSignalResult> BeginMoveChild = new SignalType<CustomCodeSignal.CommonComponent.Frame.ITopology, CustomCodeSignal.CommonComponent.Frame.ITopology.BeginMoveChildParameters, VoidSignalResult>("BeginMoveChild", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode) {
                ExpectedExceptions = new List<Type> {
                    typeof(FdtInvalidReferenceException),
                    typeof(FdtInvalidStateException),
                    typeof(FdtOperationFailedException),
                    typeof(FdtInvalidUserPermissionsException),
                    typeof(FdtInvalidDataObjectException),
                    typeof(FdtLockDatasetException),
                    typeof(FdtCommitTransactionFailedException)
                },
                CreateDefaultException = (processingSignal, innerException) => {
                    var strongTypedSignal = BeginMoveChild.Cast(processingSignal);
                    return Fdt.Dtm.CommonComponent.Infrastructure.Logging.ExceptionFactory.FdtOperationFailedException(innerException, "The frame application has raised an exception during the {0} call.", strongTypedSignal.FullName);
                }
            };
            /// <summary>
            /// Has the same expected list and fallback as BeginMoveChild, differing only in its
            /// parameters type.
            /// </summary>
            public static readonly SignalType<CustomCodeSignal.CommonComponent.Frame.ITopology, CustomCodeSignal.CommonComponent.Frame.ITopology.BeginRemoveChildParameters, VoidSignalResult> BeginRemoveChild = new SignalType<CustomCodeSignal.CommonComponent.Frame.ITopology, CustomCodeSignal.CommonComponent.Frame.ITopology.BeginRemoveChildParameters, VoidSignalResult>("BeginRemoveChild", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode) {
                ExpectedExceptions = new List<Type> {
                    typeof(FdtInvalidReferenceException),
                    typeof(FdtInvalidStateException),
                    typeof(FdtOperationFailedException),
                    typeof(FdtInvalidUserPermissionsException),
                    typeof(FdtInvalidDataObjectException),
                    typeof(FdtLockDatasetException),
                    typeof(FdtCommitTransactionFailedException)
                },
                CreateDefaultException = (processingSignal, innerException) => {
                    var strongTypedSignal = BeginRemoveChild.Cast(processingSignal);
                    return Fdt.Dtm.CommonComponent.Infrastructure.Logging.ExceptionFactory.FdtOperationFailedException(innerException, "The frame application has raised an exception during the {0} call.", strongTypedSignal.FullName);
                }
            };
            /// <summary>
            /// Has the same expected list and fallback as BeginMoveChild and BeginRemoveChild.
            /// </summary>
            public static readonly SignalType<CustomCodeSignal.CommonComponent.Frame.ITopology, CustomCodeSignal.CommonComponent.Frame.ITopology.BeginRepositionChildParameters, VoidSignalResult> BeginRepositionChild = new SignalType<CustomCodeSignal.CommonComponent.Frame.ITopology, CustomCodeSignal.CommonComponent.Frame.ITopology.BeginRepositionChildParameters, VoidSignalResult>("BeginRepositionChild", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode) {
                ExpectedExceptions = new List<Type> {
                    typeof(FdtInvalidReferenceException),
                    typeof(FdtInvalidStateException),
                    typeof(FdtOperationFailedException),
                    typeof(FdtInvalidUserPermissionsException),
                    typeof(FdtInvalidDataObjectException),
                    typeof(FdtLockDatasetException),
                    typeof(FdtCommitTransactionFailedException)
                },
                CreateDefaultException = (processingSignal, innerException) => {
                    var strongTypedSignal = BeginRepositionChild.Cast(processingSignal);
                    return Fdt.Dtm.CommonComponent.Infrastructure.Logging.ExceptionFactory.FdtOperationFailedException(innerException, "The frame application has raised an exception during the {0} call.", strongTypedSignal.FullName);
                }
            };
            /// <summary>
            /// Flagged ProcessAsynchronously like the other begin signals, but it sets neither
            /// ExpectedExceptions nor CreateDefaultException. It returns a list of TypeInfo.
            /// </summary>
            public static readonly SignalType<CustomCodeSignal.CommonComponent.Frame.ITopology, CustomCodeSignal.CommonComponent.Frame.ITopology.BeginGetSupportedTypesParameters, FdtList<TypeInfo>> BeginGetSupportedTypes = new SignalType<CustomCodeSignal.CommonComponent.Frame.ITopology, CustomCodeSignal.CommonComponent.Frame.ITopology.BeginGetSupportedTypesParameters, FdtList<TypeInfo>>("BeginGetSupportedTypes", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
            /// <summary>
            /// From here on, the topology queries carry only CustomCode, with no asynchronous flag
            /// and no expected exceptions. GetChildNodes returns Fdt.Frame.ChildTopologyNodes.
            /// </summary>
            public static readonly SignalType<CustomCodeSignal.CommonComponent.Frame.ITopology, CustomCodeSignal.CommonComponent.Frame.ITopology.GetChildNodesParameters, Fdt.Frame.ChildTopologyNodes> GetChildNodes = new SignalType<CustomCodeSignal.CommonComponent.Frame.ITopology, CustomCodeSignal.CommonComponent.Frame.ITopology.GetChildNodesParameters, Fdt.Frame.ChildTopologyNodes>("GetChildNodes", SignalFeatures.CustomCode);
            /// <summary>
            /// Takes its own parameters class and returns a list of DeviceIdentInfo.
            /// </summary>
            public static readonly SignalType<CustomCodeSignal.CommonComponent.Frame.ITopology, CustomCodeSignal.CommonComponent.Frame.ITopology.GetDeviceIdentInfoParameters, FdtList<DeviceIdentInfo>> GetDeviceIdentInfo = new SignalType<CustomCodeSignal.CommonComponent.Frame.ITopology, CustomCodeSignal.CommonComponent.Frame.ITopology.GetDeviceIdentInfoParameters, FdtList<DeviceIdentInfo>>("GetDeviceIdentInfo", SignalFeatures.CustomCode);
            /// <summary>
            /// This SignalType takes only two type arguments, the group and the result, so
            /// GetDtmInfoList has no parameters class. GetParentNodes is declared the same way.
            /// </summary>
            public static readonly SignalType<CustomCodeSignal.CommonComponent.Frame.ITopology, FdtList<DtmInfo>> GetDtmInfoList = new SignalType<CustomCodeSignal.CommonComponent.Frame.ITopology, FdtList<DtmInfo>>("GetDtmInfoList", SignalFeatures.CustomCode);
            /// <summary>
            /// Returns Fdt.Frame.ParentTopologyNodes without any parameters object.
            /// </summary>
            public static readonly SignalType<CustomCodeSignal.CommonComponent.Frame.ITopology, Fdt.Frame.ParentTopologyNodes> GetParentNodes = new SignalType<CustomCodeSignal.CommonComponent.Frame.ITopology, Fdt.Frame.ParentTopologyNodes>("GetParentNodes", SignalFeatures.CustomCode);
            /// <summary>
            /// Returns Fdt.Frame.SiblingTopologyNodes and, unlike GetParentNodes, takes a
            /// parameters class.
            /// </summary>
            public static readonly SignalType<CustomCodeSignal.CommonComponent.Frame.ITopology, CustomCodeSignal.CommonComponent.Frame.ITopology.GetSiblingNodesParameters, Fdt.Frame.SiblingTopologyNodes> GetSiblingNodes = new SignalType<CustomCodeSignal.CommonComponent.Frame.ITopology, CustomCodeSignal.CommonComponent.Frame.ITopology.GetSiblingNodesParameters, Fdt.Frame.SiblingTopologyNodes>("GetSiblingNodes", SignalFeatures.CustomCode);
        }
    }
    }
    }
}
