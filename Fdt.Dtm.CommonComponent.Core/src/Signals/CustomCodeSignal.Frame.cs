namespace Fdt.Dtm.CommonComponent.Core.Signals
{
    using System;
    using System.Collections.Generic;
    using Fdt.Communication;
    using Fdt.Dtm.CommonComponent.InfoBuilder;
    using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
    using Fdt.Dtm.Comparison;
    using Fdt.Dtm.ProcessImage;
    using Fdt.Frame;
    using Fdt.Frame.AuditTrail;

    internal static partial class CustomCodeSignal
    {
        internal static partial class CommonComponent
        {
            internal partial class Frame
            {
                internal partial class ITopology
                {
                    /// <summary>Used to add a child DTM to the network.</summary>
                    public class BeginAddChildParameters
                    {
                        /// <summary>
                        /// Initializes a new instance of the <see cref = "BeginAddChildParameters" /> class.
                        /// </summary>
                        /// <param name = "dtmTypeInfo">Information about the frame application Device DTM.</param>
                        /// <param name = "destinationChannel">The unique identifier of the frame application to connect to.</param>
                        /// <param name = "dtmSystemTagOfNewPredecessor">The description of the frame application Device DTM position.</param>
                        internal BeginAddChildParameters(TypeInfo dtmTypeInfo, ChannelReference destinationChannel, System.Guid dtmSystemTagOfNewPredecessor)
                        {
                            this.DtmTypeInfo = dtmTypeInfo;
                            this.DestinationChannel = destinationChannel;
                            this.DtmSystemTagOfNewPredecessor = dtmSystemTagOfNewPredecessor;
                        }

                        /// <summary>Gets the DTM type information object.</summary>
                        public TypeInfo DtmTypeInfo { get; private set; }

                        /// <summary>Gets the destination channel object.</summary>
                        public ChannelReference DestinationChannel { get; private set; }

                        /// <summary>Gets the DTM system tag of the new predecessor.</summary>
                        public System.Guid DtmSystemTagOfNewPredecessor { get; private set; }
                    }

                    /// <summary>Used to get a DTM by its system tag.</summary>
                    public class BeginGetDtmParameters
                    {
                        /// <summary>
                        /// Initializes a new instance of the <see cref = "BeginGetDtmParameters" /> class.
                        /// </summary>
                        /// <param name = "dtmSystemTag">The DTM system tag object.</param>
                        internal BeginGetDtmParameters(System.Guid dtmSystemTag)
                        {
                            this.DtmSystemTag = dtmSystemTag;
                        }

                        /// <summary>Gets the DTM system tag.</summary>
                        public System.Guid DtmSystemTag { get; private set; }
                    }

                    /// <summary>Used to move a child DTM from one position to another.</summary>
                    public class BeginMoveChildParameters
                    {
                        /// <summary>
                        /// Initializes a new instance of the <see cref = "BeginMoveChildParameters" /> class.
                        /// </summary>
                        /// <param name = "dtmSystemTag">The DTM system tag object.</param>
                        /// <param name = "sourceChannel">The source channel object.</param>
                        /// <param name = "destinationChannel">The destination channel object.</param>
                        /// <param name = "dtmSystemTagOfNewPredecessor">The DTM System Tag Of New Predecessor object.</param>
                        internal BeginMoveChildParameters(System.Guid dtmSystemTag, ChannelReference sourceChannel, ChannelReference destinationChannel, System.Guid dtmSystemTagOfNewPredecessor)
                        {
                            this.DtmSystemTag = dtmSystemTag;
                            this.SourceChannel = sourceChannel;
                            this.DestinationChannel = destinationChannel;
                            this.DtmSystemTagOfNewPredecessor = dtmSystemTagOfNewPredecessor;
                        }

                        /// <summary>Gets the DTM system tag of the child to be moved.</summary>
                        public System.Guid DtmSystemTag { get; private set; }

                        /// <summary>Gets the source channel object of the child to be moved.</summary>
                        public ChannelReference SourceChannel { get; private set; }

                        /// <summary>Gets the destination channel object to be moved.</summary>
                        public ChannelReference DestinationChannel { get; private set; }

                        /// <summary>Gets the DTM system tag for the new child's position.</summary>
                        public System.Guid DtmSystemTagOfNewPredecessor { get; private set; }
                    }

                    /// <summary>Used to remove a child DTM from the network.</summary>
                    public class BeginRemoveChildParameters
                    {
                        /// <summary>
                        /// Initializes a new instance of the <see cref = "BeginRemoveChildParameters" /> class.
                        /// </summary>
                        /// <param name = "dtmSystemTag">The DTM system tag object.</param>
                        /// <param name = "sourceChannel">The source channel object.</param>
                        internal BeginRemoveChildParameters(System.Guid dtmSystemTag, ChannelReference sourceChannel)
                        {
                            this.DtmSystemTag = dtmSystemTag;
                            this.SourceChannel = sourceChannel;
                        }

                        /// <summary>Gets the DTM system tag of the child to be removed.</summary>
                        public System.Guid DtmSystemTag { get; private set; }

                        /// <summary>Gets the source channel of the child to be removed.</summary>
                        public ChannelReference SourceChannel { get; private set; }
                    }

                    /// <summary>Used to reposition a child DTM within the network.</summary>
                    public class BeginRepositionChildParameters
                    {
                        /// <summary>
                        /// Initializes a new instance of the <see cref = "BeginRepositionChildParameters" /> class.
                        /// </summary>
                        /// <param name = "dtmSystemTagOfChildtoReposition">The DTM system tag of the child to be repositioned.</param>
                        /// <param name = "dtmSystemTagOfNewPredecessor">The DTM system tag for the new child's position.</param>
                        internal BeginRepositionChildParameters(System.Guid dtmSystemTagOfChildtoReposition, System.Guid dtmSystemTagOfNewPredecessor)
                        {
                            this.DtmSystemTagOfChildtoReposition = dtmSystemTagOfChildtoReposition;
                            this.DtmSystemTagOfNewPredecessor = dtmSystemTagOfNewPredecessor;
                        }

                        /// <summary>Gets the DTM system tag of the child to be moved.</summary>
                        public System.Guid DtmSystemTagOfChildtoReposition { get; private set; }

                        /// <summary>Gets the DTM system tag of the new position of the child.</summary>
                        public System.Guid DtmSystemTagOfNewPredecessor { get; private set; }
                    }

                    /// <summary>Addresses the begin get supported types.</summary>
                    public class BeginGetSupportedTypesParameters
                    {
                        /// <summary>
                        /// Initializes a new instance of the <see cref = "BeginGetSupportedTypesParameters" /> class.
                        /// </summary>
                        /// <param name = "dtmInfo">The information on the DTM's version.</param>
                        internal BeginGetSupportedTypesParameters(DtmInfo dtmInfo)
                        {
                            this.DtmInfo = dtmInfo;
                        }

                        /// <summary>Gets the DTM information.</summary>
                        public DtmInfo DtmInfo { get; private set; }
                    }

                    /// <summary> GetChildNodes </summary>
                    public class GetChildNodesParameters
                    {
                        /// <summary>
                        /// Initializes a new instance of the <see cref = "GetChildNodesParameters" /> class.
                        /// </summary>
                        /// <param name = "channelReference">The channel reference.</param>
                        internal GetChildNodesParameters(ChannelReference channelReference)
                        {
                            this.ChannelReference = channelReference;
                        }

                        /// <summary>Gets the channel reference</summary>
                        public ChannelReference ChannelReference { get; private set; }
                    }

                    /// <summary>Addresses device ident info object's parameters.</summary>
                    public class GetDeviceIdentInfoParameters
                    {
                        /// <summary>
                        /// Initializes a new instance of the <see cref = "GetDeviceIdentInfoParameters" /> class.
                        /// </summary>
                        /// <param name = "typeId">The type id object.</param>
                        /// <param name = "busCategory">The bus category object.</param>
                        internal GetDeviceIdentInfoParameters(System.Guid typeId, BusCategory busCategory)
                        {
                            this.TypeId = typeId;
                            this.BusCategory = busCategory;
                        }

                        /// <summary>Gets a type id.</summary>
                        public System.Guid TypeId { get; private set; }

                        /// <summary>Gets a bus category.</summary>
                        public BusCategory BusCategory { get; private set; }
                    }

                    /// <summary>
                    ///     Addresses a Sibling Nodes object's parameters
                    /// </summary>
                    public class GetSiblingNodesParameters
                    {
                        /// <summary>
                        ///     Initializes a new instance of the GetSiblingNodesParameters class.
                        /// </summary>
                        /// <param name = "siblingFilter">sibling filter object.</param>
                        internal GetSiblingNodesParameters(SiblingFilter siblingFilter)
                        {
                            this.SiblingFilter = siblingFilter;
                        }

                        /// <summary>Gets the sibling filter.</summary>
                        public SiblingFilter SiblingFilter { get; private set; }
                    }
                }

                /// <summary>
                ///     Signals of the frame application's IAuditTrail interface.
                /// </summary>
                internal class IAuditTrail
                {
                    /// <summary>
                    ///     The IAuditTrail.Notify signal.
                    /// </summary>
                    public static readonly SignalType<IAuditTrail, NotifyParameters, VoidSignalResult> Notify;

                    /// <summary>
                    ///     Initializes static members of the <see cref="IAuditTrail" /> class.
                    /// </summary>
                    static IAuditTrail()
                    {
                        Notify = new SignalType<IAuditTrail, NotifyParameters, VoidSignalResult>("Notify", SignalFeatures.CustomCode);

                        Notify.ExpectedExceptions = new List<Type> { typeof(FdtOperationFailedException) };
                        Notify.CreateDefaultException = (processingSignal, innerException) =>
                        {
                            var signal = Notify.Cast(processingSignal);
                            return ExceptionFactory.FdtOperationFailedException(innerException, "The frame application has raised an exception during the {0} call.", new object[] { signal.FullName });
                        };
                    }

                    /// <summary>
                    ///     Represents the parameters for the IAuditTrail.Notify signal.
                    /// </summary>
                    public class NotifyParameters
                    {
                        /// <summary>
                        ///     Initializes a new instance of the <see cref="NotifyParameters" /> class.
                        /// </summary>
                        /// <param name="auditTrailNotifications">The Audit Trail notifications.</param>
                        /// <param name="description">The description.</param>
                        /// <param name="isOnlineNotification">The is on line notification.</param>
                        internal NotifyParameters(FdtList<AuditTrailNotification> auditTrailNotifications, string description, bool isOnlineNotification)
                        {
                            this.AuditTrailNotifications = auditTrailNotifications;
                            this.Description = description;
                            this.IsOnlineNotification = isOnlineNotification;
                        }

                        /// <summary>
                        ///     Gets the audit trail notification.
                        /// </summary>
                        /// <value>The audit trail notification.</value>
                        public FdtList<AuditTrailNotification> AuditTrailNotifications { get; private set; }

                        /// <summary>
                        ///     Gets the description.
                        /// </summary>
                        /// <value>The description.</value>
                        public string Description { get; private set; }

                        /// <summary>
                        ///     Gets a value indicating whether [Is Online Notification].
                        /// </summary>
                        /// <value><c>true</c> if [Is Online Notification]; otherwise, <c>false</c>.</value>
                        public bool IsOnlineNotification { get; private set; }
                    }
                }

                /// <summary>Signals of the frame application's IProcessImageValidation interface.</summary>
                internal class IProcessImageValidation
                {
                    /// <summary>The BeginValidateProcessImage signal.</summary>
                    public static readonly SignalType<IProcessImageValidation, BeginValidateProcessImageParameters, bool> BeginValidateProcessImage;

                    /// <summary>The CancelValidateProcessImage signal.</summary>
                    public static readonly SignalType<IProcessImageValidation, CancelSignalParameters, VoidSignalResult> CancelValidateProcessImage;

                    /// <summary>
                    /// Initializes static members of the <see cref = "IProcessImageValidation" /> class.
                    /// </summary>
                    static IProcessImageValidation()
                    {
                        BeginValidateProcessImage = new SignalType<IProcessImageValidation, BeginValidateProcessImageParameters, bool>("BeginValidateProcessImage", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                        CancelValidateProcessImage = new SignalType<IProcessImageValidation, CancelSignalParameters, VoidSignalResult>("CancelValidateProcessImage", SignalFeatures.CustomCode);

                        BeginValidateProcessImage.ExpectedExceptions = new List<Type>
                        {
                            typeof(FdtInvalidReferenceException),
                            typeof(FdtInvalidStateException),
                            typeof(FdtOperationFailedException),
                            typeof(FdtOperationCancelledException)
                        };
                        BeginValidateProcessImage.CreateDefaultException = (processingSignal, innerException) =>
                        {
                            var signal = BeginValidateProcessImage.Cast(processingSignal);
                            return ExceptionFactory.FdtOperationFailedException(innerException, "The frame application has raised an exception during the {0} call.", new object[] { signal.FullName });
                        };

                        CancelValidateProcessImage.ExpectedExceptions = new List<Type>
                        {
                            typeof(FdtInvalidReferenceException),
                            typeof(FdtInvalidStateException),
                            typeof(FdtCancelFailedException)
                        };
                        CancelValidateProcessImage.CreateDefaultException = (processingSignal, innerException) =>
                        {
                            var signal = CancelValidateProcessImage.Cast(processingSignal);
                            return ExceptionFactory.FdtCancelFailedException(innerException, "The frame application has raised an exception during the {0} call.", new object[] { signal.FullName });
                        };
                    }

                    /// <summary>Used to define the parameters for the BeginValidateProcessImage signal.</summary>
                    public class BeginValidateProcessImageParameters
                    {
                        /// <summary>
                        /// Initializes a new instance of the <see cref = "BeginValidateProcessImageParameters" /> class.
                        /// </summary>
                        /// <param name = "processImageInfo">The process image information.</param>
                        internal BeginValidateProcessImageParameters(ProcessImageInfo processImageInfo)
                        {
                            this.ProcessImageInfo = processImageInfo;
                        }

                        /// <summary>Gets the process image info.</summary>
                        public ProcessImageInfo ProcessImageInfo { get; private set; }
                    }
                }

                /// <summary>
                ///     Signals of the frame application's IPhysicalTopology interface
                /// </summary>
                internal class IPhysicalTopology
                {
                    /// <summary>
                    ///     The BeginAddConnection signal
                    /// </summary>
                    public static readonly SignalType<IPhysicalTopology, BeginAddConnectionParameters, VoidSignalResult> BeginAddConnection;

                    /// <summary>
                    ///     The BeginGetConnections signal
                    /// </summary>
                    public static readonly SignalType<IPhysicalTopology, BeginGetConnectionsParameters, FdtList<Connection>> BeginGetConnections;

                    /// <summary>
                    ///     The BeginMoveConnection signal
                    /// </summary>
                    public static readonly SignalType<IPhysicalTopology, BeginMoveConnectionParameters, VoidSignalResult> BeginMoveConnection;

                    /// <summary>
                    ///     The BeginRemoveConnection signal
                    /// </summary>
                    public static readonly SignalType<IPhysicalTopology, BeginRemoveConnectionParameters, VoidSignalResult> BeginRemoveConnection;

                    /// <summary>
                    ///     Initializes static members of the IPhysicalTopology class
                    /// </summary>
                    static IPhysicalTopology()
                    {
                        BeginAddConnection = new SignalType<IPhysicalTopology, BeginAddConnectionParameters, VoidSignalResult>("BeginAddConnection", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                        BeginGetConnections = new SignalType<IPhysicalTopology, BeginGetConnectionsParameters, FdtList<Connection>>("BeginGetConnections", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                        BeginMoveConnection = new SignalType<IPhysicalTopology, BeginMoveConnectionParameters, VoidSignalResult>("BeginMoveConnection", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                        BeginRemoveConnection = new SignalType<IPhysicalTopology, BeginRemoveConnectionParameters, VoidSignalResult>("BeginRemoveConnection", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);

                        BeginAddConnection.ExpectedExceptions = new List<Type>
                        {
                            typeof(FdtInvalidReferenceException),
                            typeof(FdtInvalidStateException),
                            typeof(FdtOperationFailedException),
                            typeof(FdtOperationCancelledException)
                        };
                        BeginAddConnection.CreateDefaultException = (processingSignal, innerException) =>
                        {
                            var signal = BeginAddConnection.Cast(processingSignal);
                            return ExceptionFactory.FdtOperationFailedException(innerException, "The frame application has raised an exception during the {0} call.", new object[] { signal.FullName });
                        };

                        BeginGetConnections.ExpectedExceptions = new List<Type>
                        {
                            typeof(FdtInvalidReferenceException),
                            typeof(FdtInvalidStateException),
                            typeof(FdtOperationFailedException),
                            typeof(FdtOperationCancelledException)
                        };
                        BeginGetConnections.CreateDefaultException = (processingSignal, innerException) =>
                        {
                            var signal = BeginGetConnections.Cast(processingSignal);
                            return ExceptionFactory.FdtOperationFailedException(innerException, "The frame application has raised an exception during the {0} call.", new object[] { signal.FullName });
                        };

                        BeginMoveConnection.ExpectedExceptions = new List<Type>
                        {
                            typeof(FdtInvalidReferenceException),
                            typeof(FdtInvalidStateException),
                            typeof(FdtOperationFailedException),
                            typeof(FdtOperationCancelledException)
                        };
                        BeginMoveConnection.CreateDefaultException = (processingSignal, innerException) =>
                        {
                            var signal = BeginMoveConnection.Cast(processingSignal);
                            return ExceptionFactory.FdtOperationFailedException(innerException, "The frame application has raised an exception during the {0} call.", new object[] { signal.FullName });
                        };

                        BeginRemoveConnection.ExpectedExceptions = new List<Type>
                        {
                            typeof(FdtInvalidReferenceException),
                            typeof(FdtInvalidStateException),
                            typeof(FdtOperationFailedException),
                            typeof(FdtOperationCancelledException)
                        };
                        BeginRemoveConnection.CreateDefaultException = (processingSignal, innerException) =>
                        {
                            var signal = BeginRemoveConnection.Cast(processingSignal);
                            return ExceptionFactory.FdtOperationFailedException(innerException, "The frame application has raised an exception during the {0} call.", new object[] { signal.FullName });
                        };
                    }

                    /// <summary>
                    ///     Addresses add connection begin parameters
                    /// </summary>
                    public class BeginAddConnectionParameters
                    {
                        /// <summary>
                        ///     Initializes a new instance of the BeginAddConnectionParameters class
                        /// </summary>
                        /// <param name = "newConnection">new connection object</param>
                        internal BeginAddConnectionParameters(Connection newConnection)
                        {
                            this.NewConnection = newConnection;
                        }

                        /// <summary>
                        ///     Gets new connection instance
                        /// </summary>
                        public Connection NewConnection { get; private set; }
                    }

                    /// <summary>
                    ///     Addresses get connection begin parameters
                    /// </summary>
                    public class BeginGetConnectionsParameters
                    {
                        /// <summary>
                        ///     Initializes a new instance of the BeginGetConnectionsParameters class
                        /// </summary>
                        /// <param name = "device">device object</param>
                        internal BeginGetConnectionsParameters(TopologyNode device)
                        {
                            this.Device = device;
                        }

                        /// <summary>Gets a device</summary>
                        public TopologyNode Device { get; private set; }
                    }

                    /// <summary>
                    ///     Addresses move connection begin parameters
                    /// </summary>
                    public class BeginMoveConnectionParameters
                    {
                        /// <summary>
                        ///     Initializes a new instance of the BeginMoveConnectionParameters class
                        /// </summary>
                        /// <param name = "oldConnection">old connection object</param>
                        /// <param name = "newConnection">new connection object</param>
                        internal BeginMoveConnectionParameters(Connection oldConnection, Connection newConnection)
                        {
                            this.OldConnection = oldConnection;
                            this.NewConnection = newConnection;
                        }

                        /// <summary>
                        ///     Gets old connection instance
                        /// </summary>
                        public Connection OldConnection { get; private set; }

                        /// <summary>
                        ///     Gets new connection instance
                        /// </summary>
                        public Connection NewConnection { get; private set; }
                    }

                    /// <summary>
                    ///     Addresses remove connection begin parameters
                    /// </summary>
                    public class BeginRemoveConnectionParameters
                    {
                        /// <summary>
                        ///     Initializes a new instance of the BeginRemoveConnectionParameters class
                        /// </summary>
                        /// <param name = "oldConnection">old connection object</param>
                        internal BeginRemoveConnectionParameters(Connection oldConnection)
                        {
                            this.OldConnection = oldConnection;
                        }

                        /// <summary>
                        ///     Gets old connection instance
                        /// </summary>
                        public Connection OldConnection { get; private set; }
                    }
                }

                internal partial class DtmProxy
                {
                    /// <summary>
                    /// Signals of the IDtmProxy interface
                    /// </summary>
                    internal class IDtmProxy
                    {
                        /// <summary>The Dispose signal</summary>
                        public static readonly SignalType<IDtmProxy, Fdt.Frame.IDtmProxy, VoidSignalResult> Dispose;

                        /// <summary>The DtmSystemTag getter signal</summary>
                        public static readonly SignalType<IDtmProxy, Fdt.Frame.IDtmProxy, Guid> GetDtmSystemTag;

                        /// <summary>The DtmSystemGuiLabel getter signal</summary>
                        public static readonly SignalType<IDtmProxy, Fdt.Frame.IDtmProxy, string> GetDtmSystemGuiLabel;

                        /// <summary>The DtmType getter signal</summary>
                        public static readonly SignalType<IDtmProxy, Fdt.Frame.IDtmProxy, TypeInfo> GetDtmType;

                        /// <summary>The InstanceData getter signal</summary>
                        public static readonly SignalType<IDtmProxy, Fdt.Frame.IDtmProxy, Fdt.Dtm.DataAccess.IInstanceData> GetInstanceData;

                        /// <summary>The DeviceData getter signal</summary>
                        public static readonly SignalType<IDtmProxy, Fdt.Frame.IDtmProxy, Fdt.Dtm.DataAccess.IDeviceData> GetDeviceData;

                        /// <summary>The NetworkData getter signal</summary>
                        public static readonly SignalType<IDtmProxy, Fdt.Frame.IDtmProxy, Fdt.Dtm.Network.INetworkData> GetNetworkData;

                        /// <summary>The ProcessData getter signal</summary>
                        public static readonly SignalType<IDtmProxy, Fdt.Frame.IDtmProxy, Fdt.Dtm.IO.IProcessData> GetProcessData;

                        /// <summary>The HardwareInformation getter signal</summary>
                        public static readonly SignalType<IDtmProxy, Fdt.Frame.IDtmProxy, Fdt.Dtm.IHardwareInformation> GetHardwareInformation;

                        /// <summary>The Comparison getter signal</summary>
                        public static readonly SignalType<IDtmProxy, Fdt.Frame.IDtmProxy, Fdt.Dtm.IComparison> GetComparison;

                        /// <summary>The Reporting getter signal</summary>
                        public static readonly SignalType<IDtmProxy, Fdt.Frame.IDtmProxy, Fdt.Dtm.IReporting> GetReporting;

                        /// <summary>The Ports getter signal</summary>
                        public static readonly SignalType<IDtmProxy, Fdt.Frame.IDtmProxy, Fdt.Dtm.Network.IPorts> GetPorts;

                        /// <summary>The DtmMessaging getter signal</summary>
                        public static readonly SignalType<IDtmProxy, Fdt.Frame.IDtmProxy, Fdt.Dtm.IDtmMessaging> GetDtmMessaging;

                        /// <summary>The GetDtmProxyRoleAccess signal</summary>
                        public static readonly SignalType<IDtmProxy, GetDtmProxyRoleAccessParameters, Fdt.Frame.IDtmProxyRoleAccess> GetDtmProxyRoleAccess;

                        /// <summary>
                        /// Initializes static members of the IDtmProxy class
                        /// </summary>
                        static IDtmProxy()
                        {
                            Dispose = new SignalType<IDtmProxy, Fdt.Frame.IDtmProxy, VoidSignalResult>("Dispose", SignalFeatures.CustomCode);
                            GetDtmSystemTag = new SignalType<IDtmProxy, Fdt.Frame.IDtmProxy, Guid>("DtmSystemTag.Get", SignalFeatures.CustomCode);
                            GetDtmSystemGuiLabel = new SignalType<IDtmProxy, Fdt.Frame.IDtmProxy, string>("DtmSystemGuiLabel.Get", SignalFeatures.CustomCode);
                            GetDtmType = new SignalType<IDtmProxy, Fdt.Frame.IDtmProxy, TypeInfo>("DtmType.Get", SignalFeatures.CustomCode);
                            GetInstanceData = new SignalType<IDtmProxy, Fdt.Frame.IDtmProxy, Fdt.Dtm.DataAccess.IInstanceData>("InstanceData.Get", SignalFeatures.CustomCode);
                            GetDeviceData = new SignalType<IDtmProxy, Fdt.Frame.IDtmProxy, Fdt.Dtm.DataAccess.IDeviceData>("DeviceData.Get", SignalFeatures.CustomCode);
                            GetNetworkData = new SignalType<IDtmProxy, Fdt.Frame.IDtmProxy, Fdt.Dtm.Network.INetworkData>("NetworkData.Get", SignalFeatures.CustomCode);
                            GetProcessData = new SignalType<IDtmProxy, Fdt.Frame.IDtmProxy, Fdt.Dtm.IO.IProcessData>("ProcessData.Get", SignalFeatures.CustomCode);
                            GetHardwareInformation = new SignalType<IDtmProxy, Fdt.Frame.IDtmProxy, Fdt.Dtm.IHardwareInformation>("HardwareInformation.Get", SignalFeatures.CustomCode);
                            GetComparison = new SignalType<IDtmProxy, Fdt.Frame.IDtmProxy, Fdt.Dtm.IComparison>("Comparison.Get", SignalFeatures.CustomCode);
                            GetReporting = new SignalType<IDtmProxy, Fdt.Frame.IDtmProxy, Fdt.Dtm.IReporting>("Reporting.Get", SignalFeatures.CustomCode);
                            GetPorts = new SignalType<IDtmProxy, Fdt.Frame.IDtmProxy, Fdt.Dtm.Network.IPorts>("Ports.Get", SignalFeatures.CustomCode);
                            GetDtmMessaging = new SignalType<IDtmProxy, Fdt.Frame.IDtmProxy, Fdt.Dtm.IDtmMessaging>("DtmMessaging.Get", SignalFeatures.CustomCode);
                            GetDtmProxyRoleAccess = new SignalType<IDtmProxy, GetDtmProxyRoleAccessParameters, Fdt.Frame.IDtmProxyRoleAccess>("GetDtmProxyRoleAccess", SignalFeatures.CustomCode);

                            GetDtmProxyRoleAccess.ExpectedExceptions = new List<Type>
                            {
                                typeof(FdtInvalidValueException),
                                typeof(FdtInvalidStateException),
                                typeof(FdtOperationFailedException)
                            };
                            GetDtmProxyRoleAccess.CreateDefaultException = (processingSignal, innerException) =>
                            {
                                var signal = GetDtmProxyRoleAccess.Cast(processingSignal);
                                return ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call.", new object[] { signal.FullName });
                            };
                        }

                        /// <summary>
                        /// Addresses the parameters of the GetDtmProxyRoleAccess signal
                        /// </summary>
                        public class GetDtmProxyRoleAccessParameters : DtmProxySignalParameters
                        {
                            /// <summary>
                            /// Initializes a new instance of the GetDtmProxyRoleAccessParameters class
                            /// </summary>
                            /// <param name="originalDtmProxy">DTM proxy instance</param>
                            /// <param name="originalProxyDtmSystemTag">DTM system tag of the proxy</param>
                            /// <param name="roleId">Role identifier</param>
                            internal GetDtmProxyRoleAccessParameters(Fdt.Frame.IDtmProxy originalDtmProxy, Guid originalProxyDtmSystemTag, Guid roleId)
                                : base(originalDtmProxy)
                            {
                                OriginalProxyDtmSystemTag = originalProxyDtmSystemTag;
                                RoleId = roleId;
                            }

                            /// <summary>Gets the DTM system tag of the proxy</summary>
                            public Guid OriginalProxyDtmSystemTag { get; private set; }

                            /// <summary>Gets the role identifier</summary>
                            public Guid RoleId { get; private set; }
                        }
                    }

                    /// <summary>
                    /// Signals of the IComparison interface
                    /// </summary>
                    internal partial class IComparison
                    {
                        /// <summary>
                        /// The BeginDeviceDataCompare signal
                        /// </summary>
                        public static readonly SignalType<IComparison, BeginDeviceDataCompareParameters, ComparisonResult> BeginDeviceDataCompare = new SignalType<IComparison, BeginDeviceDataCompareParameters, ComparisonResult>("BeginDeviceDataCompare", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);

                        /// <summary>
                        /// The CancelDeviceDataCompare signal
                        /// </summary>
                        public static readonly SignalType<IComparison, DtmProxyCancelSignalParameters, VoidSignalResult> CancelDeviceDataCompare = new SignalType<IComparison, DtmProxyCancelSignalParameters, VoidSignalResult>("CancelDeviceDataCompare", SignalFeatures.CustomCode);

                        /// <summary>
                        /// The BeginInstanceDataCompare signal
                        /// </summary>
                        public static readonly SignalType<IComparison, BeginInstanceDataCompareParameters, ComparisonResult> BeginInstanceDataCompare = new SignalType<IComparison, BeginInstanceDataCompareParameters, ComparisonResult>("BeginInstanceDataCompare", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);

                        /// <summary>
                        /// The CancelInstanceDataCompare signal
                        /// </summary>
                        public static readonly SignalType<IComparison, DtmProxyCancelSignalParameters, VoidSignalResult> CancelInstanceDataCompare = new SignalType<IComparison, DtmProxyCancelSignalParameters, VoidSignalResult>("CancelInstanceDataCompare", SignalFeatures.CustomCode);
                    }
                }
            }
        }
    }
}
