/*
 * Turns call boundaries into log entries. A derived class supplies the context string, the message
 * text and the trace switch, and the nested scope objects ask it for these each time they log.
 * Synchronous, Asynchronous, AsynchronousCallback and ProgressCallback each store the direction,
 * identifier, name and optional properties in a new scope object that points back to this logger.
 * On every write a scope object checks IsTraceEnabled: when it is true the entry goes to
 * Logger.FrameTrace, otherwise to Logger. Callers must pair Entry with Exit, or the Begin and End
 * steps, themselves, because no scope object tracks or checks that order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
using Fdt.Interfaces;

namespace Fdt.Dtm.CommonComponent.Infrastructure.Logging
{
  public abstract class CallLogger
  {
    /// <summary>
    /// Shared by every scope object created from this instance. It is never null, because the
    /// constructor rejects null.
    /// </summary>
    public readonly DtmLogger Logger;

    /// <summary>
    /// Picks the marker placed in the message text. Error is used only by
    /// AsynchronousCallLogger.ExitEnd when an exception is passed.
    /// </summary>
    protected enum CallScopePosition
    {
      Entry,
      Exit,
      Error
    }

    /// <summary>
    /// Being internal, this constructor can only be reached by derived classes in this assembly.
    /// </summary>
    internal CallLogger(DtmLogger logger)
    {
      if (logger == null)
      {
        throw new ArgumentNullException("logger");
      }

      Logger = logger;
    }

    /// <summary>
    /// contextSuffix names the scope step, such as "Synchronous.Entry", and the derived class
    /// combines it with the direction to build the log context.
    /// </summary>
    protected abstract string FormatCallLogContext(CallDirection direction, string contextSuffix);

    protected abstract string FormatCallLogMessage(CallDirection direction, CallScopePosition callScopePosition, RuntimeIdentifier id, string name);

    /// <summary>
    /// Read on every write rather than cached, so changing the underlying setting affects scope
    /// objects that already exist.
    /// </summary>
    protected abstract bool IsTraceEnabled { get; }

    /// <summary>
    /// The properties dictionary is held by reference and passed to each log call, so later changes
    /// to it appear in later entries. Null is accepted.
    /// </summary>
    public SynchronousCallLogger Synchronous(CallDirection direction, RuntimeIdentifier id, string name, Dictionary<string, object> dynamicProperties = null)
    {
      return new SynchronousCallLogger(this, direction, id, name, dynamicProperties);
    }

    public AsynchronousCallLogger Asynchronous(CallDirection direction, RuntimeIdentifier id, string name, Dictionary<string, object> dynamicProperties = null)
    {
      return new AsynchronousCallLogger(this, direction, id, name, dynamicProperties);
    }

    /// <summary>
    /// The scope's constructor appends "[AsyncCallback]" to the name, so callback entries can be
    /// told apart from the call itself.
    /// </summary>
    public AsynchronousCallbackCallLogger AsynchronousCallback(CallDirection direction, RuntimeIdentifier id, string name, Dictionary<string, Object> dynamicProperties = null)
    {
      return new AsynchronousCallbackCallLogger(this, direction, id, name, CallbackType.AsyncCallback, dynamicProperties);
    }

    public AsynchronousCallbackCallLogger ProgressCallback(CallDirection direction, RuntimeIdentifier id, string name, Dictionary<string, object> dynamicProperties = null)
    {
      return new AsynchronousCallbackCallLogger(this, direction, id, name, CallbackType.ProgressCallback, dynamicProperties);
    }

    /// <summary>
    /// Throws for any value outside the three members, for example an integer cast to the enum.
    /// </summary>
    protected string FormatCallScopePosition(CallScopePosition callScopePosition)
    {
      switch (callScopePosition)
      {
        case CallScopePosition.Entry:
          return "-->";

        case CallScopePosition.Exit:
          return "<--";

        case CallScopePosition.Error:
          return "###";

        default:
          throw new ArgumentOutOfRangeException("callScopePosition");
      }
    }

    public class SynchronousCallLogger
    {
      private const string EntryContext = "Synchronous.Entry";
      private const string ExitContext = "Synchronous.Exit";

      private readonly CallDirection _Direction;
      private readonly RuntimeIdentifier _Id;
      private readonly string _Name;
      private readonly Dictionary<string, object> _DynamicProperties;
      private readonly CallLogger _CallLogger;

      internal SynchronousCallLogger(CallLogger callLogger, CallDirection direction, RuntimeIdentifier id, string name, Dictionary<string, object> dynamicProperties = null)
      {
        _Direction = direction;
        _Id = id;
        _Name = name;
        _DynamicProperties = dynamicProperties;
        _CallLogger = callLogger;
      }

      /// <summary>
      /// Both strings are built before the branch, so both logging paths get the same context and
      /// text.
      /// </summary>
      public void Entry()
      {
        var callContext = _CallLogger.FormatCallLogContext(_Direction, EntryContext);
        var messageText = _CallLogger.FormatCallLogMessage(_Direction, CallScopePosition.Entry, _Id, _Name);

        if (_CallLogger.IsTraceEnabled)
        {
          _CallLogger.Logger.FrameTrace.LogInfo(callContext, _DynamicProperties, messageText);
        }
        else
        {
          _CallLogger.Logger.LogInfo(callContext, _DynamicProperties, messageText);
        }
      }

      /// <summary>
      /// A null exception logs the exit at info level. A non-null exception logs at error level
      /// with the exception attached, but still uses the Exit marker and the Exit context, not
      /// Error.
      /// </summary>
      public void Exit(Exception exception)
      {
        var callContext = _CallLogger.FormatCallLogContext(_Direction, ExitContext);
        var messageText = _CallLogger.FormatCallLogMessage(_Direction, CallScopePosition.Exit, _Id, _Name);

        if (exception == null)
        {
          if (_CallLogger.IsTraceEnabled)
          {
            _CallLogger.Logger.FrameTrace.LogInfo(callContext, _DynamicProperties, messageText);
          }
          else
          {
            _CallLogger.Logger.LogInfo(callContext, _DynamicProperties, messageText);
          }
        }
        else
        {
          if (_CallLogger.IsTraceEnabled)
          {
            _CallLogger.Logger.FrameTrace.LogError(callContext, exception, _DynamicProperties, messageText);
          }
          else
          {
            _CallLogger.Logger.LogError(callContext, exception, _DynamicProperties, messageText);
          }
        }
      }
    }

    public class AsynchronousCallLogger
    {
      private const string BeginEntryContext = "Asynchronous.Begin.Entry";
      private const string BeginExitContext = "Asynchronous.Begin.Exit";
      private const string EndEntryContext = "Asynchronous.End.Entry";
      private const string EndExceptionContext = "Asynchronous.End.Exception";
      private const string EndExitContext = "Asynchronous.End.Exit";

      private readonly CallDirection _Direction;
      private readonly RuntimeIdentifier _Id;
      private readonly string _Name;
      private readonly Dictionary<string, object> _DynamicProperties;
      private readonly CallLogger _CallLogger;

      internal AsynchronousCallLogger(CallLogger callLogger, CallDirection direction, RuntimeIdentifier id, string name, Dictionary<string, object> dynamicProperties = null)
      {
        _Direction = direction;
        _Id = id;
        _Name = name;
        _DynamicProperties = dynamicProperties;
        _CallLogger = callLogger;
      }

      public void EntryBegin()
      {
        var callContext = _CallLogger.FormatCallLogContext(_Direction, BeginEntryContext);
        var messageText = _CallLogger.FormatCallLogMessage(_Direction, CallScopePosition.Entry, _Id, _Name);

        if (_CallLogger.IsTraceEnabled)
        {
          _CallLogger.Logger.FrameTrace.LogInfo(callContext, _DynamicProperties, messageText);
        }
        else
        {
          _CallLogger.Logger.LogInfo(callContext, _DynamicProperties, messageText);
        }
      }

      /// <summary>
      /// Always writes the info exit line first. When an exception is given, it then also writes an
      /// error to the main Logger, even when trace is enabled, and that error carries no dynamic
      /// properties.
      /// </summary>
      public void ExitBegin(Exception exception)
      {
        var callContext = _CallLogger.FormatCallLogContext(_Direction, BeginExitContext);
        var messageText = _CallLogger.FormatCallLogMessage(_Direction, CallScopePosition.Exit, _Id, _Name);

        if (_CallLogger.IsTraceEnabled)
        {
          _CallLogger.Logger.FrameTrace.LogInfo(callContext, _DynamicProperties, messageText);
        }
        else
        {
          _CallLogger.Logger.LogInfo(callContext, _DynamicProperties, messageText);
        }

        if (exception != null)
        {
          _CallLogger.Logger.LogError(callContext, exception, messageText);
        }
      }

      public void EntryEnd()
      {
        var callContext = _CallLogger.FormatCallLogContext(_Direction, EndEntryContext);
        var messageText = _CallLogger.FormatCallLogMessage(_Direction, CallScopePosition.Entry, _Id, _Name);

        if (_CallLogger.IsTraceEnabled)
        {
          _CallLogger.Logger.FrameTrace.LogInfo(callContext, _DynamicProperties, messageText);
        }
        else
        {
          _CallLogger.Logger.LogInfo(callContext, _DynamicProperties, messageText);
        }
      }

      /// <summary>
      /// Example: with an exception and both flags false, it writes an error with the "###" marker
      /// under End.Exception, then an info line under End.Exit. With logExceptionAsInfo set, the
      /// exception object itself is not logged. With no exception and logExceptionOnly set, nothing
      /// is written.
      /// </summary>
      public void ExitEnd(Exception exception, bool logExceptionOnly = false, bool logExceptionAsInfo = false)
      {
        if (exception != null)
        {
          var callContext = _CallLogger.FormatCallLogContext(_Direction, EndExceptionContext);
          var messageText = _CallLogger.FormatCallLogMessage(_Direction, CallScopePosition.Error, _Id, _Name);

          if (_CallLogger.IsTraceEnabled)
          {
            if (logExceptionAsInfo)
            {
              _CallLogger.Logger.FrameTrace.LogInfo(callContext, _DynamicProperties, messageText);
            }
            else
            {
              _CallLogger.Logger.FrameTrace.LogError(callContext, exception, _DynamicProperties, messageText);
            }
          }
          else if (logExceptionAsInfo)
          {
            _CallLogger.Logger.LogInfo(callContext, _DynamicProperties, messageText);
          }
          else
          {
            _CallLogger.Logger.LogError(callContext, exception, _DynamicProperties, messageText);
          }
        }

        // Decided by logExceptionOnly alone, whether or not an exception was passed.
        if (!logExceptionOnly)
        {
          var callContext = _CallLogger.FormatCallLogContext(_Direction, EndExitContext);
          var messageText = _CallLogger.FormatCallLogMessage(_Direction, CallScopePosition.Exit, _Id, _Name);

          if (_CallLogger.IsTraceEnabled)
          {
            _CallLogger.Logger.FrameTrace.LogInfo(callContext, _DynamicProperties, messageText);
          }
          else
          {
            _CallLogger.Logger.LogInfo(callContext, _DynamicProperties, messageText);
          }
        }
      }
    }

    /// <summary>
    /// The member name becomes part of the logged name through string.Format.
    /// </summary>
    internal enum CallbackType
    {
      AsyncCallback,
      ProgressCallback
    }

    public class AsynchronousCallbackCallLogger
    {
      private const string EntryContext = "Asynchronous.Callback.Entry";
      private const string ExitContext = "Asynchronous.Callback.Exit";

      private readonly CallDirection _Direction;
      private readonly RuntimeIdentifier _Id;
      private readonly string _Name;
      private readonly Dictionary<string, object> _DynamicProperties;
      private readonly CallLogger _CallLogger;

      internal AsynchronousCallbackCallLogger(CallLogger callLogger, CallDirection direction, RuntimeIdentifier id, string name, CallbackType callbackType, Dictionary<string, object> dynamicProperties = null)
      {
        _Direction = direction;
        _Id = id;
        _DynamicProperties = dynamicProperties;
        // Example: the name "Read" with ProgressCallback becomes "Read [ProgressCallback]". The
        // invariant culture keeps the text the same on every machine.
        _Name = string.Format(CultureInfo.InvariantCulture, "{0} [{1}]", name, callbackType);
        _CallLogger = callLogger;
      }

      public void Entry()
      {
        var callContext = _CallLogger.FormatCallLogContext(_Direction, EntryContext);
        var messageText = _CallLogger.FormatCallLogMessage(_Direction, CallScopePosition.Entry, _Id, _Name);

        if (_CallLogger.IsTraceEnabled)
        {
          _CallLogger.Logger.FrameTrace.LogInfo(callContext, _DynamicProperties, messageText);
        }
        else
        {
          _CallLogger.Logger.LogInfo(callContext, _DynamicProperties, messageText);
        }
      }

      /// <summary>
      /// Same branching as SynchronousCallLogger.Exit, but with the callback context strings.
      /// </summary>
      public void Exit(Exception exception)
      {
        var callContext = _CallLogger.FormatCallLogContext(_Direction, ExitContext);
        var messageText = _CallLogger.FormatCallLogMessage(_Direction, CallScopePosition.Exit, _Id, _Name);

        if (exception == null)
        {
          if (_CallLogger.IsTraceEnabled)
          {
            _CallLogger.Logger.FrameTrace.LogInfo(callContext, _DynamicProperties, messageText);
          }
          else
          {
            _CallLogger.Logger.LogInfo(callContext, _DynamicProperties, messageText);
          }
        }
        else
        {
          if (_CallLogger.IsTraceEnabled)
          {
            _CallLogger.Logger.FrameTrace.LogError(callContext, exception, _DynamicProperties, messageText);
          }
          else
          {
            _CallLogger.Logger.LogError(callContext, exception, _DynamicProperties, messageText);
          }
        }
      }
    }
  }
}
