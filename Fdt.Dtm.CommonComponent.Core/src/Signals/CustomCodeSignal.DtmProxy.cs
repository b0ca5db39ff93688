/*
 * Configures the signals through which the common component calls the frame application's
 * DtmProxy. Each nested class declares typed signals whose type arguments are the owner, a
 * parameters type and a result type, with VoidSignalResult for calls that return nothing. Static
 * constructors then give many of these signals a list of expected Fdt exception types and a
 * factory for wrapping other exceptions. Each factory casts the processing signal back to its own
 * typed signal, reads FullName and formats it into the message. The parameters classes pass the
 * originating IDtmProxy to DtmProxySignalParameters and keep the call's arguments in properties
 * that only their constructors set.
 */
namespace Fdt.Dtm.CommonComponent.Core.Signals {
    using System;
    using System.Collections.Generic;

    using Fdt;
    using Fdt.Dtm.CommonComponent.Contract;
    using Fdt.Dtm.CommonComponent.Infrastructure;
    using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
    using Fdt.Dtm.DataAccess;
    using Fdt.Dtm.IO;
    using Fdt.Dtm.Network;
    using Fdt.Dtm.Reporting;
    using Fdt.Exceptions;
    using Fdt.Frame;

    #region Frame interactions

    internal static partial class CustomCodeSignal {
        #region DTM
        internal static partial class CommonComponent {
            internal partial class Frame {
                internal partial class DtmProxy {
                    internal partial class IInstanceData {
                        /// <summary>
                        /// Runs once, before any static member of this class is first used, and
                        /// configures the six data-access signals. Begin signals default to
                        /// FdtOperationFailedException and Cancel signals to
                        /// FdtCancelFailedException, and each default type also appears in that
                        /// signal's own expected list.
                        /// </summary>
                        static IInstanceData() {
                            // Lists FdtCommunicationErrorException and
                            // FdtConnectionAbortedException, which the BeginRead and BeginWrite
                            // lists do not include.
                            BeginGetDataInfo.ExpectedExceptions = new List<Type>() {
                                typeof(FdtInvalidReferenceException),
                                typeof(FdtInvalidStateException),
                                typeof(FdtOperationFailedException),
                                typeof(FdtOperationCancelledException),
                                typeof(FdtCommunicationErrorException),
                                typeof(FdtConnectRefusedException),
                                typeof(FdtConnectionAbortedException),
                                typeof(FdtDeviceTypeNotSupportedException)
                            };
                            // Example: if processing BeginGetDataInfo raises an exception, this
                            // factory receives that signal and the exception, casts the signal to
                            // reach FullName, and returns an FdtOperationFailedException. The
                            // message has FullName in place of {0}, and the original exception is
                            // passed along as innerException.
                            BeginGetDataInfo.CreateDefaultException = (processingSignal, innerException) => {
                                var castedSignal = BeginGetDataInfo.Cast(processingSignal);
                                return ExceptionFactory.FdtOperationFailedException(
                                    innerException,
                                    "The frame application has raised an exception during the {0} call.",
                                    castedSignal.FullName);
                            };

                            // All three Cancel signals in this class share this short list:
                            // reference, state and cancel-failed exceptions.
                            CancelGetDataInfo.ExpectedExceptions = new List<Type>() {
                                typeof(FdtInvalidReferenceException), 
                                typeof(FdtInvalidStateException),
                                typeof(FdtCancelFailedException),
                            };
                            // Cancel signals are wrapped as FdtCancelFailedException, so a failed
                            // cancel is reported as a different exception type from a failed
                            // Begin.
                            CancelGetDataInfo.CreateDefaultException = (processingSignal, innerException) => {
                                var castedSignal = CancelGetDataInfo.Cast(processingSignal);
                                return ExceptionFactory.FdtCancelFailedException(
                                    innerException,
                                    "The frame application has raised an exception during the {0} call.",
                                    castedSignal.FullName);
                            };

                            // On top of the reference, state, failure and cancellation types,
                            // BeginRead lists FdtConnectRefusedException,
                            // FdtDeviceTypeNotSupportedException, FdtInvalidDataObjectException
                            // and FdtNoReadAccessException.
                            BeginRead.ExpectedExceptions = new List<Type>() {
                                typeof(FdtInvalidReferenceException),
                                typeof(FdtInvalidStateException),
                                typeof(FdtOperationFailedException),
                                typeof(FdtOperationCancelledException),
                                typeof(FdtConnectRefusedException),
                                typeof(FdtDeviceTypeNotSupportedException),
                                typeof(FdtInvalidDataObjectException),
                                typeof(FdtNoReadAccessException)
                            };
                            // Same shape as the BeginGetDataInfo factory, but its message names
                            // the device model instead of the frame application.
                            BeginRead.CreateDefaultException = (processingSignal, innerException) => {
                                var castedSignal = BeginRead.Cast(processingSignal);
                                return ExceptionFactory.FdtOperationFailedException(
                                    innerException,
                                    "The device model has raised an exception during the {0} call.",
                                    castedSignal.FullName);
                            };

                            CancelRead.ExpectedExceptions = new List<Type>() {
                                typeof(FdtInvalidReferenceException), 
                                typeof(FdtInvalidStateException),
                                typeof(FdtCancelFailedException),
                            };
                            CancelRead.CreateDefaultException = (processingSignal, innerException) => {
                                var castedSignal = CancelRead.Cast(processingSignal);
                                return ExceptionFactory.FdtCancelFailedException(
                                    innerException,
                                    "The frame application has raised an exception during the {0} call.",
                                    castedSignal.FullName);
                            };

                            // The longest expected list in this file. Beyond the read cases it
                            // adds permission, value, dataset-lock, commit-transaction and
                            // no-write-access failures.
                            BeginWrite.ExpectedExceptions = new List<Type>() {
                                typeof(FdtInvalidReferenceException),
                                typeof(FdtInvalidStateException),
                                typeof(FdtOperationFailedException),
                                typeof(FdtOperationCancelledException),
                                typeof(FdtConnectRefusedException),
                                typeof(FdtDeviceTypeNotSupportedException),
                                typeof(FdtInvalidUserPermissionsException),
                                typeof(FdtInvalidValueException),
                                typeof(FdtInvalidDataObjectException),
                                typeof(FdtLockDatasetException),
                                typeof(FdtCommitTransactionFailedException),
                                typeof(FdtNoWriteAccessException)
                            };
                            // Like the BeginRead factory, this message names the device model.
                            BeginWrite.CreateDefaultException = (processingSignal, innerException) => {
                                var castedSignal = BeginWrite.Cast(processingSignal);
                                return ExceptionFactory.FdtOperationFailedException(
                                    innerException,
                                    "The device model has raised an exception during the {0} call.",
                                    castedSignal.FullName);
                            };

                            CancelWrite.ExpectedExceptions = new List<Type>() {
                                typeof(FdtInvalidReferenceException), 
                                typeof(FdtInvalidStateException),
                                typeof(FdtCancelFailedException),
                            };
                            CancelWrite.CreateDefaultException = (processingSignal, innerException) => {
                                var castedSignal = CancelWrite.Cast(processingSignal);
                                return ExceptionFactory.FdtCancelFailedException(
                                    innerException,
                                    "The frame application has raised an exception during the {0} call.",
                                    castedSignal.FullName);
                            };
                        }

