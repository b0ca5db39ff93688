/*
 * Forwards the device-level custom configuration calls as FDT signals through the inherited
 * incoming signal connector, logging via the inherited Logger. Each Begin method starts a signal
 * and returns its IAsyncResult. The matching End method passes that same result to EndExecution on
 * the signal object that started it, which gives back the typed result. The adapter keeps no state
 * of its own.
 */
using System;
using Fdt.Dtm.AccessControl;
using Fdt.Dtm.DataAccess;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;

namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
	/// <summary>
	/// Implements the <see cref="Fdt.Dtm.AccessControl.IDeviceCustomConfiguration"/> interface.
	/// </summary>
	internal sealed class DeviceCustomConfigurationSignalAdapter : SignalAdapter, IDeviceCustomConfiguration
	{
		#region Ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="DeviceCustomConfigurationSignalAdapter"/> class.
		/// </summary>
		/// <param name="parent">The parent.</param>
		public DeviceCustomConfigurationSignalAdapter(ISignalAdapter parent)
			: base(parent)
		{
		}

		#endregion

		#region IDeviceCustomConfiguration Member

		public IAsyncResult BeginGetAllDataInfo(AsyncCallback callback, object asyncState)
		{
			// No parameter object is sent, and null fills the place where other calls pass a
			// progress callback.
			return FdtSignal.Dtm.AccessControl.IDeviceCustomConfiguration.BeginGetAllDataInfo.StartExecution(
				Logger, IncomingSignalConnector, null, callback, asyncState);
		}

		public DataInfo EndGetAllDataInfo(IAsyncResult asyncResult)
		{
			return FdtSignal.Dtm.AccessControl.IDeviceCustomConfiguration.BeginGetAllDataInfo.EndExecution(
				Logger, asyncResult);
		}

		#endregion

		#region ICustomConfiguration Member

		public IAsyncResult BeginEnableParameters(FdtList<IdReference> accessibleDataItemIds, AsyncCallback callback, object asyncState)
		{
			var param = new FdtSignal.Dtm.AccessControl.ICustomConfiguration.BeginEnableParametersParameters(accessibleDataItemIds);

			// The cast gives the null a type, so the call binds to the form that takes a
			// ProgressCallback.
			return FdtSignal.Dtm.AccessControl.IDeviceCustomConfiguration.BeginEnableParameters.StartExecution(
				param, Logger, IncomingSignalConnector, (ProgressCallback)null, callback, asyncState);
		}

		public void EndEnableParameters(IAsyncResult asyncResult)
		{
			FdtSignal.Dtm.AccessControl.IDeviceCustomConfiguration.BeginEnableParameters.EndExecution(
				Logger, asyncResult);
		}

		#endregion
	}
}
