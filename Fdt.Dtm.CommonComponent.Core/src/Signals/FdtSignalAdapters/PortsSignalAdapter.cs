using System;
using Fdt.Dtm.Network;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;

namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
	/// <summary>
	/// Implements the <see cref="Fdt.Dtm.Network.IPorts"/> interface.
	/// </summary>
	internal sealed class PortsSignalAdapter : SignalAdapter, IPorts
	{
		#region Ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="PortsSignalAdapter"/> class.
		/// </summary>
		/// <param name="parent">The parent.</param>
		public PortsSignalAdapter(ISignalAdapter parent)
			: base(parent)
		{
		}

		#endregion

		#region IPorts Member

		public IAsyncResult BeginGetPortInfo(AsyncCallback callback, object asyncState)
		{
			var signalParam = VoidSignalParameters.Value;

			return FdtSignal.Dtm.IPorts.BeginGetPortInfo.StartExecution(
					  signalParam, Logger, IncomingSignalConnector, (ProgressCallback)null, callback, asyncState);
		}

		public PortInfo EndGetPortInfo(IAsyncResult asyncResult)
		{
			return FdtSignal.Dtm.IPorts.BeginGetPortInfo.EndExecution(
					Logger, asyncResult);
		}

		#endregion
	}
}
