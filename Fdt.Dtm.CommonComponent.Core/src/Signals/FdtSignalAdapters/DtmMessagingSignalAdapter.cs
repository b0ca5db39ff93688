/*
 * Forwards DTM message exchange to FDT signals over the inherited incoming signal connector. A
 * send is started with BeginSendMessages and can be cancelled by passing its IAsyncResult to
 * CancelSendMessages. It is finished by calling EndSendMessages with that same result, which
 * returns the response messages.
 */
using System;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;

namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
	/// <summary>
	/// Implements the <see cref="Fdt.Dtm.IDtmMessaging"/> interface.
	/// </summary>
	internal sealed class DtmMessagingSignalAdapter : SignalAdapter, IDtmMessaging
	{
		#region Ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="DtmMessagingSignalAdapter"/> class.
		/// </summary>
		/// <param name="parent">The parent.</param>
		public DtmMessagingSignalAdapter(ISignalAdapter parent)
			: base(parent)
		{
		}

		#endregion

		#region IDtmMessaging Members

		public IAsyncResult BeginSendMessages(FdtList<DtmRequestMessage> requests, ProgressCallback<FdtList<DtmResponseMessage>> progress, AsyncCallback callback, Object asyncState)
		{
			var param = new FdtSignal.Dtm.IDtmMessaging.BeginSendMessagesParameters(requests);

			// Unlike the configuration adapters, this passes on the caller's progress callback,
			// typed on the list of response messages.
			return FdtSignal.Dtm.IDtmMessaging.BeginSendMessages.StartExecution(
				param, Logger, IncomingSignalConnector, progress, callback, asyncState);
		}

		public void CancelSendMessages(IAsyncResult asyncResult)
		{
			FdtSignal.Dtm.IDtmMessaging.CancelSendMessages
				.Execute(asyncResult, Logger, IncomingSignalConnector);
		}

		public FdtList<DtmResponseMessage> EndSendMessages(IAsyncResult asyncResult)
		{
			return FdtSignal.Dtm.IDtmMessaging.BeginSendMessages.EndExecution(
				Logger, asyncResult);
		}

		public DtmMessageTypes PrivateMessageTypes
		{
			get
			{
				// Each read of the property runs a synchronous signal, and the adapter caches
				// nothing.
				return FdtSignal.Dtm.IDtmMessaging.PrivateMessageTypes.Get.Execute(
					Logger, IncomingSignalConnector);
			}
		}

		#endregion
	}
}
