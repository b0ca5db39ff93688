/*
 * Declares the asynchronous signal that fetches a device's port information. Its static
 * constructor sets the three exception types it expects and a factory that builds an
 * FdtOperationFailedException around an inner exception, naming the signal.
 */
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.Network;
using System.Collections.Generic;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
	internal static partial class FdtSignal
	{
		internal static partial class Dtm
		{
			internal class IPorts
			{
				public IPorts()
				{
				}

				/// <summary>
				/// VoidSignalParameters is given explicitly as the parameter type, so the call
				/// carries no input; PortInfo is the result.
				/// </summary>
				public static readonly SignalType<IPorts, VoidSignalParameters, PortInfo> BeginGetPortInfo = 
					new SignalType<IPorts, VoidSignalParameters, PortInfo>("BeginGetPortInfo", SignalFeatures.ProcessAsynchronously);

				static IPorts()
				{
					BeginGetPortInfo.ExpectedExceptions = new List<System.Type>
					{
					typeof(FdtInvalidReferenceException),
					typeof(FdtInvalidStateException),
					typeof(FdtOperationFailedException)
					};
					BeginGetPortInfo.CreateDefaultException = (processingSignal, innerException) =>
					{
						var signal = BeginGetPortInfo.Cast(processingSignal);
						return ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call.", signal.FullName);
					};
				}
			}
		}
	}
}
