using System;

namespace Fdt.Dtm.CommonComponent.Contract
{
      /// <summary>
      /// This interface allows log information from backend
      /// </summary>
      /// <remarks>
      /// The log should not need the Frame's application to exist. 
      /// If possible the component shall log to a file, so that logging is still available during a Frame crash.
      /// </remarks>
      public interface IDtmLogger
      {
            /// <summary>
            /// Gets a value indicating whether the logger is logging error messages.
            /// </summary>
            /// <remarks>
            /// Check this property to avoid extensive creation of message parameters.
            /// </remarks>
            bool IsLogErrorEnabled { get; }

            /// <summary>
            /// Gets a value indicating whether the logger is logging warning messages.
            /// </summary>
            /// <remarks>
            /// Check this property to avoid extensive creation of message parameters.
            /// </remarks>
            bool IsLogWarningEnabled { get; }

            /// <summary>
            /// Gets a value indicating whether the logger is logging informational, warning, and error messages.
            /// </summary>
            /// <remarks>
            /// Check this property to avoid extensive creation of message parameters.
            /// </remarks>
            bool IsLogInfoEnabled { get; }

            /// <summary>
            /// Gets a value indicating whether the logger is logging verbose, informational, warning, and error messages.
            /// </summary>
            /// <remarks>
            /// Check this property to avoid extensive creation of message parameters.
            /// </remarks>
            bool IsLogVerboseEnabled { get; }

            /// <summary>
            /// Log error message.
            /// </summary>
            /// <param name="context">The content, the text was created from.</param>
            /// <param name="message">The text to log.</param>
            void LogError(object context, string message);

            /// <summary>
            /// Log error message.
            /// </summary>
            /// <param name="context">The content, the text was created from.</param>
            /// <param name="exception">Log the exception as the reason for this message.</param>
            /// <param name="message">The text to log.</param>
            void LogError(object context, Exception exception, string message);

            /// <summary>
            /// Log formatted error message.
            /// </summary>
            /// <param name="context">The content, the text was created from.</param>
            /// <param name="messageFormat">The format of the text to log.</param>
            /// <param name="args">A list of parameters.</param>
            /// <remarks>See the ComponentLoggingServices.cs file for the documentation of the messageFormat parameter.
            /// Be careful with messageFormat string, if it contains special characters need to be escape with double {{}}.
            /// </remarks>
            void LogError(object context, string messageFormat, params object[] args);

            /// <summary>
            /// Log formatted error message.
            /// </summary>
            /// <param name="context">The content, the text was created from.</param>
            /// <param name="exception">Log the exception as the reason for this message.</param>
            /// <param name="messageFormat">The format of the text to log.</param>
            /// <param name="args">A list of parameters.</param>
            /// <remarks>See the ComponentLoggingServices.cs file for the documentation of the messageFormat parameter.
            /// Be careful with messageFormat string, if it contains special characters need to be escape with double {{}}.
            /// </remarks>
            void LogError(object context, Exception exception, string messageFormat, params object[] args);

            /// <summary>
            /// Log warning message.
            /// </summary>
            /// <param name="context">The content, the text was created from.</param>
            /// <param name="message">The text to log.</param>
            void LogWarning(object context, string message);

            /// <summary>
            /// Log warning message.
            /// </summary>
            /// <param name="context">The content, the text was created from.</param>
            /// <param name="exception">Log the exception as the reason for this message.</param>
            /// <param name="message">The text to log.</param>
            void LogWarning(object context, Exception exception, string message);

            /// <summary>
            /// Log formatted warning message.
            /// </summary>
            /// <param name="context">The content, the text was created from.</param>
            /// <param name="messageFormat">The format of the text to log.</param>
            /// <param name="args">A list of parameters.</param>
            /// <remarks>See the ComponentLoggingServices.cs file for the documentation of the messageFormat parameter.
            /// Be careful with messageFormat string, if it contains special characters need to be escape with double {{}}.
            /// </remarks>
            void LogWarning(object context, string messageFormat, params object[] args);

            /// <summary>
            /// Log formatted warning message.
            /// </summary>
            /// <param name="context">The content, the text was created from.</param>
            /// <param name="exception">Log the exception as the reason for this message.</param>
            /// <param name="messageFormat">The format of the text to log.</param>
            /// <param name="args">A list of parameters.</param>
            /// <remarks>See the ComponentLoggingServices.cs file for the documentation of the messageFormat parameter.
            /// Be careful with messageFormat string, if it contains special characters need to be escape with double {{}}.
            /// </remarks>
            void LogWarning(object context, Exception exception, string messageFormat, params object[] args);

            /// <summary>
            /// Log informational message.
            /// </summary>
            /// <param name="context">The content, the text was created from.</param>
            /// <param name="message">The text to log.</param>
            void LogInfo(object context, string message);

            /// <summary>
            /// Log formatted informational message.
            /// </summary>
            /// <param name="context">The content, the text was created from.</param>
            /// <param name="messageFormat">The format of the text to log.</param>
            /// <param name="args">A list of parameters.</param>
            /// <remarks>See the ComponentLoggingServices.cs file for the documentation of the messageFormat parameter.
            /// Be careful with messageFormat string, if it contains special characters need to be escape with double {{}}.
            /// </remarks>
            void LogInfo(object context, string messageFormat, params object[] args);

            /// <summary>
            /// Log verbose message.
            /// </summary>
            /// <param name="context">The content, the text was created from.</param>
            /// <param name="message">The text to log.</param>
            void LogVerbose(object context, string message);

            /// <summary>
            /// Log formatted verbose message.
            /// </summary>
            /// <param name="context">The content, the text was created from.</param>
            /// <param name="messageFormat">The format of the text to log.</param>
            /// <param name="args">A list of parameters.</param>
            /// <remarks>See the ComponentLoggingServices.cs file for the documentation of the messageFormat parameter.
            /// Be careful with messageFormat string, if it contains special characters need to be escape with double {{}}.
            /// </remarks>
            void LogVerbose(object context, string messageFormat, params object[] args);
      }
}
