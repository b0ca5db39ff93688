/*
 * Builds and returns the exception objects the component throws, one family of overloads per
 * exception type, without throwing them; callers write throw ExceptionFactory.X(...), so the stack
 * trace starts where the caller throws. Most families follow one grid: a plain message or a
 * composite format string, with or without an inner exception, and with or without a context
 * object plus IDtmLogger. Format strings are always expanded with CultureInfo.InvariantCulture, so
 * numbers read the same on every machine. The logging forms check the logger, format, write the
 * error and then construct. No state is kept between calls.
 */
using System;
using System.Globalization;
using System.IO;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Exceptions;
namespace Fdt.Dtm.CommonComponent.Infrastructure.Logging
{
    /// <summary>
    /// A class containing factory method for all the necessary exceptions - used by the DTM.
    /// Basically a dumb factory class, no logic is implemented inside.
    /// </summary>
    internal static class ExceptionFactory
    {
        // Fdt.Exceptions

        public static FdtOperationFailedException FdtOperationFailedException(string message)
        {
            // Hands the text straight to the constructor with no formatting, so braces such as
            // "{0}" in it stay literal characters in the message rather than being parsed.
            return new FdtOperationFailedException(message);
        }
        /// <summary>
        /// Inner-exception overloads take the cause first and the message second, while the
        /// constructors expect the cause last, so each one reorders the two when calling the
        /// constructor; a null cause is passed along unchecked.
        /// </summary>
        public static FdtOperationFailedException FdtOperationFailedException(Exception innerException, string message)
        {
            return new FdtOperationFailedException(message, innerException);
        }
        /// <summary>
        /// The compiler picks this overload only when at least one value follows the format string;
        /// a lone string binds to the plain overload above. Example: ("Block {0} of {1} failed", 3,
        /// 8) yields "Block 3 of 8 failed". An index with no matching value, such as {2} here,
        /// makes string.Format throw FormatException, and that replaces the exception the caller
        /// meant to raise.
        /// </summary>
        public static FdtOperationFailedException FdtOperationFailedException(string messageFormat, params object[] args)
        {
            // InvariantCulture fixes number formatting: a value 2.5 formats as "2.5" even when the
            // thread culture would write a decimal comma, so the same failure reads the same
            // everywhere.
            return new FdtOperationFailedException(string.Format(CultureInfo.InvariantCulture, messageFormat, args));
        }
        /// <summary>
        /// The format runs before construction, so a bad format string fails before the cause is
        /// attached to anything.
        /// </summary>
        public static FdtOperationFailedException FdtOperationFailedException(Exception innerException, string messageFormat, params object[] args)
        {
            return new FdtOperationFailedException(string.Format(CultureInfo.InvariantCulture, messageFormat, args), innerException);
        }
        /// <summary>
        /// Logging form: the context and the message go to the logger's LogError, while the
        /// returned exception carries only the message. Context is not stored on the exception and
        /// is passed on without a null check.
        /// </summary>
        public static FdtOperationFailedException FdtOperationFailedException(object context, IDtmLogger logger, string message)
        {
            // The logger is checked before anything else, so a null logger throws
            // ArgumentNullException at once, nothing is logged, and the intended exception is
            // never built.
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            // The entry is written when the exception is created, not when it is thrown, so it
            // appears in the log even if the caller later discards the returned exception.
            logger.LogError(context, message);
            // The returned exception is new and not yet thrown; its stack trace is filled in only
            // when the caller throws it.
            return new FdtOperationFailedException(message);
        }