                        /// <summary>
                        /// Carries only the originating proxy. The read and write parameters below
                        /// add their request lists on top of it.
                        /// </summary>
                        public class BeginGetDataInfoParameters : DtmProxySignalParameters {
                            internal BeginGetDataInfoParameters(Fdt.Frame.IDtmProxy originalDtmProxy)
                                : base(originalDtmProxy) { }
                        }

                        public class BeginReadParameters : DtmProxySignalParameters {
                            /// <summary>
                            /// Holds the read requests exactly as passed in. The private setter is
                            /// called only by the constructor, so the reference is never reassigned
                            /// afterwards.
                            /// </summary>
                            public FdtList<ReadRequest> ReadRequests { get; private set; }
                            internal BeginReadParameters(Fdt.Frame.IDtmProxy originalDtmProxy, FdtList<ReadRequest> readRequests)
                                : base(originalDtmProxy) {
                                this.ReadRequests = readRequests;
                            }
                        }

                        public class BeginWriteParameters : DtmProxySignalParameters {
                            /// <summary>
                            /// Holds the write requests as passed in, under the same private-setter
                            /// rule as ReadRequests.
                            /// </summary>
                            public FdtList<WriteRequest> WriteRequests { get; private set; }
                            internal BeginWriteParameters(Fdt.Frame.IDtmProxy originalDtmProxy, FdtList<WriteRequest> writeRequests)
                                : base(originalDtmProxy) {
                                this.WriteRequests = writeRequests;
                            }
                        }
                    }

