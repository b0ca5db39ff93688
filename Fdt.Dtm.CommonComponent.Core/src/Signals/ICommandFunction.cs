/*
 * Defines two command-function signals and configures both in the static constructor: one starts a
 * function by id with its arguments, and the other cancels it. BeginExecute is marked for
 * asynchronous processing and yields a FunctionResult, while CancelExecute yields no result. Each
 * signal gets a list of exception types it expects and a delegate that wraps a given inner
 * exception in a failure exception naming the signal.
 */
using System.Collections.Generic;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.Functions;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
	/// <summary>
	/// The signal catalogue for the ICommandFunction interface.
	/// </summary>
	internal static partial class FdtSignal
	{
		#region --- Dtm namespace ---

		internal static partial class Dtm
		{
			internal class ICommandFunction
			{
				#region --- Signals ---

				public static SignalType<ICommandFunction, BeginExecuteParameters, FunctionResult> BeginExecute;
				public static SignalType<ICommandFunction, CancelWithRoleSignalParameters, VoidSignalResult> CancelExecute;

				/// <summary>
				/// The runtime runs this once, before first use of any static member, so both
				/// signals are built and configured before any caller reads them. The error
				/// settings come after creation because they are set on the created instances.
				/// </summary>
				static ICommandFunction()
				{
					BeginExecute = new SignalType<ICommandFunction, BeginExecuteParameters, FunctionResult>(
						"BeginExecute",
						SignalFeatures.ProcessAsynchronously);
					CancelExecute = new SignalType<ICommandFunction, CancelWithRoleSignalParameters, VoidSignalResult>("CancelExecute");


					BeginExecute.ExpectedExceptions = new List<System.Type>() {
						typeof(FdtInvalidReferenceException),
						typeof(FdtInvalidStateException),
						typeof(FdtOperationFailedException),
						typeof(FdtOperationCancelledException),
						typeof(FdtCommunicationErrorException),
						typeof(FdtConnectRefusedException),
						typeof(FdtInvalidUserPermissionsException),
						typeof(FdtConfigurationErrorException),
						typeof(FdtConnectionAbortedException),
						typeof(FdtDeviceTypeNotSupportedException),
						typeof(FdtNoWriteAccessException),
						typeof(FdtLockDatasetException),
						typeof(FdtCommitTransactionFailedException),
						typeof(FdtInvalidValueException),
						typeof(FdtInvalidDataObjectException)};
					// Casts the untyped signal back to the BeginExecute form to reach its
					// parameters; with FunctionId 7 the message ends in "Function Id: 7".
					BeginExecute.CreateDefaultException = (processingSignal, innerException) =>
					{
						var signal = BeginExecute.Cast(processingSignal);
						return ExceptionFactory.FdtOperationFailedException(innerException,
							"The device model has raised an exception during the {0} call. Function Id: {1}",
							signal.FullName, signal.Parameters.FunctionId);
					};

					CancelExecute.ExpectedExceptions = new List<System.Type>() {
						typeof(FdtInvalidReferenceException),
						typeof(FdtInvalidStateException),
						typeof(FdtCancelFailedException)};
					CancelExecute.CreateDefaultException = (processingSignal, innerException) =>
					{
						var signal = CancelExecute.Cast(processingSignal);
						return ExceptionFactory.FdtCancelFailedException(innerException, "The device model has raised an exception during the {0} call.", signal.FullName);
					};
				}

				#endregion

				#region --- Signal Parameter types ---

				public class BeginExecuteParameters : IDtm.DeviceRoleAccessParameters
				{
					/// <summary>
					/// Gets the value of the argument 'functionId'.
					/// </summary>
					public int FunctionId { get; private set; }

					/// <summary>
					/// Gets the value of the argument 'parameters'.
					/// </summary>
					public FdtList<FunctionArgument> Parameters { get; private set; }

					/// <summary>
					/// The role container goes to the base parameter type, while the function id
					/// and argument list are stored as given, with no checks.
					/// </summary>
					internal BeginExecuteParameters(Managers.LifetimeManagement.IDeviceRoleContainer deviceRoleContainer,
						int functionId, FdtList<FunctionArgument> parameters) : base(deviceRoleContainer)
					{
						FunctionId = functionId;
						Parameters = parameters;
					}

				}

				#endregion
			}
		}

		#endregion
	}
}
