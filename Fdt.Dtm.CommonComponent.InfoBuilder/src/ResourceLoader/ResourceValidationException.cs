/*
 * Creates ResourceValidationException instances whose messages are built with string.Format under
 * the invariant culture. The four New overloads chain down to the one taking an inner exception
 * and format arguments. The overloads that take a logger also log the formatted message as an
 * error before returning the exception for the caller to throw.
 */
using System;
using System.Globalization;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;

namespace Fdt.Dtm.CommonComponent.InfoBuilder.ResourceLoader
{
	/// <summary>
	/// Raised when a resource definition of the DTM is invalid; the resource loader catches it and
	/// reports it as an FDT exception.
	/// </summary>
	[Serializable]
	internal class ResourceValidationException : Exception
	{
		private ResourceValidationException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		internal static ResourceValidationException New(string messageFormat, params object[] args)
		{
			// The cast binds the call to the inner-exception overload; a bare null would bind to
			// this same overload's signature with null as the format.
			return New((Exception)null, messageFormat, args);
		}

		internal static ResourceValidationException New(Exception innerException, string messageFormat, params object[] args)
		{
			// For example, New("Resource {0} missing", "Icon") gives the message "Resource Icon
			// missing".
			return new ResourceValidationException(string.Format(CultureInfo.InvariantCulture, messageFormat, args), innerException);
		}

		internal static ResourceValidationException New(object context, DtmLogger logger, string messageFormat, params object[] args)
		{
			return New(context, logger, null, messageFormat, args);
		}

		internal static ResourceValidationException New(object context, DtmLogger logger, Exception innerException, string messageFormat, params object[] args)
		{
			var exception = New(innerException, messageFormat, args);
			// When an inner exception is given, it goes to the log together with the formatted
			// message.
			if (innerException != null)
			{
				logger.LogError(context, innerException, exception.Message);
			}
			else
			{
				logger.LogError(context, exception.Message);
			}
			return exception;
		}
	}
}