                    /// <summary>
                    /// Network-data calls on the proxy, plus two change notifications. The field
                    /// initialisers create all eight signals before the static constructor body
                    /// runs, so the configuration in that body always finds them assigned.
                    /// </summary>
                    internal class INetworkData {
                        /// <summary>
                        /// Result type is AddressInfo. Its parameters carry the protocol Guid.
                        /// </summary>
                        public static readonly SignalType<INetworkData, GetAddressInfoParameters, AddressInfo> GetAddressInfo = new SignalType<INetworkData, GetAddressInfoParameters, AddressInfo>("GetAddressInfo", SignalFeatures.CustomCode);
                        public static readonly SignalType<INetworkData, GetNetworkDataInfoParameters, NetworkDataInfo> GetNetworkDataInfo = new SignalType<INetworkData, GetNetworkDataInfoParameters, NetworkDataInfo>("GetNetworkDataInfo", SignalFeatures.CustomCode);
                        public static readonly SignalType<INetworkData, SetAddressInfoParameters, VoidSignalResult> SetAddressInfo = new SignalType<INetworkData, SetAddressInfoParameters, VoidSignalResult>("SetAddressInfo", SignalFeatures.CustomCode);
                        public static readonly SignalType<INetworkData, SetNetworkDataParameters, VoidSignalResult> SetNetworkData = new SignalType<INetworkData, SetNetworkDataParameters, VoidSignalResult>("SetNetworkData", SignalFeatures.CustomCode);
                        /// <summary>
                        /// Get and Set of ActiveProtocols are separate signals, named
                        /// "ActiveProtocols.Get" and "ActiveProtocols.Set". The static constructor
                        /// below configures neither of them.
                        /// </summary>
                        public static readonly SignalType<INetworkData, GetActiveProtocolsParameters, FdtList<BusCategory>> GetActiveProtocols = new SignalType<INetworkData, GetActiveProtocolsParameters, FdtList<BusCategory>>("ActiveProtocols.Get", SignalFeatures.CustomCode);
                        public static readonly SignalType<INetworkData, SetActiveProtocolsParameters, VoidSignalResult> SetActiveProtocols = new SignalType<INetworkData, SetActiveProtocolsParameters, VoidSignalResult>("ActiveProtocols.Set", SignalFeatures.CustomCode);

                        /// <summary>
                        /// Parameterless action notifications. The static constructor does not
                        /// configure them.
                        /// </summary>
                        public static readonly ActionSignalType<INetworkData> AddressInfoChanged = new ActionSignalType<INetworkData>("AddressInfoChanged", SignalFeatures.CustomCode);
                        public static readonly ActionSignalType<INetworkData> NetworkDataInfoChanged = new ActionSignalType<INetworkData>("NetworkDataInfoChanged", SignalFeatures.CustomCode);

