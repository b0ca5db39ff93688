/*
 * Declares a single Dispose signal for role access with no result. The static constructor gives it
 * two expected exception types and a delegate that wraps other exceptions in an operation-failed
 * exception naming the signal.
 */
using System;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
	/// <summary>
	/// The signal catalogue for the IDtmRoleAccess interface.
	/// </summary>
	internal static partial class FdtSignal
	{
		#region --- Dtm namespace ---

		internal static partial class Dtm
		{
			internal class IDtmRoleAccess
			{
				#region --- Signals ---

				public static readonly SignalType<IDtmRoleAccess, DisposeParameters, VoidSignalResult> Dispose;

				static IDtmRoleAccess()
				{
					Dispose = new SignalType<IDtmRoleAccess, DisposeParameters, VoidSignalResult>("Dispose");

					Dispose.ExpectedExceptions = new System.Collections.Generic.List<System.Type>() {
						typeof(FdtInvalidStateException),
						typeof(FdtOperationFailedException)};
					Dispose.CreateDefaultException = (processingSignal, innerException) =>
					{
						var signal = Dispose.Cast(processingSignal);
						// The message names IDtmRoleAccess rather than the device model used by
						// the other signal catalogues.
						return ExceptionFactory.FdtOperationFailedException(innerException, "The IDtmRoleAccess has raised an exception during the {0} call.", signal.FullName);
					};
				}

				#endregion

				#region --- Signal Parameter types ---

				/// <summary>
				/// Carries the role access signal adapter besides the role container held by the
				/// base type. Unlike the other parameter types, its property has a public setter,
				/// so it can be replaced after construction.
				/// </summary>
				public class DisposeParameters : IDtm.DeviceRoleAccessParameters
				{
					public DtmRoleAccessSignalAdapter SignalAdapter { get; set; }
					internal DisposeParameters(IDeviceRoleContainer roleContainer, DtmRoleAccessSignalAdapter signalAdapter) : base(roleContainer)
					{
						SignalAdapter = signalAdapter;
					}
				}

				#endregion
			}
		}

		#endregion
	}
}
