/*
 * Declares the process image signals: asynchronous get and set of process image information, a
 * cancel for the get, and a synchronous SetIOSignalInfo call. It also declares a BusMasterInfo
 * property group over a list of bus master entries and a ProcessImageChanged notification. Each
 * call field pairs an owner, parameter and result type with a signal name. Only the get and set of
 * process image info carry SignalFeatures.ProcessAsynchronously.
 */
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.ProcessImage;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
	internal static partial class FdtSignal
	{
		internal static partial class Dtm
		{
			internal partial class IProcessImage
			{
				public static readonly SignalType<IProcessImage, BeginGetProcessImageInfoParameters, ProcessImageInfo> BeginGetProcessImageInfo =
				new SignalType<IProcessImage, BeginGetProcessImageInfoParameters, ProcessImageInfo>("BeginGetProcessImageInfo", SignalFeatures.ProcessAsynchronously);
				/// <summary>
				/// This cancels the get only; no cancel signal is declared here for
				/// BeginSetProcessImageInfo.
				/// </summary>
				public static readonly SignalType<IProcessImage, CancelSignalParameters, VoidSignalResult> CancelGetProcessImageInfo =
				new SignalType<IProcessImage, CancelSignalParameters, VoidSignalResult>("CancelGetProcessImageInfo");
				public static readonly SignalType<IProcessImage, BeginSetProcessImageInfoParameters, VoidSignalResult> BeginSetProcessImageInfo =
				new SignalType<IProcessImage, BeginSetProcessImageInfoParameters, VoidSignalResult>("BeginSetProcessImageInfo", SignalFeatures.ProcessAsynchronously);
				public static readonly SignalType<IProcessImage, SetIOSignalInfoParameters, VoidSignalResult> SetIOSignalInfo =
				new SignalType<IProcessImage, SetIOSignalInfoParameters, VoidSignalResult>("SetIOSignalInfo");
				public static readonly PropertySignalGroup<IProcessImage, FdtList<BusMasterInfo>> BusMasterInfo =
				new PropertySignalGroup<IProcessImage, FdtList<BusMasterInfo>>("BusMasterInfo");
				public static readonly ActionSignalType<INetworkData> ProcessImageChanged =
				new ActionSignalType<INetworkData>("ProcessImageChanged");
			}
		}
	}
}
