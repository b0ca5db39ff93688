/*
 * Declares four comparison signals in two pairs, one for comparing device data and one for
 * comparing instance data against a given dataset. Each pair has a Begin signal, processed
 * asynchronously with a ComparisonResult, and a Cancel signal with no result. The static
 * constructor creates all four, then gives each the exception types it expects and a delegate that
 * builds a default exception from an inner one. Begin signals wrap in an operation-failed
 * exception and Cancel signals in a cancel-failed exception, with the signal's full name in the
 * message.
 */
using System.Collections.Generic;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.Comparison;
using Fdt.Frame.Storage;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
	/// <summary>
	/// The signal catalogue for the IComparison interface.
	/// </summary>
	internal static partial class FdtSignal
	{
		#region --- Dtm namespace ---

		internal static partial class Dtm
		{
			internal class IComparison
			{
				#region --- Signals ---

				/// <summary>
				/// Device data comparison needs no argument beyond the role container, so it uses
				/// the base role access parameters rather than its own type.
				/// </summary>
				public static readonly SignalType<IComparison, IDtm.DeviceRoleAccessParameters, ComparisonResult> BeginDeviceDataCompare;
				public static readonly SignalType<IComparison, CancelWithRoleSignalParameters, VoidSignalResult> CancelDeviceDataCompare;
				public static readonly SignalType<IComparison, BeginInstanceDataCompareParameters, ComparisonResult> BeginInstanceDataCompare;
				public static readonly SignalType<IComparison, CancelWithRoleSignalParameters, VoidSignalResult> CancelInstanceDataCompare;

				/// <summary>
				/// The fields are readonly, so they can be assigned only here or in initializers;
				/// creation comes first because the settings that follow are made on those
				/// instances.
				/// </summary>
				static IComparison()
				{
					BeginDeviceDataCompare = new SignalType<IComparison, IDtm.DeviceRoleAccessParameters, ComparisonResult>(
						"BeginDeviceDataCompare", SignalFeatures.ProcessAsynchronously);
					CancelDeviceDataCompare = new SignalType<IComparison, CancelWithRoleSignalParameters, VoidSignalResult>("CancelDeviceDataCompare");

					BeginInstanceDataCompare = new SignalType<IComparison, BeginInstanceDataCompareParameters, ComparisonResult>(
						"BeginInstanceDataCompare", SignalFeatures.ProcessAsynchronously);
					CancelInstanceDataCompare = new SignalType<IComparison, CancelWithRoleSignalParameters, VoidSignalResult>("CancelInstanceDataCompare");


					// This list covers communication and connection failures, while the instance
					// compare list has none of these and adds an invalid dataset exception
					// instead.
					BeginDeviceDataCompare.ExpectedExceptions = new List<System.Type>() {
						typeof(FdtInvalidReferenceException),
						typeof(FdtInvalidStateException),
						typeof(FdtOperationFailedException),
						typeof(FdtOperationCancelledException),
						typeof(FdtCommunicationErrorException),
						typeof(FdtConnectRefusedException),
						typeof(FdtConnectionAbortedException),
						typeof(FdtDeviceTypeNotSupportedException)};
					// The Cast call recovers the typed signal so that its full name can go into
					// the message.
					BeginDeviceDataCompare.CreateDefaultException = (processingSignal, innerException) =>
					{
						var signal = BeginDeviceDataCompare.Cast(processingSignal);
						return ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call.", signal.FullName);
					};

					// Both cancel signals expect the same three exception types.
					CancelDeviceDataCompare.ExpectedExceptions = new List<System.Type>() {
						typeof(FdtInvalidReferenceException),
						typeof(FdtInvalidStateException),
						typeof(FdtCancelFailedException)};
					CancelDeviceDataCompare.CreateDefaultException = (processingSignal, innerException) =>
					{
						var signal = CancelDeviceDataCompare.Cast(processingSignal);
						return ExceptionFactory.FdtCancelFailedException(innerException, "The device model has raised an exception during the {0} call.", signal.FullName);
					};

					BeginInstanceDataCompare.ExpectedExceptions = new List<System.Type>() {
						typeof(FdtInvalidReferenceException),
						typeof(FdtInvalidStateException),
						typeof(FdtOperationFailedException),
						typeof(FdtOperationCancelledException),
						typeof(FdtInvalidDatasetException)};
					// The message is the same as for the device compare, so only the signal's full
					// name tells the two failures apart.
					BeginInstanceDataCompare.CreateDefaultException = (processingSignal, innerException) =>
					{
						var signal = BeginInstanceDataCompare.Cast(processingSignal);
						return ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call.", signal.FullName);
					};

					CancelInstanceDataCompare.ExpectedExceptions = new List<System.Type>() {
						typeof(FdtInvalidReferenceException),
						typeof(FdtInvalidStateException),
						typeof(FdtCancelFailedException)};
					CancelInstanceDataCompare.CreateDefaultException = (processingSignal, innerException) =>
					{
						var signal = CancelInstanceDataCompare.Cast(processingSignal);
						return ExceptionFactory.FdtCancelFailedException(innerException, "The device model has raised an exception during the {0} call.", signal.FullName);
					};
				}

				#endregion

				#region --- Signal Parameter types ---

				/// <summary>
				/// Adds the dataset to be compared to the role container held by the base type.
				/// </summary>
				public class BeginInstanceDataCompareParameters : IDtm.DeviceRoleAccessParameters
				{
					/// <summary>
					/// Gets the value of the parameter 'datasetToCompare'.
					/// </summary>
					public IDataset DatasetToCompare { get; private set; }

					/// <summary>
					/// The dataset is stored as passed; no null check happens here.
					/// </summary>
					internal BeginInstanceDataCompareParameters(Managers.LifetimeManagement.IDeviceRoleContainer roleContainer, IDataset datasetToCompare) : base(roleContainer)
					{
						DatasetToCompare = datasetToCompare;
					}
				}

				#endregion
			}
		}

		#endregion
	}
}
