/*
 * Lists the lifecycle states of a GUI function, from creation through control loading to closing.
 */
namespace Fdt.Dtm.CommonComponent.UserInterface.Container
{
    internal enum GuiFunctionState
    {
        Created = 0,
        Initializing = 1,
        Initialized = 2,
        ControlCreated = 3,
        ControlLoaded = 4,
        Closing = 5,
        Closed = 6,
    }
}
