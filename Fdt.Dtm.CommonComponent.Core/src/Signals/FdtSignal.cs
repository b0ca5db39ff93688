/*
 * Configures error handling and declares signal descriptors and parameter classes for the DTM-side
 * interfaces: process image, reporting, static functions, DTM information, functions, channels and
 * UI functions. Each static constructor gives every configured signal an ExpectedExceptions list
 * of Fdt exception types and a CreateDefaultException factory. The factory casts the untyped
 * processing signal back to its typed signal and wraps the inner exception in an
 * FdtOperationFailedException, or an FdtCancelFailedException for cancel signals, with a message
 * naming the signal's FullName. Parameter classes are built through internal constructors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Frame;
using Fdt.Dtm.ProcessImage;
using System.Drawing;
using Fdt.Dtm.Functions;
using Fdt.Dtm.CommonComponent.Core.Managers.FunctionManagement;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Logging = Fdt.Dtm.CommonComponent.Infrastructure.Logging;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
    internal static partial class FdtSignal
    {
        internal static partial class Dtm
        {
            internal partial class IProcessImage
            {
                /// <summary>
                /// Runs once, after all static field initializers of IProcessImage and before the
                /// first use of any of its static members, so every signal it configures already
                /// exists and is set up before it is first used.
                /// </summary>
                static IProcessImage()
                {
                    //Setup BeginGetProcessImageInfo
                    BeginGetProcessImageInfo.ExpectedExceptions = new List<Type>
                                                                      {
                                                                          typeof (FdtInvalidReferenceException),
                                                                          typeof (FdtInvalidStateException),
                                                                          typeof (FdtOperationFailedException),
                                                                          typeof (FdtOperationCancelledException)
                                                                      };
                    // The factory receives the untyped processing signal and the inner exception,
                    // and returns an FdtOperationFailedException that keeps the inner exception.
                    BeginGetProcessImageInfo.CreateDefaultException =
                        (processingSignal, innerException) =>
                            {
                                // Cast gives back the signal in BeginGetProcessImageInfo's typed
                                // form, so its FullName can go into the message.
                                var signal = BeginGetProcessImageInfo.Cast(processingSignal);
                                // Example: for a signal whose FullName is N, the message reads
                                // "The device model has raised an exception during the N call."
                                // with innerException attached.
                                return
                                    Logging.ExceptionFactory.FdtOperationFailedException(innerException,
                                                                                         "The device model has raised an exception during the {0} call.",
                                                                                         signal.FullName);
                            };

                    //Setup CancelGetProcessImageInfo
                    CancelGetProcessImageInfo.ExpectedExceptions = new List<Type>
                                                                       {
                                                                           typeof (FdtInvalidReferenceException),
                                                                           typeof (FdtInvalidStateException),
                                                                           typeof (FdtCancelFailedException)
                                                                       };
                    // The cancel signal's factory builds an FdtCancelFailedException rather than
                    // an FdtOperationFailedException; that type is also the last entry of its
                    // expected list.
                    CancelGetProcessImageInfo.CreateDefaultException =
                        (processingSignal, innerException) =>
                            {
                                // Cast to CancelGetProcessImageInfo's typed form, only to read
                                // FullName for the message.
                                var signal = CancelGetProcessImageInfo.Cast(processingSignal);
                                return
                                    Logging.ExceptionFactory.FdtCancelFailedException(innerException,
                                                                                         "The device model has raised an exception during the {0} call.",
                                                                                         signal.FullName);
                            };

                    //Setup BeginSetProcessImageInfo
                    BeginSetProcessImageInfo.ExpectedExceptions = new List<Type>
                                                                      {
                                                                          typeof (FdtInvalidReferenceException),
                                                                          typeof (FdtInvalidStateException),
                                                                          typeof (FdtOperationFailedException),
                                                                          typeof(FdtInvalidUserPermissionsException),
                                                                          typeof(FdtInvalidValueException),
                                                                          typeof(FdtLockDatasetException),
                                                                          typeof(FdtCommitTransactionFailedException)
                                                                      };
                    // The list above has seven entries. It keeps the reference, state and
                    // operation-failed types of the get variant, drops
                    // FdtOperationCancelledException, and adds permission, invalid-value,
                    // dataset-lock and commit-failure types. The factory is the same
                    // operation-failed wrapper.
                    BeginSetProcessImageInfo.CreateDefaultException =
                        (processingSignal, innerException) =>
                            {
                                // The typed cast only supplies FullName; the set parameters are
                                // not used in the message.
                                var signal = BeginSetProcessImageInfo.Cast(processingSignal);
                                return
                                    Logging.ExceptionFactory.FdtOperationFailedException(innerException,
                                                                                         "The device model has raised an exception during the {0} call.",
                                                                                         signal.FullName);
                            };

                    //Setup SetIOSignalInfo
                    SetIOSignalInfo.ExpectedExceptions = new List<Type>
                                                                      {
                                                                          typeof (FdtInvalidStateException),
                                                                          typeof (FdtOperationFailedException),
                                                                          typeof(FdtInvalidUserPermissionsException),
                                                                          typeof(FdtInvalidValueException),
                                                                          typeof(FdtLockDatasetException),
                                                                          typeof(FdtCommitTransactionFailedException)
                                                                      };
                    // SetIOSignalInfo's expected list is BeginSetProcessImageInfo's list minus
                    // FdtInvalidReferenceException, six types in all.
                    SetIOSignalInfo.CreateDefaultException =
                        (processingSignal, innerException) =>
                        {
                            // As in the other factories, the cast result provides FullName and
                            // nothing else.
                            var signal = SetIOSignalInfo.Cast(processingSignal);
                            return
                                Logging.ExceptionFactory.FdtOperationFailedException(innerException,
                                                                                     "The device model has raised an exception during the {0} call.",
                                                                                     signal.FullName);
                        };

                    //Setup BusMasterInfo.Get
                    BusMasterInfo.Get.ExpectedExceptions = new List<Type>
                                                               {
                                                                   typeof (FdtOperationFailedException)
                                                               };
                    // BusMasterInfo is configured through its Get and Set members separately.
                    // Get's expected list holds only FdtOperationFailedException.
                    BusMasterInfo.Get.CreateDefaultException =
                        (processingSignal, innerException) =>
                            {
                                // Cast through BusMasterInfo.Get, the member this factory belongs
                                // to.
                                var signal = BusMasterInfo.Get.Cast(processingSignal);
                                return
                                    Logging.ExceptionFactory.FdtOperationFailedException(innerException,
                                                                                         "The device model has raised an exception during the {0} call.",
                                                                                         signal.FullName);
                            };
                    // The Set member expects operation-failed plus the permission, invalid-value,
                    // dataset-lock and commit-failure types also listed for the other set signals
                    // above.
                    BusMasterInfo.Set.ExpectedExceptions = new List<Type>
                                                               {
                                                                   typeof (FdtOperationFailedException),
                                                                   typeof(FdtInvalidUserPermissionsException),
                                                                   typeof(FdtInvalidValueException),
                                                                   typeof(FdtLockDatasetException),
                                                                   typeof(FdtCommitTransactionFailedException)
                                                               };
                    // The same FdtOperationFailedException wrapper as the Get member, cast through
                    // BusMasterInfo.Set.
                    BusMasterInfo.Set.CreateDefaultException =
                        (processingSignal, innerException) =>
                        {
                            var signal = BusMasterInfo.Set.Cast(processingSignal);
                            return
                                Logging.ExceptionFactory.FdtOperationFailedException(innerException,
                                                                                     "The device model has raised an exception during the {0} call.",
                                                                                     signal.FullName);
                        };
                    
                }

                #region Parameter classes

                /// <summary>
                /// Holds only the master id for a process-image read. Its setter is private, so the
                /// value is fixed once the internal constructor has run.
                /// </summary>
                public class BeginGetProcessImageInfoParameters
                {
                    public string MasterId { get; private set; }

                    /// <summary>
                    /// Stores the id without checking it, so a null or empty master id passes
                    /// through.
                    /// </summary>
                    internal BeginGetProcessImageInfoParameters(string masterId)
                    {
                        MasterId = masterId;
                    }
                }

                /// <summary>
                /// Pairs the master id with the ProcessImageInfo to apply. Both are read-only after
                /// construction.
                /// </summary>
                public class BeginSetProcessImageInfoParameters
                {
                    public string MasterId { get; private set; }
                    public ProcessImageInfo ProcessImageDescription { get; private set; }

                    /// <summary>
                    /// Both arguments are assigned as given, with no validation.
                    /// </summary>
                    internal BeginSetProcessImageInfoParameters(string masterId,
                                                                ProcessImageInfo processImageDescription)
                    {
                        MasterId = masterId;
                        ProcessImageDescription = processImageDescription;
                    }
                }

                /// <summary>
                /// Arguments of SetIOSignalInfo: the signal id, the frame application tag and a
                /// lock flag.
                /// </summary>
                public class SetIOSignalInfoParameters
                {
                    public string Id { get; private set; }
                    public string FrameApplicationTag { get; private set; }
                    public bool IsLocked { get; private set; }

                    /// <summary>
                    /// The three values are kept exactly as passed; nothing here enforces a
                    /// non-empty id or tag.
                    /// </summary>
                    internal SetIOSignalInfoParameters(string id,
                                                        string frameApplicationTag,
                                                        bool isLocked)
                    {
                        Id = id;
                        FrameApplicationTag = frameApplicationTag;
                        IsLocked = isLocked;
                    }
                }

                #endregion
            }

            /// <summary>
            /// Reporting signals on the DTM side. BeginGenerateReport takes role-access parameters
            /// and returns a string, CancelGenerateReport takes cancel-with-role parameters, and
            /// Reports is a read-only role group.
            /// </summary>
            internal class IReporting
            {
                #region Properties

                /// <summary>
                /// Declared with a string result and flagged ProcessAsynchronously, while
                /// CancelGenerateReport carries no feature flag.
                /// </summary>
                public static readonly SignalType<IReporting, BeginGenerateReportParameters,
                    string> BeginGenerateReport =
                    new SignalType<IReporting, BeginGenerateReportParameters, string>("BeginGenerateReport", SignalFeatures.ProcessAsynchronously);

                public static readonly SignalType<IReporting, CancelWithRoleSignalParameters,
                    VoidSignalResult> CancelGenerateReport = new SignalType<IReporting, CancelWithRoleSignalParameters,
                                                                VoidSignalResult>("CancelGenerateReport");

                #endregion

                #region Role signal groups

                /// <summary>
                /// A read-only role signal group over ReportInfo, a different group type from the
                /// frame proxy's Reports group.
                /// </summary>
                public static readonly ReadonlyPropertyRoleSignalGroup<IReporting, Reporting.ReportInfo> Reports =
                    new ReadonlyPropertyRoleSignalGroup<IReporting, Reporting.ReportInfo>("Reports");

                #endregion

                /// <summary>
                /// Runs after the static fields above are initialized, so BeginGenerateReport and
                /// CancelGenerateReport already hold their constructed objects here.
                /// </summary>
                static IReporting()
                {
                    //Setup BeginGenerateReport
                    BeginGenerateReport.ExpectedExceptions = new List<Type>
                                                                  {
                                                                      typeof(FdtInvalidReferenceException),
                                                                      typeof(FdtInvalidStateException),
                                                                      typeof(FdtOperationFailedException),
                                                                      typeof(FdtOperationCancelledException),
                                                                      typeof(FdtCommunicationErrorException),
                                                                      typeof(FdtConnectRefusedException), 
                                                                      typeof(FdtConnectionAbortedException),
                                                                      typeof(FdtDeviceTypeNotSupportedException),
                                                                      typeof(FdtInvalidValueException),
                                                                      typeof(FdtInvalidDataObjectException)
                                                                  };
                    // BeginGenerateReport's list has ten types, the longest in this class, adding
                    // communication, connect-refused, connection-aborted, unsupported-device-type,
                    // invalid-value and invalid-data-object exceptions. Its factory is still the
                    // generic operation-failed wrapper.
                    BeginGenerateReport.CreateDefaultException =
                        (processingSignal, innerException) =>
                        {
                            // The cast only feeds FullName into the message; report id and path
                            // are not included.
                            var signal = BeginGenerateReport.Cast(processingSignal);
                            return
                                Logging.ExceptionFactory.FdtOperationFailedException(innerException,
                                                                                        "The device model has raised an exception during the {0} call.",
                                                                                        signal.FullName);
                        };

                    //Setup CancelGenerateReport
                    CancelGenerateReport.ExpectedExceptions = new List<Type>
                                                               {
                                                                   typeof(FdtInvalidReferenceException),
                                                                   typeof(FdtInvalidStateException),
                                                                   typeof(FdtCancelFailedException)
                                                               };
                    // Cancel again maps to FdtCancelFailedException, consistent with the cancel
                    // signals of the process image.
                    CancelGenerateReport.CreateDefaultException =
                        (processingSignal, innerException) =>
                        {
                            var signal = CancelGenerateReport.Cast(processingSignal);
                            return
                                Logging.ExceptionFactory.FdtCancelFailedException(innerException,
                                                                                  "The device model has raised an exception during the {0} call.",
                                                                                  signal.FullName);
                        };
                }

                #region Parameter classes

                /// <summary>
                /// Derives from DeviceRoleAccessParameters, so the role container goes to the base
                /// constructor while the report id and directory Uri are stored here.
                /// </summary>
                public class BeginGenerateReportParameters : IDtm.DeviceRoleAccessParameters
                {
                    public int ReportId { get; private set; }
                    public Uri DirectoryPath { get; private set; }
                    
                    /// <summary>
                    /// The role container is passed on unchanged, and reportId and directoryPath
                    /// are stored without range or null checks.
                    /// </summary>
                    internal BeginGenerateReportParameters(IDeviceRoleContainer roleContainer,
                                                            int reportId,
                                                            Uri directoryPath)
                        : base(roleContainer)
                    {
                        ReportId = reportId;
                        DirectoryPath = directoryPath;
                    }
                }
               
                #endregion
            }

            /// <summary>
            /// Static-function signals: Init, a Release group with a Begin member, BeginExecute
            /// returning a FunctionResult, and CancelExecute.
            /// </summary>
            internal class IStaticFunction
            {
                #region Main Signals

                /// <summary>
                /// The field is called Init, but the signal is created with the name string
                /// "Initialize".
                /// </summary>
                public static readonly SignalType<IStaticFunction, InitializeParameters, VoidSignalResult> Init =
                    new SignalType<IStaticFunction, InitializeParameters, VoidSignalResult>(
                        "Initialize");

                /// <summary>
                /// An async signal group with a void result; only its Begin member is configured in
                /// the static constructor below.
                /// </summary>
                public static readonly AsyncSignalGroup<IStaticFunction, VoidSignalResult> Release =
                    new AsyncSignalGroup<IStaticFunction, VoidSignalResult>("Release");

                /// <summary>
                /// Flagged ProcessAsynchronously; its parameters carry the function id that the
                /// factory puts into its message.
                /// </summary>
                public static readonly SignalType<IStaticFunction, BeginExecuteParameters, FunctionResult>
                    BeginExecute =
                        new SignalType<IStaticFunction, BeginExecuteParameters, FunctionResult>(
                            "BeginExecute", SignalFeatures.ProcessAsynchronously);

                /// <summary>
                /// Takes the plain CancelSignalParameters, not the role-bearing variant used by
                /// CancelGenerateReport.
                /// </summary>
                public static readonly SignalType<IStaticFunction, CancelSignalParameters,
                    VoidSignalResult> CancelExecute = new SignalType<IStaticFunction, CancelSignalParameters,
                                                                VoidSignalResult>("CancelExecute");

                #endregion

                /// <summary>
                /// Configures the four signals once, before any static member of IStaticFunction is
                /// first used.
                /// </summary>
                static IStaticFunction()
                {
                    //Init
                    Init.ExpectedExceptions = new List<Type>
                                                {
                                                    typeof (FdtInvalidStateException),
                                                    typeof (FdtOperationFailedException),
                                                    typeof (FdtInvalidValueException)
                                                };
                    // Init expects state, operation-failed and invalid-value exceptions, and its
                    // factory wraps in FdtOperationFailedException with the signal's FullName.
                    Init.CreateDefaultException =
                        (processingSignal, innerException) =>
                            {
                                var signal = Init.Cast(processingSignal);
                                return
                                    Logging.ExceptionFactory.FdtOperationFailedException(innerException,
                                                                                            "The device model has raised an exception during the {0} call. ",
                                                                                            signal.FullName);
                            };
                    //Release
                    Release.Begin.ExpectedExceptions = new List<Type>
                                                           {
                                                               typeof (FdtInvalidStateException),
                                                               typeof (FdtOperationFailedException)
                                                           };
                    // Release is configured only through its Begin member, with a state and
                    // operation-failed expected list.
                    Release.Begin.CreateDefaultException =
                        (processingSignal, innerException) =>
                            {
                                var signal = Release.Begin.Cast(processingSignal);
                                return
                                    Logging.ExceptionFactory.FdtOperationFailedException(innerException,
                                                                                            "The device model has raised an exception during the {0} call. ",
                                                                                            signal.FullName);
                            };

                    //Setup BeginExecute
                    BeginExecute.ExpectedExceptions = new List<Type>
                                                            {
                                                                typeof(FdtInvalidReferenceException),
                                                                typeof(FdtInvalidStateException),
                                                                typeof(FdtOperationFailedException),
                                                                typeof(FdtOperationCancelledException),
                                                                typeof(FdtInvalidUserPermissionsException),
                                                                typeof(FdtInvalidValueException),
                                                                typeof(FdtInvalidDataObjectException)                                                                
                                                            };
                    // The only factories in this document that read signal parameters: after the
                    // cast, signal.Parameters.FunctionId is appended to the message.
                    BeginExecute.CreateDefaultException =
                        (processingSignal, innerException) =>
                            {
                                // The typed cast is needed here to reach Parameters. For
                                // FunctionId 7 the message ends with "Function Id: 7".
                                var signal = BeginExecute.Cast(processingSignal);
                                return
                                    Logging.ExceptionFactory.FdtOperationFailedException(innerException,
                                                                                            "The device model has raised an exception during the {0} call. Function Id: {1}",
                                                                                            signal.FullName, signal.Parameters.FunctionId);
                            };

                    //Setup CancelExecute
                    CancelExecute.ExpectedExceptions = new List<Type>
                                                            {
                                                                typeof(FdtInvalidReferenceException),
                                                                typeof(FdtInvalidStateException),
                                                                typeof(FdtCancelFailedException)
                                                            };
                    // Cancel maps to FdtCancelFailedException with the plain FullName message.
                    CancelExecute.CreateDefaultException =
                        (processingSignal, innerException) =>
                        {
                            var signal = CancelExecute.Cast(processingSignal);
                            return
                                Logging.ExceptionFactory.FdtCancelFailedException(innerException,
                                                                                    "The device model has raised an exception during the {0} call.",
                                                                                    signal.FullName);
                        };
                }

                #region Parameter classes

                /// <summary>
                /// Uses public mutable fields instead of private-set properties, so its values can
                /// be reassigned after the internal constructor sets them.
                /// </summary>
                public class InitializeParameters
                {
                    public Guid StaticFunctionTag;
                    public string DtmRootPath;
                    public ITrace FrameTrace;
                    public TraceEventType TraceLevel;

                    /// <summary>
                    /// Assigns the static function tag, root path, trace sink and trace level as
                    /// given.
                    /// </summary>
                    internal InitializeParameters(Guid staticFunctionTag, string dtmRootPath, ITrace frameTrace,
                                                    TraceEventType traceLevel)
                    {
                        StaticFunctionTag = staticFunctionTag;
                        DtmRootPath = dtmRootPath;
                        FrameTrace = frameTrace;
                        TraceLevel = traceLevel;
                    }
                }

                /// <summary>
                /// The function id plus its argument list, both read-only after construction.
                /// </summary>
                public class BeginExecuteParameters
                {
                    public int FunctionId { get; private set; }
                    public FdtList<FunctionArgument> Parameters { get; private set; }

                    /// <summary>
                    /// Neither value is checked, so an empty or null argument list is stored as is.
                    /// </summary>
                    internal BeginExecuteParameters(int functionId, FdtList<FunctionArgument> parameters)
                    {
                        FunctionId = functionId;
                        Parameters = parameters;
                    }
                }
              
                #endregion
            }

            /// <summary>
            /// The same four signals with the same name strings as IStaticFunction, but with
            /// IStaticFunction2 as the owner type and Initialize2Parameters for Init.
            /// </summary>
            internal class IStaticFunction2
            {
                #region Main Signals

                public static readonly SignalType<IStaticFunction2, Initialize2Parameters, VoidSignalResult> Init =
                    new SignalType<IStaticFunction2, Initialize2Parameters, VoidSignalResult>(
                        "Initialize");

                public static readonly AsyncSignalGroup<IStaticFunction2, VoidSignalResult> Release =
                    new AsyncSignalGroup<IStaticFunction2, VoidSignalResult>("Release");

                public static readonly SignalType<IStaticFunction2, BeginExecuteParameters, FunctionResult>
                    BeginExecute =
                        new SignalType<IStaticFunction2, BeginExecuteParameters, FunctionResult>(
                            "BeginExecute", SignalFeatures.ProcessAsynchronously);

                public static readonly SignalType<IStaticFunction2, CancelSignalParameters,
                    VoidSignalResult> CancelExecute = new SignalType<IStaticFunction2, CancelSignalParameters,
                                                                VoidSignalResult>("CancelExecute");

                #endregion

                /// <summary>
                /// Exception setup matches IStaticFunction's type for type and message for message.
                /// </summary>
                static IStaticFunction2()
                {
                    //Init
                    Init.ExpectedExceptions = new List<Type>
                                                {
                                                    typeof(FdtInvalidStateException),
                                                    typeof(FdtOperationFailedException),
                                                    typeof(FdtInvalidValueException)
                                                };
                    // Same three expected Init types and the same operation-failed wrapper as
                    // IStaticFunction.Init.
                    Init.CreateDefaultException =
                        (processingSignal, innerException) =>
                        {
                            var signal = Init.Cast(processingSignal);
                            return
                                Logging.ExceptionFactory.FdtOperationFailedException(innerException,
                                                                                        "The device model has raised an exception during the {0} call. ",
                                                                                        signal.FullName);
                        };
                    //Release
                    Release.Begin.ExpectedExceptions = new List<Type>
                                                           {
                                                               typeof(FdtInvalidStateException),
                                                               typeof(FdtOperationFailedException)
                                                           };
                    Release.Begin.CreateDefaultException =
                        (processingSignal, innerException) =>
                        {
                            var signal = Release.Begin.Cast(processingSignal);
                            return
                                Logging.ExceptionFactory.FdtOperationFailedException(innerException,
                                                                                        "The device model has raised an exception during the {0} call. ",
                                                                                        signal.FullName);
                        };

                    //Setup BeginExecute
                    BeginExecute.ExpectedExceptions = new List<Type>
                                                            {
                                                                typeof(FdtInvalidReferenceException),
                                                                typeof(FdtInvalidStateException),
                                                                typeof(FdtOperationFailedException),
                                                                typeof(FdtOperationCancelledException),
                                                                typeof(FdtInvalidUserPermissionsException),
                                                                typeof(FdtInvalidValueException),
                                                                typeof(FdtInvalidDataObjectException)
                                                            };
                    // As in IStaticFunction, this factory reads signal.Parameters.FunctionId, here
                    // through IStaticFunction2's own BeginExecuteParameters.
                    BeginExecute.CreateDefaultException =
                        (processingSignal, innerException) =>
                        {
                            var signal = BeginExecute.Cast(processingSignal);
                            return
                                Logging.ExceptionFactory.FdtOperationFailedException(innerException,
                                                                                        "The device model has raised an exception during the {0} call. Function Id: {1}",
                                                                                        signal.FullName, signal.Parameters.FunctionId);
                        };

                    //Setup CancelExecute
                    CancelExecute.ExpectedExceptions = new List<Type>
                                                            {
                                                                typeof(FdtInvalidReferenceException),
                                                                typeof(FdtInvalidStateException),
                                                                typeof(FdtCancelFailedException)
                                                            };
                    // Cancel maps to FdtCancelFailedException, as in IStaticFunction.
                    CancelExecute.CreateDefaultException =
                        (processingSignal, innerException) =>
                        {
                            var signal = CancelExecute.Cast(processingSignal);
                            return
                                Logging.ExceptionFactory.FdtCancelFailedException(innerException,
                                                                                    "The device model has raised an exception during the {0} call.",
                                                                                    signal.FullName);
                        };
                }

                #region Parameter classes

                /// <summary>
                /// Extends InitializeParameters' four values with the parent communication channel
                /// proxy, the device addresses and the network data items, all as public mutable
                /// fields.
                /// </summary>
                public class Initialize2Parameters
                {
                    public Guid StaticFunction2Tag;
                    public string DtmRootPath;
                    public ITrace FrameTrace;
                    public TraceEventType TraceLevel;
                    public ICommunicationChannelProxy ParentCommunicationChannel;
                    public Network.AddressInfo DeviceAddresses;
                    public FdtList<Network.NetworkDataItem> NetworkDataItems;

                    /// <summary>
                    /// All seven values are assigned directly, with no null or consistency checks.
                    /// </summary>
                    internal Initialize2Parameters(Guid staticFunction2Tag, string dtmRootPath, ITrace frameTrace,
                                                    TraceEventType traceLevel, ICommunicationChannelProxy parentCommunicationChannel,
                                                    Network.AddressInfo deviceAddresses, FdtList<Network.NetworkDataItem> networkDataItems)
                    {
                        StaticFunction2Tag = staticFunction2Tag;
                        DtmRootPath = dtmRootPath;
                        FrameTrace = frameTrace;
                        TraceLevel = traceLevel;
                        ParentCommunicationChannel = parentCommunicationChannel;
                        DeviceAddresses = deviceAddresses;
                        NetworkDataItems = networkDataItems;
                    }
                }

                /// <summary>
                /// A separate class from IStaticFunction.BeginExecuteParameters with the same
                /// shape. Each signal's type argument names its own class, so the two cannot be
                /// swapped.
                /// </summary>
                public class BeginExecuteParameters
                {
                    public int FunctionId { get; private set; }
                    public FdtList<FunctionArgument> Parameters { get; private set; }

                    internal BeginExecuteParameters(int functionId, FdtList<FunctionArgument> parameters)
                    {
                        FunctionId = functionId;
                        Parameters = parameters;
                    }
                }

                #endregion
            }

            /// <summary>
            /// DTM information signals: device ident info per type and bus category, an icon and a
            /// bitmap by id, DTM info, and supported types.
            /// </summary>
            internal class IDtmInformation
            {
                #region Properties

                /// <summary>
                /// Returns a list of DeviceIdentInfo for the type id and bus category given in the
                /// parameters.
                /// </summary>
                public static readonly SignalType<IDtmInformation, GetDeviceIdentInfoParameters,
                                                                  FdtList<DeviceIdentInfo>> GetDeviceIdentInfo =
                    new SignalType<IDtmInformation, GetDeviceIdentInfoParameters, FdtList<DeviceIdentInfo>>(
                        "GetDeviceIdentInfo");

                public static readonly SignalType<IDtmInformation, GetFdtIconParameters, Icon> GetFdtIcon =
                    new SignalType<IDtmInformation, GetFdtIconParameters, Icon>("GetFdtIcon");

                public static readonly SignalType<IDtmInformation, GetFdtBitmapParameters, Bitmap> GetFdtBitmap =
                    new SignalType<IDtmInformation, GetFdtBitmapParameters, Bitmap>("GetFdtBitmap");

                /// <summary>
                /// Uses the two-argument SignalType form with owner and result only, so GetDtmInfo
                /// has no parameter class.
                /// </summary>
                public static readonly SignalType<IDtmInformation, DtmInfo> GetDtmInfo = new SignalType<IDtmInformation, DtmInfo>("GetDtmInfo");

                #endregion
                #region Role signal groups

                /// <summary>
                /// Also the two-argument form, returning a list of TypeInfo, and flagged
                /// ProcessAsynchronously.
                /// </summary>
                public static readonly SignalType<IDtmInformation, FdtList<TypeInfo>> BeginGetSupportedTypes = 
                    new SignalType<IDtmInformation, FdtList<TypeInfo>>("BeginGetSupportedTypes", SignalFeatures.ProcessAsynchronously);

                #endregion

                #region Parameter classes
                
                public class GetDeviceIdentInfoParameters
                {
                    public Guid TypeId { get; private set; }
                    public BusCategory BusCategory { get; private set; }

                    /// <summary>
                    /// The two assignments are independent, so their order does not matter; both
                    /// are fixed afterwards.
                    /// </summary>
                    internal GetDeviceIdentInfoParameters(Guid typeId, BusCategory busCategory)
                    {
                        BusCategory = busCategory;
                        TypeId = typeId;
                    }
                }
                /// <summary>
                /// The icon lookup takes a single string id, stored without checks.
                /// </summary>
                public class GetFdtIconParameters 
                { 
                    public string Id { get; private set; }

                    internal GetFdtIconParameters(string id)
                    {
                        Id = id;
                    }
                }
                /// <summary>
                /// The bitmap lookup has its own class with the same single id, matching
                /// GetFdtBitmap's parameter type argument.
                /// </summary>
                public class GetFdtBitmapParameters
                {
                    public string Id { get; private set; }

                    internal GetFdtBitmapParameters(string id)
                    {
                        Id = id;
                    }
                }
                #endregion
            }

            internal class IFunction
            {
                #region Role signal groups

                /// <summary>
                /// A read-only role group over FunctionInfo, written with its full namespace.
                /// </summary>
                public static readonly ReadonlyPropertyRoleSignalGroup<IFunction, Fdt.Dtm.Functions.FunctionInfo>
                    FunctionInfo =
                        new ReadonlyPropertyRoleSignalGroup<IFunction, Fdt.Dtm.Functions.FunctionInfo>("FunctionInfo");

                #endregion
                #region Event Signals

                /// <summary>
                /// Flagged WaitOnShutdown; its owner type argument is IDtm rather than IFunction.
                /// </summary>
                public static readonly ActionSignalType<IDtm> FunctionsChanged =
                    new ActionSignalType<IDtm>("FunctionsChanged", SignalFeatures.WaitOnShutdown);
                #endregion
            }

            internal class IChannels
            {
                #region Role signal groups

                /// <summary>
                /// Two read-only, non-role groups: one over communication channel infos and one
                /// over a sequence of strings.
                /// </summary>
                public static readonly ReadonlyPropertySignalGroup<IChannels, Fdt.Dtm.Channels.CommunicationChannelInfo>
                    CommunicationChannelInfos =
                        new ReadonlyPropertySignalGroup<IChannels, Fdt.Dtm.Channels.CommunicationChannelInfo>(
                            "CommunicationChannelInfos");
                public static readonly ReadonlyPropertySignalGroup<IChannels, IEnumerable<string>> CommunicationChannels =
                    new ReadonlyPropertySignalGroup<IChannels, IEnumerable<string>>(
                        "CommunicationChannels");
                #endregion

                #region Event Signals

                /// <summary>
                /// Flagged WaitOnShutdown like FunctionsChanged, with IChannels as the owner type.
                /// </summary>
                public static readonly ActionSignalType<IChannels> ChannelsChanged =
                    new ActionSignalType<IChannels>("ChannelsChanged", SignalFeatures.WaitOnShutdown);
                #endregion

            }

            internal static partial class Ui
            {
                internal partial class IDtmUiFunction
                {
                    /// <summary>
                    /// Init is an async group taking InitParameters with a void result, while Close
                    /// yields a FunctionResult.
                    /// </summary>
                    public static readonly AsyncSignalGroup<IDtmUiFunction, InitParameters, VoidSignalResult> Init;

                    public static readonly AsyncSignalGroup<IDtmUiFunction, Fdt.Dtm.Functions.FunctionResult> Close;

                    /// <summary>
                    /// Property groups typed to a string label and a TraceEventType level.
                    /// </summary>
                    public static readonly PropertySignalGroup<IDtmUiFunction, string> DtmSystemGuiLabel;

                    public static readonly PropertySignalGroup<IDtmUiFunction, TraceEventType> TraceLevel;

                    /// <summary>
                    /// A plain action signal with no parameter or result type arguments.
                    /// </summary>
                    public static readonly ActionSignalType<IDtmUiFunction> CloseMeRequestCallback;
                }
            }

            
        }
    }
}