        /// <summary>
        /// Hands the cause to LogError as well as to the constructor, so the log entry and the
        /// exception chain refer to the same inner exception.
        /// </summary>
        public static FdtOperationFailedException FdtOperationFailedException(object context, IDtmLogger logger, Exception innerException, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, innerException, message);
            // Both LogError and the constructor receive the same cause reference, so the logged
            // error and InnerException are one instance.
            return new FdtOperationFailedException(message, innerException);
        }
        /// <summary>
        /// The only factory for this exception type. It always takes a logger and a cause and has
        /// no formatting or log-free form, so every commit failure built here is logged with its
        /// inner exception.
        /// </summary>
        public static FdtCommitTransactionFailedException FdtCommitTransactionFailedException(object context, IDtmLogger logger, Exception innerException, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, innerException, message);
            return new FdtCommitTransactionFailedException(message, innerException);
        }
        /// <summary>
        /// The text is formatted once and reused for both the log entry and the exception, so the
        /// logged message always matches Message on the returned object.
        /// </summary>
        public static FdtOperationFailedException FdtOperationFailedException(object context, IDtmLogger logger, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            // Formatting sits after the logger check but before LogError, so a FormatException
            // here leaves no log entry behind.
            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, message);
            return new FdtOperationFailedException(message);
        }
        /// <summary>
        /// The fullest form of the pattern: logger check, invariant formatting, logging with the
        /// cause, then construction. The other seven overloads of each exception family below run
        /// this same sequence with some steps dropped.
        /// </summary>
        public static FdtOperationFailedException FdtOperationFailedException(object context, IDtmLogger logger, Exception innerException, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, innerException, message);
            return new FdtOperationFailedException(message, innerException);
        }
        /// <summary>
        /// Same eight-overload grid as the FdtOperationFailedException family, producing
        /// FdtInvalidDataObjectException; only the constructed type differs.
        /// </summary>
        public static FdtInvalidDataObjectException FdtInvalidDataObjectException(string message)
        {
            return new FdtInvalidDataObjectException(message);
        }
        public static FdtInvalidDataObjectException FdtInvalidDataObjectException(Exception innerException, string message)
        {
            return new FdtInvalidDataObjectException(message, innerException);
        }
        /// <summary>
        /// A lone null after the format string binds as the args array itself, not as one value, so
        /// string.Format throws ArgumentNullException. Cast it to object to pass it as a single
        /// placeholder value.
        /// </summary>
        public static FdtInvalidDataObjectException FdtInvalidDataObjectException(string messageFormat, params object[] args)
        {
            return new FdtInvalidDataObjectException(string.Format(CultureInfo.InvariantCulture, messageFormat, args));
        }
        /// <summary>
        /// Example: (cause, "Object {0} has no entry {1}", "A7", 12) builds the message "Object A7
        /// has no entry 12" and chains cause as InnerException.
        /// </summary>
        public static FdtInvalidDataObjectException FdtInvalidDataObjectException(Exception innerException, string messageFormat, params object[] args)
        {
            return new FdtInvalidDataObjectException(string.Format(CultureInfo.InvariantCulture, messageFormat, args), innerException);
        }
        /// <summary>
        /// Logger-taking overloads begin with context and logger, which keeps them apart from the
        /// plain ones during overload resolution; both are forwarded only to LogError.
        /// </summary>
        public static FdtInvalidDataObjectException FdtInvalidDataObjectException(object context, IDtmLogger logger, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, message);
            return new FdtInvalidDataObjectException(message);
        }

        /// <summary>
        /// A null cause is passed unchanged to both LogError and the constructor.
        /// </summary>
        public static FdtInvalidDataObjectException FdtInvalidDataObjectException(object context, IDtmLogger logger, Exception innerException, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, innerException, message);
            return new FdtInvalidDataObjectException(message, innerException);
        }
        /// <summary>
        /// As in every format overload, the args array is used only by string.Format and is not
        /// kept on the exception.
        /// </summary>
        public static FdtInvalidDataObjectException FdtInvalidDataObjectException(object context, IDtmLogger logger, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, message);
            return new FdtInvalidDataObjectException(message);
        }
        public static FdtInvalidDataObjectException FdtInvalidDataObjectException(object context, IDtmLogger logger, Exception innerException, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, innerException, message);
            return new FdtInvalidDataObjectException(message, innerException);
        }
        /// <summary>
        /// Configuration-error family with the same grid. The four overloads without a logger need
        /// no IDtmLogger at all, so they work where none is at hand.
        /// </summary>
        public static FdtConfigurationErrorException FdtConfigurationErrorException(string message)
        {
            return new FdtConfigurationErrorException(message);
        }
        public static FdtConfigurationErrorException FdtConfigurationErrorException(Exception innerException, string message)
        {
            return new FdtConfigurationErrorException(message, innerException);
        }
        /// <summary>
        /// Example: ("Missing setting {0} in section {1}", "Port", "Serial") gives "Missing setting
        /// Port in section Serial".
        /// </summary>
        public static FdtConfigurationErrorException FdtConfigurationErrorException(string messageFormat, params object[] args)
        {
            return new FdtConfigurationErrorException(string.Format(CultureInfo.InvariantCulture, messageFormat, args));
        }
        public static FdtConfigurationErrorException FdtConfigurationErrorException(Exception innerException, string messageFormat, params object[] args)
        {
            return new FdtConfigurationErrorException(string.Format(CultureInfo.InvariantCulture, messageFormat, args), innerException);
        }
        /// <summary>
        /// The message is written through LogError before the method returns; the caller still has
        /// to throw the result.
        /// </summary>
        public static FdtConfigurationErrorException FdtConfigurationErrorException(object context, IDtmLogger logger, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, message);
            return new FdtConfigurationErrorException(message);
        }

        /// <summary>
        /// With a cause and a plain message, the text is logged and stored exactly as given and is
        /// never formatted.
        /// </summary>
        public static FdtConfigurationErrorException FdtConfigurationErrorException(object context, IDtmLogger logger, Exception innerException, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, innerException, message);
            return new FdtConfigurationErrorException(message, innerException);
        }
        /// <summary>
        /// Literal braces in a format string must be doubled: ("Expected {{0..{0}}}", 7) produces
        /// "Expected {0..7}". A single unmatched brace makes string.Format throw FormatException
        /// before anything is logged.
        /// </summary>
        public static FdtConfigurationErrorException FdtConfigurationErrorException(object context, IDtmLogger logger, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, message);
            return new FdtConfigurationErrorException(message);
        }
        public static FdtConfigurationErrorException FdtConfigurationErrorException(object context, IDtmLogger logger, Exception innerException, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, innerException, message);
            return new FdtConfigurationErrorException(message, innerException);
        }
        /// <summary>
        /// Invalid-value family with the same grid, producing FdtInvalidValueException.
        /// </summary>
        public static FdtInvalidValueException FdtInvalidValueException(string message)
        {
            return new FdtInvalidValueException(message);
        }
        public static FdtInvalidValueException FdtInvalidValueException(Exception innerException, string message)
        {
            return new FdtInvalidValueException(message, innerException);
        }
        /// <summary>
        /// Example with numbers: ("Value {0} exceeds limit {1}", 1250.75, 1000) gives "Value
        /// 1250.75 exceeds limit 1000" under any thread culture, because the invariant provider
        /// always uses a period as the decimal separator.
        /// </summary>
        public static FdtInvalidValueException FdtInvalidValueException(string messageFormat, params object[] args)
        {
            return new FdtInvalidValueException(string.Format(CultureInfo.InvariantCulture, messageFormat, args));
        }
        public static FdtInvalidValueException FdtInvalidValueException(Exception innerException, string messageFormat, params object[] args)
        {
            return new FdtInvalidValueException(string.Format(CultureInfo.InvariantCulture, messageFormat, args), innerException);
        }
        public static FdtInvalidValueException FdtInvalidValueException(object context, IDtmLogger logger, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, message);
            return new FdtInvalidValueException(message);
        }

        /// <summary>
        /// The text is never parsed here, so this form takes messages that contain braces, which
        /// the format overloads would reject.
        /// </summary>
        public static FdtInvalidValueException FdtInvalidValueException(object context, IDtmLogger logger, Exception innerException, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, innerException, message);
            return new FdtInvalidValueException(message, innerException);
        }
        /// <summary>
        /// Values that are not IFormattable are turned into text through their own ToString;
        /// IFormattable ones receive the invariant provider.
        /// </summary>
        public static FdtInvalidValueException FdtInvalidValueException(object context, IDtmLogger logger, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, message);
            return new FdtInvalidValueException(message);
        }
        public static FdtInvalidValueException FdtInvalidValueException(object context, IDtmLogger logger, Exception innerException, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, innerException, message);
            return new FdtInvalidValueException(message, innerException);
        }
        /// <summary>
        /// Type-id family with the same grid, producing FdtInvalidTypeIdException.
        /// </summary>
        public static FdtInvalidTypeIdException FdtInvalidTypeIdException(string message)
        {
            return new FdtInvalidTypeIdException(message);
        }
        public static FdtInvalidTypeIdException FdtInvalidTypeIdException(Exception innerException, string message)
        {
            return new FdtInvalidTypeIdException(message, innerException);
        }
        /// <summary>
        /// Example: ("Unknown type id {0}", 42) yields "Unknown type id 42".
        /// </summary>
        public static FdtInvalidTypeIdException FdtInvalidTypeIdException(string messageFormat, params object[] args)
        {
            return new FdtInvalidTypeIdException(string.Format(CultureInfo.InvariantCulture, messageFormat, args));
        }
        public static FdtInvalidTypeIdException FdtInvalidTypeIdException(Exception innerException, string messageFormat, params object[] args)
        {
            return new FdtInvalidTypeIdException(string.Format(CultureInfo.InvariantCulture, messageFormat, args), innerException);
        }
        public static FdtInvalidTypeIdException FdtInvalidTypeIdException(object context, IDtmLogger logger, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, message);
            return new FdtInvalidTypeIdException(message);
        }

        public static FdtInvalidTypeIdException FdtInvalidTypeIdException(object context, IDtmLogger logger, Exception innerException, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, innerException, message);
            return new FdtInvalidTypeIdException(message, innerException);
        }
        public static FdtInvalidTypeIdException FdtInvalidTypeIdException(object context, IDtmLogger logger, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, message);
            return new FdtInvalidTypeIdException(message);
        }
        /// <summary>
        /// Each call stands alone, with nothing cached between calls, so the same failure reported
        /// twice produces two log entries and two distinct exception objects.
        /// </summary>
        public static FdtInvalidTypeIdException FdtInvalidTypeIdException(object context, IDtmLogger logger, Exception innerException, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, innerException, message);
            return new FdtInvalidTypeIdException(message, innerException);
        }
        /// <summary>
        /// Invalid-state family with the same grid, producing FdtInvalidStateException.
        /// </summary>
        public static FdtInvalidStateException FdtInvalidStateException(string message)
        {
            return new FdtInvalidStateException(message);
        }
        public static FdtInvalidStateException FdtInvalidStateException(Exception innerException, string message)
        {
            return new FdtInvalidStateException(message, innerException);
        }
        public static FdtInvalidStateException FdtInvalidStateException(string messageFormat, params object[] args)
        {
            return new FdtInvalidStateException(string.Format(CultureInfo.InvariantCulture, messageFormat, args));
        }
        public static FdtInvalidStateException FdtInvalidStateException(Exception innerException, string messageFormat, params object[] args)
        {
            return new FdtInvalidStateException(string.Format(CultureInfo.InvariantCulture, messageFormat, args), innerException);
        }
        /// <summary>
        /// Check, log, build: the order matches the rest of the class. Reordering one family alone
        /// would make its log entries appear at a different point than those of the other exception
        /// types.
        /// </summary>
        public static FdtInvalidStateException FdtInvalidStateException(object context, IDtmLogger logger, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, message);
            return new FdtInvalidStateException(message);
        }

        /// <summary>
        /// The cause goes to LogError and becomes InnerException of the result; neither step checks
        /// it for null.
        /// </summary>
        public static FdtInvalidStateException FdtInvalidStateException(object context, IDtmLogger logger, Exception innerException, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, innerException, message);
            return new FdtInvalidStateException(message, innerException);
        }
        /// <summary>
        /// Example: (ctx, logger, "Cannot {0} while in state {1}", "connect", "Closed") logs and
        /// returns "Cannot connect while in state Closed".
        /// </summary>
        public static FdtInvalidStateException FdtInvalidStateException(object context, IDtmLogger logger, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, message);
            return new FdtInvalidStateException(message);
        }
        public static FdtInvalidStateException FdtInvalidStateException(object context, IDtmLogger logger, Exception innerException, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, innerException, message);
            return new FdtInvalidStateException(message, innerException);
        }
        /// <summary>
        /// Invalid-reference family with the same grid, producing FdtInvalidReferenceException.
        /// </summary>
        public static FdtInvalidReferenceException FdtInvalidReferenceException(string message)
        {
            return new FdtInvalidReferenceException(message);
        }
        public static FdtInvalidReferenceException FdtInvalidReferenceException(Exception innerException, string message)
        {
            return new FdtInvalidReferenceException(message, innerException);
        }
        public static FdtInvalidReferenceException FdtInvalidReferenceException(string messageFormat, params object[] args)
        {
            return new FdtInvalidReferenceException(string.Format(CultureInfo.InvariantCulture, messageFormat, args));
        }
        public static FdtInvalidReferenceException FdtInvalidReferenceException(Exception innerException, string messageFormat, params object[] args)
        {
            return new FdtInvalidReferenceException(string.Format(CultureInfo.InvariantCulture, messageFormat, args), innerException);
        }
        public static FdtInvalidReferenceException FdtInvalidReferenceException(object context, IDtmLogger logger, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, message);
            return new FdtInvalidReferenceException(message);
        }

        /// <summary>
        /// Example: (ctx, logger, ex, "Reference lost") logs "Reference lost" together with ex and
        /// returns an exception whose InnerException is ex.
        /// </summary>
        public static FdtInvalidReferenceException FdtInvalidReferenceException(object context, IDtmLogger logger, Exception innerException, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, innerException, message);
            return new FdtInvalidReferenceException(message, innerException);
        }
        public static FdtInvalidReferenceException FdtInvalidReferenceException(object context, IDtmLogger logger, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, message);
            return new FdtInvalidReferenceException(message);
        }
        public static FdtInvalidReferenceException FdtInvalidReferenceException(object context, IDtmLogger logger, Exception innerException, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, innerException, message);
            return new FdtInvalidReferenceException(message, innerException);
        }
        /// <summary>
        /// Builds the general FdtException rather than a more specific subtype, through the same
        /// eight overloads.
        /// </summary>
        public static FdtException FdtException(string message)
        {
            return new FdtException(message);
        }
        public static FdtException FdtException(Exception innerException, string message)
        {
            return new FdtException(message, innerException);
        }
        public static FdtException FdtException(string messageFormat, params object[] args)
        {
            return new FdtException(string.Format(CultureInfo.InvariantCulture, messageFormat, args));
        }
        public static FdtException FdtException(Exception innerException, string messageFormat, params object[] args)
        {
            return new FdtException(string.Format(CultureInfo.InvariantCulture, messageFormat, args), innerException);
        }
        public static FdtException FdtException(object context, IDtmLogger logger, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, message);
            return new FdtException(message);
        }

        /// <summary>
        /// The result is always of type FdtException, whatever the type of the cause it wraps.
        /// </summary>
        public static FdtException FdtException(object context, IDtmLogger logger, Exception innerException, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, innerException, message);
            return new FdtException(message, innerException);
        }
        public static FdtException FdtException(object context, IDtmLogger logger, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, message);
            return new FdtException(message);
        }
        public static FdtException FdtException(object context, IDtmLogger logger, Exception innerException, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, innerException, message);
            return new FdtException(message, innerException);
        }

        // System.ArgumentException
        public static ArgumentException ArgumentException(string paramName, string message)
        {
            // Parameters come as paramName then message, the reverse of the ArgumentException
            // constructor, so they are swapped in the call. On .NET Framework the resulting
            // Message also appends the parameter name to the text.
            return new ArgumentException(message, paramName);
        }

        public static ArgumentException ArgumentException(Exception innerException, string paramName, string message)
        {
            return new ArgumentException(message, paramName, innerException);
        }

        /// <summary>
        /// This family has no formatting overload without a cause; a caller that needs formatting
        /// but has no cause passes null for innerException.
        /// </summary>
        public static ArgumentException ArgumentException(Exception innerException, string paramName, string messageFormat, params object[] args)
        {
            return new ArgumentException(string.Format(CultureInfo.InvariantCulture, messageFormat, args), paramName, innerException);
        }

        /// <summary>
        /// Forwards to the formatting overload with no values, so the message still passes through
        /// string.Format. A literal brace must be doubled, and text such as "{0}" throws
        /// FormatException before anything is logged.
        /// </summary>
        public static ArgumentException ArgumentException(object context, IDtmLogger logger, string paramName, string message)
        {
            // The cast types the null as Exception, so it fills the innerException slot of the
            // overload below instead of a string slot.
            return ArgumentException(context, logger, (Exception)null, paramName, message);
        }
        /// <summary>
        /// Takes the same route with values for the format; the null cause again leads to the one
        /// overload that builds and logs.
        /// </summary>
        public static ArgumentException ArgumentException(object context, IDtmLogger logger, string paramName, string messageFormat, params object[] args)
        {
            return ArgumentException(context, logger, (Exception)null, paramName, messageFormat, args);
        }
        /// <summary>
        /// Unlike the Fdt families, this builds the exception before logging. It logs the new
        /// ArgumentException itself, which already wraps any cause, rather than the bare cause.
        /// </summary>
        public static ArgumentException ArgumentException(object context, IDtmLogger logger, Exception innerException, string paramName, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            // errorMessage holds only the formatted text, without the parameter-name suffix that
            // ArgumentException.Message adds, so this is what gets reported next to paramName.
            var errorMessage = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            var exception = new ArgumentException(errorMessage, paramName, innerException);

            // The log call uses its own fixed template with paramName and errorMessage as values,
            // so its wording differs from the exception's Message.
            logger.LogError(context, exception, "Invalid parameter value was found. Parameter: {0}, Error message: {1}.", paramName, errorMessage);

            return exception;
        }

        // System.ArgumentNullException
        public static ArgumentNullException ArgumentNullException(string paramName)
        {
            // The single-string constructor treats its argument as the parameter name and supplies
            // the framework's standard null-argument message.
            return new ArgumentNullException(paramName);
        }

        public static ArgumentNullException ArgumentNullException(Exception innerException, string paramName)
        {
            return new ArgumentNullException(paramName, innerException);
        }

        /// <summary>
        /// Forwards with a null cause, so every logged ArgumentNullException goes through the
        /// overload below.
        /// </summary>
        public static ArgumentNullException ArgumentNullException(object context, IDtmLogger logger, string paramName)
        {
            return ArgumentNullException(context, logger, (Exception)null, paramName);
        }

        /// <summary>
        /// Builds the exception first and logs that object, as in the ArgumentException path. The
        /// logged text comes from a fixed template whose only value is paramName.
        /// </summary>
        public static ArgumentNullException ArgumentNullException(object context, IDtmLogger logger, Exception innerException, string paramName)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            var exception = new ArgumentNullException(paramName, innerException);

            logger.LogError(context, exception, "Value of the parameter {0} cannot be null.", paramName);

            return exception;
        }

        // System.InvalidOperationException
        public static InvalidOperationException InvalidOperationException(string message)
        {
            // InvalidOperationException family: the same grid as the Fdt families, applied to the
            // framework type.
            return new InvalidOperationException(message);
        }

        public static InvalidOperationException InvalidOperationException(Exception innerException, string message)
        {
            return new InvalidOperationException(message, innerException);
        }

        /// <summary>
        /// Example: ("Session {0} is already open", 5) gives "Session 5 is already open"; with no
        /// values the plain overload is chosen instead and braces stay literal.
        /// </summary>
        public static InvalidOperationException InvalidOperationException(string messageFormat, params object[] args)
        {
            return new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, messageFormat, args));
        }

        public static InvalidOperationException InvalidOperationException(Exception innerException, string messageFormat, params object[] args)
        {
            return new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, messageFormat, args), innerException);
        }

        public static InvalidOperationException InvalidOperationException(object context, IDtmLogger logger, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, message);
            return new InvalidOperationException(message);
        }

        /// <summary>
        /// The exception is built only after LogError returns, so if the logger throws, that
        /// exception propagates in place of this one.
        /// </summary>
        public static InvalidOperationException InvalidOperationException(object context, IDtmLogger logger, Exception innerException, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, innerException, message);
            return new InvalidOperationException(message, innerException);
        }

        public static InvalidOperationException InvalidOperationException(object context, IDtmLogger logger, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, message);
            return new InvalidOperationException(message);
        }

        public static InvalidOperationException InvalidOperationException(object context, IDtmLogger logger, Exception innerException, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, innerException, message);
            return new InvalidOperationException(message, innerException);
        }

        /// <summary>
        /// Communication-channel family with the same grid, producing
        /// FdtInvalidCommunicationChannelException.
        /// </summary>
        public static FdtInvalidCommunicationChannelException FdtInvalidCommunicationChannelException(string message)
        {
            return new FdtInvalidCommunicationChannelException(message);
        }
        public static FdtInvalidCommunicationChannelException FdtInvalidCommunicationChannelException(Exception innerException, string message)
        {
            return new FdtInvalidCommunicationChannelException(message, innerException);
        }
        public static FdtInvalidCommunicationChannelException FdtInvalidCommunicationChannelException(string messageFormat, params object[] args)
        {
            return new FdtInvalidCommunicationChannelException(string.Format(CultureInfo.InvariantCulture, messageFormat, args));
        }
        public static FdtInvalidCommunicationChannelException FdtInvalidCommunicationChannelException(Exception innerException, string messageFormat, params object[] args)
        {
            return new FdtInvalidCommunicationChannelException(string.Format(CultureInfo.InvariantCulture, messageFormat, args), innerException);
        }
        public static FdtInvalidCommunicationChannelException FdtInvalidCommunicationChannelException(object context, IDtmLogger logger, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, message);
            return new FdtInvalidCommunicationChannelException(message);
        }

        public static FdtInvalidCommunicationChannelException FdtInvalidCommunicationChannelException(object context, IDtmLogger logger, Exception innerException, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, innerException, message);
            return new FdtInvalidCommunicationChannelException(message, innerException);
        }
        public static FdtInvalidCommunicationChannelException FdtInvalidCommunicationChannelException(object context, IDtmLogger logger, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, message);
            return new FdtInvalidCommunicationChannelException(message);
        }
        public static FdtInvalidCommunicationChannelException FdtInvalidCommunicationChannelException(object context, IDtmLogger logger, Exception innerException, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, innerException, message);
            return new FdtInvalidCommunicationChannelException(message, innerException);
        }

        /// <summary>
        /// Connect-refused family with the same grid, producing FdtConnectRefusedException.
        /// </summary>
        public static FdtConnectRefusedException FdtConnectRefusedException(string message)
        {
            return new FdtConnectRefusedException(message);
        }
        public static FdtConnectRefusedException FdtConnectRefusedException(Exception innerException, string message)
        {
            return new FdtConnectRefusedException(message, innerException);
        }
        public static FdtConnectRefusedException FdtConnectRefusedException(string messageFormat, params object[] args)
        {
            return new FdtConnectRefusedException(string.Format(CultureInfo.InvariantCulture, messageFormat, args));
        }
        public static FdtConnectRefusedException FdtConnectRefusedException(Exception innerException, string messageFormat, params object[] args)
        {
            return new FdtConnectRefusedException(string.Format(CultureInfo.InvariantCulture, messageFormat, args), innerException);
        }
        public static FdtConnectRefusedException FdtConnectRefusedException(object context, IDtmLogger logger, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, message);
            return new FdtConnectRefusedException(message);
        }

        public static FdtConnectRefusedException FdtConnectRefusedException(object context, IDtmLogger logger, Exception innerException, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, innerException, message);
            return new FdtConnectRefusedException(message, innerException);
        }
        public static FdtConnectRefusedException FdtConnectRefusedException(object context, IDtmLogger logger, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, message);
            return new FdtConnectRefusedException(message);
        }
        public static FdtConnectRefusedException FdtConnectRefusedException(object context, IDtmLogger logger, Exception innerException, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, innerException, message);
            return new FdtConnectRefusedException(message, innerException);
        }

        /// <summary>
        /// Cancel-failed family with the same grid, producing FdtCancelFailedException.
        /// </summary>
        public static FdtCancelFailedException FdtCancelFailedException(string message)
        {
            return new FdtCancelFailedException(message);
        }
        public static FdtCancelFailedException FdtCancelFailedException(Exception innerException, string message)
        {
            return new FdtCancelFailedException(message, innerException);
        }
        public static FdtCancelFailedException FdtCancelFailedException(string messageFormat, params object[] args)
        {
            return new FdtCancelFailedException(string.Format(CultureInfo.InvariantCulture, messageFormat, args));
        }
        public static FdtCancelFailedException FdtCancelFailedException(Exception innerException, string messageFormat, params object[] args)
        {
            return new FdtCancelFailedException(string.Format(CultureInfo.InvariantCulture, messageFormat, args), innerException);
        }
        public static FdtCancelFailedException FdtCancelFailedException(object context, IDtmLogger logger, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, message);
            return new FdtCancelFailedException(message);
        }

        /// <summary>
        /// With a plain message and a cause, the logged text and the exception message are
        /// identical.
        /// </summary>
        public static FdtCancelFailedException FdtCancelFailedException(object context, IDtmLogger logger, Exception innerException, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, innerException, message);
            return new FdtCancelFailedException(message, innerException);
        }
        public static FdtCancelFailedException FdtCancelFailedException(object context, IDtmLogger logger, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, message);
            return new FdtCancelFailedException(message);
        }
        public static FdtCancelFailedException FdtCancelFailedException(object context, IDtmLogger logger, Exception innerException, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, innerException, message);
            return new FdtCancelFailedException(message, innerException);
        }

        /// <summary>
        /// Operation-cancelled family with the same grid, producing FdtOperationCancelledException;
        /// its logged forms report through LogError like every other type here.
        /// </summary>
        public static FdtOperationCancelledException FdtOperationCancelledException(string message)
        {
            return new FdtOperationCancelledException(message);
        }
        public static FdtOperationCancelledException FdtOperationCancelledException(Exception innerException, string message)
        {
            return new FdtOperationCancelledException(message, innerException);
        }
        public static FdtOperationCancelledException FdtOperationCancelledException(string messageFormat, params object[] args)
        {
            return new FdtOperationCancelledException(string.Format(CultureInfo.InvariantCulture, messageFormat, args));
        }
        public static FdtOperationCancelledException FdtOperationCancelledException(Exception innerException, string messageFormat, params object[] args)
        {
            return new FdtOperationCancelledException(string.Format(CultureInfo.InvariantCulture, messageFormat, args), innerException);
        }
        public static FdtOperationCancelledException FdtOperationCancelledException(object context, IDtmLogger logger, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, message);
            return new FdtOperationCancelledException(message);
        }

        public static FdtOperationCancelledException FdtOperationCancelledException(object context, IDtmLogger logger, Exception innerException, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, innerException, message);
            return new FdtOperationCancelledException(message, innerException);
        }
        public static FdtOperationCancelledException FdtOperationCancelledException(object context, IDtmLogger logger, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, message);
            return new FdtOperationCancelledException(message);
        }
        public static FdtOperationCancelledException FdtOperationCancelledException(object context, IDtmLogger logger, Exception innerException, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, innerException, message);
            return new FdtOperationCancelledException(message, innerException);
        }

        /// <summary>
        /// Connection-aborted family with the same grid, producing FdtConnectionAbortedException.
        /// </summary>
        public static FdtConnectionAbortedException FdtConnectionAbortedException(string message)
        {
            return new FdtConnectionAbortedException(message);
        }
        public static FdtConnectionAbortedException FdtConnectionAbortedException(Exception innerException, string message)
        {
            return new FdtConnectionAbortedException(message, innerException);
        }
        public static FdtConnectionAbortedException FdtConnectionAbortedException(string messageFormat, params object[] args)
        {
            return new FdtConnectionAbortedException(string.Format(CultureInfo.InvariantCulture, messageFormat, args));
        }
        public static FdtConnectionAbortedException FdtConnectionAbortedException(Exception innerException, string messageFormat, params object[] args)
        {
            return new FdtConnectionAbortedException(string.Format(CultureInfo.InvariantCulture, messageFormat, args), innerException);
        }
        public static FdtConnectionAbortedException FdtConnectionAbortedException(object context, IDtmLogger logger, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, message);
            return new FdtConnectionAbortedException(message);
        }

        public static FdtConnectionAbortedException FdtConnectionAbortedException(object context, IDtmLogger logger, Exception innerException, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, innerException, message);
            return new FdtConnectionAbortedException(message, innerException);
        }
        public static FdtConnectionAbortedException FdtConnectionAbortedException(object context, IDtmLogger logger, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, message);
            return new FdtConnectionAbortedException(message);
        }
        public static FdtConnectionAbortedException FdtConnectionAbortedException(object context, IDtmLogger logger, Exception innerException, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, innerException, message);
            return new FdtConnectionAbortedException(message, innerException);
        }

        // System.ObjectDisposedException
        public static ObjectDisposedException ObjectDisposedException(string objectName)
        {
            // The single-string constructor treats its argument as the name of the disposed object
            // and builds the framework's standard disposed-object message around it.
            return new ObjectDisposedException(objectName);
        }

        public static ObjectDisposedException ObjectDisposedException(Exception innerException, string message)
        {
            // With a cause, the (message, innerException) constructor is used, so here the string
            // becomes the message and no object name is recorded.
            return new ObjectDisposedException(message, innerException);
        }
        public static ObjectDisposedException ObjectDisposedException(object context, IDtmLogger logger, string message)
        {
            // Forwards with a null cause to the overload below, which does the check, construction
            // and logging.
            return ObjectDisposedException(context, logger, (Exception)null, message);
        }
        /// <summary>
        /// Builds first and then logs the new exception object, as in the Argument paths. This
        /// family has no formatting overloads, so its message never goes through string.Format.
        /// </summary>
        public static ObjectDisposedException ObjectDisposedException(object context, IDtmLogger logger, Exception innerException, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            var exception = new ObjectDisposedException(message, innerException);
            logger.LogError(context, exception, message);

            return exception;
        }

        // System.IO.FileLoadException
        public static FileLoadException FileLoadException(string message)
        {
            // FileLoadException family with the same grid. The string constructors set only the
            // message, so no file name is recorded on the exception.
            return new FileLoadException(message);
        }

        public static FileLoadException FileLoadException(Exception innerException, string message)
        {
            return new FileLoadException(message, innerException);
        }
        /// <summary>
        /// Example: ("Could not load {0}", "driver.dll") gives "Could not load driver.dll"; the
        /// name appears only in the text, not in FileName.
        /// </summary>
        public static FileLoadException FileLoadException(string messageFormat, params object[] args)
        {
            return new FileLoadException(string.Format(CultureInfo.InvariantCulture, messageFormat, args));
        }

        public static FileLoadException FileLoadException(Exception innerException, string messageFormat, params object[] args)
        {
            return new FileLoadException(string.Format(CultureInfo.InvariantCulture, messageFormat, args), innerException);
        }

        public static FileLoadException FileLoadException(object context, IDtmLogger logger, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, message);
            return new FileLoadException(message);
        }

        /// <summary>
        /// Logs the cause rather than the new FileLoadException, matching the Fdt families and
        /// unlike the Argument and disposed-object paths.
        /// </summary>
        public static FileLoadException FileLoadException(object context, IDtmLogger logger, Exception innerException, string message)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            logger.LogError(context, innerException, message);
            return new FileLoadException(message, innerException);
        }

        public static FileLoadException FileLoadException(object context, IDtmLogger logger, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, message);
            return new FileLoadException(message);
        }

        /// <summary>
        /// The last full form keeps the same order of check, format, log and construct as the Fdt
        /// families, with the formatted text shared by the log entry and the exception.
        /// </summary>
        public static FileLoadException FileLoadException(object context, IDtmLogger logger, Exception innerException, string messageFormat, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            var message = string.Format(CultureInfo.InvariantCulture, messageFormat, args);
            logger.LogError(context, innerException, message);
            return new FileLoadException(message, innerException);
        }
    }
}
