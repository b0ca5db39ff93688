/*
 * Contracts for a dispatched signal. The non-generic side exposes identity, type, progress, proxy,
 * role container and result state. The generic side adds typed parameters and a typed result.
 */
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
	internal interface ISignal
	{
		RuntimeIdentifier Identifier { get; }

		ISignalType Type { get; }

		string FullName { get; }

		OperationProgress Progress { get; set; }

		Fdt.Frame.IDtmProxy DtmProxy { get; set; }

		Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement.IDeviceRoleContainer DeviceRoleContainer { get; set; }

		/// <summary>
		/// Records a failure as the signal's outcome instead of a typed result.
		/// </summary>
		void SetExecutionResult(System.Exception unhandledException);

		void SetDefaultExecutionResult();

		bool HasExecutionResult();

		bool HasException();

		System.Exception GetException();
	}

	internal interface ISignal<TSignalParameters, TSignalExecutionResult>
	{
		TSignalExecutionResult GetExecutionResult();

		void SetExecutionResult(TSignalExecutionResult result);

		TSignalParameters Parameters { get; }
	}
}
