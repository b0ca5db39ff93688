/*
 * Declares the online operation signals: reading data from a device, writing data to it and
 * reading its status, plus cancel signals for the read and the write. It also declares a read-only
 * transfer property group and a status-change notification. The three Begin signals are flagged to
 * process asynchronously and take no parameter type, only an owner and a result type, while the
 * cancel signals take CancelSignalParameters. The static constructor attaches to each signal its
 * expected exception types and a factory that builds an exception around an inner one. That
 * factory uses FdtOperationFailedException for the Begin signals and FdtCancelFailedException for
 * the cancel signals, each message naming the signal's full name.
 */
namespace Fdt.Dtm.CommonComponent.Core.Signals
{
	using System.Collections.Generic;
	using Fdt.Dtm.CommonComponent.Infrastructure.Logging;

	internal static partial class FdtSignal
	{
		internal static partial class Dtm
		{
			internal class IOnlineOperation
			{
				public IOnlineOperation()
				{
				}

				/// <summary>
				/// This SignalType form takes only the owner and result types, with no parameter
				/// type.
				/// </summary>
				public static readonly SignalType<IOnlineOperation, VoidSignalResult> BeginReadDataFromDevice =
					new SignalType<IOnlineOperation, VoidSignalResult>("BeginReadDataFromDevice", SignalFeatures.ProcessAsynchronously);

				public static readonly SignalType<IOnlineOperation, CancelSignalParameters, VoidSignalResult> CancelReadDataFromDevice =
					new SignalType<IOnlineOperation, CancelSignalParameters, VoidSignalResult>("CancelReadDataFromDevice");

				public static readonly SignalType<IOnlineOperation, VoidSignalResult> BeginWriteDataToDevice =
					new SignalType<IOnlineOperation, VoidSignalResult>("BeginWriteDataToDevice", SignalFeatures.ProcessAsynchronously);

				public static readonly SignalType<IOnlineOperation, CancelSignalParameters, VoidSignalResult> CancelWriteDataToDevice =
					new SignalType<IOnlineOperation, CancelSignalParameters, VoidSignalResult>("CancelWriteDataToDevice");

				/// <summary>
				/// Returns a DeviceStatus and, unlike reading and writing data, has no cancel
				/// signal declared here.
				/// </summary>
				public static readonly SignalType<IOnlineOperation, DeviceStatus> BeginReadDeviceStatus =
					new SignalType<IOnlineOperation, DeviceStatus>("BeginReadDeviceStatus", SignalFeatures.ProcessAsynchronously);

				public static readonly ReadonlyPropertySignalGroup<IOnlineOperation, SupportedTransfer> SupportedTransfers =
					new ReadonlyPropertySignalGroup<IOnlineOperation, SupportedTransfer>("SupportedTransfers");


				public static readonly ActionSignalType<IOnlineOperation> DeviceStatusChanged =
					new ActionSignalType<IOnlineOperation>("DeviceStatusChanged");

				/// <summary>
				/// Runs after the field initializers above, so every signal it configures already
				/// exists.
				/// </summary>
				static IOnlineOperation()
				{
					BeginReadDataFromDevice.ExpectedExceptions = new List<System.Type>
					{
						typeof(FdtInvalidReferenceException),
						typeof(FdtInvalidStateException),
						typeof(FdtOperationFailedException),
						typeof(FdtOperationCancelledException),
						typeof(FdtDeviceTypeNotSupportedException),
						typeof(FdtCommunicationErrorException),
						typeof(FdtConnectRefusedException),
						typeof(FdtInvalidUserPermissionsException),
						typeof(FdtLockDatasetException),
						typeof(FdtCommitTransactionFailedException),
						typeof(FdtConnectionAbortedException)
					};
					BeginReadDataFromDevice.CreateDefaultException = (processingSignal, innerException) =>
					{
						var signal = BeginReadDataFromDevice.Cast(processingSignal);
						return ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call.", signal.FullName);
					};
					CancelReadDataFromDevice.ExpectedExceptions = new List<System.Type>
					{
						typeof(FdtInvalidReferenceException),
						typeof(FdtInvalidStateException),
						typeof(FdtCancelFailedException)
					};
					CancelReadDataFromDevice.CreateDefaultException = (processingSignal, innerException) =>
					{
						var signal = CancelReadDataFromDevice.Cast(processingSignal);
						return ExceptionFactory.FdtCancelFailedException(innerException, "The device model has raised an exception during the {0} call.", signal.FullName);
					};
					// Writing adds configuration-error and write-access failures to the types
					// expected when reading.
					BeginWriteDataToDevice.ExpectedExceptions = new List<System.Type>
					{
						typeof(FdtInvalidReferenceException),
						typeof(FdtInvalidStateException),
						typeof(FdtOperationFailedException),
						typeof(FdtOperationCancelledException),
						typeof(FdtDeviceTypeNotSupportedException),
						typeof(FdtCommunicationErrorException),
						typeof(FdtConnectRefusedException),
						typeof(FdtInvalidUserPermissionsException),
						typeof(FdtLockDatasetException),
						typeof(FdtCommitTransactionFailedException),
						typeof(FdtConfigurationErrorException),
						typeof(FdtNoWriteAccessException),
						typeof(FdtConnectionAbortedException)
					};
					BeginWriteDataToDevice.CreateDefaultException = (processingSignal, innerException) =>
					{
						var signal = BeginWriteDataToDevice.Cast(processingSignal);
						return ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call.", signal.FullName);
					};
					CancelWriteDataToDevice.ExpectedExceptions = new List<System.Type>
					{
						typeof(FdtInvalidReferenceException),
						typeof(FdtInvalidStateException),
						typeof(FdtCancelFailedException)
					};
					CancelWriteDataToDevice.CreateDefaultException = (processingSignal, innerException) =>
					{
						var signal = CancelWriteDataToDevice.Cast(processingSignal);
						return ExceptionFactory.FdtCancelFailedException(innerException, "The device model has raised an exception during the {0} call.", signal.FullName);
					};
					// Status reading lists no dataset-lock or transaction-commit failures, unlike
					// the data transfer signals.
					BeginReadDeviceStatus.ExpectedExceptions = new List<System.Type>
					{
						typeof(FdtInvalidReferenceException),
						typeof(FdtInvalidStateException),
						typeof(FdtOperationFailedException),
						typeof(FdtOperationCancelledException),
						typeof(FdtDeviceTypeNotSupportedException),
						typeof(FdtCommunicationErrorException),
						typeof(FdtConnectRefusedException),
						typeof(FdtInvalidUserPermissionsException),
						typeof(FdtConnectionAbortedException),
						typeof(FdtInvalidReferenceException)
					};
					// Same wrapping as the other Begin signals: the processing signal is cast back
					// to this signal so its FullName fills the {0} placeholder.
					BeginReadDeviceStatus.CreateDefaultException = (processingSignal, innerException) =>
					{
						var signal = BeginReadDeviceStatus.Cast(processingSignal);
						return ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call.", signal.FullName);
					};
				}
			}
		}
	}
}
