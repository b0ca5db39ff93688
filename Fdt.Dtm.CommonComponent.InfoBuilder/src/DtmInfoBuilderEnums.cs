/*
 * Declares the builder's states (Created, Initialized, Disposed) and the signals Initialize,
 * AccessInformation and Dispose.
 */
namespace Fdt.Dtm.CommonComponent.InfoBuilder
{
	#region DtmInfoBuilderState

	enum DtmInfoBuilderState
	{
		Created,
		Initialized,
		Disposed
	}

	#endregion //DtmInfoBuilderState

	#region DtmInfoBuilderSignal

	enum DtmInfoBuilderSignal
	{
		Initialize,
		AccessInformation,
		Dispose
	}

	#endregion //DtmInfoBuilderSignal
}
