/*
 * Declares the UI messaging signals. These are a send action whose result is a list of
 * DtmResponseMessage, its unflagged cancel, and a read-only property group for the UI message
 * types. There are also four notifications: a DTM-specific event and the start, commit and close
 * of a transaction. Only the event and the commit notifications carry parameter objects, which are
 * the two classes declared here.
 */
using Fdt.Frame;
using Fdt.Frame.Storage;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
    /// <summary> 
    /// Signals for the IDtmUiMessaging interface.
    /// </summary>
    internal static partial class FdtSignal
    {
        internal static partial class Frame
        {
            /// <summary>
            /// The Send and Cancel pair here has the same name strings as the one in
            /// DtmProxy.IDtmMessaging, but it is bound to a different class.
            /// </summary>
            internal class IDtmUiMessaging
            {
                /// <summary>
                /// Carries the event messages of DtmSpecificEventOccurred. It has no adapter,
                /// unlike the proxy's parameter class of the same name.
                /// </summary>
                public class DtmSpecificEventOccurredParameters
                {
                    /// <summary>
                    /// The private setter fixes the list reference once the object is constructed.
                    /// </summary>
                    public FdtList<DtmEventMessage> EventMessages { get; private set; }
                    #region Constructor(s)
                    /// <summary>
                    /// Internal, so only this assembly creates instances.
                    /// </summary>
                    internal DtmSpecificEventOccurredParameters(FdtList<DtmEventMessage> eventMessages)
                    {
                        // The list is stored without a copy or a null check.
                        EventMessages = eventMessages;
                    }
                    #endregion
                }
                /// <summary>
                /// Carries the data subsets changed by a committed transaction.
                /// </summary>
                public class TransactionCommittedParameters
                {
                    /// <summary>
                    /// Unlike EventMessages, this property has a public setter, so any holder can
                    /// replace the list.
                    /// </summary>
                    public FdtList<DataSubsetInfo> SubsetsChanged { get; set; }

                    #region Constructor(s)
                    internal TransactionCommittedParameters(FdtList<DataSubsetInfo> subsetsChanged)
                    {
                        // The list is stored as the same reference that was passed in.
                        SubsetsChanged = subsetsChanged;
                    }
                    #endregion
                }
                /// <summary>
                /// The second generic argument makes FdtList&lt;DtmResponseMessage&gt; this
                /// action's result type.
                /// </summary>
                public static readonly
                    ActionSignalType<FdtSignal.Frame.IDtmUiMessaging, FdtList<DtmResponseMessage>> BeginSendMessages =
                        new ActionSignalType<FdtSignal.Frame.IDtmUiMessaging, FdtList<DtmResponseMessage>>("BeginSendMessages",
                                                                                                             SignalFeatures.ProcessAsynchronously);
                /// <summary>
                /// Created without flags, unlike BeginSendMessages.
                /// </summary>
                public static readonly
                    ActionSignalType<FdtSignal.Frame.IDtmUiMessaging> CancelSendMessages =
                        new ActionSignalType<FdtSignal.Frame.IDtmUiMessaging>("CancelSendMessages");
                /// <summary>
                /// The property value type is DtmMessageTypes.
                /// </summary>
                public static readonly
                    ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.IDtmUiMessaging, DtmMessageTypes> UiMessageTypes =
                        new ReadonlyPropertyActionSignalGroup<FdtSignal.Frame.IDtmUiMessaging, DtmMessageTypes>("UiMessageTypes");
                /// <summary>
                /// Raised with the parameter class above and returns no value.
                /// </summary>
                public static readonly
                    SignalType<FdtSignal.Frame.IDtmUiMessaging, DtmSpecificEventOccurredParameters, VoidSignalResult> DtmSpecificEventOccurred =
                        new SignalType<FdtSignal.Frame.IDtmUiMessaging, DtmSpecificEventOccurredParameters, VoidSignalResult>("DtmSpecificEventOccurred");
                /// <summary>
                /// The two-argument SignalType has no parameter type, so TransactionClosed carries
                /// no payload. TransactionStarted below is the same.
                /// </summary>
                public static readonly
                    SignalType<FdtSignal.Frame.IDtmUiMessaging, VoidSignalResult> TransactionClosed =
                        new SignalType<FdtSignal.Frame.IDtmUiMessaging, VoidSignalResult>("TransactionClosed");
                /// <summary>
                /// Only the commit notification carries data, the changed subsets.
                /// </summary>
                public static readonly
                    SignalType<FdtSignal.Frame.IDtmUiMessaging, TransactionCommittedParameters, VoidSignalResult> TransactionCommitted =
                        new SignalType<FdtSignal.Frame.IDtmUiMessaging, TransactionCommittedParameters, VoidSignalResult>("TransactionCommitted");
                /// <summary>
                /// Carries no payload and returns no value.
                /// </summary>
                public static readonly
                    SignalType<FdtSignal.Frame.IDtmUiMessaging, VoidSignalResult> TransactionStarted =
                        new SignalType<FdtSignal.Frame.IDtmUiMessaging, VoidSignalResult>("TransactionStarted");
            }
        }
    }
}
