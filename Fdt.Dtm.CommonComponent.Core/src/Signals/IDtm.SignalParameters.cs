/*
 * Defines the parameter objects carried by the IDtm signals of the catalogue: init, init data, the
 * two kinds of load data, role access lookup, begin release and enable communication. Each object
 * gets its values only through its constructor and exposes them through getters with private
 * setters, so handlers can read them but not replace them. InitParameters is split over two
 * partial declarations, and its DtmRootPath and UserData properties are declared next to the
 * signal catalogue. LoadData is declared with the abstract LoadDataParameters, so its handler
 * receives one of the two derived kinds and must tell them apart by type.
 */
using System;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Frame;
using Fdt.Frame.Storage;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
    partial class FdtSignal
    {
        partial class Dtm
        {
            /// <preliminary>This API might be changed in future versions</preliminary>
            internal partial class IDtm
            {
                public partial class InitParameters
                {
                    /// <summary>
                    /// Stores each argument as given, with no null checks, so a handler cannot rely
                    /// on the frame or user info being set.
                    /// </summary>
                    internal InitParameters(string dtmRootPath, string userData, Guid dtmSystemTag, UserInfo userInfo,
                        IFrame frame)
                    {
                        DtmRootPath = dtmRootPath;
                        UserData = userData;
                        DtmSystemTag = dtmSystemTag;
                        UserInfo = userInfo;
                        Frame = frame;
                    }
                    public Guid DtmSystemTag { get; private set; }
                    public UserInfo UserInfo { get; private set; }
                    public IFrame Frame { get; private set; }
                }

                public class InitDataParameters
                {
                    internal InitDataParameters(Guid typeId, IDataset dataset)
                    {
                        TypeId = typeId;
                        Dataset = dataset;
                    }

                    public Guid TypeId { get; private set; }

                    public IDataset Dataset { get; private set; }
                }

                /// <summary>
                /// Abstract, so no plain load-data object can exist; the LoadData signal always
                /// carries either a new-type-id or a new-child-topology variant.
                /// </summary>
                public abstract class LoadDataParameters
                {
                    protected LoadDataParameters(IDataset dataset)
                    {
                        Dataset = dataset;
                    }

                    public IDataset Dataset { get; private set; }
                }

                public class LoadDataWithNewTypeIdParameters : LoadDataParameters
                {
                    internal LoadDataWithNewTypeIdParameters(Guid newTypeId, IDataset dataset)
                        : base(dataset)
                    {
                        NewTypeId = newTypeId;
                    }

                    public Guid NewTypeId { get; private set; }
                }

                public class LoadDataWithNewChildTopologyParameters : LoadDataParameters
                {
                    /// <summary>
                    /// Passes the dataset to the base constructor, then records whether the
                    /// instance is a clone and the list of changed child topology nodes.
                    /// </summary>
                    internal LoadDataWithNewChildTopologyParameters(IDataset dataset, bool isCloned,
                        FdtList<ChangedTopologyNodes> newChildTopology)
                        : base(dataset)
                    {
                        IsCloned = isCloned;
                        NewChildTopology = newChildTopology;
                    }

                    public bool IsCloned { get; private set; }

                    public FdtList<ChangedTopologyNodes> NewChildTopology { get; private set; }
                }

                /// <summary>
                /// Carries only the role identifier; the GetDtmRoleAccess signal that takes it
                /// returns an IDtmRoleAccess.
                /// </summary>
                public class GetDtmRoleAccessParameters
                {
                    internal GetDtmRoleAccessParameters(Guid roleId)
                    {
                        RoleId = roleId;
                    }

                    public Guid RoleId { get; private set; }
                }

                public class BeginReleaseParameters
                {
                    internal BeginReleaseParameters(bool deleteInstance)
                    {
                        DeleteInstance = deleteInstance;
                    }

                    public bool DeleteInstance { get; private set; }
                }

                public class EnableCommunicationParameters
                {
                    /// <summary>
                    /// deviceTypeCheckMode defaults to PerformCheck, so a caller that passes only
                    /// the proxy and the connect mode gets the device type check.
                    /// </summary>
                    internal EnableCommunicationParameters(ICommunicationChannelProxy communicationChannelProxy,
                        ConnectMode connectMode, DeviceTypeCheckMode deviceTypeCheckMode = DeviceTypeCheckMode.PerformCheck)
                    {
                        ConnectMode = connectMode;
                        CommunicationChannelProxy = communicationChannelProxy;
                        DeviceTypeCheckMode = deviceTypeCheckMode;
                    }

                    public ConnectMode ConnectMode { get; private set; }

                    public ICommunicationChannelProxy CommunicationChannelProxy { get; private set; }

                    public DeviceTypeCheckMode DeviceTypeCheckMode { get; private set; }
                }

                /// <summary>
                /// Implemented by DeviceRoleAccessParameters in the catalogue, so code can read the
                /// role container through this interface whatever the concrete parameter type is.
                /// </summary>
                public interface IDeviceRoleAccessParameters
                {
                    IDeviceRoleContainer RoleContainer { get; }
                }
            }
        }
    }
}
