/*
 * Defines the signal types for UI messaging, shaped like the plain DTM messaging set: an
 * asynchronous BeginSendMessages returning responses, its CancelSendMessages partner, a read-only
 * UiMessageTypes property group and a DtmSpecificEventOccurred action created with WaitOnShutdown.
 * The static constructor then attaches expected-exception lists and default-exception factories to
 * every signal except the property group. The nested parameter class carries the outgoing
 * requests.
 */
using System.Collections.Generic;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
    partial class FdtSignal
    {
        partial class Dtm
        {
            /// <preliminary>This API might be changed in future versions</preliminary>
            internal class IDtmUiMessaging
            {
                /// <summary>
                /// Represents the initial signal passed by <see cref="Fdt.Dtm.DtmMessaging.IDtmUiMessaging.BeginSendMessages" /> with the
                /// <see cref="SignalFeatures.ProcessAsynchronously" />
                /// flag.
                /// </summary>
                /// <include file='SignalXmlComments.IDtmUiMessaging.xml' path='/SignalXmlComments/Signals/BeginSendMessages/*' />
                /// <returns>
                ///     <para>
                ///         <see cref="DtmResponseMessage" />
                ///         <br />
                ///         Object containing responses.
                ///     </para>
                /// </returns>
                public static readonly SignalType<IDtmUiMessaging, BeginSendMessagesParameters, FdtList<DtmResponseMessage>>
                    BeginSendMessages = new SignalType<IDtmUiMessaging, BeginSendMessagesParameters, FdtList<DtmResponseMessage>>(
                            "BeginSendMessages",
                            SignalFeatures.ProcessAsynchronously);

                /// <summary>
                /// Represents the initial signal passed by <see cref="Fdt.Dtm.DtmMessaging.IDtmUiMessaging.CancelSendMessages"/>
                /// (void method -&gt; no result value).
                /// </summary> 
                /// <include file='SignalXmlComments.IDtmUiMessaging.xml' path='/SignalXmlComments/Signals/CancelSendMessages/*' />
                public static readonly
                    SignalType<IDtmUiMessaging,
                        Fdt.Dtm.CommonComponent.Core.Signals.CancelSignalParameters, VoidSignalResult> CancelSendMessages = new SignalType<IDtmUiMessaging,
                        Fdt.Dtm.CommonComponent.Core.Signals.CancelSignalParameters, VoidSignalResult>("CancelSendMessages");

                /// <summary>
                /// Represents the initial signal passed by <see cref="Fdt.Dtm.DtmMessaging.IDtmUiMessaging.UiMessageTypes"/>.
                /// </summary>
                /// <include file='SignalXmlComments.IDtmUiMessaging.xml' path='/SignalXmlComments/Signals/UiMessageTypes/*' />
                public static readonly
                    ReadonlyPropertySignalGroup<IDtmUiMessaging, DtmMessageTypes> UiMessageTypes
                        = new ReadonlyPropertySignalGroup<IDtmUiMessaging, DtmMessageTypes>("UiMessageTypes");

                /// <summary>
                /// Represents the initial signal passed by <see cref="Fdt.Dtm.DtmMessaging.IDtmUiMessaging.DtmSpecificEventOccurred"/>
                /// with the <see cref="SignalFeatures.WaitOnShutdown"/> flag.
                /// </summary>
                /// <include file='SignalXmlComments.IDtmUiMessaging.xml' path='/SignalXmlComments/Signals/DtmSpecificEventOccurred/*' />
                public static readonly ActionSignalType<IDtmUiMessaging> DtmSpecificEventOccurred = new ActionSignalType<IDtmUiMessaging>("DtmSpecificEventOccurred", SignalFeatures.WaitOnShutdown);

                /// <summary>
                /// Static field initializers finish before this body runs, and the body runs once
                /// before any static member is first accessed, so every signal is configured before
                /// anyone reads it.
                /// </summary>
                static IDtmUiMessaging()
                {
                    // These are the same four types as the non-UI BeginSendMessages, and
                    // FdtOperationFailedException is also the type the default factory builds.
                    BeginSendMessages.ExpectedExceptions = new List<System.Type>
                    {
                        typeof(FdtInvalidReferenceException),
                        typeof(FdtInvalidStateException),
                        typeof(FdtOperationFailedException),
                        typeof(FdtOperationCancelledException)
                    };
                    // For a signal whose FullName is X, the message becomes "The device model has
                    // raised an exception during the X call." and wraps the inner exception; the
                    // lambda resolves BeginSendMessages at call time, after the field is set.
                    BeginSendMessages.CreateDefaultException =
                        (processingSignal, innerException)
                        => ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call.", BeginSendMessages.Cast(processingSignal).FullName);

                    // Cancellation lists the invalid-reference, invalid-state and cancel-failed
                    // types, without FdtOperationCancelledException.
                    CancelSendMessages.ExpectedExceptions = new List<System.Type>
                    {
                        typeof(FdtInvalidReferenceException),
                        typeof(FdtInvalidStateException),
                        typeof(FdtCancelFailedException)
                    };
                    // Cancel failures are wrapped as FdtCancelFailedException so they stay
                    // distinct from operation failures.
                    CancelSendMessages.CreateDefaultException =
                        (processingSignal, innerException)
                        => ExceptionFactory.FdtCancelFailedException(innerException, "The device model has raised an exception during the {0} call.", CancelSendMessages.Cast(processingSignal).FullName);

                    // The event signal expects only invalid-state and operation-failed exceptions.
                    DtmSpecificEventOccurred.ExpectedExceptions = new List<System.Type>
                    {
                        typeof(FdtInvalidStateException),
                        typeof(FdtOperationFailedException)
                    };
                    // This message names the frame application rather than the device model,
                    // though the exception type is still FdtOperationFailedException.
                    DtmSpecificEventOccurred.CreateDefaultException =
                        (processingSignal, innerException)
                        => ExceptionFactory.FdtOperationFailedException(innerException, "The frame application has raised an exception during the {0} call.", DtmSpecificEventOccurred.Cast(processingSignal).FullName);
                }

                /// <summary>
                /// This class is separate from the IDtmMessaging parameters but has the same shape,
                /// so the two signal sets do not share a parameter type.
                /// </summary>
                public class BeginSendMessagesParameters
                {
                    /// <summary>
                    /// Internal: only this assembly and its friend assemblies can build these
                    /// parameters.
                    /// </summary>
                    internal BeginSendMessagesParameters(FdtList<DtmRequestMessage> requests)
                    {
                        // Stored without a null check, so Requests is null when null is passed.
                        Requests = requests;
                    }

                    /// <summary>
                    /// Set only by the constructor; the private setter keeps it read-only outside
                    /// the class.
                    /// </summary>
                    public FdtList<DtmRequestMessage> Requests { get; private set; }
                }
            }
        }
    }
}
