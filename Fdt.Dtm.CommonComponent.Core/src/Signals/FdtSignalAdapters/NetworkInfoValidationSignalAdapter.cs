/*
 * Forwards network information validation to FDT signals over the inherited incoming signal
 * connector. A validation begins with BeginValidateNetworkInfo and can be cancelled by passing its
 * IAsyncResult to CancelValidateNetworkInfo. It ends when EndValidateNetworkInfo is called with
 * that same result, which yields the Boolean outcome of the signal.
 */
using System;
using Fdt.Dtm.Network;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;

namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
	/// <summary>
	/// Implements the <see cref="Fdt.Dtm.INetworkInfoValidation"/> interface.
	/// </summary>
	internal sealed class NetworkInfoValidationSignalAdapter : SignalAdapter, INetworkInfoValidation
	{
		#region Ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="NetworkInfoValidationSignalAdapter"/> class.
		/// </summary>
		/// <param name="parent">The parent.</param>
		public NetworkInfoValidationSignalAdapter(ISignalAdapter parent)
			: base(parent)
		{
		}

		#endregion

		#region INetworkInfoValidation Member

		public IAsyncResult BeginValidateNetworkInfo(NetworkDataInfo networkInfo, ProgressCallback progress, AsyncCallback callback, Object asyncState)
		{
			var param = new FdtSignal.Dtm.INetworkInfoValidation.BeginValidateNetworkInfoParameters(networkInfo);

			// The caller's progress callback is forwarded untouched, so any progress reporting
			// depends on the signal execution.
			return FdtSignal.Dtm.INetworkInfoValidation.BeginValidateNetworkInfo.StartExecution(
				param, Logger, IncomingSignalConnector, progress, callback, asyncState);
		}

		public void CancelValidateNetworkInfo(IAsyncResult asyncResult)
		{
			// Cancellation runs as a synchronous signal, keyed by the IAsyncResult of the call
			// that was started.
			FdtSignal.Dtm.INetworkInfoValidation.CancelValidateNetworkInfo
				.Execute(asyncResult, Logger, IncomingSignalConnector);
		}

		public Boolean EndValidateNetworkInfo(IAsyncResult asyncResult)
		{
			return FdtSignal.Dtm.INetworkInfoValidation.BeginValidateNetworkInfo.EndExecution(
				Logger, asyncResult);
		}

		#endregion
	}
}