                        static INetworkData() {
                            // GetAddressInfo also expects FdtInvalidValueException, which
                            // GetNetworkDataInfo does not. Neither list includes
                            // FdtInvalidReferenceException, unlike every IInstanceData list.
                            GetAddressInfo.ExpectedExceptions = new List<Type>() {
                                typeof(FdtInvalidStateException),
                                typeof(FdtOperationFailedException),
                                typeof(FdtInvalidValueException)
                            };
                            // Produces FdtOperationFailedException with the frame-application
                            // message, the same as the other three factories in this constructor.
                            GetAddressInfo.CreateDefaultException = (processingSignal, innerException) => {
                                var castedSignal = GetAddressInfo.Cast(processingSignal);
                                return ExceptionFactory.FdtOperationFailedException(
                                    innerException,
                                    "The frame application has raised an exception during the {0} call.",
                                    castedSignal.FullName);
                            };

                            GetNetworkDataInfo.ExpectedExceptions = new List<Type>() {
                                typeof(FdtInvalidStateException),
                                typeof(FdtOperationFailedException)
                            };
                            GetNetworkDataInfo.CreateDefaultException = (processingSignal, innerException) => {
                                var castedSignal = GetNetworkDataInfo.Cast(processingSignal);
                                return ExceptionFactory.FdtOperationFailedException(
                                    innerException,
                                    "The frame application has raised an exception during the {0} call.",
                                    castedSignal.FullName);
                            };

                            // The two setters share the same six types. They add permission,
                            // dataset-lock and commit-transaction failures to the types the
                            // getters list.
                            SetAddressInfo.ExpectedExceptions = new List<Type>() {
                                typeof(FdtInvalidStateException),
                                typeof(FdtOperationFailedException),
                                typeof(FdtInvalidUserPermissionsException),
                                typeof(FdtInvalidValueException),
                                typeof(FdtLockDatasetException),
                                typeof(FdtCommitTransactionFailedException)
                            };
                            SetAddressInfo.CreateDefaultException = (processingSignal, innerException) => {
                                var castedSignal = SetAddressInfo.Cast(processingSignal);
                                return ExceptionFactory.FdtOperationFailedException(
                                    innerException,
                                    "The frame application has raised an exception during the {0} call.",
                                    castedSignal.FullName);
                            };

                            SetNetworkData.ExpectedExceptions = new List<Type>() {
                                typeof(FdtInvalidStateException),
                                typeof(FdtOperationFailedException),
                                typeof(FdtInvalidUserPermissionsException),
                                typeof(FdtInvalidValueException),
                                typeof(FdtLockDatasetException),
                                typeof(FdtCommitTransactionFailedException)
                            };
                            SetNetworkData.CreateDefaultException = (processingSignal, innerException) => {
                                var castedSignal = SetNetworkData.Cast(processingSignal);
                                return ExceptionFactory.FdtOperationFailedException(
                                    innerException,
                                    "The frame application has raised an exception during the {0} call.",
                                    castedSignal.FullName);
                            };
                        }

                        /// <summary>
                        /// Holds the proxy and the protocol Guid for GetAddressInfo.
                        /// GetNetworkDataInfoParameters below has the same two members.
                        /// </summary>
                        public class GetAddressInfoParameters : DtmProxySignalParameters {
                            public Guid ProtocolId { get; private set; }

                            internal GetAddressInfoParameters(Fdt.Frame.IDtmProxy originalDtmProxy, Guid protocolId)
                                : base(originalDtmProxy) {
                                this.ProtocolId = protocolId;
                            }
                        }

                        public class GetNetworkDataInfoParameters : DtmProxySignalParameters {
                            public Guid ProtocolId { get; private set; }

                            internal GetNetworkDataInfoParameters(Fdt.Frame.IDtmProxy originalDtmProxy, Guid protocolId)
                                : base(originalDtmProxy) {
                                this.ProtocolId = protocolId;
                            }
                        }

                        public class SetAddressInfoParameters : DtmProxySignalParameters {
                            /// <summary>
                            /// The address info to apply, kept exactly as it was passed to the
                            /// constructor.
                            /// </summary>
                            public AddressInfo DeviceAddresses { get; private set; }

                            internal SetAddressInfoParameters(Fdt.Frame.IDtmProxy originalDtmProxy, AddressInfo deviceAddresses)
                                : base(originalDtmProxy) {
                                this.DeviceAddresses = deviceAddresses;
                            }
                        }

                        public class SetNetworkDataParameters : DtmProxySignalParameters {
                            /// <summary>
                            /// The network data passed for SetNetworkData, stored unchanged.
                            /// </summary>
                            public NetworkData NetworkData { get; private set; }

