/*
 * Turns each parent communication call from a device DTM into a signal, runs it through the
 * interaction controller's incoming signal connector and logs with the given logger. Each Begin
 * method packs its arguments into one parameter object and starts the matching Begin signal, which
 * returns the IAsyncResult the caller must later pass to the matching End or Cancel method.
 * EndConnect and EndDisconnect take their result from the Begin signal and then also run a
 * separate End signal. EndCommunicationRequest only takes the Begin signal's result.
 * SetDeviceTypeCheckResult runs two signals in a row with no asynchronous pattern.
 */
using System;

using Fdt.Communication;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.ParentCommunicationChannel;
using Fdt.Exceptions;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;

namespace Fdt.Dtm.CommonComponent.Core.Managers.CommunicationManagement
{
    #region ParentCommunicationSignalAdapter

    /// <summary>
    /// This signal adapter implements the service interface <see cref="ICommunication"/>
    /// that gets transmitted to the parent DTM via <see cref="IDtmSignalAPI.ConnectToParentDtm"/>.
    /// </summary>
    /// <remarks>Any call to <see cref="ICommunication"/> gets transformed into an response action.</remarks>
    internal sealed class ParentCommunicationSignalAdapter : Contract.Topology.IParentCommunication
    {
        #region Data

        /// <summary>
        /// The logger to be used.
        /// </summary>
        private readonly DtmLogger _Logger;

        /// <summary>
        /// The interaction controller to be used.
        /// </summary>
        private readonly InteractionController<DtmOnlineState> _InteractionController;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="CommonComponent.Core.Managers.CommunicationManagement.ParentCommunicationSignalAdapter"/> type.    
        /// </summary>
        /// <param name="logger">The logger to be used.</param>
        /// <param name="interactionController">The interaction controller to be used.</param>
        public ParentCommunicationSignalAdapter(DtmLogger logger, InteractionController<DtmOnlineState> interactionController)
        {
            // Prüfung Übergabeparameter auf null
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            // Prüfung Übergabeparameter auf null
            if (interactionController == null)
            {
                throw new ArgumentNullException("interactionController");
            }

            // Only the controller is kept, not its connector, so every call reads
            // IncomingSignalConnector afresh at the moment it runs.
            this._Logger = logger;
            this._InteractionController = interactionController;
        }

        #endregion

        #region ICommunication Members

        /// <inheritdoc />
        public IAsyncResult BeginConnect(ConnectRequest request, AbortCallback abortCallback, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // Kapseln der IAsync-Schnittstellenparameter in einer einzigen Datenstruktur
            var paramData = new IParentCommunication.BeginConnectParameters(request, abortCallback);

            // The abort callback goes inside the parameter object, while progress, callback and
            // asyncState go to StartExecution directly.
            return IParentCommunication.Connect.Begin.StartExecution(paramData, this._Logger, this._InteractionController.IncomingSignalConnector, progress, callback, asyncState);
        }

        /// <inheritdoc />
        public void CancelConnect(IAsyncResult asyncResult)
        {
            // The handle passed here must be one returned by BeginConnect, since the cancel signal
            // gets it as is.
            IParentCommunication.CancelConnect.Execute(asyncResult, this._Logger, this._InteractionController.IncomingSignalConnector);
        }

        /// <inheritdoc />
        public ConnectResponse EndConnect(IAsyncResult asyncResult)
        {
            // The finally block below casts asyncResult to SignalOperation to reach its Signal.
            // Rejecting other types here keeps that cast from throwing an InvalidCastException
            // inside finally, where it would hide the real error.
            if (!(asyncResult is SignalOperation))
            {
                throw ExceptionFactory.FdtInvalidReferenceException(this, this._Logger, "Invalid type of asyncResult found.");
            }

            try
            {
                // The Begin signal's outcome, a response or an exception, is what the caller sees;
                // the finally block runs either way.
                return IParentCommunication.Connect.Begin.EndExecution(this._Logger, asyncResult, true);
            }
            finally
            {
                // The inner try/catch stops an End signal failure from leaving the finally block.
                // Such an exception would replace the returned response or the exception from
                // EndExecution, so it is only logged.
                try
                {
                    // The signal is taken from the operation that BeginConnect created, which
                    // links the End signal to the same connect request.
                    IParentCommunication.Connect.End.Execute(((SignalOperation)asyncResult).Signal, this._Logger, this._InteractionController.IncomingSignalConnector, true);
                }
                catch (Exception ex)
                {
                    this._Logger.LogError(this, ex, "Cannot execute ParentCommunicationChannel.ICommunication.EndConnect signal.");
                }
            }
        }

