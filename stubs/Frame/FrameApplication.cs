// Stand-in for the frame application's services to a DTM (IFrame with its trace and IFrameUi), written from what
// the DTMs and the framework in this repository call: what a DTM shows (message boxes, progress) and its warnings
// and errors are printed on the console and kept. The frame offers no topology, audit trail or process image
// validation (null), and opens no DTM UI windows.

using System;
using System.Collections.Generic;
using System.Windows;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.Functions;
using Fdt.Frame;
using Fdt.Frame.Ui;

namespace Frame
{
    public sealed class FrameApplication : IFrame, ITrace, IFrameUi
    {
        private readonly List<string> _MessageBoxes = new List<string>();
        private readonly List<string> _Progress = new List<string>();

        /// <summary>
        /// Gets the texts of the message boxes that the DTMs showed, in order.
        /// </summary>
        public string[] MessageBoxes
        {
            get
            {
                lock (_MessageBoxes)
                {
                    return _MessageBoxes.ToArray();
                }
            }
        }

        /// <summary>
        /// Gets the texts of the progress displays that the DTMs showed, in order.
        /// </summary>
        public string[] Progress
        {
            get
            {
                lock (_Progress)
                {
                    return _Progress.ToArray();
                }
            }
        }

        /// <summary>
        /// Gets the cancel callback of the last progress display (what its close button calls).
        /// </summary>
        public CancelEventHandler ProgressCancel { get; private set; }

        public IAuditTrail AuditTrail { get { return null; } }
        public IFrameUi FrameUi { get { return this; } }
        public IPhysicalTopology PhysicalTopology { get { return null; } }
        public IProcessImageValidation ProcessImageValidation { get { return null; } }
        public ITopology Topology { get { return null; } }
        public ITrace Trace { get { return this; } }

        // The DTM's log messages of level Warning and Error are shown.
        public void TraceEvent(TraceEventType level, string classification, string message)
        {
            if (level == TraceEventType.Error || level == TraceEventType.Warning)
            {
                Console.WriteLine("  [trace {0}] {1}: {2}", level, classification, message);
            }
        }

        public MessageBoxResult ShowMessageBox(string messageBoxText) { return Show(messageBoxText, null); }
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption) { return Show(messageBoxText, caption); }
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button) { return Show(messageBoxText, caption); }
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) { return Show(messageBoxText, caption); }
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult) { return Show(messageBoxText, caption); }

        public IProgressUi ShowProgress(string message, CancelEventHandler cancelCallback)
        {
            Console.WriteLine("  [progress] {0}", message);
            lock (_Progress)
            {
                _Progress.Add(message);
                ProgressCancel = cancelCallback;
            }
            return new ProgressUi();
        }

        public IAsyncResult BeginOpenDtmUi(UiFunction function, AsyncCallback callback, object asyncState) { throw new NotSupportedException(); }
        public void EndOpenDtmUi(IAsyncResult asyncResult) { throw new NotSupportedException(); }
        public IAsyncResult BeginOpenDtmUiModal(UiFunction function, AsyncCallback callback, object asyncState) { throw new NotSupportedException(); }
        public FunctionResult EndOpenDtmUiModal(IAsyncResult asyncResult) { throw new NotSupportedException(); }
        public IAsyncResult BeginCloseDtmUi(InvokeId invokeId, AsyncCallback callback, object asyncState) { throw new NotSupportedException(); }
        public void EndCloseDtmUi(IAsyncResult asyncResult) { throw new NotSupportedException(); }

        // Nobody answers on the console: the box is shown and gets no answer.
        private MessageBoxResult Show(string messageBoxText, string caption)
        {
            lock (_MessageBoxes)
            {
                _MessageBoxes.Add(messageBoxText);
            }
            Console.WriteLine("  [message box{0}] {1}", string.IsNullOrEmpty(caption) ? "" : " " + caption, messageBoxText);
            return default(MessageBoxResult);
        }

        private sealed class ProgressUi : IProgressUi
        {
            public void UpdateProgress(ProgressInfo progressInfo)
            {
                Console.WriteLine("  [progress] {0}% {1}", progressInfo.PercentComplete, progressInfo.Message);
            }

            public void Dispose()
            {
            }
        }
    }
}
