/*
 * Forwards process image calls to FDT signals over the inherited incoming signal connector and
 * logs through the inherited Logger. Reading and writing process image info follow the
 * Begin/Cancel/End pattern, where the IAsyncResult from a Begin method identifies the call to
 * cancel or finish. SetIOSignalInfo and the BusMasterInfo accessors run synchronous signals
 * instead. Change notifications travel the other way: code in the assembly calls
 * RaiseProcessImageChangedEvent, which passes them on to subscribers of ProcessImageChanged.
 */
using System;
using Fdt.Dtm.ProcessImage;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;

namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
	/// <summary>
	/// Implements the <see cref="Fdt.Dtm.ProcessImage.IProcessImage"/> interface.
	/// </summary>
	internal sealed class ProcessImageSignalAdapter : SignalAdapter, IProcessImage
	{
		#region Ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="ProcessImageSignalAdapter"/> class.
		/// </summary>
		/// <param name="parent">The parent.</param>
		public ProcessImageSignalAdapter(ISignalAdapter parent)
			: base(parent)
		{
		}

		#endregion

		#region IProcessImage Member

		public IAsyncResult BeginGetProcessImageInfo(String masterId, ProgressCallback progress, AsyncCallback callback, object asyncState)
		{
			var param = new FdtSignal.Dtm.IProcessImage.BeginGetProcessImageInfoParameters(masterId);

			return FdtSignal.Dtm.IProcessImage.BeginGetProcessImageInfo.StartExecution(
				param, Logger, IncomingSignalConnector, progress, callback, asyncState);
		}

		public void CancelGetProcessImageInfo(IAsyncResult asyncResult)
		{
			FdtSignal.Dtm.IProcessImage.CancelGetProcessImageInfo.Execute(asyncResult, Logger, IncomingSignalConnector);
		}

		public ProcessImageInfo EndGetProcessImageInfo(IAsyncResult asyncResult)
		{
			return FdtSignal.Dtm.IProcessImage.BeginGetProcessImageInfo.EndExecution(
				Logger, asyncResult);
		}

		public void SetIOSignalInfo(String id, String frameApplicationTag, bool isLocked)
		{
			// Packs the three values into one parameter object, and the signal returns nothing to
			// the caller.
			var param = new FdtSignal.Dtm.IProcessImage.SetIOSignalInfoParameters(id, frameApplicationTag, isLocked);

			FdtSignal.Dtm.IProcessImage.SetIOSignalInfo
				.Execute(param, Logger, IncomingSignalConnector);

		}

		public IAsyncResult BeginSetProcessImageInfo(String masterId, ProcessImageInfo processImageDescription, ProgressCallback progress, AsyncCallback callback, object asyncState)
		{
			// The master identifier and the description travel together in one parameter object.
			var param = new FdtSignal.Dtm.IProcessImage.BeginSetProcessImageInfoParameters(masterId, processImageDescription);
			return FdtSignal.Dtm.IProcessImage.BeginSetProcessImageInfo.StartExecution(
				param, Logger, IncomingSignalConnector, progress, callback, asyncState);

		}

		public void EndSetProcessImageInfo(IAsyncResult asyncResult)
		{
			FdtSignal.Dtm.IProcessImage.BeginSetProcessImageInfo.EndExecution(
				Logger, asyncResult);
		}

		#region Public Properties

		public FdtList<BusMasterInfo> BusMasterInfo
		{
			get
			{
				// Every get and every set runs its own signal, so the adapter does not cache the
				// values.
				return FdtSignal.Dtm.IProcessImage.BusMasterInfo.Get.Execute(
					Logger, IncomingSignalConnector);
			}
			set
			{
				FdtSignal.Dtm.IProcessImage.BusMasterInfo.Set.Execute(
					value, Logger, IncomingSignalConnector);
			}
		}

		#endregion

		#endregion

		#region Public Events

		public event ProcessImageChangedEventHandler ProcessImageChanged;
		internal void RaiseProcessImageChangedEvent(
			Guid dtmSystemTag, String masterId, FdtList<IdReference> changedProcessImageItems)
		{
			// Copying the delegate first means that a handler removed after the null check cannot
			// leave a null delegate to be invoked.
			var handler = ProcessImageChanged;
			if (handler != null)
			{
				handler(dtmSystemTag, masterId, changedProcessImageItems);
			}
		}
		#endregion
	}
}
