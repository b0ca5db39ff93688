/*
 * Sets up exception handling for two access-control signals, BeginGetAllDataInfo and
 * BeginEnableParameters, and declares the parameter object for enabling parameters. The static
 * constructor gives each signal a list of expected exception types. It also gives each a factory
 * that wraps an inner exception in an FdtOperationFailedException whose message names the signal.
 * The two factories differ only in which signal type they cast to.
 * ICustomConfiguration.BeginEnableParametersParameters carries the accessible data item ids, which
 * are fixed once it is constructed.
 */
using System;
using System.Collections.Generic;
using Fdt.Dtm.DataAccess;
using Fdt.Exceptions;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
    
    internal static partial class FdtSignal
    {

        internal static partial class Dtm
        {
            internal static partial class AccessControl
            {

                /// <summary>
                /// This class/interface is for internal use only!!!
                /// </summary>
                internal partial class IInstanceCustomConfiguration
                {
                    /// <summary>
                    /// The runtime runs this once, before the first use of
                    /// IInstanceCustomConfiguration's static members. The field initializers of
                    /// those members run before this body, so BeginGetAllDataInfo and
                    /// BeginEnableParameters already exist when their handlers are assigned here.
                    /// </summary>
                    static IInstanceCustomConfiguration()
                    {
                        // The list replaces any ExpectedExceptions value the signal already held.
                        // Its three types are the base set that BeginEnableParameters extends
                        // below.
                        BeginGetAllDataInfo.ExpectedExceptions = new List<Type>{typeof(FdtInvalidReferenceException), 
                                                                                typeof(FdtInvalidStateException), 
                                                                                typeof(FdtOperationFailedException)};
                        // The factory receives the signal being processed and the inner exception,
                        // and returns the exception to raise in their place.
                        BeginGetAllDataInfo.CreateDefaultException = (processingSignal, innerException) =>
                            {
                                // Cast turns the general processing signal into this signal's
                                // typed form so that FullName can be read. It is the
                                // BeginGetAllDataInfo cast, so this factory belongs to that signal
                                // only.
                                var signalCasted = FdtSignal.Dtm.AccessControl.IInstanceCustomConfiguration.BeginGetAllDataInfo.Cast(processingSignal);

                                // The "{0}" placeholder is filled with the signal's FullName. The
                                // inner exception is passed through as the cause rather than being
                                // dropped.
                                return CommonComponent.Infrastructure.Logging.ExceptionFactory.FdtOperationFailedException(
                                            innerException, "The device model has raised an exception during the {0} call.", signalCasted.FullName);
                            };
                        
                        // This list has five types: the three above plus
                        // FdtInvalidDataObjectException and FdtInvalidUserPermissionsException.
                        BeginEnableParameters.ExpectedExceptions = new List<Type>{typeof(FdtInvalidReferenceException), 
                                                                                  typeof(FdtInvalidStateException), 
                                                                                  typeof(FdtOperationFailedException), 
                                                                                  typeof(FdtInvalidDataObjectException), 
                                                                                  typeof(FdtInvalidUserPermissionsException)};
                        // This factory matches the one above except for the signal type it casts
                        // to. A change to the message text has to be made in both places.
                        BeginEnableParameters.CreateDefaultException = (processingSignal, innerException) =>
                            {
                                var signalCasted = FdtSignal.Dtm.AccessControl.IInstanceCustomConfiguration.BeginEnableParameters.Cast(processingSignal);

                                return CommonComponent.Infrastructure.Logging.ExceptionFactory.FdtOperationFailedException(
                                            innerException, "The device model has raised an exception during the {0} call.", signalCasted.FullName);
                            };
                    }
                }

                /// <summary>
                /// This class/interface is for internal use only!!!
                /// </summary>
                internal class ICustomConfiguration
                {
                    /// <summary>
                    /// Holds the argument of an enable-parameters call. The constructor is
                    /// internal, so only this assembly can create it, and the private setter keeps
                    /// the list fixed after construction.
                    /// </summary>
                    public class BeginEnableParametersParameters
                    {
                        public FdtList<IdReference> AccessibleDataItemIds { get; private set; }
                        #region Constructor(s)
                        internal BeginEnableParametersParameters(FdtList<IdReference> accessibleDataItemIds)
                        {
                            // The list reference is stored as given and is not checked for null or
                            // copied.
                            AccessibleDataItemIds = accessibleDataItemIds;
                        }
                        #endregion
                    }
                }
            }
        }
    }
}
