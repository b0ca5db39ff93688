/*
 * Carries the signal a cancellation refers to; it stays null with the public constructor and can
 * be given at construction or later through SetCancellingSignal.
 */
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
	internal class CancelSignalParameters
	{
		public ISignal CancellingSignal { get; private set; }

		public CancelSignalParameters()
		{
			this.CancellingSignal = null;
		}

		internal CancelSignalParameters(ISignal signal)
		{
			this.CancellingSignal = signal;
		}

		internal void SetCancellingSignal(ISignal signal)
		{
			this.CancellingSignal = signal;
		}
	}
}
