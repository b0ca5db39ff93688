/*
 * Wraps a frame IProgressUi so that progress updates and disposal are sent as ProgressUi signals
 * through the interaction controller's incoming connector instead of being called directly. The
 * wrapped instance serves two purposes: it is the target named in each signal's parameters, and it
 * marks disposal. Once Dispose clears it, UpdateProgress throws ObjectDisposedException through
 * CheckDisposed. The owner sets ThrowIfCalledOnGuiThread and OnDisposed after construction. The
 * first is handed to every signal execution. The second is cleared and then invoked when Dispose
 * runs on a live instance.
 */
using System;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Frame.Ui;
using ProgressUiSignals = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.IProgressUi;

namespace Fdt.Dtm.CommonComponent.Core.Managers.FunctionManagement
{
  internal sealed class ProgressUiSignalAdapter : ISignalAdapter, IProgressUi, IDisposable
  {
    readonly DtmLogger _Logger;
    readonly IInteractionController _InteractionController;

    /// <summary>
    /// This field is not readonly because Dispose sets it to null, and null is exactly what
    /// IsDisposed reports as disposed.
    /// </summary>
    IProgressUi _OriginalProgressUi;

    #region construction

    internal ProgressUiSignalAdapter(DtmLogger logger, IInteractionController interactionController, IProgressUi originalProgressUi)
    {
      _Logger = logger;
      _InteractionController = interactionController;
      _OriginalProgressUi = originalProgressUi;

      OnDisposed = null;
    }

    #endregion


    #region methods

    /// <summary>
    /// This property is passed unchanged into each signal execution, together with the logger and
    /// incoming connector.
    /// </summary>
    public Action ThrowIfCalledOnGuiThread { get; set;}

    // ReSharper disable once MemberCanBePrivate.Global
    internal bool IsDisposed { get { return _OriginalProgressUi == null; } }

    /// <summary>
    /// Throws through ExceptionFactory, passing this adapter and its logger, once the wrapped UI
    /// has been cleared. Call it before any use of _OriginalProgressUi.
    /// </summary>
    internal void CheckDisposed()
    {
      if(IsDisposed)
      {
        throw ExceptionFactory.ObjectDisposedException(this, Logger, "ProgressUi is disposed and cannot be used anymore.");
      }
    }

    /// <summary>
    /// Receives this adapter during Dispose. Dispose nulls the property before calling it, so the
    /// callback runs once unless the owner assigns it again.
    /// </summary>
    internal Action<ProgressUiSignalAdapter> OnDisposed { get; set; }

    #endregion


    #region implementation of ISignalAdapter

    public IInteractionControllerSignalConnector IncomingSignalConnector { get { return _InteractionController.IncomingSignalConnector; } }

    public IInteractionControllerSignalConnector OutgoingSignalConnector { get { return _InteractionController.OutgoingSignalConnector; } }

    public DtmLogger Logger { get { return _Logger; } }

    #endregion


    #region implementation of IDisposable

    public void Dispose()
    {
      // After a successful Dispose the field is null, so a second call does nothing and does not
      // notify again.
      if(_OriginalProgressUi != null)
      {
        try
        {
          var parameters = new ProgressUiSignals.DisposeParameters(_OriginalProgressUi);
          SignalExecutionExtension.Execute<ProgressUiSignals, ProgressUiSignals.DisposeParameters, VoidSignalResult>(
            ProgressUiSignals.Dispose, parameters, ThrowIfCalledOnGuiThread, Logger, IncomingSignalConnector, true);
          // The field is cleared only after the Dispose signal returns without throwing. If the
          // signal throws, the adapter still counts as not disposed.
          _OriginalProgressUi = null;
        }
        finally
        {
          // This block runs in finally, so the owner is notified even when the Dispose signal
          // throws. Copying and nulling the callback first prevents a repeated notification.
          var onDisposed = OnDisposed;
          OnDisposed = null;
          if(onDisposed != null)
          {
            onDisposed(this);
          }
        }
      }
    }

    #endregion


    #region implementation of IProgressUi

    public void UpdateProgress(Fdt.ProgressInfo progressInfo)
    {
      CheckDisposed();
      // The wrapped UI and the progress info are sent together, so the receiver knows which
      // progress UI to update.
      var parameters = new ProgressUiSignals.UpdateProgressParameters(_OriginalProgressUi, progressInfo);
      SignalExecutionExtension.Execute<ProgressUiSignals, ProgressUiSignals.UpdateProgressParameters, VoidSignalResult>(
        ProgressUiSignals.UpdateProgress, parameters, ThrowIfCalledOnGuiThread, Logger, IncomingSignalConnector, true);
    }

    #endregion
  }
}
