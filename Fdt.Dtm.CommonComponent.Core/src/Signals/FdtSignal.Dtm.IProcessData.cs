/*
 * Declares the process data signals: an asynchronous request for a protocol's process data, a
 * synchronous call that sets information on one IO signal, and a change notification. The static
 * constructor gives both call signals their expected exception types and a factory that wraps an
 * inner exception in FdtOperationFailedException carrying the signal's full name. Both parameter
 * classes hand the device role container to their base class and hold a protocol id. The set call
 * also carries the signal id, a frame application tag and a lock flag.
 */
namespace Fdt.Dtm.CommonComponent.Core.Signals
{
	using System;
	using System.Collections.Generic;
	using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
	using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
	using Fdt.Dtm.IO;

	internal static partial class FdtSignal
	{
		internal static partial class Dtm
		{
			internal class IProcessData
			{
				public IProcessData()
				{
				}

				public static readonly SignalType<IProcessData, BeginGetProcessDataParameters, ProcessDataInfo> BeginGetProcessData =
					new SignalType<IProcessData, BeginGetProcessDataParameters, ProcessDataInfo>("BeginGetProcessData", SignalFeatures.ProcessAsynchronously);

				public static readonly SignalType<IProcessData, SetIOSignalInfoParameters, VoidSignalResult> SetIOSignalInfo =
					new SignalType<IProcessData, SetIOSignalInfoParameters, VoidSignalResult>("SetIOSignalInfo");


				public static readonly ActionSignalType<IProcessData> ProcessDataChanged =
					new ActionSignalType<IProcessData>("ProcessDataChanged");

				/// <summary>
				/// Field initializers run before this body, so both signal fields exist when they
				/// are configured.
				/// </summary>
				static IProcessData()
				{
					BeginGetProcessData.ExpectedExceptions = new List<System.Type>
					{
						typeof(FdtInvalidReferenceException),
						typeof(FdtInvalidStateException),
						typeof(FdtOperationFailedException),
						typeof(FdtInvalidValueException)
					};
					BeginGetProcessData.CreateDefaultException = (processingSignal, innerException) =>
					{
						var signal = BeginGetProcessData.Cast(processingSignal);
						return ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call.", signal.FullName);
					};
					// Setting IO signal info can meet permission, data-object, value, dataset-lock
					// and commit failures, so these are listed beside the state and operation
					// failures.
					SetIOSignalInfo.ExpectedExceptions = new List<System.Type>
					{
						typeof(FdtInvalidStateException),
						typeof(FdtOperationFailedException),
						typeof(FdtInvalidUserPermissionsException),
						typeof(FdtInvalidDataObjectException),
						typeof(FdtInvalidValueException),
						typeof(FdtLockDatasetException),
						typeof(FdtCommitTransactionFailedException)
					};
					// The synchronous set gets the same default, FdtOperationFailedException, as
					// the asynchronous get.
					SetIOSignalInfo.CreateDefaultException = (processingSignal, innerException) =>
					{
						var signal = SetIOSignalInfo.Cast(processingSignal);
						return ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call.", signal.FullName);
					};
				}
				public class BeginGetProcessDataParameters : IDtm.DeviceRoleAccessParameters
				{
					public Guid ProtocolId { get; private set; }

					internal BeginGetProcessDataParameters(IDeviceRoleContainer roleContainer, Guid protocolId)
						: base(roleContainer)
					{
						ProtocolId = protocolId;
					}
				}

				/// <summary>
				/// All four values are fixed in the internal constructor and stored without checks;
				/// nothing here rejects a null Id or FrameApplicationTag.
				/// </summary>
				public class SetIOSignalInfoParameters : IDtm.DeviceRoleAccessParameters
				{
					public Guid ProtocolId { get; private set; }

					public string Id { get; private set; }

					public string FrameApplicationTag { get; private set; }

					public bool IsLocked { get; private set; }

					internal SetIOSignalInfoParameters(IDeviceRoleContainer roleContainer, Guid protocolId, string id, string frameApplicationTag, bool isLocked)
						: base(roleContainer)
					{
						ProtocolId = protocolId;
						Id = id;
						FrameApplicationTag = frameApplicationTag;
						IsLocked = isLocked;
					}

				}
			}
		}
	}
}
