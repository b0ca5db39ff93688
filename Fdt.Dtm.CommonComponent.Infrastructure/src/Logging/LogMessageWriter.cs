/*
 * Sends a component instance's log messages to its own log4net repository, which is named after
 * the instance id. Construction locates the configuration: first a shared file in the FDT DTMs
 * folder under common program files, then a file in the matching per-device folder, then an
 * embedded default. A file on disk is watched for changes, while the embedded stream is read once.
 * After each configuration change or reset, the trace flags are read again from
 * FrameApplicationAppender and ConfigurationChanged runs. Write and Close share one lock, and
 * writes after Close throw.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Config;
using log4net.Core;
using log4net.Repository;


namespace Fdt.Dtm.CommonComponent.Infrastructure.Logging
{
    internal sealed class LogMessageWriter : ILogMessageWriter
    {
        /// <summary>
        /// Folder marker searched for in the DTM root path; the alternative form uses the other
        /// directory separator.
        /// </summary>
        private static readonly string DtmsRootMarker;

        private static readonly string AlternativeDtmsRootMarker;

        internal const string LogConfigurationFileName = "dtmcc.log.config";

        private const string LogConfigurationResourcePath = @"Fdt.Dtm.CommonComponent.Infrastructure.Logging.dtmcc.log.config";

        /// <summary>
        /// Shared with the caller: this writer sets DtmLogPath, uses InstanceId as the repository
        /// name and copies the values into the logging context on each write.
        /// </summary>
        private readonly LogMessageProperties _Properties;

        private ILoggerRepository _LoggerRepository;

        private bool _Closed;

        private readonly object _LogManagerSyncObject;

        #region defaultLogConfiguration

        /// <summary>
        /// Initialize sets exactly one of these: the path of a configuration file on disk, or the
        /// embedded resource stream when no file exists.
        /// </summary>
        private string _logConfigurationFile;
        private Stream _defaultLogConfiguatrionFile;

        #endregion

        internal LogMessageWriter(LogMessageProperties properties)
        {
            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }

            _Properties = properties;
            _LoggerRepository = null;
            _Closed = false;

            IsCustomCodeTraceEnabled = false;
            IsCustomCodeLogsTraceEnabled = false;
            IsFdtTraceEnabled = true;
            IsFrameTraceLevelIgnored = false;
            _LogManagerSyncObject = new object();

            _logConfigurationFile = null;
            _defaultLogConfiguatrionFile = null;

            // The repository is configured before the constructor returns, so any failure surfaces
            // as an exception from the constructor.
            Initialize(properties.DtmRootPath);
        }

        public bool IsFdtTraceEnabled { get; private set; }

        public bool IsCustomCodeTraceEnabled { get; private set; }

        public bool IsCustomCodeLogsTraceEnabled { get; private set; }

        public bool IsFrameTraceLevelIgnored { get; private set; }

        /// <summary>
        /// Invoked after each re-read of the trace flags. It is still null during construction, so
        /// only later configuration changes reach it.
        /// </summary>
        public Action ConfigurationChanged { get; set; }

        public void Write(LogMessage message)
        {
            lock (_LogManagerSyncObject)
            {
                if (_Closed)
                {
                    throw new ObjectDisposedException("LogMessageWriter");
                }

                // The logger is looked up by context name inside this instance's repository, so
                // the same name used by two instances logs separately.
                var logger = LogManager.GetLogger(LoggerRepositoryId, message.GetFormattedContext());

                if (logger == null)
                {
                    throw new LogException("Log message cannot be sent to log because corresponding logger is not found.");
                }

                // Each category maps to a log4net level (Verbose maps to Debug) and is written
                // only if that level is enabled. Disposing the transaction removes the message's
                // dynamic columns from the context right after the write.
                switch (message.Category)
                {
                    case LogMessageCategory.Verbose:
                        if (logger.IsDebugEnabled)
                        {
                            using (LogMessageProperties.LogMessageDynamicPropertiesTransaction transaction = LogMessageProperties.NewTransaction())
                            {
                                _Properties.SetToLoggerContext(message, transaction);
                                logger.Debug(message.GetFormattedMessage(), message.Exception);
                            }
                        }
                        break;

                    case LogMessageCategory.Information:
                        if (logger.IsInfoEnabled)
                        {
                            using (LogMessageProperties.LogMessageDynamicPropertiesTransaction transaction = LogMessageProperties.NewTransaction())
                            {
                                _Properties.SetToLoggerContext(message, transaction);
                                logger.Info(message.GetFormattedMessage(), message.Exception);
                            }
                        }
                        break;

                    case LogMessageCategory.Error:
                        if (logger.IsErrorEnabled)
                        {
                            using (LogMessageProperties.LogMessageDynamicPropertiesTransaction transaction = LogMessageProperties.NewTransaction())
                            {
                                _Properties.SetToLoggerContext(message, transaction);
                                logger.Error(message.GetFormattedMessage(), message.Exception);
                            }
                        }
                        break;

                    case LogMessageCategory.Warning:
                        if (logger.IsWarnEnabled)
                        {
                            using (LogMessageProperties.LogMessageDynamicPropertiesTransaction transaction = LogMessageProperties.NewTransaction())
                            {
                                _Properties.SetToLoggerContext(message, transaction);
                                logger.Warn(message.GetFormattedMessage(), message.Exception);
                            }
                        }
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("message.Category");
                }
            }
        }

        public void Close()
        {
            lock (_LogManagerSyncObject)
            {
                if (_Closed)
                {
                    return;
                }

                _Closed = true;

                // The handlers are detached before the field is cleared because they read the
                // repository through this field.
                _LoggerRepository.ConfigurationReset -= LoggerRepositoryConfigurationResetted;
                _LoggerRepository.ConfigurationChanged -= LoggerRepositoryConfigurationChanged;
                _LoggerRepository = null;
                LogManager.ShutdownRepository(LoggerRepositoryId);
            }
        }

        private string LoggerRepositoryId
        {
            get { return _Properties.InstanceId; }
        }

        private void Initialize(string dtmRootPath)
        {
            // These calls run outside the try, so a root path without the FDT DTMs folder fails
            // with ArgumentException rather than LogException.
            var defaultLogConfigurationGlobalFile = Path.Combine(GetGlobalDtmRoot(GetRelativeDtmRoot(dtmRootPath)), LogConfigurationFileName);
            var defaultLogConfigurationLocalFile = Path.Combine(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), GetRelativeDtmRoot(dtmRootPath)), LogConfigurationFileName);

            try
            {
                // The global file takes precedence. Afterwards the variable holds the file in use,
                // or null when neither file exists.
                if (File.Exists(defaultLogConfigurationGlobalFile))
                {
                    defaultLogConfigurationLocalFile = defaultLogConfigurationGlobalFile;
                }
                else if (!File.Exists(defaultLogConfigurationLocalFile))
                {
                    defaultLogConfigurationLocalFile = null;

                    // The embedded stream stays open until InitializeLogMechanism reads it and
                    // closes it.
                    var resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(LogConfigurationResourcePath);

                    if (resourceStream == null)
                    {
                        throw new LogException("Cannot find the standard default log configuration file in embedded resources.");
                    }

                    _defaultLogConfiguatrionFile = resourceStream;
                }
            }
            catch (Exception e)
            {
                // Any failure during the search, including a missing embedded resource, is
                // rewrapped as a LogException.
                throw new LogException("The log mechanism cannot be initialized correctly", e);
            }

            if (defaultLogConfigurationLocalFile != null)
            {
                // DtmLogPath becomes the configuration folder with a trailing separator, or the
                // text EmbeddedStream when the built-in configuration is used.
                _Properties.DtmLogPath = Path.GetDirectoryName(defaultLogConfigurationLocalFile) + Path.DirectorySeparatorChar;
                _logConfigurationFile = defaultLogConfigurationLocalFile;
            }
            else
            {
                _Properties.DtmLogPath = "EmbeddedStream";
            }

            InitializeLogMechanism();
        }

        /// <summary>
        /// Returns only the per-device path, like the local candidate in Initialize, without
        /// checking that the file exists and without considering the global file.
        /// </summary>
        public static string GetDefaultConfigurationFile(string dtmRootPath)
        {
            var relativeDtmRoot = GetRelativeDtmRoot(dtmRootPath);

            return Path.Combine(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), relativeDtmRoot), LogConfigurationFileName);
        }


        private void LoggerRepositoryConfigurationChanged(object sender, EventArgs e)
        {
            InitializeTraceProperties();
        }

        private void LoggerRepositoryConfigurationResetted(object sender, EventArgs e)
        {
            InitializeTraceProperties();
        }

        /// <summary>
        /// When no FrameApplicationAppender is configured, its defaults apply: FDT trace on, the
        /// other flags off. The delegate is copied to a local before the null check and the call.
        /// </summary>
        private void InitializeTraceProperties()
        {
            IsCustomCodeTraceEnabled = FrameApplicationAppender.IsCustomCodeTraceEnabled(_LoggerRepository);
            IsCustomCodeLogsTraceEnabled = FrameApplicationAppender.IsCustomCodeLogsTraceEnabled(_LoggerRepository);
            IsFdtTraceEnabled = FrameApplicationAppender.IsFdtTraceEnabled(_LoggerRepository);
            IsFrameTraceLevelIgnored = FrameApplicationAppender.IsFrameTraceLevelIgnored(_LoggerRepository);

            var configurationChanged = ConfigurationChanged;

            if (configurationChanged != null)
            {
                configurationChanged();
            }
        }

        /// <summary>
        /// Tries both separator forms and returns the path from the marker onward, keeping its
        /// original casing. For example, X:\Tools\FDT\DTMs\Vendor\Device gives
        /// FDT\DTMs\Vendor\Device; if neither form is found, ArgumentException is thrown.
        /// </summary>
        private static string GetRelativeDtmRoot(string dtmRootPath)
        {
            var path = dtmRootPath.ToUpper(CultureInfo.InvariantCulture);
            var startIndex = path.IndexOf(DtmsRootMarker, StringComparison.OrdinalIgnoreCase);

            if (startIndex < 0)
            {
                startIndex = path.IndexOf(AlternativeDtmsRootMarker, StringComparison.OrdinalIgnoreCase);
            }

            if (startIndex < 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The DTM root path contains no {0} folder that is required and specified by FDT", DtmsRootMarker), "dtmRootPath");
            }

            path = dtmRootPath.Remove(0, startIndex);

            return path;
        }

        /// <summary>
        /// Keeps only the start of the relative root that matches the marker's length, for example
        /// FDT\DTMs, and places it under common program files.
        /// </summary>
        private static string GetGlobalDtmRoot(string relativeDtmRootPath)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), relativeDtmRootPath.Substring(0, DtmsRootMarker.Length));
        }

        private void InitializeLogMechanism()
        {
            // An existing repository with the instance id is reused, so CreateRepository is called
            // only for a name that is not yet defined.
            foreach (var repository in LogManager.GetAllRepositories())
            {
                if (repository.Name == LoggerRepositoryId)
                {
                    _LoggerRepository = repository;
                    break;
                }
            }

            try
            {
                if (_LoggerRepository == null)
                {
                    _LoggerRepository = LogManager.CreateRepository(LoggerRepositoryId);
                }
            }
            catch (LogException ex)
            {
                throw new LogException("Error creating log repository.", ex);
            }

            // Puts the instance properties into the logical thread context before configuration.
            // The placeholder message has no dynamic columns, so no transaction is needed.
            _Properties.SetToLoggerContext(new LogMessage(LogMessageKind.DtmInformation));

            try
            {
                if (_logConfigurationFile != null)
                {
                    // A watched file re-runs configuration whenever it is edited and raises the
                    // repository events handled below; the embedded stream is applied once and
                    // then closed.
                    XmlConfigurator.ConfigureAndWatch(_LoggerRepository, new FileInfo(_logConfigurationFile));
                }
                else if (_defaultLogConfiguatrionFile != null)
                {
                    XmlConfigurator.Configure(_LoggerRepository, _defaultLogConfiguatrionFile);
                    _defaultLogConfiguatrionFile.Close();
                }
                else
                {
                    throw new LogException("Cannot configure log mechanism. No file or stream available.");
                }
            }
            catch (LogException ex)
            {
                // Only LogException is handled here; the repository is shut down before the error
                // is rethrown wrapped in a new LogException.
                if (_LoggerRepository != null)
                {
                    LogManager.ShutdownRepository(LoggerRepositoryId);
                }

                throw new LogException("Cannot configure log mechanism.", ex);
            }

            // The handlers are attached after the first configuration, so the flags are read
            // explicitly next; otherwise they would keep the constructor defaults until the first
            // change.
            _LoggerRepository.ConfigurationReset += LoggerRepositoryConfigurationResetted;
            _LoggerRepository.ConfigurationChanged += LoggerRepositoryConfigurationChanged;

            InitializeTraceProperties();
        }

        /// <summary>
        /// On Windows the two forms are FDT\DTMs and FDT/DTMs.
        /// </summary>
        static LogMessageWriter()
        {
            DtmsRootMarker = "FDT" + Path.DirectorySeparatorChar + "DTMs";
            AlternativeDtmsRootMarker = "FDT" + Path.AltDirectorySeparatorChar + "DTMs";
        }
    }
}
