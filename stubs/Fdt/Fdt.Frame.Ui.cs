// Stand-in for the FDT standard types of the namespace Fdt.Frame.Ui (the frame's message boxes, progress display and
// DTM UI windows), written from their callers in this repository (Core FrameApplicationSignalAdapter, FrameUiManager
// and ProgressUiSignalAdapter; the comm DTM's TelralorParser and the device DTM's UserInterfaceConnector, which show message boxes and a
// progress bar). The message boxes use WPF's MessageBoxButton/MessageBoxImage/MessageBoxResult, as the callers do.

using System;
using System.Windows;
using Fdt.Dtm;
using Fdt.Dtm.Functions;

namespace Fdt.Frame.Ui
{
    // Returns whether the cancel request was accepted.
    public delegate bool CancelEventHandler();

    public interface IFrameUi
    {
        MessageBoxResult ShowMessageBox(string messageBoxText);

        MessageBoxResult ShowMessageBox(string messageBoxText, string caption);

        MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button);

        MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);

        MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult);

        IProgressUi ShowProgress(string message, CancelEventHandler cancelCallback);

        IAsyncResult BeginOpenDtmUi(UiFunction function, AsyncCallback callback, object asyncState);

        void EndOpenDtmUi(IAsyncResult asyncResult);

        IAsyncResult BeginOpenDtmUiModal(UiFunction function, AsyncCallback callback, object asyncState);

        FunctionResult EndOpenDtmUiModal(IAsyncResult asyncResult);

        IAsyncResult BeginCloseDtmUi(InvokeId invokeId, AsyncCallback callback, object asyncState);

        void EndCloseDtmUi(IAsyncResult asyncResult);
    }

    public interface IProgressUi : IDisposable
    {
        void UpdateProgress(ProgressInfo progressInfo);
    }
}
