/*
 * A log4net appender that carries trace switches instead of writing output: Close and DoAppend do
 * nothing with events. The log configuration declares the appender and sets its flags, and the
 * static helpers look it up in a repository and read one flag each. When a repository has no such
 * appender, the helpers return the defaults: FDT trace on, the other flags off.
 */
using System;
using System.Linq;
using log4net.Appender;
using log4net.Core;
using log4net.Repository;

namespace Fdt.Dtm.CommonComponent.Infrastructure.Logging
{
    public class FrameApplicationAppender : IAppender
    {
        private const string AppenderName = "FrameApplicationAppender";

        /// <summary>
        /// These values apply when the configuration declares the appender but leaves a flag unset;
        /// IgnoreFrameTraceLevel stays false.
        /// </summary>
        public FrameApplicationAppender()
        {
            Name = AppenderName;
            EnableFdtTrace = true;
            EnableCustomCodeTrace = false;
            EnableCustomCodeLogsTrace = false;
        }

        public void Close()
        {
        }

        public void DoAppend(LoggingEvent loggingEvent)
        {
        }

        public string Name { get; set; }

        public bool EnableFdtTrace { get; set; }

        public bool EnableCustomCodeTrace { get; set; }

        public bool EnableCustomCodeLogsTrace { get; set; }

        public bool IgnoreFrameTraceLevel { get; set; }

        /// <summary>
        /// Throws ArgumentNullException for a null repository, and returns true when no appender of
        /// this type is configured.
        /// </summary>
        internal static bool IsFdtTraceEnabled(ILoggerRepository loggerRepository)
        {
            var result = true;

            if (loggerRepository == null)
                throw new ArgumentNullException("loggerRepository");

            var dtmccAppender = GetAppender(loggerRepository);

            if (dtmccAppender != null)
                result = dtmccAppender.EnableFdtTrace;

            return result;
        }

        /// <summary>
        /// Uses the same lookup as IsFdtTraceEnabled, but returns false when no appender is found.
        /// </summary>
        internal static bool IsCustomCodeTraceEnabled(ILoggerRepository loggerRepository)
        {
            var result = false;

            if (loggerRepository == null)
                throw new ArgumentNullException("loggerRepository");

            var dtmccAppender = GetAppender(loggerRepository);

            if (dtmccAppender != null)
                result = dtmccAppender.EnableCustomCodeTrace;

            return result;
        }

        internal static bool IsCustomCodeLogsTraceEnabled(ILoggerRepository loggerRepository)
        {
            var result = false;

            if (loggerRepository == null)
                throw new ArgumentNullException("loggerRepository");

            var dtmccAppender = GetAppender(loggerRepository);

            if (dtmccAppender != null)
                result = dtmccAppender.EnableCustomCodeLogsTrace;

            return result;
        }

        internal static bool IsFrameTraceLevelIgnored(ILoggerRepository loggerRepository)
        {
            var result = false;

            if (loggerRepository == null)
                throw new ArgumentNullException("loggerRepository");

            var dtmccAppender = GetAppender(loggerRepository);

            if (dtmccAppender != null)
                result = dtmccAppender.IgnoreFrameTraceLevel;

            return result;
        }

        /// <summary>
        /// OfType also matches subclasses, and only the first match is read, so any later appenders
        /// of this type have no effect.
        /// </summary>
        private static FrameApplicationAppender GetAppender(ILoggerRepository loggerRepository)
        {
            return loggerRepository.GetAppenders().OfType<FrameApplicationAppender>().FirstOrDefault();
        }
    }
}
