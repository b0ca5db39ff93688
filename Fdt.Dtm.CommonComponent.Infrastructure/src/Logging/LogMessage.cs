/*
 * Models one log entry as a value type. The kind chosen at construction fixes the severity
 * category, the frame trace level and whether the entry is marked for frame tracing; the caller
 * fills in context, format, arguments, exception and extra columns afterwards. The thread id and
 * local timestamp are captured when the entry is built, not when it is written. Context and
 * message text are formatted lazily and cached, and a separate method builds the single string
 * used for frame tracing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;

namespace Fdt.Dtm.CommonComponent.Infrastructure.Logging
{
    public enum LogMessageCategory
    {
        Error,
        Warning,
        Information,
        Verbose
    }

    /// <summary>
    /// Dtm kinds and Frame kinds cover the same four severities; only the Frame kinds mark the
    /// entry for frame tracing.
    /// </summary>
    public enum LogMessageKind
    {
        DtmError,
        DtmWarning,
        DtmInformation,
        DtmVerbose,
        FrameError,
        FrameWarning,
        FrameInformation,
        FrameVerbose
    }

    public struct LogMessage
    {
        public readonly LogMessageCategory Category;

        private readonly bool _IsFrameTraceRequired;

        public readonly Fdt.Frame.TraceEventType FrameTraceLevel;

        public readonly int ManagedThreadId;

        public readonly DateTime Timestamp;

        /// <summary>
        /// A string is used directly as the logger name, a Type gives its full name, and any other
        /// object gives the full name of its runtime type; LogMessageWriter selects the log4net
        /// logger by this name.
        /// </summary>
        public object Context;

        public string MessageFormat;

        public object[] MessageArgs;

        public Exception Exception;

        public Dictionary<string, object> DynamicColumns;

        /// <summary>
        /// These caches are filled on the first call. Because LogMessage is a struct passed by
        /// value, a cache lives only in the copy it was filled in.
        /// </summary>
        private string _FormattedContext;

        private string _FormattedMessage;

        public LogMessage(LogMessageKind kind)
        {
            _IsFrameTraceRequired = false;

            switch (kind)
            {
                case LogMessageKind.DtmError:
                    Category = LogMessageCategory.Error;
                    FrameTraceLevel = Frame.TraceEventType.Error;
                    break;

                case LogMessageKind.DtmWarning:
                    Category = LogMessageCategory.Warning;
                    FrameTraceLevel = Frame.TraceEventType.Warning;
                    break;

                case LogMessageKind.DtmInformation:
                    Category = LogMessageCategory.Information;
                    FrameTraceLevel = Frame.TraceEventType.Information;
                    break;

                case LogMessageKind.DtmVerbose:
                    Category = LogMessageCategory.Verbose;
                    FrameTraceLevel = Frame.TraceEventType.Verbose;
                    break;

                case LogMessageKind.FrameError:
                    _IsFrameTraceRequired = true;
                    Category = LogMessageCategory.Error;
                    FrameTraceLevel = Frame.TraceEventType.Error;
                    break;

                case LogMessageKind.FrameWarning:
                    _IsFrameTraceRequired = true;
                    Category = LogMessageCategory.Warning;
                    FrameTraceLevel = Frame.TraceEventType.Warning;
                    break;

                case LogMessageKind.FrameInformation:
                    _IsFrameTraceRequired = true;
                    Category = LogMessageCategory.Information;
                    FrameTraceLevel = Frame.TraceEventType.Information;
                    break;

                case LogMessageKind.FrameVerbose:
                    _IsFrameTraceRequired = true;
                    Category = LogMessageCategory.Verbose;
                    FrameTraceLevel = Frame.TraceEventType.Verbose;
                    break;

                // Reached only for values cast to LogMessageKind that lie outside the eight
                // members.
                default:
                    throw new ArgumentOutOfRangeException("kind");
            }

            Context = null;
            MessageFormat = null;
            MessageArgs = null;
            Exception = null;
            ManagedThreadId = Thread.CurrentThread.ManagedThreadId;
            Timestamp = DateTime.Now;
            DynamicColumns = null;
            _FormattedContext = null;
            _FormattedMessage = null;
        }

        public bool HasDynamicColumns
        {
            get { return DynamicColumns != null; }
        }

        public bool HasException
        {
            get { return Exception != null; }
        }

        public bool IsFrameTraceRequired(Frame.TraceEventType allowedFrameTraceLevel, bool ignoreAllowedFrameTraceLevel)
        {
            // Dtm kinds always return false. For Frame kinds the check passes when ignore is set,
            // or when the allowed level and this message's level share a set bit; for example, a
            // FrameWarning with ignore false passes only if the allowed value includes the Warning
            // bit.
            return _IsFrameTraceRequired && (ignoreAllowedFrameTraceLevel || (allowedFrameTraceLevel & FrameTraceLevel) > 0);
        }

        public string GetFormattedContext()
        {
            if (_FormattedContext == null)
            {
                if (Context is string)
                {
                    _FormattedContext = (string)Context;
                }
                else if (Context is Type)
                {
                    _FormattedContext = ((Type)Context).FullName;
                }
                else
                {
                    _FormattedContext = Context.GetType().FullName;
                }
            }

            return _FormattedContext;
        }

        public string GetFormattedMessage()
        {
            if (_FormattedMessage == null)
            {
                // Without arguments the format is returned untouched, so braces in it are not
                // parsed. With arguments, for example "Port {0}" and {3}, the result is "Port 3",
                // formatted with the invariant culture.
                if (MessageArgs == null)
                {
                    _FormattedMessage = MessageFormat;
                }
                else
                {
                    _FormattedMessage = string.Format(CultureInfo.InvariantCulture, MessageFormat, MessageArgs);
                }
            }

            return _FormattedMessage;
        }

        public string GetFormattedMessageForFrameTrace()
        {
            var result = new StringBuilder(GetFormattedMessage());

            if (HasDynamicColumns)
            {
                // Each column is appended as " | key=value", so "Connected" with Port=3 becomes
                // "Connected | Port=3". Any exception follows on a new line as its ToString text.
                DynamicColumns.Aggregate(result, (builder, pair) => builder.AppendFormat(" | {0}={1}", pair.Key, pair.Value));
            }

            if (HasException)
            {
                result.AppendLine().Append(Exception);
            }

            return result.ToString();
        }

        public override string ToString()
        {
            return GetFormattedMessage();
        }
    }
}
