/*
 * Lifecycle states of a static function, from Idle to Released.
 */
namespace Fdt.Dtm.CommonComponent.Core.StaticFunctions
{
    internal enum StaticFunctionState
    {
        Idle,
        Running,
        Releasing,
        Released,
    }
}
