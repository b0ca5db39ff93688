/*
 * Bundles a signal with the callbacks to run when its execution starts and when it finishes. The
 * constructor rejects a null for any of the three arguments, so holders can invoke both actions
 * without checking.
 */
using System;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
	internal sealed class SignalExecutionContainer
	{
		public ISignal Signal { get; private set; }

		public Action<ISignal> FinishSignalExecution { get; private set; }

		public Action<ISignal> StartSignalExecution { get; private set; }

		public SignalExecutionContainer(ISignal signal, Action<ISignal> startSignalAction, Action<ISignal> finishSignalAction)
		{
			if (signal == null)
			{
				throw new ArgumentNullException("signal");
			}
			if (startSignalAction == null)
			{
				throw new ArgumentNullException("startSignalAction");
			}
			if (finishSignalAction == null)
			{
				throw new ArgumentNullException("finishSignalAction");
			}
			this.Signal = signal;
			this.FinishSignalExecution = finishSignalAction;
			this.StartSignalExecution = startSignalAction;
		}
	}
}
