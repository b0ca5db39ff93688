/*
 * Signals the info builder's public calls send to its state machine.
 */
namespace Fdt.Dtm.CommonComponent.InfoBuilder
{
    internal enum DtmInfoBuilderSignal
    {
        Initialize,
        AccessInformation,
        Dispose
    }
}
