/*
 * Declares the two states of an interaction controller: operative and released.
 */
namespace Fdt.Dtm.CommonComponent.Core.Managers
{
    internal enum InteractionControllerState
    {
        Operative,
        Released
    }
}
