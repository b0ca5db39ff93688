/*
 * Configures error handling for the device data read, write and data-info signals, and defines the
 * parameter objects passed with read and write requests. The static constructor gives each Begin
 * and Cancel signal two things: a list of exception types it expects, and a factory that builds a
 * default exception from the processing signal and an inner exception. Begin signals default to
 * FdtOperationFailedException and Cancel signals to FdtCancelFailedException, and each default
 * type also appears in that signal's own expected list. The parameter classes hand a device role
 * container to their base class and hold the request list for one operation.
 */
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.DataAccess;
using System.Collections.Generic;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
	internal static partial class FdtSignal
	{
		internal static partial class Dtm
		{
			internal partial class IDeviceData
			{
				public IDeviceData()
				{
				}

				/// <summary>
				/// C# runs this once, before the type is first used and after the static field
				/// initializers, so the signal objects already exist when their lists and factories
				/// are assigned here.
				/// </summary>
				static IDeviceData()
				{
					BeginGetDataInfo.ExpectedExceptions = new List<System.Type>
					{
						typeof(FdtInvalidReferenceException),
						typeof(FdtInvalidStateException),
						typeof(FdtOperationFailedException),
						typeof(FdtOperationCancelledException),
						typeof(FdtCommunicationErrorException),
						typeof(FdtConnectRefusedException),
						typeof(FdtConnectionAbortedException),
						typeof(FdtDeviceTypeNotSupportedException)
					};
					// The lambda casts the generic processing signal to this signal's typed form
					// and puts its FullName into the {0} placeholder. The message then names the
					// call that failed, and the exception passed in stays attached as the inner
					// exception.
					BeginGetDataInfo.CreateDefaultException = (processingSignal, innerException) =>
					{
						var signal = BeginGetDataInfo.Cast(processingSignal);
						return ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call.", signal.FullName);
					};
					// Cancel signals expect a shorter set than their Begin counterparts:
					// reference, state and cancel failures only.
					CancelGetDataInfo.ExpectedExceptions = new List<System.Type>
					{
						typeof(FdtInvalidReferenceException),
						typeof(FdtInvalidStateException),
						typeof(FdtCancelFailedException)
					};
					CancelGetDataInfo.CreateDefaultException = (processingSignal, innerException) =>
					{
						var signal = CancelGetDataInfo.Cast(processingSignal);
						return ExceptionFactory.FdtCancelFailedException(innerException, "The device model has raised an exception during the {0} call.", signal.FullName);
					};
					BeginRead.ExpectedExceptions = new List<System.Type>
					{
						typeof(FdtInvalidReferenceException),
						typeof(FdtInvalidStateException),
						typeof(FdtOperationFailedException),
						typeof(FdtOperationCancelledException),
						typeof(FdtConnectRefusedException),
						typeof(FdtDeviceTypeNotSupportedException),
						typeof(FdtInvalidDataObjectException),
						typeof(FdtNoReadAccessException)
					};
					BeginRead.CreateDefaultException = (processingSignal, innerException) =>
					{
						var signal = BeginRead.Cast(processingSignal);
						return ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call.", signal.FullName);
					};
					CancelRead.ExpectedExceptions = new List<System.Type>
					{
						typeof(FdtInvalidReferenceException),
						typeof(FdtInvalidStateException),
						typeof(FdtCancelFailedException)
					};
					CancelRead.CreateDefaultException = (processingSignal, innerException) =>
					{
						var signal = CancelRead.Cast(processingSignal);
						return ExceptionFactory.FdtCancelFailedException(innerException, "The device model has raised an exception during the {0} call.", signal.FullName);
					};
					// Writing expects the widest set in this class, adding permission, value,
					// dataset-lock, transaction-commit and write-access failures to those listed
					// for reading.
					BeginWrite.ExpectedExceptions = new List<System.Type>
					{
						typeof(FdtInvalidReferenceException),
						typeof(FdtInvalidStateException),
						typeof(FdtOperationFailedException),
						typeof(FdtOperationCancelledException),
						typeof(FdtConnectRefusedException),
						typeof(FdtDeviceTypeNotSupportedException),
						typeof(FdtInvalidUserPermissionsException),
						typeof(FdtInvalidValueException),
						typeof(FdtInvalidDataObjectException),
						typeof(FdtLockDatasetException),
						typeof(FdtCommitTransactionFailedException),
						typeof(FdtNoWriteAccessException)
					};
					BeginWrite.CreateDefaultException = (processingSignal, innerException) =>
					{
						var signal = BeginWrite.Cast(processingSignal);
						return ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call.", signal.FullName);
					};
					CancelWrite.ExpectedExceptions = new List<System.Type>
					{
						typeof(FdtInvalidReferenceException),
						typeof(FdtInvalidStateException),
						typeof(FdtCancelFailedException)
					};
					CancelWrite.CreateDefaultException = (processingSignal, innerException) =>
					{
						var signal = CancelWrite.Cast(processingSignal);
						return ExceptionFactory.FdtCancelFailedException(innerException, "The device model has raised an exception during the {0} call.", signal.FullName);
					};
				}

				/// <summary>
				/// Only code inside this assembly can build this, through the internal constructor.
				/// ReadRequests is set only there and is taken without a null check.
				/// </summary>
				public class BeginReadParameters : IDtm.DeviceRoleAccessParameters
				{
					public FdtList<ReadRequest> ReadRequests { get; private set; }

					internal BeginReadParameters(Managers.LifetimeManagement.IDeviceRoleContainer roleContainer, FdtList<ReadRequest> readRequests)
						: base(roleContainer)
					{
						ReadRequests = readRequests;
					}
				}


				/// <summary>
				/// Mirrors BeginReadParameters for writes, holding the write requests beside the
				/// role container passed to the base class.
				/// </summary>
				public class BeginWriteParameters : IDtm.DeviceRoleAccessParameters
				{
					public FdtList<WriteRequest> WriteRequests { get; private set; }

					internal BeginWriteParameters(Managers.LifetimeManagement.IDeviceRoleContainer roleContainer, FdtList<WriteRequest> writeRequests)
						: base(roleContainer)
					{
						WriteRequests = writeRequests;
					}
				}
			}
		}
	}
}
