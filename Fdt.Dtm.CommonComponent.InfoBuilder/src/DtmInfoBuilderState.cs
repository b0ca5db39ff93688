/*
 * The three lifecycle states of the info builder's state machine.
 */
namespace Fdt.Dtm.CommonComponent.InfoBuilder
{
    internal enum DtmInfoBuilderState
    {
        Created,
        Initialized,
        Disposed
    }
}
