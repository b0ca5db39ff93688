/*
 * The logger handed to the custom code. It forwards every call to an underlying logger that
 * DtmLogger replaces whenever the log configuration decides where custom code logs go.
 */
using System;
using Fdt.Dtm.CommonComponent.Contract;

namespace Fdt.Dtm.CommonComponent.Infrastructure.Logging
{
    /// <summary>
    /// Each member reads _Logger once and forwards the call unchanged. Nothing is cached, so a
    /// logger set through SetLogger takes effect from the next call on.
    /// </summary>
    internal sealed class DtmLoggerProxy : IDtmLogger
    {
        /// <summary>
        /// The field is volatile, so a logger swapped by SetLogger on one thread is seen by calls
        /// on other threads without a lock. A null logger makes every later member call throw
        /// NullReferenceException.
        /// </summary>
        private volatile IDtmLogger _Logger;

        public DtmLoggerProxy(IDtmLogger logger)
        {
            // The constructor goes through SetLogger, so there is a single place that writes the
            // field.
            SetLogger(logger);
        }

        public void SetLogger(IDtmLogger logger)
        {
            _Logger = logger;
        }

        /// <summary>
        /// Each flag comes from whichever logger is current at that moment. A flag check and the
        /// log call after it can reach different loggers if SetLogger runs between them.
        /// </summary>
        public bool IsLogErrorEnabled
        {
            get { return _Logger.IsLogErrorEnabled; }
        }

        public bool IsLogWarningEnabled
        {
            get { return _Logger.IsLogWarningEnabled; }
        }

        public bool IsLogInfoEnabled
        {
            get { return _Logger.IsLogInfoEnabled; }
        }

        public bool IsLogVerboseEnabled
        {
            get { return _Logger.IsLogVerboseEnabled; }
        }

        public void LogError(object context, string message)
        {
            _Logger.LogError(context, message);
        }

        public void LogError(object context, Exception exception, string message)
        {
            _Logger.LogError(context, exception, message);
        }

        /// <summary>
        /// The format and arguments are passed on unformatted, so the target logger does the
        /// formatting.
        /// </summary>
        public void LogError(object context, string messageFormat, params object[] args)
        {
            _Logger.LogError(context, messageFormat, args);
        }

        /// <summary>
        /// This overload carries both the exception and the format arguments, so the target
        /// receives the exception as well as the unformatted message.
        /// </summary>
        public void LogError(object context, Exception exception, string messageFormat, params object[] args)
        {
            _Logger.LogError(context, exception, messageFormat, args);
        }

        public void LogWarning(object context, string message)
        {
            _Logger.LogWarning(context, message);
        }

        public void LogWarning(object context, Exception exception, string message)
        {
            _Logger.LogWarning(context, exception, message);
        }

        public void LogWarning(object context, string messageFormat, params object[] args)
        {
            _Logger.LogWarning(context, messageFormat, args);
        }

        public void LogWarning(object context, Exception exception, string messageFormat, params object[] args)
        {
            _Logger.LogWarning(context, exception, messageFormat, args);
        }

        public void LogInfo(object context, string message)
        {
            _Logger.LogInfo(context, message);
        }

        public void LogInfo(object context, string messageFormat, params object[] args)
        {
            _Logger.LogInfo(context, messageFormat, args);
        }

        public void LogVerbose(object context, string message)
        {
            _Logger.LogVerbose(context, message);
        }

        public void LogVerbose(object context, string messageFormat, params object[] args)
        {
            _Logger.LogVerbose(context, messageFormat, args);
        }
    }
}
