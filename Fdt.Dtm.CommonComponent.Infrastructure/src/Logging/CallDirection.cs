/*
 * Defines the two directions a traced call can take, which FdtCallLogger prints as In and Out,
 * each also under the other names its callers use.
 */
namespace Fdt.Dtm.CommonComponent.Infrastructure.Logging
{
    public enum CallDirection
    {
        ToCommonComponent,
        FromCommonComponent,
        Enter = ToCommonComponent,
        In = ToCommonComponent,
        IN = ToCommonComponent,
        FromCaller = ToCommonComponent,
        Incoming = ToCommonComponent,
        Exit = FromCommonComponent,
        Outgoing = FromCommonComponent
    }
}
