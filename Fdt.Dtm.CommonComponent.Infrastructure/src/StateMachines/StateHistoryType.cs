/*
 * Defines a history setting with None, Shallow and Deep fixed at 0, 1 and 2.
 */
namespace Fdt.Dtm.CommonComponent.Infrastructure.StateMachines
{
    public enum StateHistoryType
    {
        None = 0,
        Shallow = 1,
        Deep = 2
    }
}
