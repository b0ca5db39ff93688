/*
 * Turns log calls into LogMessage objects and, under one lock, hands them to an ILogMessageWriter;
 * a message may also be forwarded to the Frame application trace. Initialize must run before
 * anything is written. Until then, and after Close, messages are silently dropped. The nested
 * FrameTraceLogger feeds the same pipeline but tags messages with Frame kinds instead of Dtm
 * kinds. CustomCodeLogger is a proxy whose target switches between this logger and
 * FrameTraceLogger whenever the writer reports a configuration change. A writer passed to the test
 * constructor replaces the LogMessageWriter that Initialize would otherwise create.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Frame;
using log4net;
using log4net.Core;
using log4net.Repository.Hierarchy;

namespace Fdt.Dtm.CommonComponent.Infrastructure.Logging
{
    public sealed class DtmLogger : IDtmLogger
    {
        /// <summary>
        /// Starting value of FrameTraceLevel, assigned in the constructor. IsLogErrorEnabled and
        /// its siblings compare against it, and it is passed to LogMessage.IsFrameTraceRequired.
        /// </summary>
        private const TraceEventType DefaultFrameTraceEventType = TraceEventType.Error;

        #region Fields

        // Synchronization object
        private readonly object _SyncObject = new object();

        // Frame application trace
        ITrace _FrameApplicationTrace;
        
        // Message writer 
        ILogMessageWriter _LogMessageWriter;
        
        // Indicates whether the logger is initialized and can start processing log messages
        bool _Initialized;

        // Indicates whether the logger is closed.
        bool _Closed;

        // Logger wrapper allowing to replace underlying IDtmLogger implementation
        readonly DtmLoggerProxy _CustomCodeLogger;

        /// <summary>
        /// Instance id, instance type and root path, filled in by Initialize. The same object is
        /// given to the LogMessageWriter it creates and is used to build the frame trace
        /// classification.
        /// </summary>
        readonly LogMessageProperties _Properties;

        /// <summary>
        /// The three helper loggers each keep a back reference to this instance and route their
        /// calls into its private write methods.
        /// </summary>
        readonly FrameTraceLogger _FrameTrace;
        readonly FdtCallLogger _FdtCallLogger;
        readonly CustomCodeCallLogger _CustomCodeCallLogger;

        #endregion Fields


        /// <summary>
        /// Creates the helpers and the proxy. The proxy's real target is set when Initialize
        /// invokes OnLogMessageWriterConfigurationChanged.
        /// </summary>
        public DtmLogger()
        {
            _Properties = new LogMessageProperties();
            _FrameTrace = new FrameTraceLogger(this);
            _FdtCallLogger = new FdtCallLogger(this);
            _CustomCodeCallLogger = new CustomCodeCallLogger(this);

            this.FrameTraceLevel = DefaultFrameTraceEventType;

            _CustomCodeLogger = new DtmLoggerProxy(this);
        }

        /// <summary>
        /// A non-null writer here makes IsComponentTestActivated true, so Initialize uses this
        /// writer instead of building a LogMessageWriter.
        /// </summary>
        public DtmLogger(ILogMessageWriter testLogMessageWriter)
            : this()
        {
            if (testLogMessageWriter == null)
            {
                throw new ArgumentNullException("testLogMessageWriter");
            }

            this.TestLogMessageWriter = testLogMessageWriter;
        }

        public TraceEventType FrameTraceLevel { get; set; }

        /// <summary>
        /// Everything is wired up before _Initialized is set, so ProcessLogMessage drops messages
        /// until the writer, the frame trace and the proxy target all exist. If Close was called
        /// first, _Closed stays true and messages are still dropped after Initialize.
        /// </summary>
        public void Initialize(DtmLoggerInstanceType instanceType, Guid instanceId, string dtmRootPath, ITrace frameTrace)
        {
            if (string.IsNullOrEmpty(dtmRootPath))
            {
                throw new ArgumentNullException("dtmRootPath");
            }

            if (frameTrace == null)
            {
                throw new ArgumentNullException("frameTrace");
            }

            // The properties must be set before the LogMessageWriter is constructed, because that
            // writer receives the same _Properties object.
            _Properties.SetInstanceId(instanceId, instanceType);
            _Properties.DtmRootPath = dtmRootPath;

            _FrameApplicationTrace = frameTrace;

            _LogMessageWriter = this.IsComponentTestActivated ? this.TestLogMessageWriter : new LogMessageWriter(_Properties);
            // Subscribes before the explicit call below, so a later runtime change to the writer's
            // settings re-runs the same proxy update.
            _LogMessageWriter.ConfigurationChanged = this.OnLogMessageWriterConfigurationChanged;
            
            // Runs the handler once so the proxy gets its first target from the writer's current
            // setting.
            this.OnLogMessageWriterConfigurationChanged();

            // The flag is written under the same lock that ProcessLogMessage and Close read it
            // under.
            lock (this.SyncObject)
            {
                _Initialized = true;
            }
        }

        /// <summary>
        /// Repeated calls do nothing after the first. If Initialize never ran, _LogMessageWriter is
        /// still null and is not touched; the logger is only marked closed. After this,
        /// ProcessLogMessage returns without writing.
        /// </summary>
        public void Close()
        {
            lock (this.SyncObject)
            {
                if (!_Closed)
                {
                    if (_Initialized)
                    {
                        _LogMessageWriter.Close();
                        _FrameApplicationTrace = null;
                    }

                    _Closed = true;
                }
            }
        }

        /// <summary>
        /// Callers receive the proxy, so their reference stays valid while
        /// OnLogMessageWriterConfigurationChanged swaps the logger behind it.
        /// </summary>
        public IDtmLogger CustomCodeLogger
        {
            get { return _CustomCodeLogger; }
        }

        public LogMessageProperties Properties
        {
            get { return _Properties; }
        }

        internal FrameTraceLogger FrameTrace
        {
            get { return _FrameTrace; }
        }

        public FdtCallLogger LogFdtCall
        {
            get { return _FdtCallLogger; }
        }

        public CustomCodeCallLogger LogCustomCodeCall
        {
            get { return _CustomCodeCallLogger; }
        }

        object SyncObject
        {
            get { return _SyncObject; }
        }

        /// <summary>
        /// Unlike the two properties below, this one reports true while no writer exists, that is,
        /// before Initialize.
        /// </summary>
        internal bool IsFdtTraceEnabled
        {
            get { return _LogMessageWriter == null || _LogMessageWriter.IsFdtTraceEnabled; }
        }

        internal bool IsCustomCodeTraceEnabled
        {
            get { return _LogMessageWriter != null && _LogMessageWriter.IsCustomCodeTraceEnabled; }
        }

        internal bool IsCustomCodeLogsTraceEnabled
        {
            get { return _LogMessageWriter != null && _LogMessageWriter.IsCustomCodeLogsTraceEnabled; }
        }

        private void OnLogMessageWriterConfigurationChanged() // Updating the Custom Code Logger
        {
            // Setting CustomCode logger depends on a writer setting which can be configured
            // at runtime. If the value is changed, this handler will be
            // invoked, in which case we have to reset the underlying logger.

            IDtmLogger customCodeLogger = this.IsCustomCodeLogsTraceEnabled ? (IDtmLogger)this.FrameTrace : this;

            _CustomCodeLogger.SetLogger(customCodeLogger);
        }

        /// <summary>
        /// False until a writer exists. Its value is passed to IsFrameTraceRequired together with
        /// FrameTraceLevel.
        /// </summary>
        private bool IsFrameTraceLevelIgnored
        {
            get { return _LogMessageWriter != null && _LogMessageWriter.IsFrameTraceLevelIgnored; }
        }

        /// <summary>
        /// Plain-text path: the message goes in as MessageFormat with null arguments and no dynamic
        /// columns. An empty string is rejected the same way as null.
        /// </summary>
        private void WriteLogMessage(LogMessageKind msgKind, object context, Exception exception, string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                throw new ArgumentNullException("message");
            }

            this.WriteLogMessageInternal(msgKind, context, exception, null, message, null);
        }

        /// <summary>
        /// Format path: a null argument array is rejected. An empty array, as produced by a params
        /// call with no extra values, is allowed.
        /// </summary>
        private void WriteLogMessage(LogMessageKind msgKind, object context, Exception exception, string messageFormat, object[] args)
        {
            if (string.IsNullOrEmpty(messageFormat))
            {
                throw new ArgumentNullException("messageFormat");
            }

            if (args == null)
            {
                throw new ArgumentNullException("args");
            }

            this.WriteLogMessageInternal(msgKind, context, exception, null, messageFormat, args);
        }

        /// <summary>
        /// Same checks as the overload above, but dynamicColumns is passed through unchecked and
        /// may be null.
        /// </summary>
        private void WriteLogMessage(LogMessageKind msgKind, object context, Exception exception, Dictionary<string, object> dynamicColumns, string messageFormat, object[] args)
        {
            if (string.IsNullOrEmpty(messageFormat))
            {
                throw new ArgumentNullException("messageFormat");
            }

            if (args == null)
            {
                throw new ArgumentNullException("args");
            }

            this.WriteLogMessageInternal(msgKind, context, exception, dynamicColumns, messageFormat, args);
        }

        /// <summary>
        /// Common funnel for every overload of both DtmLogger and FrameTraceLogger. Only the
        /// context is validated here, and the LogMessage is built with whatever exception, format
        /// and arguments arrived.
        /// </summary>
        private void WriteLogMessageInternal(LogMessageKind msgKind, object context, Exception exception, Dictionary<string, object> dynamicColumns, string messageFormat, object[] args)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            LogMessage message = new LogMessage(msgKind) { Context = context, MessageFormat = messageFormat, MessageArgs = args, Exception = exception, DynamicColumns = dynamicColumns };

            this.ProcessLogMessage(message);
        }

        /// <summary>
        /// The lock serializes writer output and frame trace calls across threads and guards the
        /// _Initialized and _Closed checks. The message always goes to the writer first; the frame
        /// trace is an extra copy only when the message decides one is required.
        /// </summary>
        private void ProcessLogMessage(LogMessage message)
        {
            lock (this.SyncObject)
            {
                if (!_Initialized)
                {
                    return;
                }

                if (_Closed)
                {
                    return;
                }

                _LogMessageWriter.Write(message);

                if (message.IsFrameTraceRequired(this.FrameTraceLevel, this.IsFrameTraceLevelIgnored))
                {
                    // For example, an instance id of 42 and a context formatted as "Device" give
                    // "InstanceId=42, Context=Device".
                    string classification = string.Format(CultureInfo.InvariantCulture, "InstanceId={0}, Context={1}", _Properties.InstanceId, message.GetFormattedContext());

                    string frameTraceMessage = message.GetFormattedMessageForFrameTrace();

                    // A failing frame trace must not stop the caller's logging call. The exception
                    // is caught here instead of reaching the caller.
                    try
                    {
                        _FrameApplicationTrace.TraceEvent(message.FrameTraceLevel, classification, frameTraceMessage);
                    }
                    catch (Exception ex)
                    {
                        // The failure is written only to the writer and is not sent back to the
                        // frame trace, so a broken frame trace cannot cause repeated failures.
                        // Each {0} inserts a newline, so the level, classification and original
                        // text appear on separate indented lines.
                        LogMessage warningMessage = new LogMessage(LogMessageKind.DtmError)
                        {
                            Context = this,
                            Exception = ex,
                            MessageFormat =
                                "Failed to write entry into Frame Application Trace." +
                                "{0}  - Original TraceLevel: {1}" +
                                "{0}  - Original Classification: {2}" +
                                "{0}  - Original Message: {3}",
                            MessageArgs = new object[]
                            {
                                Environment.NewLine,
                                message.FrameTraceLevel,
                                classification,
                                frameTraceMessage
                            }
                        };

                        _LogMessageWriter.Write(warningMessage);
                    }
                }
            }
        }

        #region IDtmLogger Members

        /// <summary>
        /// Every member in this region maps to a Dtm message kind. Null or empty text, a null
        /// context and a null args array all throw ArgumentNullException before the lock is taken.
        /// </summary>
        public void LogError(object context, string message)
        {
            this.WriteLogMessage(LogMessageKind.DtmError, context, null, message);
        }

        /// <summary>
        /// Overloads that take an exception require it to be non-null; the plain overloads pass
        /// null instead.
        /// </summary>
        public void LogError(object context, Exception exception, string message)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            this.WriteLogMessage(LogMessageKind.DtmError, context, exception, message);
        }

        /// <summary>
        /// The params array lets a call with only a format string reach the format path with an
        /// empty array.
        /// </summary>
        public void LogError(object context, string messageFormat, params object[] args)
        {
            this.WriteLogMessage(LogMessageKind.DtmError, context, null, messageFormat, args);
        }

        public void LogError(object context, Exception exception, string messageFormat, params object[] args)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            this.WriteLogMessage(LogMessageKind.DtmError, context, exception, messageFormat, args);
        }

        public void LogWarning(object context, string message)
        {
            this.WriteLogMessage(LogMessageKind.DtmWarning, context, null, message);
        }

        public void LogWarning(object context, Exception exception, string message)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            this.WriteLogMessage(LogMessageKind.DtmWarning, context, exception, message);
        }

        public void LogWarning(object context, string messageFormat, params object[] args)
        {
            this.WriteLogMessage(LogMessageKind.DtmWarning, context, null, messageFormat, args);
        }

        public void LogWarning(object context, Exception exception, string messageFormat, params object[] args)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            this.WriteLogMessage(LogMessageKind.DtmWarning, context, exception, messageFormat, args);
        }

        public void LogInfo(object context, string message)
        {
            this.WriteLogMessage(LogMessageKind.DtmInformation, context, null, message);
        }

        public void LogInfo(object context, string messageFormat, params object[] args)
        {
            this.WriteLogMessage(LogMessageKind.DtmInformation, context, null, messageFormat, args);
        }

        public void LogVerbose(object context, string message)
        {
            this.WriteLogMessage(LogMessageKind.DtmVerbose, context, null, message);
        }

        public void LogVerbose(object context, string messageFormat, params object[] args)
        {
            this.WriteLogMessage(LogMessageKind.DtmVerbose, context, null, messageFormat, args);
        }

        /// <summary>
        /// Overloads with dynamic columns reach the six-argument WriteLogMessage. The dictionary is
        /// stored on the message as is.
        /// </summary>
        public void LogError(object context, Dictionary<string, object> dynamicColumns, string messageFormat, params object[] args)
        {
            this.WriteLogMessage(LogMessageKind.DtmError, context, null, dynamicColumns, messageFormat, args);
        }

        public void LogError(object context, Exception exception, Dictionary<string, object> dynamicColumns, string messageFormat, params object[] args)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            this.WriteLogMessage(LogMessageKind.DtmError, context, exception, dynamicColumns, messageFormat, args);
        }

        public void LogWarning(object context, Dictionary<string, object> dynamicColumns, string messageFormat, params object[] args)
        {
            this.WriteLogMessage(LogMessageKind.DtmWarning, context, null, dynamicColumns, messageFormat, args);
        }

        public void LogWarning(object context, Exception exception, Dictionary<string, object> dynamicColumns, string messageFormat, params object[] args)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            this.WriteLogMessage(LogMessageKind.DtmWarning, context, exception, dynamicColumns, messageFormat, args);

        }

        public void LogInfo(object context, Dictionary<string, object> dynamicColumns, string messageFormat, params object[] args)
        {
            this.WriteLogMessage(LogMessageKind.DtmInformation, context, null, dynamicColumns, messageFormat, args);
        }

        public void LogVerbose(object context, Dictionary<string, object> dynamicColumns, string messageFormat, params object[] args)
        {
            this.WriteLogMessage(LogMessageKind.DtmVerbose, context, null, dynamicColumns, messageFormat, args);
        }

        #endregion

        /// <summary>
        /// Set only by the test constructor; null otherwise.
        /// </summary>
        internal ILogMessageWriter TestLogMessageWriter { get; private set; }

        internal bool IsComponentTestActivated
        {
            get { return this.TestLogMessageWriter != null; }
        }

        /// <summary>
        /// Reads the root logger's threshold from the log4net repository, which must be a Hierarchy
        /// for the cast to succeed. Because log4net levels are ordered by value, a root threshold
        /// of Info makes this true for Info, Warn and Error and false for Verbose.
        /// </summary>
        internal bool IsLog4NetLogLevelEnabled(Level requestedLog4NetLevel)
        {
            Hierarchy h = (Hierarchy)LogManager.GetRepository();
            return h.Root.Level <= requestedLog4NetLevel;
        }

        /// <summary>
        /// True when either FrameTraceLevel reaches Error or the log4net root threshold admits
        /// Error. Either route alone is enough.
        /// </summary>
        public bool IsLogErrorEnabled
        {
            get { return this.FrameTraceLevel >= TraceEventType.Error || this.IsLog4NetLogLevelEnabled(Level.Error); }
        }

        public bool IsLogWarningEnabled
        {
            // Same rule at Warning level. For example, a FrameTraceLevel of Error with a log4net
            // root of Warn still yields true through log4net.
            get { return this.FrameTraceLevel >= TraceEventType.Warning || this.IsLog4NetLogLevelEnabled(Level.Warn); }
        }

        public bool IsLogInfoEnabled
        {
            get { return this.FrameTraceLevel >= TraceEventType.Information || this.IsLog4NetLogLevelEnabled(Level.Info); }
        }

        /// <summary>
        /// The most detailed check. It needs FrameTraceLevel at or above Verbose or a log4net root
        /// threshold at or below Verbose.
        /// </summary>
        public bool IsLogVerboseEnabled
        {
            get { return this.FrameTraceLevel >= TraceEventType.Verbose || this.IsLog4NetLogLevelEnabled(Level.Verbose); }
        }

        /// <summary>
        /// Log interface writing via Frame Application Trace
        /// </summary>
        internal sealed class FrameTraceLogger : IDtmLogger
        {
            /// <summary>
            /// The owning logger, which does all the writing. This class adds only the message kind
            /// and the exception checks.
            /// </summary>
            readonly DtmLogger _Logger;

            /// <summary>
            /// The logger is stored without a null check. DtmLogger's constructor always passes
            /// itself.
            /// </summary>
            public FrameTraceLogger(DtmLogger logger)
            {
                _Logger = logger;
            }

            /// <summary>
            /// The enabled checks report the owner's values unchanged, so the two loggers never
            /// disagree about which levels are on.
            /// </summary>
            public bool IsLogErrorEnabled
            {
                get { return this._Logger.IsLogErrorEnabled; }
            }

            public bool IsLogWarningEnabled
            {
                get { return this._Logger.IsLogWarningEnabled; }
            }

            public bool IsLogInfoEnabled
            {
                get { return this._Logger.IsLogInfoEnabled; }
            }

            public bool IsLogVerboseEnabled
            {
                get { return this._Logger.IsLogVerboseEnabled; }
            }

            /// <summary>
            /// Every member of this class mirrors the matching DtmLogger member but uses a Frame
            /// message kind. The validation and the lock-protected processing are the same.
            /// </summary>
            public void LogError(object context, string message)
            {
                _Logger.WriteLogMessage(LogMessageKind.FrameError, context, null, message);
            }

            /// <summary>
            /// A null exception throws here, before the owner's own checks run.
            /// </summary>
            public void LogError(object context, Exception exception, string message)
            {
                if (exception == null)
                {
                    throw new ArgumentNullException("exception");
                }

                _Logger.WriteLogMessage(LogMessageKind.FrameError, context, exception, message);
            }

            public void LogError(object context, string messageFormat, params object[] args)
            {
                _Logger.WriteLogMessage(LogMessageKind.FrameError, context, null, messageFormat, args);
            }

            public void LogError(object context, Exception exception, string messageFormat, params object[] args)
            {
                if (exception == null)
                {
                    throw new ArgumentNullException("exception");
                }

                _Logger.WriteLogMessage(LogMessageKind.FrameError, context, exception, messageFormat, args);
            }

            public void LogWarning(object context, string message)
            {
                _Logger.WriteLogMessage(LogMessageKind.FrameWarning, context, null, message);
            }

            public void LogWarning(object context, Exception exception, string message)
            {
                if (exception == null)
                {
                    throw new ArgumentNullException("exception");
                }

                _Logger.WriteLogMessage(LogMessageKind.FrameWarning, context, exception, message);
            }

            public void LogWarning(object context, string messageFormat, params object[] args)
            {
                _Logger.WriteLogMessage(LogMessageKind.FrameWarning, context, null, messageFormat, args);
            }

            public void LogWarning(object context, Exception exception, string messageFormat, params object[] args)
            {
                if (exception == null)
                {
                    throw new ArgumentNullException("exception");
                }

                _Logger.WriteLogMessage(LogMessageKind.FrameWarning, context, exception, messageFormat, args);
            }

            public void LogInfo(object context, string message)
            {
                _Logger.WriteLogMessage(LogMessageKind.FrameInformation, context, null, message);
            }

            public void LogInfo(object context, string messageFormat, params object[] args)
            {
                _Logger.WriteLogMessage(LogMessageKind.FrameInformation, context, null, messageFormat, args);
            }

            public void LogVerbose(object context, string message)
            {
                _Logger.WriteLogMessage(LogMessageKind.FrameVerbose, context, null, message);
            }

            public void LogVerbose(object context, string messageFormat, params object[] args)
            {
                _Logger.WriteLogMessage(LogMessageKind.FrameVerbose, context, null, messageFormat, args);
            }

            /// <summary>
            /// Dynamic-column overloads go through the owner's six-argument WriteLogMessage, so an
            /// empty format string or null args still throw.
            /// </summary>
            public void LogError(object context, Dictionary<string, object> dynamicColumns, string messageFormat, params object[] args)
            {
                _Logger.WriteLogMessage(LogMessageKind.FrameError, context, null, dynamicColumns, messageFormat, args);
            }

            public void LogError(object context, Exception exception, Dictionary<string, object> dynamicColumns, string messageFormat, params object[] args)
            {
                if (exception == null)
                {
                    throw new ArgumentNullException("exception");
                }

                _Logger.WriteLogMessage(LogMessageKind.FrameError, context, exception, dynamicColumns, messageFormat, args);
            }

            public void LogWarning(object context, Dictionary<string, object> dynamicColumns, string messageFormat, params object[] args)
            {
                _Logger.WriteLogMessage(LogMessageKind.FrameWarning, context, null, dynamicColumns, messageFormat, args);
            }

            public void LogWarning(object context, Exception exception, Dictionary<string, object> dynamicColumns, string messageFormat, params object[] args)
            {
                if (exception == null)
                {
                    throw new ArgumentNullException("exception");
                }

                _Logger.WriteLogMessage(LogMessageKind.FrameWarning, context, exception, dynamicColumns, messageFormat, args);
            }

            public void LogInfo(object context, Dictionary<string, object> dynamicColumns, string messageFormat, params object[] args)
            {
                _Logger.WriteLogMessage(LogMessageKind.FrameInformation, context, null, dynamicColumns, messageFormat, args);
            }

            /// <summary>
            /// Last of the mirrored overloads. Verbose messages become FrameVerbose, and whether
            /// one reaches the frame trace depends on IsFrameTraceRequired.
            /// </summary>
            public void LogVerbose(object context, Dictionary<string, object> dynamicColumns, string messageFormat, params object[] args)
            {
                _Logger.WriteLogMessage(LogMessageKind.FrameVerbose, context, null, dynamicColumns, messageFormat, args);
            }
        }
    }
}