                            internal SetNetworkDataParameters(Fdt.Frame.IDtmProxy originalDtmProxy, NetworkData networkData)
                                : base(originalDtmProxy) {
                                this.NetworkData = networkData;
                            }
                        }
                        /// <summary>
                        /// Carries only the proxy, with no further arguments.
                        /// </summary>
                        public class GetActiveProtocolsParameters : DtmProxySignalParameters {
                            internal GetActiveProtocolsParameters(Fdt.Frame.IDtmProxy originalDtmProxy)
                                : base(originalDtmProxy) {
                            }
                        }

                        public class SetActiveProtocolsParameters : DtmProxySignalParameters {
                            /// <summary>
                            /// The protocol list to apply for ActiveProtocols.Set. Its type matches
                            /// the FdtList&lt;BusCategory&gt; returned by ActiveProtocols.Get.
                            /// </summary>
                            public FdtList<BusCategory> ActiveProtocols { get; private set; }

                            internal SetActiveProtocolsParameters(Fdt.Frame.IDtmProxy originalDtmProxy, FdtList<BusCategory> activeProtocols)
                                : base(originalDtmProxy) {
                                this.ActiveProtocols = activeProtocols;
                            }
                        }
                    }

                    /// <summary>
                    /// Port information from the proxy. Here it is a SignalType with a parameters
                    /// class and a PortInfo result, whereas the DeviceModel IPorts signal is an
                    /// ActionSignalType with a single type argument.
                    /// </summary>
                    internal class IPorts {
                        public static readonly SignalType<IPorts, BeginGetPortInfoParameters, PortInfo> BeginGetPortInfo = new SignalType<IPorts, BeginGetPortInfoParameters, PortInfo>("BeginGetPortInfo", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);

                        static IPorts() {
                            // Expects only the three general types: reference, state and
                            // operation-failed exceptions.
                            BeginGetPortInfo.ExpectedExceptions = new List<Type>() {
                                typeof(FdtInvalidReferenceException),
                                typeof(FdtInvalidStateException),
                                typeof(FdtOperationFailedException)
                            };
                            BeginGetPortInfo.CreateDefaultException = (processingSignal, innerException) => {
                                var castedSignal = BeginGetPortInfo.Cast(processingSignal);
                                return ExceptionFactory.FdtOperationFailedException(
                                    innerException,
                                    "The frame application has raised an exception during the {0} call.",
                                    castedSignal.FullName);
                            };
                        }

                        public class BeginGetPortInfoParameters : DtmProxySignalParameters {
                            internal BeginGetPortInfoParameters(Fdt.Frame.IDtmProxy originalDtmProxy)
                                : base(originalDtmProxy) { }
                        }
                    }

