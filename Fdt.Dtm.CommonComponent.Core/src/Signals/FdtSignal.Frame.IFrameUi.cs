/*
 * Declares the frame UI signals. Three asynchronous action signals open a DTM UI, open it modally
 * or close it. Two function signals return a WPF MessageBoxResult and a progress UI object.
 * IProgressUi then has Dispose and UpdateProgress signals with no flags.
 */
using Fdt.Frame.Ui;
namespace Fdt.Dtm.CommonComponent.Core.Signals
{
    internal static partial class FdtSignal
    {

        internal static partial class Frame
        {

            /// <summary>
            /// Holds the signals for opening, closing and displaying UI elements from the frame.
            /// </summary>
            internal class IFrameUi
            {
                /// <summary>
                /// The modal and non-modal open signals and the close signal all use
                /// ProcessAsynchronously as their only flag.
                /// </summary>
                public static readonly ActionSignalType<FdtSignal.Frame.IFrameUi> BeginOpenDtmUi =
                  new ActionSignalType<FdtSignal.Frame.IFrameUi>("BeginOpenDtmUi", SignalFeatures.ProcessAsynchronously);
                public static readonly ActionSignalType<FdtSignal.Frame.IFrameUi> BeginOpenDtmUiModal =
                  new ActionSignalType<FdtSignal.Frame.IFrameUi>("BeginOpenDtmUiModal", SignalFeatures.ProcessAsynchronously);
                public static readonly ActionSignalType<FdtSignal.Frame.IFrameUi> BeginCloseDtmUi =
                  new ActionSignalType<FdtSignal.Frame.IFrameUi>("BeginCloseDtmUi", SignalFeatures.ProcessAsynchronously);
                /// <summary>
                /// The result type is System.Windows.MessageBoxResult, the WPF message box outcome.
                /// </summary>
                public static readonly FunctionSignalType<FdtSignal.Frame.IFrameUi, System.Windows.MessageBoxResult> ShowMessageBox =
                    new FunctionSignalType<FdtSignal.Frame.IFrameUi, System.Windows.MessageBoxResult>("ShowMessageBox");
                /// <summary>
                /// The namespace prefix selects the Fdt.Frame.Ui interface. A bare IProgressUi here
                /// would bind to the IProgressUi signal class nested in Frame just below.
                /// </summary>
                public static readonly FunctionSignalType<FdtSignal.Frame.IFrameUi, Fdt.Frame.Ui.IProgressUi> ShowProgress =
                    new FunctionSignalType<FdtSignal.Frame.IFrameUi, Fdt.Frame.Ui.IProgressUi>("ShowProgress");
            }

            /// <summary>
            /// Holds the signals for the progress object returned through ShowProgress.
            /// </summary>
            internal class IProgressUi
            {
                /// <summary>
                /// Dispose and UpdateProgress are both created without flags.
                /// </summary>
                public static readonly ActionSignalType<FdtSignal.Frame.IProgressUi> Dispose =
                  new ActionSignalType<FdtSignal.Frame.IProgressUi>("Dispose");
                public static readonly ActionSignalType<FdtSignal.Frame.IProgressUi> UpdateProgress =
                  new ActionSignalType<FdtSignal.Frame.IProgressUi>("UpdateProgress");
            }
        }
    }
}
