/*
 * Declares the signals that the common component uses to reach custom code on the device model and
 * user-interface side. Each nested class groups the signals for one area, and each signal is a
 * static readonly object built from a name string and a SignalFeatures mask. Every signal here
 * carries CustomCode, and every Begin-prefixed signal also carries ProcessAsynchronously.
 * BeginClose, the three BeginRelease signals and the two child-channel callbacks add
 * WaitOnShutdown. The enclosing nested class is passed as the owner type argument, so equally
 * named signals such as BeginRead in IInstanceData and IDeviceData are distinct generic types.
 * Only IDeviceModel adds more setup, giving BeginRelease an expected-exception list and a
 * default-exception factory in its static constructor.
 */
using System;
using System.Collections.Generic;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
    internal static partial class CustomCodeSignal
    {
        internal static partial class CommonComponent
        {
            internal static partial class UserInterface
            {
                internal partial class IUserInterfaceFunctionController
                {
                    public partial class SetServiceModeActiveParameters
                    {
                        /// <summary>
                        /// Assigned only by the internal constructor below. The private setter
                        /// means nothing outside this class can change it, so the value stays as it
                        /// was when the parameters object was built.
                        /// </summary>
                        public string Descriptor { get; private set; }
                        /// <summary>
                        /// The constructor is internal, so only code in this assembly can create
                        /// these parameters. Both arguments are stored exactly as passed, and this
                        /// constructor performs no null or range check on either of them.
                        /// </summary>
                        internal SetServiceModeActiveParameters(bool serviceModeIsActive, string descriptor)
                        {
                            ServiceModeIsActive = serviceModeIsActive;
                            Descriptor = descriptor;
                        }
                    }
                }
            }
        }

        internal static partial class UserInterface
        {
            /// <summary>
            /// This UserInterface is nested directly in CustomCodeSignal, not in CommonComponent.
            /// UserInterface.IUserInterfaceFunction in the field types therefore resolves to this
            /// class itself, and this class becomes the owner type of every signal declared in it.
            /// </summary>
            internal class IUserInterfaceFunction
            {
                /// <summary>
                /// One of only two signals in this class with ProcessAsynchronously, the other
                /// being BeginClose. The remaining members carry CustomCode alone.
                /// </summary>
                public static readonly ActionSignalType<UserInterface.IUserInterfaceFunction> BeginInitialize = new ActionSignalType<UserInterface.IUserInterfaceFunction>("BeginInitialize", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                /// <summary>
                /// CreateControl and ControlLoaded are plain actions with only CustomCode and no
                /// result type argument.
                /// </summary>
                public static readonly ActionSignalType<UserInterface.IUserInterfaceFunction> CreateControl = new ActionSignalType<UserInterface.IUserInterfaceFunction>("CreateControl", SignalFeatures.CustomCode);
                public static readonly ActionSignalType<UserInterface.IUserInterfaceFunction> ControlLoaded = new ActionSignalType<UserInterface.IUserInterfaceFunction>("ControlLoaded", SignalFeatures.CustomCode);
                /// <summary>
                /// The only signal in this class that combines ProcessAsynchronously with
                /// WaitOnShutdown. That is the same mask used by the three BeginRelease signals in
                /// DeviceModel.
                /// </summary>
                public static readonly ActionSignalType<UserInterface.IUserInterfaceFunction> BeginClose = new ActionSignalType<UserInterface.IUserInterfaceFunction>("BeginClose", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode | SignalFeatures.WaitOnShutdown);
                /// <summary>
                /// Built as a PropertyActionSignalGroup over string values, whereas OperationMode
                /// below uses ReadonlyPropertyActionSignalGroup. The name matches the
                /// DtmSystemGuiLabelChanged notification in IDtmLifetimeInformation.
                /// </summary>
                public static readonly PropertyActionSignalGroup<UserInterface.IUserInterfaceFunction, string> DtmSystemGuiLabel = new PropertyActionSignalGroup<UserInterface.IUserInterfaceFunction, string>("DtmSystemGuiLabel", SignalFeatures.CustomCode);
                /// <summary>
                /// InvokeStandardAction and InvokeCustomAction have the same shape: a single owner
                /// type argument and CustomCode as their only feature.
                /// </summary>
                public static readonly ActionSignalType<UserInterface.IUserInterfaceFunction> InvokeStandardAction = new ActionSignalType<UserInterface.IUserInterfaceFunction>("InvokeStandardAction", SignalFeatures.CustomCode);
                public static readonly ActionSignalType<UserInterface.IUserInterfaceFunction> InvokeCustomAction = new ActionSignalType<UserInterface.IUserInterfaceFunction>("InvokeCustomAction", SignalFeatures.CustomCode);
                /// <summary>
                /// A read-only property group whose value type is Fdt.Dtm.Ui.UiOperationMode.
                /// </summary>
                public static readonly ReadonlyPropertyActionSignalGroup<UserInterface.IUserInterfaceFunction, Fdt.Dtm.Ui.UiOperationMode> OperationMode = new ReadonlyPropertyActionSignalGroup<UserInterface.IUserInterfaceFunction, Fdt.Dtm.Ui.UiOperationMode>("OperationMode", SignalFeatures.CustomCode);
            }
        }

        internal static partial class DeviceModel
        {
            /// <summary>
            /// Holds seven change notifications for child DTMs. All are ActionSignalType with a
            /// single type argument and only CustomCode, so none carries a result type or the
            /// asynchronous flag.
            /// </summary>
            internal class IChildDtmEvents
            {
                /// <summary>
                /// In this class, each signal's name string is the same as its field name.
                /// </summary>
                public static readonly ActionSignalType<IChildDtmEvents> AddressInfoChanged = new ActionSignalType<IChildDtmEvents>("AddressInfoChanged", SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IChildDtmEvents> DeviceDataInfoChanged = new ActionSignalType<IChildDtmEvents>("DeviceDataInfoChanged", SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IChildDtmEvents> GeneralChildDataChanged = new ActionSignalType<IChildDtmEvents>("GeneralChildDataChanged", SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IChildDtmEvents> InstanceDataInfoChanged = new ActionSignalType<IChildDtmEvents>("InstanceDataInfoChanged", SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IChildDtmEvents> InstanceDataValueChanged = new ActionSignalType<IChildDtmEvents>("InstanceDataValueChanged", SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IChildDtmEvents> NetworkDataInfoChanged = new ActionSignalType<IChildDtmEvents>("NetworkDataInfoChanged", SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IChildDtmEvents> ProcessDataInfoChanged = new ActionSignalType<IChildDtmEvents>("ProcessDataInfoChanged", SignalFeatures.CustomCode);
            }

            /// <summary>
            /// Command execution is split into an asynchronous BeginExecute and a CancelExecute
            /// that does not carry ProcessAsynchronously. IDtmStaticFunction and
            /// IDtmStaticFunction2 below use the same pairing.
            /// </summary>
            internal class ICommandFunction
            {
                public static readonly ActionSignalType<ICommandFunction> BeginExecute = new ActionSignalType<ICommandFunction>("BeginExecute", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                public static readonly ActionSignalType<ICommandFunction> CancelExecute = new ActionSignalType<ICommandFunction>("CancelExecute", SignalFeatures.CustomCode);
            }

            /// <summary>
            /// Marked obsolete in favour of IDtmStaticFunction2, which declares the same four
            /// signal names with identical feature masks. Each class is its own owner type
            /// argument, so the two sets are separate signal types even though their names match.
            /// </summary>
            [Obsolete("IDtmStaticFunction is deprecated. Use IDtmStaticFunction2 instead.")]
            internal class IDtmStaticFunction
            {
                /// <summary>
                /// BeginRelease adds WaitOnShutdown to the asynchronous flag, while BeginExecute in
                /// the same class has only the asynchronous flag.
                /// </summary>
                public static readonly ActionSignalType<IDtmStaticFunction> BeginRelease = new ActionSignalType<IDtmStaticFunction>("BeginRelease", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode | SignalFeatures.WaitOnShutdown);
                /// <summary>
                /// Initialize and CancelExecute carry only CustomCode.
                /// </summary>
                public static readonly ActionSignalType<IDtmStaticFunction> Initialize = new ActionSignalType<IDtmStaticFunction>("Initialize", SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IDtmStaticFunction> BeginExecute = new ActionSignalType<IDtmStaticFunction>("BeginExecute", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IDtmStaticFunction> CancelExecute = new ActionSignalType<IDtmStaticFunction>("CancelExecute", SignalFeatures.CustomCode);
            }

            /// <summary>
            /// Same four signals as the obsolete class above. In this file, none of them is given
            /// expected exceptions or a default-exception factory; only IDeviceModel.BeginRelease
            /// receives that configuration.
            /// </summary>
            internal class IDtmStaticFunction2
            {
                /// <summary>
                /// Combines ProcessAsynchronously, CustomCode and WaitOnShutdown, like every
                /// BeginRelease signal in this file.
                /// </summary>
                public static readonly ActionSignalType<IDtmStaticFunction2> BeginRelease = new ActionSignalType<IDtmStaticFunction2>("BeginRelease", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode | SignalFeatures.WaitOnShutdown);
                public static readonly ActionSignalType<IDtmStaticFunction2> Initialize = new ActionSignalType<IDtmStaticFunction2>("Initialize", SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IDtmStaticFunction2> BeginExecute = new ActionSignalType<IDtmStaticFunction2>("BeginExecute", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IDtmStaticFunction2> CancelExecute = new ActionSignalType<IDtmStaticFunction2>("CancelExecute", SignalFeatures.CustomCode);
            }

            /// <summary>
            /// Communication control. Start and Disable are single ActionSignalType fields, while
            /// Stop is declared as a signal group.
            /// </summary>
            internal class ICommunicationController
            {
                public static readonly ActionSignalType<ICommunicationController> StartCommunication = new ActionSignalType<ICommunicationController>("StartCommunication", SignalFeatures.CustomCode);
                /// <summary>
                /// Built as an AsyncActionSignalGroup with a feature mask of CustomCode only. The
                /// Begin-prefixed signals, by contrast, set ProcessAsynchronously explicitly.
                /// </summary>
                public static readonly AsyncActionSignalGroup<ICommunicationController> StopCommunication = new AsyncActionSignalGroup<ICommunicationController>("StopCommunication", SignalFeatures.CustomCode);
                public static readonly ActionSignalType<ICommunicationController> DisableCommunication = new ActionSignalType<ICommunicationController>("DisableCommunication", SignalFeatures.CustomCode);
            }

            /// <summary>
            /// Lifecycle signals of the device model. The fields are assigned in an explicit static
            /// constructor so that BeginRelease can be configured immediately after it is created.
            /// </summary>
            internal class IDeviceModel
            {
                /// <summary>
                /// Declared without initialisers. All four are assigned in the static constructor
                /// below. Because that constructor is explicit, the runtime runs it exactly once,
                /// before any static member of this class is first used.
                /// </summary>
                public static readonly ActionSignalType<IDeviceModel> Initialize;
                public static readonly ActionSignalType<IDeviceModel> BeginRelease;
                public static readonly ActionSignalType<IDeviceModel> CreateDeviceModelRoleAccess;
                public static readonly ActionSignalType<IDeviceModel> BeginCloseDeviceModelRoleAccess;

                /// <summary>
                /// Creates the four signals first and then configures BeginRelease. The order
                /// matters: ExpectedExceptions and CreateDefaultException are set through the
                /// BeginRelease field, so they must come after it is assigned, or those assignments
                /// would dereference null.
                /// </summary>
                static IDeviceModel()
                {
                    // Initialize and CreateDeviceModelRoleAccess carry only CustomCode.
                    Initialize = new ActionSignalType<IDeviceModel>("Initialize", SignalFeatures.CustomCode);
                    // Of the four signals, only BeginRelease carries WaitOnShutdown.
                    BeginRelease = new ActionSignalType<IDeviceModel>("BeginRelease", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode | SignalFeatures.WaitOnShutdown);
                    CreateDeviceModelRoleAccess = new ActionSignalType<IDeviceModel>("CreateDeviceModelRoleAccess", SignalFeatures.CustomCode);
                    // Asynchronous like BeginRelease, but it does not carry WaitOnShutdown.
                    BeginCloseDeviceModelRoleAccess = new ActionSignalType<IDeviceModel>("BeginCloseDeviceModelRoleAccess", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);

                    // Exception types listed as expected for BeginRelease.
                    // FdtOperationFailedException, the type that the default factory below
                    // produces, is one of them.
                    BeginRelease.ExpectedExceptions = new List<Type>
                    {
                        typeof(FdtInvalidReferenceException),
                        typeof(FdtInvalidStateException),
                        typeof(FdtOperationFailedException),
                        typeof(FdtCommitTransactionFailedException)
                    };
                    // The factory receives the signal being processed and the exception it raised.
                    // The lambda reads the static BeginRelease field when it runs, not when it is
                    // created, so it always sees the assigned signal.
                    BeginRelease.CreateDefaultException = (ISignal processingSignal, Exception innerException) =>
                    {
                        BeginRelease.Cast(processingSignal);
                        // Passes innerException along and uses a fixed message. Unlike the
                        // frame-side factories in the DtmProxy signals, this message does not
                        // format in the signal's FullName.
                        return ExceptionFactory.FdtOperationFailedException(innerException, "The Device Model has raised an exception on release.");
                    };
                }
            }

            /// <summary>
            /// A single notification for a change of the DTM system GUI label. It is named after
            /// the DtmSystemGuiLabel group in IUserInterfaceFunction.
            /// </summary>
            internal class IDtmLifetimeInformation
            {
                public static readonly ActionSignalType<IDtmLifetimeInformation> DtmSystemGuiLabelChanged = new ActionSignalType<IDtmLifetimeInformation>("DtmSystemGuiLabelChanged", SignalFeatures.CustomCode);
            }

            /// <summary>
            /// Three dataset transaction notifications (started, closed and committed), each a
            /// plain action with only CustomCode.
            /// </summary>
            internal class IDataset
            {
                public static readonly ActionSignalType<IDataset> TransactionStarted = new ActionSignalType<IDataset>("TransactionStarted", SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IDataset> TransactionClosed = new ActionSignalType<IDataset>("TransactionClosed", SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IDataset> TransactionCommitted = new ActionSignalType<IDataset>("TransactionCommitted", SignalFeatures.CustomCode);
            }

            /// <summary>
            /// Instance data access. Each long-running operation is a Begin signal with
            /// ProcessAsynchronously, paired with a Cancel signal without it. IDeviceData below
            /// follows the same pattern.
            /// </summary>
            internal class IInstanceData
            {
                public static readonly ActionSignalType<IInstanceData> BeginGetDataInfo = new ActionSignalType<IInstanceData>("BeginGetDataInfo", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IInstanceData> CancelGetDataInfo = new ActionSignalType<IInstanceData>("CancelGetDataInfo", SignalFeatures.CustomCode);
                /// <summary>
                /// BeginRead and BeginWrite take a second type argument,
                /// FdtList&lt;ResponseInfo&gt;. No other action in this class has one.
                /// </summary>
                public static readonly ActionSignalType<IInstanceData, FdtList<Fdt.Dtm.DataAccess.ResponseInfo>> BeginRead = new ActionSignalType<IInstanceData, FdtList<Fdt.Dtm.DataAccess.ResponseInfo>>("BeginRead", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IInstanceData> CancelRead = new ActionSignalType<IInstanceData>("CancelRead", SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IInstanceData, FdtList<Fdt.Dtm.DataAccess.ResponseInfo>> BeginWrite = new ActionSignalType<IInstanceData, FdtList<Fdt.Dtm.DataAccess.ResponseInfo>>("BeginWrite", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IInstanceData> CancelWrite = new ActionSignalType<IInstanceData>("CancelWrite", SignalFeatures.CustomCode);
                /// <summary>
                /// Read-only property group of ModificationInDtm. The matching member in
                /// IDeviceData reports ModificationInDevice instead.
                /// </summary>
                public static readonly ReadonlyPropertyActionSignalGroup<IInstanceData, Fdt.Dtm.DataAccess.ModificationInDtm> ModifiedInDtm = new ReadonlyPropertyActionSignalGroup<IInstanceData, Fdt.Dtm.DataAccess.ModificationInDtm>("ModifiedInDtm", SignalFeatures.CustomCode);
            }

            /// <summary>
            /// Device data access, parallel member for member to IInstanceData. Only the
            /// modification group differs. The separate owner type keeps BeginRead, BeginWrite and
            /// the other shared names apart from their instance-data counterparts.
            /// </summary>
            internal class IDeviceData
            {
                public static readonly ActionSignalType<IDeviceData> BeginGetDataInfo = new ActionSignalType<IDeviceData>("BeginGetDataInfo", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IDeviceData> CancelGetDataInfo = new ActionSignalType<IDeviceData>("CancelGetDataInfo", SignalFeatures.CustomCode);
                /// <summary>
                /// Like the instance-data version, it is typed with FdtList&lt;ResponseInfo&gt; as
                /// its second type argument.
                /// </summary>
                public static readonly ActionSignalType<IDeviceData, FdtList<Fdt.Dtm.DataAccess.ResponseInfo>> BeginRead = new ActionSignalType<IDeviceData, FdtList<Fdt.Dtm.DataAccess.ResponseInfo>>("BeginRead", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IDeviceData> CancelRead = new ActionSignalType<IDeviceData>("CancelRead", SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IDeviceData, FdtList<Fdt.Dtm.DataAccess.ResponseInfo>> BeginWrite = new ActionSignalType<IDeviceData, FdtList<Fdt.Dtm.DataAccess.ResponseInfo>>("BeginWrite", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IDeviceData> CancelWrite = new ActionSignalType<IDeviceData>("CancelWrite", SignalFeatures.CustomCode);
                public static readonly ReadonlyPropertyActionSignalGroup<IDeviceData, Fdt.Dtm.DataAccess.ModificationInDevice> ModifiedInDevice = new ReadonlyPropertyActionSignalGroup<IDeviceData, Fdt.Dtm.DataAccess.ModificationInDevice>("ModifiedInDevice", SignalFeatures.CustomCode);
            }

            /// <summary>
            /// Comparison of device data and instance data, each as a Begin signal with
            /// ProcessAsynchronously and a Cancel signal without it.
            /// </summary>
            internal class IComparison
            {
                public static readonly ActionSignalType<IComparison> BeginDeviceDataCompare = new ActionSignalType<IComparison>("BeginDeviceDataCompare", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IComparison> CancelDeviceDataCompare = new ActionSignalType<IComparison>("CancelDeviceDataCompare", SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IComparison> BeginInstanceDataCompare = new ActionSignalType<IComparison>("BeginInstanceDataCompare", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IComparison> CancelInstanceDataCompare = new ActionSignalType<IComparison>("CancelInstanceDataCompare", SignalFeatures.CustomCode);
            }

            /// <summary>
            /// Links user interfaces to the device model: message processing as a Begin/Cancel
            /// pair, plus register and unregister actions.
            /// </summary>
            internal class IUserInterfaceConnector
            {
                /// <summary>
                /// Typed with FdtList&lt;DtmResponseMessage&gt;, as is
                /// IDtmMessageConnector.BeginProcessMessages further down.
                /// </summary>
                public static readonly ActionSignalType<IUserInterfaceConnector, FdtList<DtmResponseMessage>> BeginProcessMessages = new ActionSignalType<IUserInterfaceConnector, FdtList<DtmResponseMessage>>("BeginProcessMessages", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IUserInterfaceConnector> CancelProcessMessages = new ActionSignalType<IUserInterfaceConnector>("CancelProcessMessages", SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IUserInterfaceConnector> RegisterUserInterface = new ActionSignalType<IUserInterfaceConnector>("RegisterUserInterface", SignalFeatures.CustomCode);
                /// <summary>
                /// Its name string is "UnRegisterUserInterface", with a capital R, which differs
                /// from the field name. Every other name string in this class matches its field
                /// name exactly.
                /// </summary>
                public static readonly ActionSignalType<IUserInterfaceConnector> UnregisterUserInterface = new ActionSignalType<IUserInterfaceConnector>("UnRegisterUserInterface", SignalFeatures.CustomCode);
            }

            /// <summary>
            /// Message processing with the same Begin/Cancel pair as IUserInterfaceConnector, but
            /// with no registration signals. It adds a KnownMessageTypes group instead.
            /// </summary>
            internal class IDtmMessageConnector
            {
                public static readonly ActionSignalType<IDtmMessageConnector, FdtList<DtmResponseMessage>> BeginProcessMessages = new ActionSignalType<IDtmMessageConnector, FdtList<DtmResponseMessage>>("BeginProcessMessages", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IDtmMessageConnector> CancelProcessMessages = new ActionSignalType<IDtmMessageConnector>("CancelProcessMessages", SignalFeatures.CustomCode);
                /// <summary>
                /// Read-only group whose value is an IEnumerable&lt;Type&gt;.
                /// </summary>
                public static readonly ReadonlyPropertyActionSignalGroup<IDtmMessageConnector, IEnumerable<Type>> KnownMessageTypes = new ReadonlyPropertyActionSignalGroup<IDtmMessageConnector, IEnumerable<Type>>("KnownMessageTypes", SignalFeatures.CustomCode);
            }

            /// <summary>
            /// Online transfers between the DTM and the device. Reading and writing data each have
            /// a Begin and a Cancel signal, and the device status is read through
            /// BeginReadDeviceStatus.
            /// </summary>
            internal class IOnlineOperation
            {
                public static readonly ActionSignalType<IOnlineOperation> BeginReadDataFromDevice = new ActionSignalType<IOnlineOperation>("BeginReadDataFromDevice", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IOnlineOperation> CancelReadDataFromDevice = new ActionSignalType<IOnlineOperation>("CancelReadDataFromDevice", SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IOnlineOperation> BeginWriteDataToDevice = new ActionSignalType<IOnlineOperation>("BeginWriteDataToDevice", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IOnlineOperation> CancelWriteDataToDevice = new ActionSignalType<IOnlineOperation>("CancelWriteDataToDevice", SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IOnlineOperation> BeginReadDeviceStatus = new ActionSignalType<IOnlineOperation>("BeginReadDeviceStatus", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                /// <summary>
                /// Read-only group whose value type is SupportedTransfer.
                /// </summary>
                public static readonly ReadonlyPropertyActionSignalGroup<IOnlineOperation, SupportedTransfer> SupportedTransfers = new ReadonlyPropertyActionSignalGroup<IOnlineOperation, SupportedTransfer>("SupportedTransfers", SignalFeatures.CustomCode);
            }

            /// <summary>
            /// Network data of the device model. Getters are FunctionSignalTypes whose second type
            /// argument is the returned info type, setters are plain actions, and ActiveProtocols
            /// is a property group. The frame-proxy INetworkData in the DtmProxy signals instead
            /// splits ActiveProtocols into separate Get and Set signals.
            /// </summary>
            internal class INetworkData
            {
                /// <summary>
                /// Returns Fdt.Dtm.Network.AddressInfo. GetNetworkDataInfo below returns
                /// NetworkDataInfo in the same way.
                /// </summary>
                public static readonly FunctionSignalType<INetworkData, Fdt.Dtm.Network.AddressInfo> GetAddressInfo = new FunctionSignalType<INetworkData, Fdt.Dtm.Network.AddressInfo>("GetAddressInfo", SignalFeatures.CustomCode);
                public static readonly ActionSignalType<INetworkData> SetAddressInfo = new ActionSignalType<INetworkData>("SetAddressInfo", SignalFeatures.CustomCode);
                public static readonly FunctionSignalType<INetworkData, Fdt.Dtm.Network.NetworkDataInfo> GetNetworkDataInfo = new FunctionSignalType<INetworkData, Fdt.Dtm.Network.NetworkDataInfo>("GetNetworkDataInfo", SignalFeatures.CustomCode);
                public static readonly ActionSignalType<INetworkData> SetNetworkData = new ActionSignalType<INetworkData>("SetNetworkData", SignalFeatures.CustomCode);
                /// <summary>
                /// A PropertyActionSignalGroup, not a read-only one, over
                /// FdtList&lt;BusCategory&gt;.
                /// </summary>
                public static readonly PropertyActionSignalGroup<INetworkData, FdtList<BusCategory>> ActiveProtocols = new PropertyActionSignalGroup<INetworkData, FdtList<BusCategory>>("ActiveProtocols", SignalFeatures.CustomCode);
            }

            /// <summary>
            /// Process data: an asynchronous BeginGetProcessData and a plain SetIOSignalInfo
            /// action.
            /// </summary>
            internal class IProcessData
            {
                public static readonly ActionSignalType<IProcessData> BeginGetProcessData = new ActionSignalType<IProcessData>("BeginGetProcessData", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                /// <summary>
                /// IProcessImage below declares a signal with the same name. Because the owner
                /// types differ, the two are separate signal types.
                /// </summary>
                public static readonly ActionSignalType<IProcessData> SetIOSignalInfo = new ActionSignalType<IProcessData>("SetIOSignalInfo", SignalFeatures.CustomCode);
            }

            /// <summary>
            /// Process image information: asynchronous get and set signals, a cancel for the get,
            /// SetIOSignalInfo, and a BusMasterInfo property group.
            /// </summary>
            internal class IProcessImage
            {
                public static readonly ActionSignalType<IProcessImage> BeginGetProcessImageInfo = new ActionSignalType<IProcessImage>("BeginGetProcessImageInfo", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IProcessImage> CancelGetProcessImageInfo = new ActionSignalType<IProcessImage>("CancelGetProcessImageInfo", SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IProcessImage> BeginSetProcessImageInfo = new ActionSignalType<IProcessImage>("BeginSetProcessImageInfo", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IProcessImage> SetIOSignalInfo = new ActionSignalType<IProcessImage>("SetIOSignalInfo", SignalFeatures.CustomCode);
                /// <summary>
                /// The type argument is fully qualified as Fdt.Dtm.ProcessImage.BusMasterInfo,
                /// which has the same name as this field.
                /// </summary>
                public static readonly PropertyActionSignalGroup<IProcessImage, FdtList<Fdt.Dtm.ProcessImage.BusMasterInfo>> BusMasterInfo = new PropertyActionSignalGroup<IProcessImage, FdtList<Fdt.Dtm.ProcessImage.BusMasterInfo>>("BusMasterInfo", SignalFeatures.CustomCode);
            }

            /// <summary>
            /// Network-info validation as a Begin signal with ProcessAsynchronously and a Cancel
            /// signal without it.
            /// </summary>
            internal class INetworkInfoValidation
            {
                public static readonly ActionSignalType<INetworkInfoValidation> BeginValidateNetworkInfo = new ActionSignalType<INetworkInfoValidation>("BeginValidateNetworkInfo", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                public static readonly ActionSignalType<INetworkInfoValidation> CancelValidateNetworkInfo = new ActionSignalType<INetworkInfoValidation>("CancelValidateNetworkInfo", SignalFeatures.CustomCode);
            }

            /// <summary>
            /// Custom device configuration with two asynchronous signals.
            /// IInstanceCustomConfiguration below declares the same two names and masks under its
            /// own owner type.
            /// </summary>
            internal class IDeviceCustomConfiguration
            {
                public static readonly ActionSignalType<IDeviceCustomConfiguration> BeginGetAllDataInfo = new ActionSignalType<IDeviceCustomConfiguration>("BeginGetAllDataInfo", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IDeviceCustomConfiguration> BeginEnableParameters = new ActionSignalType<IDeviceCustomConfiguration>("BeginEnableParameters", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
            }

            internal class IInstanceCustomConfiguration
            {
                public static readonly ActionSignalType<IInstanceCustomConfiguration> BeginGetAllDataInfo = new ActionSignalType<IInstanceCustomConfiguration>("BeginGetAllDataInfo", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IInstanceCustomConfiguration> BeginEnableParameters = new ActionSignalType<IInstanceCustomConfiguration>("BeginEnableParameters", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
            }

            /// <summary>
            /// Report generation as a Begin/Cancel pair, plus a GetReports function that returns
            /// ReportInfo.
            /// </summary>
            internal class IReporting
            {
                public static readonly ActionSignalType<IReporting> BeginGenerateReport = new ActionSignalType<IReporting>("BeginGenerateReport", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IReporting> CancelGenerateReport = new ActionSignalType<IReporting>("CancelGenerateReport", SignalFeatures.CustomCode);
                /// <summary>
                /// Registered under the name "Reports.Get" rather than its field name. The
                /// frame-proxy IReporting in the DtmProxy signals registers its GetReports as
                /// "GetReports".
                /// </summary>
                public static readonly FunctionSignalType<IReporting, Fdt.Dtm.Reporting.ReportInfo> GetReports = new FunctionSignalType<IReporting, Fdt.Dtm.Reporting.ReportInfo>("Reports.Get", SignalFeatures.CustomCode);
            }

            /// <summary>
            /// Hardware scanning as a Begin signal with ProcessAsynchronously and a Cancel signal
            /// without it.
            /// </summary>
            internal class IHardwareInformation
            {
                public static readonly ActionSignalType<IHardwareInformation> BeginHardwareScan = new ActionSignalType<IHardwareInformation>("BeginHardwareScan", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                public static readonly ActionSignalType<IHardwareInformation> CancelHardwareScan = new ActionSignalType<IHardwareInformation>("CancelHardwareScan", SignalFeatures.CustomCode);
            }

            /// <summary>
            /// Port information, as a single asynchronous action signal.
            /// </summary>
            internal class IPorts
            {
                public static readonly ActionSignalType<IPorts> BeginGetPortInfo = new ActionSignalType<IPorts>("BeginGetPortInfo", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
            }

            internal static partial class ChildCommunicationChannel
            {
                internal partial class IChildCommunication
                {
                    /// <summary>
                    /// Connecting is a Begin/Cancel pair, while disconnecting has only an
                    /// asynchronous Begin signal.
                    /// </summary>
                    public static readonly ActionSignalType<IChildCommunication> BeginConnect = new ActionSignalType<IChildCommunication>("BeginConnect", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                    public static readonly ActionSignalType<IChildCommunication> CancelConnect = new ActionSignalType<IChildCommunication>("CancelConnect", SignalFeatures.CustomCode);
                    public static readonly ActionSignalType<IChildCommunication> BeginDisconnect = new ActionSignalType<IChildCommunication>("BeginDisconnect", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                    /// <summary>
                    /// Typed with FdtList&lt;TransactionResponse&gt; as its second type argument.
                    /// CancelCommunicationRequest, which follows it, has only CustomCode.
                    /// </summary>
                    public static readonly ActionSignalType<IChildCommunication, FdtList<Fdt.Communication.TransactionResponse>> BeginCommunicationRequest = new ActionSignalType<IChildCommunication, FdtList<Fdt.Communication.TransactionResponse>>("BeginCommunicationRequest", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                    public static readonly ActionSignalType<IChildCommunication> CancelCommunicationRequest = new ActionSignalType<IChildCommunication>("CancelCommunicationRequest", SignalFeatures.CustomCode);

                    // Called back by the device model when a child connection is aborted; like the FDT parent channel AbortCallback it may wait on shutdown.
                    public static readonly SignalType<IChildCommunication, AbortCallbackParameters, VoidSignalResult> AbortCallback = new SignalType<IChildCommunication, AbortCallbackParameters, VoidSignalResult>("AbortCallback", SignalFeatures.CustomCode | SignalFeatures.WaitOnShutdown);

                    /// <summary>
                    /// Parameters for AbortCallback. The constructor is internal and the setter
                    /// private, so code outside this assembly can only read AbortMessage, never set
                    /// it.
                    /// </summary>
                    public class AbortCallbackParameters
                    {
                        public Fdt.Communication.AbortMessage AbortMessage { get; private set; }

                        /// <summary>
                        /// Stores the abort message as passed, with no check in this constructor.
                        /// </summary>
                        internal AbortCallbackParameters(Fdt.Communication.AbortMessage abortMessage)
                        {
                            AbortMessage = abortMessage;
                        }
                    }
                }

                /// <summary>
                /// Child scanning: BeginScanRequest is typed with FdtList&lt;DeviceScanInfo&gt;,
                /// and CancelScanRequest is a plain action.
                /// </summary>
                internal class IChildScanning
                {
                    public static readonly ActionSignalType<IChildScanning, FdtList<DeviceScanInfo>> BeginScanRequest = new ActionSignalType<IChildScanning, FdtList<DeviceScanInfo>>("BeginScanRequest", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                    public static readonly ActionSignalType<IChildScanning> CancelScanRequest = new ActionSignalType<IChildScanning>("CancelScanRequest", SignalFeatures.CustomCode);
                }

                /// <summary>
                /// Subscription handling on the child channel. Initialisation and termination are
                /// both asynchronous, and SubscriptionCallback below carries each subscribed
                /// transaction response.
                /// </summary>
                internal class IChildSubscribtion
                {
                    public static readonly ActionSignalType<IChildSubscribtion> BeginSubscriptionInitialization = new ActionSignalType<IChildSubscribtion>("BeginSubscriptionInitialization", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                    public static readonly ActionSignalType<IChildSubscribtion> BeginSubscriptionTermination = new ActionSignalType<IChildSubscribtion>("BeginSubscriptionTermination", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);

                    // Called back by the device model for subscribed transactions; like the FDT parent channel SubscriptionCallback it may wait on shutdown.
                    public static readonly SignalType<IChildSubscribtion, SubscriptionCallbackParameters, VoidSignalResult> SubscriptionCallback = new SignalType<IChildSubscribtion, SubscriptionCallbackParameters, VoidSignalResult>("SubscriptionCallback", SignalFeatures.CustomCode | SignalFeatures.WaitOnShutdown);

                    /// <summary>
                    /// Parameters for SubscriptionCallback. Like AbortCallbackParameters, instances
                    /// can only be created inside this assembly and cannot be changed once built.
                    /// </summary>
                    public class SubscriptionCallbackParameters
                    {
                        public Fdt.Communication.TransactionResponse TranscationInfo { get; private set; }

                        /// <summary>
                        /// Stores the given TransactionResponse unchanged in TranscationInfo.
                        /// </summary>
                        internal SubscriptionCallbackParameters(Fdt.Communication.TransactionResponse transcationInfo)
                        {
                            TranscationInfo = transcationInfo;
                        }
                    }
                }

                /// <summary>
                /// Child topology changes. Adding, removing and repositioning a child each have a
                /// BeginValidate signal and a matching Begin signal that reports the change.
                /// BeginSetChildrenAddresses completes the set, and all seven signals carry
                /// ProcessAsynchronously.
                /// </summary>
                internal class IChildSubtopology
                {
                    public static readonly ActionSignalType<IChildSubtopology> BeginValidateAddChild = new ActionSignalType<IChildSubtopology>("BeginValidateAddChild", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                    public static readonly ActionSignalType<IChildSubtopology> BeginChildAdded = new ActionSignalType<IChildSubtopology>("BeginChildAdded", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                    public static readonly ActionSignalType<IChildSubtopology> BeginValidateRemoveChild = new ActionSignalType<IChildSubtopology>("BeginValidateRemoveChild", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                    public static readonly ActionSignalType<IChildSubtopology> BeginChildRemoved = new ActionSignalType<IChildSubtopology>("BeginChildRemoved", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                    public static readonly ActionSignalType<IChildSubtopology> BeginValidateRepositionChild = new ActionSignalType<IChildSubtopology>("BeginValidateRepositionChild", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                    public static readonly ActionSignalType<IChildSubtopology> BeginChildRepositioned = new ActionSignalType<IChildSubtopology>("BeginChildRepositioned", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                    public static readonly ActionSignalType<IChildSubtopology> BeginSetChildrenAddresses = new ActionSignalType<IChildSubtopology>("BeginSetChildrenAddresses", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);
                }
            }
        }
    }
}
