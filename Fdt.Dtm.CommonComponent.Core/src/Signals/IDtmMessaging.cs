/*
 * Defines the signal types behind DTM messaging: an asynchronous BeginSendMessages that returns
 * response messages, its CancelSendMessages partner, a read-only PrivateMessageTypes property
 * group and a DtmSpecificEventOccurred action. The static constructor then gives three of them a
 * list of expected exception types and a factory for a default wrapper exception. The nested
 * parameter class carries the request list into BeginSendMessages.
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
            internal class IDtmMessaging
            {
                /// <summary>
                /// Represents the initial signal passed by <see cref="Fdt.Dtm.DtmMessaging.IDtmMessaging.BeginSendMessages" /> with the
                /// <see cref="SignalFeatures.ProcessAsynchronously" />
                /// flag.
                /// </summary>
                /// <returns>
                ///     <para>
                ///         <see cref="DtmResponseMessage" />
                ///         <br />
                ///         Object containing responses.
                ///     </para>
                /// </returns>
                public static readonly SignalType<IDtmMessaging, BeginSendMessagesParameters, FdtList<DtmResponseMessage>>
                    BeginSendMessages = new SignalType
                        <IDtmMessaging, BeginSendMessagesParameters, FdtList<DtmResponseMessage>>(
                            "BeginSendMessages",
                            SignalFeatures.ProcessAsynchronously);

                /// <summary>
                /// Represents the initial signal passed by <see cref="Fdt.Dtm.DtmMessaging.IDtmMessaging.CancelSendMessages"/>
                /// (void method -&gt; no result value).
                /// </summary>
                public static readonly
                    SignalType<IDtmMessaging,
                        Fdt.Dtm.CommonComponent.Core.Signals.CancelSignalParameters, VoidSignalResult> CancelSendMessages = new SignalType<IDtmMessaging,
                        Fdt.Dtm.CommonComponent.Core.Signals.CancelSignalParameters, VoidSignalResult>("CancelSendMessages");

                /// <summary>
                /// Represents the initial signal passed by <see cref="Fdt.Dtm.DtmMessaging.IDtmMessaging.PrivateMessageTypes"/>.
                /// </summary>
                public static readonly
                    ReadonlyPropertySignalGroup<IDtmMessaging, DtmMessageTypes> PrivateMessageTypes
                        = new ReadonlyPropertySignalGroup<IDtmMessaging, DtmMessageTypes>("PrivateMessageTypes");

                /// <summary>
                /// Represents the initial signal passed by <see cref="Fdt.Dtm.DtmMessaging.IDtmMessaging.DtmSpecificEventOccurred"/>.
                /// </summary>
                public static readonly ActionSignalType<IDtmMessaging> DtmSpecificEventOccurred = new ActionSignalType<IDtmMessaging>("DtmSpecificEventOccurred");

                /// <summary>
                /// An explicit static constructor runs once, after all static field initializers of
                /// this class and before any static member is first used, so the signal fields are
                /// never null here and callers always see them already configured.
                /// </summary>
                static IDtmMessaging()
                {
                    // The list includes FdtOperationFailedException, the same type the default
                    // factory below creates.
                    BeginSendMessages.ExpectedExceptions = new List<System.Type>
                    {
                        typeof(FdtInvalidReferenceException),
                        typeof(FdtInvalidStateException),
                        typeof(FdtOperationFailedException),
                        typeof(FdtOperationCancelledException)
                    };
                    // The lambda reads the static field when invoked, casts the processing signal
                    // back to this signal type and puts its FullName into the {0} placeholder,
                    // handing the inner exception to ExceptionFactory along with the message.
                    BeginSendMessages.CreateDefaultException =
                        (processingSignal, innerException)
                        => ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call.", BeginSendMessages.Cast(processingSignal).FullName);

                    // Cancel signals list FdtCancelFailedException in place of the
                    // operation-failed and operation-cancelled types.
                    CancelSendMessages.ExpectedExceptions = new List<System.Type>
                    {
                        typeof(FdtInvalidReferenceException),
                        typeof(FdtInvalidStateException),
                        typeof(FdtCancelFailedException)
                    };
                    // Failures while cancelling are wrapped as FdtCancelFailedException, matching
                    // the list above, so a cancel error is not reported as an operation failure.
                    CancelSendMessages.CreateDefaultException =
                        (processingSignal, innerException)
                        => ExceptionFactory.FdtCancelFailedException(innerException, "The device model has raised an exception during the {0} call.", CancelSendMessages.Cast(processingSignal).FullName);

                    // Only two types are listed for the event, neither of them a reference or
                    // cancellation type.
                    DtmSpecificEventOccurred.ExpectedExceptions = new List<System.Type>
                    {
                        typeof(FdtInvalidStateException),
                        typeof(FdtOperationFailedException)
                    };
                    // Unlike the Begin and Cancel messages, which name the device model, this
                    // message names the frame application as the source.
                    DtmSpecificEventOccurred.CreateDefaultException =
                        (processingSignal, innerException)
                        => ExceptionFactory.FdtOperationFailedException(innerException, "The frame application has raised an exception during the {0} call.", DtmSpecificEventOccurred.Cast(processingSignal).FullName);
                }

                /// <summary>
                /// Parameter object for BeginSendMessages; its internal constructor limits creation
                /// to this assembly and its friend assemblies.
                /// </summary>
                public class BeginSendMessagesParameters
                {
                    internal BeginSendMessagesParameters(FdtList<DtmRequestMessage> requests)
                    {
                        // The list is stored as given without a null check, so Requests can be
                        // null.
                        Requests = requests;
                    }

                    /// <summary>
                    /// The private setter means Requests is assigned only by the constructor and is
                    /// read-only everywhere else.
                    /// </summary>
                    public FdtList<DtmRequestMessage> Requests { get; private set; }
                }
            }
        }
    }
}
