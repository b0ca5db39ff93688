/*
 * Defines the two directions a traced call can take, which FdtCallLogger prints as In and Out.
 */
namespace Fdt.Dtm.CommonComponent.Infrastructure.Logging
{
    public enum CallDirection
    {
        ToCommonComponent,
        FromCommonComponent
    }
}