        /// <inheritdoc />
        public IAsyncResult BeginCommunicationRequest(FdtList<TransactionRequest> request, Guid communicationReference, ProgressCallback<FdtList<TransactionResponse>> progress, AsyncCallback callback, object asyncState)
        {
            // Kapseln der IAsync-Schnittstellenparameter in einer einzigen Datenstruktur
            var paramData = new IParentCommunication.BeginCommunicationRequestParameters(request, communicationReference);

            // The communication reference goes into the parameter object with the transaction
            // list, so the request can be matched to its connection.
            return IParentCommunication.BeginCommunicationRequest.StartExecution(paramData, this._Logger, this._InteractionController.IncomingSignalConnector, progress, callback, asyncState);
        }

        /// <inheritdoc />
        public void CancelCommunicationRequest(IAsyncResult asyncResult)
        {
            IParentCommunication.CancelCommunicationRequest.Execute(asyncResult, this._Logger, this._InteractionController.IncomingSignalConnector);
        }

        /// <inheritdoc />
        public FdtList<TransactionResponse> EndCommunicationRequest(IAsyncResult asyncResult)
        {
            // Unlike EndConnect, nothing checks the type of asyncResult and no End signal follows,
            // so the result comes straight from EndExecution.
            return IParentCommunication.BeginCommunicationRequest.EndExecution(this._Logger, asyncResult, true);
        }

        /// <inheritdoc />
        public IAsyncResult BeginDisconnect(DisconnectRequest request, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // Kapseln der IAsync-Schnittstellenparameter in einer einzigen Datenstruktur
            var paramData = new IParentCommunication.BeginDisconnectParameters(request);

            // Disconnect takes no abort callback, so only the request goes into the parameter
            // object.
            return IParentCommunication.Disconnect.Begin.StartExecution(paramData, this._Logger, this._InteractionController.IncomingSignalConnector, progress, callback, asyncState);
        }

        /// <inheritdoc />
        public DisconnectResponse EndDisconnect(IAsyncResult asyncResult)
        {
            // Needed for the same reason as in EndConnect: the finally block casts asyncResult to
            // reach its signal.
            if (!(asyncResult is SignalOperation))
            {
                throw ExceptionFactory.FdtInvalidReferenceException(this, this._Logger, "Invalid type of asyncResult found.");
            }

            try
            {
                // The caller gets the Begin signal's response or exception, as in EndConnect.
                return IParentCommunication.Disconnect.Begin.EndExecution(this._Logger, asyncResult, true);
            }
            finally
            {
                try
                {
                    // Any failure here is caught and logged below, so the disconnect response
                    // still reaches the caller.
                    IParentCommunication.Disconnect.End.Execute(((SignalOperation)asyncResult).Signal, this._Logger, this._InteractionController.IncomingSignalConnector, true);
                }
                catch (Exception ex)
                {
                    this._Logger.LogError(this, ex, "Cannot execute ParentCommunicationChannel.ICommunication.EndDisconnect signal.");
                }
            }
        }

        /// <inheritdoc />
        public void SetDeviceTypeCheckResult(DeviceTypeCheckResult checkResult)
        {
            // The check result is wrapped in a parameter object like the other calls, even though
            // this call is synchronous.
            var paramData = new IParentCommunication.SetDeviceTypeCheckResultParameters(checkResult);

            // This signal runs first and the finished signal runs after it, so the check result is
            // delivered before its release is signalled. If this line throws, the finished signal
            // does not run.
            IParentCommunication.SetDeviceTypeCheckResult.Execute(paramData, this._Logger, this._InteractionController.IncomingSignalConnector, true);

            // Forward of releasing SetDeviceTypeCheckResult to CommuncationManager
            Signals.InternalSignal.CommonComponent.CommunicationManager.SetDeviceTypeCheckResultFinished.Execute(() => { }, this._Logger, this._InteractionController.IncomingSignalConnector, null, true);
        }

        #endregion
    }
    #endregion
}
