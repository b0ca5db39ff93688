/*
 * Formats CallLogger entries for calls between custom code and the common component. Contexts take
 * the form "CustomCodeCalls.<Out|In>.<suffix>", where Out means ToCommonComponent and In means
 * FromCommonComponent. Whether trace logging is used follows Logger.IsCustomCodeTraceEnabled.
 */
using System;
using System.Globalization;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;

namespace Fdt.Dtm.CommonComponent.Infrastructure.Logging
{
  public sealed class CustomCodeCallLogger : CallLogger
  {
    private const string CustomCodeCallRootContext = "CustomCodeCalls";

    internal CustomCodeCallLogger(DtmLogger logger)
      : base(logger)
    {
    }

    /// <summary>
    /// Any other direction value throws here, so both format methods throw for it too.
    /// </summary>
    private string FormatDirection(CallDirection direction)
    {
      switch (direction)
      {
        case CallDirection.ToCommonComponent:
          return "Out";

        case CallDirection.FromCommonComponent:
          return "In";

        default:
          throw new ArgumentOutOfRangeException("direction");
      }
    }

    /// <summary>
    /// Example: ToCommonComponent with the suffix "Synchronous.Entry" gives
    /// "CustomCodeCalls.Out.Synchronous.Entry".
    /// </summary>
    protected override string FormatCallLogContext(CallDirection direction, string contextSuffix)
    {
      return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", CustomCodeCallRootContext, FormatDirection(direction), contextSuffix);
    }

    protected override string FormatCallLogMessage(CallDirection direction, CallScopePosition callScopePosition, RuntimeIdentifier id, string name)
    {
      // Example result: "CustomCode [In] --> Name", then the fixed run of spaces, then "Id=" and
      // the identifier's short form.
      return string.Format(CultureInfo.InvariantCulture, "CustomCode [{0}] {1} {2}                    Id={3}", FormatDirection(direction), FormatCallScopePosition(callScopePosition), name, id.ToShortId());
    }

    protected override bool IsTraceEnabled
    {
      get { return Logger.IsCustomCodeTraceEnabled; }
    }
  }
}
