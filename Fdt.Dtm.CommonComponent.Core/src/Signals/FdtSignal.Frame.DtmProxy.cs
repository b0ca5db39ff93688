/*
 * Declares the named signals that a frame-side DTM proxy and the frame storage layer expose, as
 * static readonly descriptors grouped into nested classes. Each nested class mirrors one
 * interface: the proxy's instance data, network data, ports, process data and reporting, and the
 * storage dataset, subset dictionary and subset. Each descriptor is built once from a name string
 * and an owner type argument, and some also take a SignalFeatures flag; its generic arguments fix
 * the parameter and result types a handler works with. Change notices use dedicated parameter
 * classes that take a topology-management signal adapter, pass its DeviceRoleContainer to the
 * role-access base, and keep the adapter, the DTM system tag and the ids of the changed items.
 */
using System;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Datatypes;
using Fdt.Dtm.Functions;
using Fdt.Frame;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Exceptions;
using Fdt.Frame.Storage;
using Fdt.Dtm.Network;
using Fdt.Dtm.Reporting;
using Fdt.DeviceType.Interfaces;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
    internal static partial class FdtSignal
	{
        #region Signal groups

	    internal static partial class Frame
	    {
            internal static partial class DtmProxy
            {
                #region Signals of interface "FdtFrame.IDtmProxy"

                internal partial class IInstanceData
                {
                    #region DataValueChanged

                    public partial class DataValueChangedParameters : Dtm.IDtm.DeviceRoleAccessParameters
                    {
                        /// <summary>
                        /// Ids of the accessible data items whose values changed. The list is
                        /// assigned as given, so an empty or null list reaches receivers unchanged.
                        /// </summary>
                        public FdtList<IdReference> ChangedAccessibleData { get; set; }

                        /// <summary>
                        /// The adapter must not be null. Its DeviceRoleContainer is read while
                        /// evaluating the base-constructor argument, before this body runs, so a
                        /// null adapter throws a NullReferenceException before anything is
                        /// assigned.
                        /// </summary>
                        internal DataValueChangedParameters(Managers.TopologyManagement.DtmProxyInstanceDataSignalAdapter instanceDataSignalAdapter, System.Guid dtmSystemTag, FdtList<IdReference> changedAccessibleData) : base(instanceDataSignalAdapter.DeviceRoleContainer)
                        {
                            // Stores the adapter object itself in addition to the role container
                            // already handed to the base constructor.
                            InstanceDataSignalAdapter = instanceDataSignalAdapter;
                            DtmSystemTag = dtmSystemTag;
                            ChangedAccessibleData = changedAccessibleData;
                        }
                    }
                    #endregion

                    #region ModifiedInDtmChanged

                    /// <summary>
                    /// Parameters for the modified-in-DTM notice. Instead of a list of changed ids,
                    /// it carries the single ModifiedInDtm flag next to the adapter and the DTM
                    /// system tag.
                    /// </summary>
                    public class ModifiedInDtmChangedParameters : Dtm.IDtm.DeviceRoleAccessParameters
                    {
                        public Managers.TopologyManagement.DtmProxyInstanceDataSignalAdapter InstanceDataSignalAdapter { get; set; }
                        public System.Guid DtmSystemTag { get; set; }
                        public bool ModifiedInDtm { get; set; }

                        /// <summary>
                        /// Same precondition as the other notice parameters: the adapter is
                        /// dereferenced for the base call first, so it must be non-null.
                        /// </summary>
                        internal ModifiedInDtmChangedParameters(Managers.TopologyManagement.DtmProxyInstanceDataSignalAdapter instanceDataSignalAdapter, System.Guid dtmSystemTag, bool modifiedInDtm) : base(instanceDataSignalAdapter.DeviceRoleContainer)
                        {
                            InstanceDataSignalAdapter = instanceDataSignalAdapter;
                            DtmSystemTag = dtmSystemTag;
                            ModifiedInDtm = modifiedInDtm;
                        }
                    }
                    #endregion
                }

                /// <summary>
                /// Signal descriptors for the proxy's network-data part: address and network data
                /// getters and setters, an ActiveProtocols property group, and two change notices
                /// with their parameter classes.
                /// </summary>
                internal class INetworkData
                {
                    /// <summary>
                    /// A function signal whose declared result type is AddressInfo, whereas the
                    /// paired SetAddressInfo is an action with no typed result.
                    /// </summary>
                    public static readonly FunctionSignalType<INetworkData, AddressInfo> GetAddressInfo =
                        new FunctionSignalType<INetworkData, AddressInfo>(
                            "GetAddressInfo");

                    public static readonly ActionSignalType<INetworkData> SetAddressInfo =
                        new ActionSignalType<INetworkData>(
                            "SetAddressInfo");

                    /// <summary>
                    /// Same get/set split as the address pair: the getter yields a NetworkDataInfo
                    /// and the setter returns nothing.
                    /// </summary>
                    public static readonly FunctionSignalType<INetworkData, NetworkDataInfo> GetNetworkDataInfo =
                        new FunctionSignalType<INetworkData, NetworkDataInfo>("GetNetworkDataInfo");

                    public static readonly ActionSignalType<INetworkData> SetNetworkData =
                        new ActionSignalType<INetworkData>("SetNetworkData");

                    /// <summary>
                    /// Uses the writable property group type, unlike the read-only Reports group
                    /// below, and is typed to a list of BusCategory values.
                    /// </summary>
                    public static readonly PropertyActionSignalGroup<INetworkData, FdtList<BusCategory>> ActiveProtocols =
                        new PropertyActionSignalGroup<INetworkData, FdtList<BusCategory>>("ActiveProtocols");

                    /// <summary>
                    /// Notice signals take their parameter class as the second type argument and
                    /// VoidSignalResult as the result, so handlers return no value.
                    /// </summary>
                    public static readonly SignalType<INetworkData, AddressInfoChangedParameters, VoidSignalResult> AddressInfoChanged =
                        new SignalType<INetworkData, AddressInfoChangedParameters, VoidSignalResult>("AddressInfoChanged");

                    public static readonly SignalType<INetworkData, NetworkDataInfoChangedParameters, VoidSignalResult> NetworkDataInfoChanged =
                        new SignalType<INetworkData, NetworkDataInfoChangedParameters, VoidSignalResult>("NetworkDataInfoChanged");
     
                    #region NetworkDataInfoChanged

                    /// <summary>
                    /// Shares one shape with AddressInfoChangedParameters: network adapter, DTM
                    /// system tag, protocol id and a list of changed ids. The two differ only in
                    /// which items the list names.
                    /// </summary>
                    public class NetworkDataInfoChangedParameters : Dtm.IDtm.DeviceRoleAccessParameters
                    {
                        public Managers.TopologyManagement.DtmProxyNetworkDataSignalAdapter NetworkDataSignalAdapter { get; set; }
                        public System.Guid DtmSystemTag { get; set; }
                        public System.Guid ProtocolId { get; set; }
                        public FdtList<IdReference> ChangedNetworkDataItems { get; set; }

                        /// <summary>
                        /// The adapter's DeviceRoleContainer is evaluated for the base call before
                        /// the body runs, so a null adapter throws there and no property is set.
                        /// </summary>
                        internal NetworkDataInfoChangedParameters(Managers.TopologyManagement.DtmProxyNetworkDataSignalAdapter networkDataSignalAdapter, System.Guid dtmSystemTag, System.Guid protocolId, FdtList<IdReference> changedNetworkDataItems) : base(networkDataSignalAdapter.DeviceRoleContainer)
                        {
                            NetworkDataSignalAdapter = networkDataSignalAdapter;
                            DtmSystemTag = dtmSystemTag;
                            ProtocolId = protocolId;
                            ChangedNetworkDataItems = changedNetworkDataItems;
                        }
                    }
                    #endregion

                    #region AddressInfoChanged

                    /// <summary>
                    /// Carries the ids of device addresses that changed for the protocol given by
                    /// ProtocolId.
                    /// </summary>
                    public class AddressInfoChangedParameters : Dtm.IDtm.DeviceRoleAccessParameters
                    {
                        public Managers.TopologyManagement.DtmProxyNetworkDataSignalAdapter NetworkDataSignalAdapter { get; set; }
                        public System.Guid DtmSystemTag { get; set; }
                        public System.Guid ProtocolId { get; set; }
                        public FdtList<IdReference> ChangedDeviceAddresses { get; set; }

                        /// <summary>
                        /// Same non-null adapter precondition as NetworkDataInfoChangedParameters.
                        /// All four values are stored exactly as passed.
                        /// </summary>
                        internal AddressInfoChangedParameters(Managers.TopologyManagement.DtmProxyNetworkDataSignalAdapter networkDataSignalAdapter, System.Guid dtmSystemTag, System.Guid protocolId, FdtList<IdReference> changedDeviceAddresses) : base(networkDataSignalAdapter.DeviceRoleContainer)
                        {
                            NetworkDataSignalAdapter = networkDataSignalAdapter;
                            DtmSystemTag = dtmSystemTag;
                            ProtocolId = protocolId;
                            ChangedDeviceAddresses = changedDeviceAddresses;
                        }
                    }
                    #endregion
                }

                /// <summary>
                /// Port information is requested through a Begin action flagged
                /// ProcessAsynchronously.
                /// </summary>
                internal class IPorts
                {
                    public static readonly ActionSignalType<IPorts> BeginGetPortInfo =
                        new ActionSignalType<IPorts>("BeginGetPortInfo", SignalFeatures.ProcessAsynchronously);
                }

                internal class IProcessData
                {
                    /// <summary>
                    /// Flagged ProcessAsynchronously like BeginGetPortInfo, whereas SetIOSignalInfo
                    /// below is declared without a feature flag.
                    /// </summary>
                    public static readonly ActionSignalType<IProcessData> BeginGetProcessData = new ActionSignalType<IProcessData>(
                            "BeginGetProcessData", SignalFeatures.ProcessAsynchronously);

                    public static readonly ActionSignalType<IProcessData> SetIOSignalInfo =
                            new ActionSignalType<IProcessData>(
                                "SetIOSignalInfo");

                    public static readonly SignalType<IProcessData, ProcessDataChangedParameters, VoidSignalResult> ProcessDataChanged =
                        new SignalType<IProcessData, ProcessDataChangedParameters, VoidSignalResult>(
                            "ProcessDataChanged");
                    #region ProcessDataChanged

                    /// <summary>
                    /// Carries the ids of the I/O signal infos that changed for one protocol,
                    /// together with the process-data adapter and the DTM system tag.
                    /// </summary>
                    public class ProcessDataChangedParameters : Dtm.IDtm.DeviceRoleAccessParameters
                    {
                        public Managers.TopologyManagement.DtmProxyProcessDataSignalAdapter ProcessDataSignalAdapter { get; set; }
                        public System.Guid DtmSystemTag { get; set; }
                        public System.Guid ProtocolId { get; set; }
                        public FdtList<IdReference> ChangedIOSignalInfos { get; set; }

                        /// <summary>
                        /// The process-data adapter is dereferenced for the base call, so it must
                        /// be non-null; the id list is kept as given, including empty or null.
                        /// </summary>
                        internal ProcessDataChangedParameters(Managers.TopologyManagement.DtmProxyProcessDataSignalAdapter processDataSignalAdapter, System.Guid dtmSystemTag, System.Guid protocolId, FdtList<IdReference> changedIOSignalInfos) : base(processDataSignalAdapter.DeviceRoleContainer)
                        {
                            ProcessDataSignalAdapter = processDataSignalAdapter;
                            DtmSystemTag = dtmSystemTag;
                            ProtocolId = protocolId;
                            ChangedIOSignalInfos = changedIOSignalInfos;
                        }
                    }
                    #endregion

                }

                /// <summary>
                /// Report generation starts with a Begin action flagged ProcessAsynchronously and
                /// has a separate plain Cancel action.
                /// </summary>
                internal class IReporting
                {
                    public static readonly ActionSignalType<IReporting> BeginGenerateReport =
                        new ActionSignalType<IReporting>("BeginGenerateReport", SignalFeatures.ProcessAsynchronously);

                    public static readonly ActionSignalType<IReporting> CancelGenerateReport =
                        new ActionSignalType<IReporting>("CancelGenerateReport");

                    /// <summary>
                    /// Uses the read-only property group type over ReportInfo.
                    /// </summary>
                    public static readonly ReadonlyPropertyActionSignalGroup<IReporting, ReportInfo> Reports =
                        new ReadonlyPropertyActionSignalGroup<IReporting, ReportInfo>("Reports");
                }
                #endregion
            }

		    /// <summary>
		    /// Signals of the frame storage interfaces: a dataset with bulk and instance data
		    /// dictionaries and transaction control, plus the dictionary and subset signals reached
		    /// through it.
		    /// </summary>
		    internal static class Storage
		    {

		        #region Signals of interface "FdtFrame.IDataset"

		        internal class IDataset
		        {
		            /// <summary>
		            /// BulkData and InstanceData are both read-only groups resolving to an
		            /// IDataSubsetDictionary, whose own signals are declared in
		            /// IDataSubsetDictionary below.
		            /// </summary>
		            public static readonly ReadonlyPropertyActionSignalGroup<IDataset, Fdt.Frame.Storage.IDataSubsetDictionary>
		                BulkData =
		                    new ReadonlyPropertyActionSignalGroup<IDataset, Fdt.Frame.Storage.IDataSubsetDictionary>(
		                        "BulkData");

		            public static readonly ReadonlyPropertyActionSignalGroup<IDataset, Fdt.Frame.Storage.IDataSubsetDictionary>
		                InstanceData =
		                    new ReadonlyPropertyActionSignalGroup<IDataset, Fdt.Frame.Storage.IDataSubsetDictionary>(
		                        "InstanceData");

		            /// <summary>
		            /// FormatId is the only writable property group on IDataset and is typed to
		            /// Guid.
		            /// </summary>
		            public static readonly PropertyActionSignalGroup<IDataset, System.Guid> FormatId =
		                new PropertyActionSignalGroup<IDataset, System.Guid>(
		                    "FormatId");

		            public static readonly ActionSignalType<IDataset> CommitTransaction =
		                new ActionSignalType<IDataset>("CommitTransaction");

		            /// <summary>
		            /// StartTransaction is the only transaction signal with a typed result, a
		            /// LockResult; CommitTransaction and CloseTransaction are plain actions.
		            /// </summary>
		            public static readonly FunctionSignalType<IDataset, LockResult> StartTransaction =
		                new FunctionSignalType<IDataset, LockResult>("StartTransaction");

		            public static readonly ActionSignalType<IDataset> CloseTransaction =
		                new ActionSignalType<IDataset>("CloseTransaction");

		            /// <summary>
		            /// TransactionCommitted carries the list of changed subsets, while
		            /// TransactionClosed and TransactionStarted use VoidSignalParameters and so
		            /// carry no data.
		            /// </summary>
		            public static readonly SignalType<IDataset, TransactionCommittedParameters, VoidSignalResult> TransactionCommitted =
		                new SignalType<IDataset, TransactionCommittedParameters, VoidSignalResult>("TransactionCommitted");

                    public static readonly SignalType<IDataset, VoidSignalParameters, VoidSignalResult> TransactionClosed =
		                new SignalType<IDataset, VoidSignalParameters, VoidSignalResult>("TransactionClosed");

                    public static readonly SignalType<IDataset, VoidSignalParameters, VoidSignalResult> TransactionStarted =
		                new SignalType<IDataset, VoidSignalParameters, VoidSignalResult>("TransactionStarted");

		            /// <summary>
		            /// Action counterparts of the three transaction notices, each flagged
		            /// WaitOnShutdown.
		            /// </summary>
		            public static readonly ActionSignalType<IDataset> TransactionCommittedProxy =
		                new ActionSignalType<IDataset>("TransactionCommittedProxy", SignalFeatures.WaitOnShutdown);

		            public static readonly ActionSignalType<IDataset> TransactionClosedProxy =
		                new ActionSignalType<IDataset>("TransactionClosedProxy", SignalFeatures.WaitOnShutdown);

		            public static readonly ActionSignalType<IDataset> TransactionStartedProxy =
		                new ActionSignalType<IDataset>("TransactionStartedProxy", SignalFeatures.WaitOnShutdown);

		            /// <summary>
		            /// A plain parameter holder that does not derive from
		            /// DeviceRoleAccessParameters, so no role container is involved.
		            /// </summary>
		            public class TransactionCommittedParameters
		            {
		                #region Fields

		                public FdtList<DataSubsetInfo> SubsetsChanged { get; private set; }
#endregion

                #region Constructor

		                /// <summary>
		                /// The internal constructor is the only place SubsetsChanged is set, since
		                /// its setter is private. The list is stored as given.
		                /// </summary>
		                internal TransactionCommittedParameters(FdtList<DataSubsetInfo> subsetsChanged)
		                {
		                    SubsetsChanged = subsetsChanged;
		                }
                        #endregion
		            }

		        }

		        internal class IDataSubsetDictionary
		        {
		            /// <summary>
		            /// Item is a writable property group yielding an IDataSubset. Add also returns
		            /// the subset, and Remove reports its outcome as a bool.
		            /// </summary>
		            public static readonly PropertyActionSignalGroup<IDataSubsetDictionary, Fdt.Frame.Storage.IDataSubset> Item =
		                new PropertyActionSignalGroup<IDataSubsetDictionary, Fdt.Frame.Storage.IDataSubset>("Item");

		            public static readonly FunctionSignalType<IDataSubsetDictionary, Fdt.Frame.Storage.IDataSubset> Add =
		                new FunctionSignalType<IDataSubsetDictionary, Fdt.Frame.Storage.IDataSubset>("Add");

		            public static readonly FunctionSignalType<IDataSubsetDictionary, bool> Remove =
		                new FunctionSignalType<IDataSubsetDictionary, bool>("Remove");

		            public static readonly ActionSignalType<IDataSubsetDictionary> Clear =
		                new ActionSignalType<IDataSubsetDictionary>("Clear");

		            /// <summary>
		            /// Only the bool outcome is the declared result type; no subset value is part
		            /// of it.
		            /// </summary>
		            public static readonly FunctionSignalType<IDataSubsetDictionary, bool> TryGetValue =
		                new FunctionSignalType<IDataSubsetDictionary, bool>("TryGetValue");
		        }

		        internal class IDataSubset
		        {
		            /// <summary>
		            /// ReadData returns the subset's content as a byte array. WriteData is an
		            /// action with no typed result, and Descriptor is a writable string property.
		            /// </summary>
		            public static readonly FunctionSignalType<IDataSubset, byte[]> ReadData =
		                new FunctionSignalType<IDataSubset, byte[]>("ReadData");

		            public static readonly ActionSignalType<IDataSubset> WriteData =
		                new ActionSignalType<IDataSubset>("WriteData");

		            public static readonly PropertyActionSignalGroup<IDataSubset, string> Descriptor =
		                new PropertyActionSignalGroup<IDataSubset, string>("Descriptor");
		        }
		        #endregion
		    }
		}
        #endregion
	}
}
