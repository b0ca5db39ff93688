/*
 * Formats trace output for FDT calls that cross the common component boundary. Each call gets a
 * logger context under the FdtCalls root and a one-line message with its direction, scope
 * position, call name and short id. Whether anything is written depends on the FDT trace flag.
 */
using System;
using System.Globalization;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;

namespace Fdt.Dtm.CommonComponent.Infrastructure.Logging
{
    public sealed class FdtCallLogger : CallLogger
    {
        private const string FdtCallRootContext = "FdtCalls";

        internal FdtCallLogger(DtmLogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Only the two CallDirection members map, to In and Out; any other value cast to the enum
        /// throws.
        /// </summary>
        private string FormatDirection(CallDirection direction)
        {
            switch (direction)
            {
                case CallDirection.ToCommonComponent:
                    return "In";
                case CallDirection.FromCommonComponent:
                    return "Out";
            }

            throw new ArgumentOutOfRangeException("direction");
        }

        protected override string FormatCallLogContext(CallDirection direction, string contextSuffix)
        {
            // For example, ToCommonComponent with the suffix Connect gives FdtCalls.In.Connect.
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", FdtCallRootContext, FormatDirection(direction), contextSuffix);
        }

        protected override string FormatCallLogMessage(CallDirection direction, CallLogger.CallScopePosition callScopePosition, RuntimeIdentifier id, string name)
        {
            return string.Format(CultureInfo.InvariantCulture, "FDT [{0}] {1} {2}                    Id={3}",
               FormatDirection(direction), FormatCallScopePosition(callScopePosition), name, id.ToShortId());
        }

        protected override bool IsTraceEnabled
        {
            get { return Logger.IsFdtTraceEnabled; }
        }
    }
}
