/*
 * Contract for a log sink: read-only trace flags, a callback for when the flags are refreshed,
 * writing one message, and closing.
 */
using System;

namespace Fdt.Dtm.CommonComponent.Infrastructure.Logging
{
    public interface ILogMessageWriter
    {
        bool IsFdtTraceEnabled { get; }

        bool IsCustomCodeTraceEnabled { get; }

        bool IsCustomCodeLogsTraceEnabled { get; }

        bool IsFrameTraceLevelIgnored { get; }

        Action ConfigurationChanged { get; set; }

        void Write(LogMessage message);

        void Close();
    }
}
