/*
 * Declares internal signal identities as static readonly fields. They are grouped in nested
 * classes whose type is also the generic owner argument of each signal: Core,
 * CommonComponent.CommunicationManager and CommonComponent.UserInterface. Each field pairs a name
 * string with a SignalFeatures combination, or with none at all in the UserInterface group. The
 * instances are created once during static initialization and shared by every user, so code
 * compares against these fields rather than building new signals.
 */
using Fdt.Dtm.CommonComponent.Core.Managers.CommunicationManagement;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
    internal static class InternalSignal
    {
        internal class Core
        {
            /// <summary>
            /// Among the Core signals, this one and ReleaseInteractionController carry only the
            /// Internal flag.
            /// </summary>
            public static readonly ActionSignalType<Core> SendProgressCallback =
                new ActionSignalType<Core>("SendProgressCallback", SignalFeatures.Internal);

            /// <summary>
            /// This signal and AsyncCallbackFromCommonComponent add WaitOnShutdown to Internal,
            /// which sets them apart from the other two Core signals.
            /// </summary>
            public static readonly ActionSignalType<Core> AsyncCallbackToCommonComponent =
                new ActionSignalType<Core>("AsyncCallbackToCommonComponent", SignalFeatures.Internal | SignalFeatures.WaitOnShutdown);

            public static readonly ActionSignalType<Core> AsyncCallbackFromCommonComponent =
                new ActionSignalType<Core>("AsyncCallbackFromCommonComponent", SignalFeatures.Internal | SignalFeatures.WaitOnShutdown);

            public static readonly ActionSignalType<Core> ReleaseInteractionController =
                new ActionSignalType<Core>("ReleaseInteractionController", SignalFeatures.Internal);
        }

        internal static class CommonComponent
        {
            internal sealed class CommunicationManager
            {
                /// <summary>
                /// This is the only signal declared here that combines ProcessAsynchronously with
                /// Internal.
                /// </summary>
                internal static readonly ActionSignalType<CommunicationManager> UnregisterChildConnection =
                    new ActionSignalType<CommunicationManager>("UnregisterChildConnection", SignalFeatures.ProcessAsynchronously | SignalFeatures.Internal);

                /// <summary>
                /// The string passed as the signal name is not the same as the field name, so
                /// anything that matches by name must use the string as written.
                /// </summary>
                internal static readonly ActionSignalType<CommunicationManager> SetDeviceTypeCheckResultFinished =
                    new ActionSignalType<CommunicationManager>("SetDeviceTypeCheckResultFinshed", SignalFeatures.Internal);

                internal static readonly ActionSignalType<CommunicationManager> Finalize =
                    new ActionSignalType<CommunicationManager>("Finalize", SignalFeatures.Internal);

                /// <summary>
                /// Unlike the parameterless action signals, this one is typed with a parameters
                /// class and a VoidSignalResult, so it carries data but returns no value.
                /// </summary>
                public static readonly SignalType<CommunicationManager, RaiseOnlineStateChangedEventParameters, VoidSignalResult> RaiseOnlineStateChangedEvent =
                    new SignalType<CommunicationManager, RaiseOnlineStateChangedEventParameters, VoidSignalResult>("RaiseOnlineStateChangedEvent", SignalFeatures.Internal);

                /// <summary>
                /// Values are set only through the internal constructor and have private setters,
                /// so a parameters instance cannot change after it is created.
                /// </summary>
                internal class RaiseOnlineStateChangedEventParameters
                {
                    public DtmOnlineState DtmOnlineState { get; private set; }

                    public OnlineState OnlineState { get; private set; }

                    public Fdt.Communication.CommunicationError CommunicationError { get; private set; }

                    internal RaiseOnlineStateChangedEventParameters(DtmOnlineState dtmOnlineState, OnlineState onlineState, Fdt.Communication.CommunicationError communicationError)
                    {
                        DtmOnlineState = dtmOnlineState;
                        OnlineState = onlineState;
                        CommunicationError = communicationError;
                    }
                }
            }

            internal sealed class UserInterface
            {
                /// <summary>
                /// These three UserInterface signals are built without a SignalFeatures argument
                /// and are typed only by owner and VoidSignalResult.
                /// </summary>
                public static readonly SignalType<UserInterface, VoidSignalResult> CancelCloseToInitializedState =
                    new SignalType<UserInterface, VoidSignalResult>("CancelCloseToInitializedState");

                public static readonly SignalType<UserInterface, VoidSignalResult> CancelCloseToControlCreatedState =
                    new SignalType<UserInterface, VoidSignalResult>("CancelCloseToControlCreatedState");

                public static readonly SignalType<UserInterface, VoidSignalResult> CancelCloseToControlLoadedState =
                    new SignalType<UserInterface, VoidSignalResult>("CancelCloseToControlLoadedState");
            }
        }
    }
}