                    /// <summary>
                    /// Process data of the proxy: an asynchronous get that returns ProcessDataInfo,
                    /// a SetIOSignalInfo call with no result, and a ProcessDataChanged notification
                    /// that the static constructor does not configure.
                    /// </summary>
                    internal class IProcessData {
                        public static readonly SignalType<IProcessData, BeginGetProcessDataParameters, ProcessDataInfo> BeginGetProcessData = new SignalType<IProcessData, BeginGetProcessDataParameters, ProcessDataInfo>("BeginGetProcessData", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                        public static readonly SignalType<IProcessData, SetIOSignalInfoParameters, VoidSignalResult> SetIOSignalInfo = new SignalType<IProcessData, SetIOSignalInfoParameters, VoidSignalResult>("SetIOSignalInfo", SignalFeatures.CustomCode);

                        public static readonly ActionSignalType<IProcessData> ProcessDataChanged = new ActionSignalType<IProcessData>("ProcessDataChanged", SignalFeatures.CustomCode);

                        static IProcessData() {
                            // The get also expects FdtInvalidValueException, which the IPorts list
                            // does not include.
                            BeginGetProcessData.ExpectedExceptions = new List<Type>() {
                                typeof(FdtInvalidReferenceException),
                                typeof(FdtInvalidStateException),
                                typeof(FdtOperationFailedException),
                                typeof(FdtInvalidValueException)
                            };
                            BeginGetProcessData.CreateDefaultException = (processingSignal, innerException) => {
                                var castedSignal = BeginGetProcessData.Cast(processingSignal);
                                return ExceptionFactory.FdtOperationFailedException(
                                    innerException,
                                    "The frame application has raised an exception during the {0} call.",
                                    castedSignal.FullName);
                            };

                            // Seven types: the six shared by the INetworkData setters, plus
                            // FdtInvalidDataObjectException.
                            SetIOSignalInfo.ExpectedExceptions = new List<Type>() {
                                typeof(FdtInvalidStateException),
                                typeof(FdtOperationFailedException),
                                typeof(FdtInvalidUserPermissionsException),
                                typeof(FdtInvalidDataObjectException),
                                typeof(FdtInvalidValueException),
                                typeof(FdtLockDatasetException),
                                typeof(FdtCommitTransactionFailedException)
                            };
                            SetIOSignalInfo.CreateDefaultException = (processingSignal, innerException) => {
                                var castedSignal = SetIOSignalInfo.Cast(processingSignal);
                                return ExceptionFactory.FdtOperationFailedException(
                                    innerException,
                                    "The frame application has raised an exception during the {0} call.",
                                    castedSignal.FullName);
                            };
                        }

                        public class BeginGetProcessDataParameters : DtmProxySignalParameters {
                            /// <summary>
                            /// The protocol Guid passed for BeginGetProcessData.
                            /// </summary>
                            public Guid ProtocolId { get; private set; }
                            internal BeginGetProcessDataParameters(Fdt.Frame.IDtmProxy originalDtmProxy, Guid protocolId)
                                : base(originalDtmProxy) {
                                this.ProtocolId = protocolId;
                            }
                        }

                        /// <summary>
                        /// Bundles the four values that SetIOSignalInfo passes: protocol Guid, id,
                        /// frame-application tag and lock flag. Each is stored as given and then
                        /// only read.
                        /// </summary>
                        public class SetIOSignalInfoParameters : DtmProxySignalParameters {
                            public Guid ProtocolId { get; private set; }
                            public String Id { get; private set; }
                            public String FrameApplicationTag { get; private set; }
                            public Boolean IsLocked { get; private set; }

                            internal SetIOSignalInfoParameters(Fdt.Frame.IDtmProxy originalDtmProxy, Guid protocolId, String id, String frameApplicationTag, Boolean isLocked)
                                : base(originalDtmProxy) {
                                this.ProtocolId = protocolId;
                                this.Id = id;
                                this.FrameApplicationTag = frameApplicationTag;
                                this.IsLocked = isLocked;
                            }
                        }
                    }

                    internal partial class IReporting {
                        /// <summary>
                        /// The result type argument is written String while the constructor uses
                        /// string. Both name System.String, so the field type and the constructed
                        /// type are the same.
                        /// </summary>
                        public static readonly SignalType<IReporting, BeginGenerateReportParameters, String> BeginGenerateReport = new SignalType<IReporting, BeginGenerateReportParameters, string>("BeginGenerateReport", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                        /// <summary>
                        /// Cancel uses the shared DtmProxyCancelSignalParameters type rather than a
                        /// parameters class declared here.
                        /// </summary>
                        public static readonly SignalType<IReporting, DtmProxyCancelSignalParameters, VoidSignalResult> CancelGenerateReport = new SignalType<IReporting, DtmProxyCancelSignalParameters, VoidSignalResult>("CancelGenerateReport", SignalFeatures.CustomCode);
                        /// <summary>
                        /// Takes the IDtmProxy itself as its parameter type instead of a parameters
                        /// class, and returns ReportInfo.
                        /// </summary>
                        public static readonly SignalType<IReporting, Fdt.Frame.IDtmProxy, ReportInfo> GetReports = new SignalType<IReporting, Fdt.Frame.IDtmProxy, ReportInfo>("GetReports", SignalFeatures.CustomCode);
                    }
                }
            }
        }
        #endregion
    }
    #endregion // Frame interactions
}
