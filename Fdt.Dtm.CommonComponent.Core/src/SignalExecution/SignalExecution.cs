/*
 * Declares the delegate shapes for the stages of a nested asynchronous signal action, the status
 * returned when an operation is enqueued, and the interfaces through which an interaction
 * controller starts signal operations in each direction.
 */
#region Using-Directives
using System;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
using Fdt.Exceptions;
using Fdt.Dtm.CommonComponent.Core.StaticFunctions2;

#endregion

namespace Fdt.Dtm.CommonComponent.Core.SignalExecution
{
    #region Nested asynchronous signal actions

    internal delegate void AfterNestedAsyncSignalAction();

    /// <summary>
    /// Follows the Begin half of the .NET asynchronous programming model: the action starts work
    /// and returns an IAsyncResult, reporting progress through the progress callback and completion
    /// through the async callback.
    /// </summary>
    internal delegate IAsyncResult BeginNestedAsyncSignalAction(ProgressCallback progressCallback, AsyncCallback asyncCallback);

    /// <summary>
    /// Same as the non-generic form, but progress reports carry an intermediate result of type
    /// TIntermediateResult.
    /// </summary>
    internal delegate IAsyncResult BeginNestedAsyncSignalAction<TIntermediateResult>(ProgressCallback<TIntermediateResult> progressCallback, AsyncCallback asyncCallback);

    internal delegate void FinishNestedAsyncSignalAction(Exception unhandledException);

    internal delegate void InitNestedAsyncSignalAction();

    internal delegate void NestedSignalCallbackAction(IAsyncResult asyncResult);

    #endregion

    internal enum EnqueueOperationStatus
    {
        First,
        Pending
    }

    #region IInteractionController

    internal enum SignalDirection
    {
        Incoming,
        Outgoing
    }

    internal interface IInteractionController
    {
        #region Properties

        /// <summary>
        /// The controller exposes separate connectors for incoming and outgoing signals, and each
        /// connector reports its own direction through SupportedSignalDirection.
        /// </summary>
        IInteractionControllerSignalConnector IncomingSignalConnector { get; }
        IInteractionControllerSignalConnector OutgoingSignalConnector { get; }

        #endregion
    }

    internal interface IInteractionControllerSignalConnector
    {
        #region Properties

        SignalDirection SupportedSignalDirection { get; }

        #endregion

        #region Methods

        SignalOperation StartOperation(ISignal signal, object asyncState, AsyncCallback callback, ProgressCallback progressCallback);

        SignalOperation StartOperation<TIntermediateResult>(ISignal signal, object asyncState, AsyncCallback callback,
            ProgressCallback<TIntermediateResult> progressCallback);

        /// <summary>
        /// Overload with no async state, completion callback or progress callback.
        /// </summary>
        SignalOperation StartOperation(ISignal signal);

        #endregion
    }
    #endregion
}
