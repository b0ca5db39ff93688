/*
 * Holds shared lookup data for the topology manager. It has a static set of signal types that are
 * marked as processed synchronously, a per-channel record of supported protocols and added child
 * DTM system tags, and a composite key that pairs a DTM system tag with a role id. The set is a
 * HashSet, so a membership test by signal type does not scan the list, and a repeated entry would
 * collapse into one. CommunicationChannelInstance is mutable and starts with an empty child list.
 * DtmRoleAccessProxyKey is an immutable value type whose equality and hash cover both Guids, so it
 * can serve as a dictionary key.
 */
using System;
using System.Collections.Generic;
using Fdt.Attributes;
using Fdt.Datatypes;
using Fdt.Datatypes.UIObjects;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Exceptions;
using Fdt.Interfaces;

namespace Fdt.Dtm.CommonComponent.Core.Managers {
    internal sealed partial class TopologyManager : ISignalConnector {
        #region Signal Regestration

        /// <summary>List of all signals that are processed synchronously</summary>
        private static readonly HashSet<ISignalType> SynchronousSignals = new HashSet<ISignalType> {
            FdtSignal.Dtm.IChannels.CommunicationChannelInfos.Get,
            FdtSignal.Dtm.IChannels.CommunicationChannels.Get,
            FdtSignal.Dtm.ICommunicationChannel.ChildChannel.Communication,
            FdtSignal.Dtm.ICommunicationChannel.ChildChannel.Scanning,
            FdtSignal.Dtm.ICommunicationChannel.ChildChannel.Subscription,
            FdtSignal.Dtm.ICommunicationChannel.ChildChannel.SubTopology,
            FdtSignal.Dtm.ICommunicationChannel.ChildChannel.SupportedProtocols,
            FdtSignal.Dtm.INetworkData.GetAddressInfo,
            FdtSignal.Dtm.INetworkData.SetAddressInfo,
            FdtSignal.Dtm.INetworkData.GetNetworkDataInfo,
            FdtSignal.Dtm.INetworkData.SetNetworkData,
            FdtSignal.Dtm.INetworkData.ActiveProtocols.Get,
            FdtSignal.Dtm.INetworkData.ActiveProtocols.Set,
            CustomCodeSignal.CommonComponent.INetworkData.AddressInfoChanged,
            CustomCodeSignal.CommonComponent.INetworkData.NetworkDataInfoChanged,
            CustomCodeSignal.CommonComponent.IChannelController.SetCommunicationChannels,
            CustomCodeSignal.CommonComponent.IChannelController.SetSupportedProtocols,
            CustomCodeSignal.CommonComponent.Frame.ITopology.GetChildNodes,
            CustomCodeSignal.CommonComponent.Frame.ITopology.GetDeviceIdentInfo,
            CustomCodeSignal.CommonComponent.Frame.ITopology.GetDtmInfoList,
            CustomCodeSignal.CommonComponent.Frame.ITopology.GetParentNodes,
            CustomCodeSignal.CommonComponent.Frame.ITopology.GetSiblingNodes,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.Dispose,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetDtmSystemTag,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetDtmSystemGuiLabel,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetDtmType,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetInstanceData,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetDeviceData,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetNetworkData,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetProcessData,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetHardwareInformation,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetComparison,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetReporting,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetPorts,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetDtmMessaging,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetDtmProxyRoleAccess,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IComparison.CancelDeviceDataCompare,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IComparison.CancelInstanceDataCompare,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDeviceData.CancelGetDataInfo,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDeviceData.CancelRead,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDeviceData.CancelWrite,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDeviceData.GetModifiedInDevice,
            FdtSignal.Frame.DtmProxy.IDeviceData.DataInfoChanged,
            FdtSignal.Frame.DtmProxy.IDeviceData.ModifiedInDeviceChanged,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IHardwareInformation.CancelHardwareScan,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IInstanceData.CancelGetDataInfo,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IInstanceData.CancelRead,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IInstanceData.CancelWrite,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IInstanceData.GetModifiedInDtm,
            FdtSignal.Frame.DtmProxy.IInstanceData.DataInfoChanged,
            FdtSignal.Frame.DtmProxy.IInstanceData.DataValueChanged,
            FdtSignal.Frame.DtmProxy.IInstanceData.ModifiedInDtmChanged,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.INetworkData.GetAddressInfo,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.INetworkData.GetNetworkDataInfo,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.INetworkData.SetAddressInfo,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.INetworkData.SetNetworkData,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.INetworkData.GetActiveProtocols,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.INetworkData.SetActiveProtocols,
            FdtSignal.Frame.DtmProxy.INetworkData.AddressInfoChanged,
            FdtSignal.Frame.DtmProxy.INetworkData.NetworkDataInfoChanged,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IProcessData.SetIOSignalInfo,
            FdtSignal.Frame.DtmProxy.IProcessData.ProcessDataChanged,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IReporting.CancelGenerateReport,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IReporting.GetReports,
            FdtSignal.Dtm.IDtmMessaging.PrivateMessageTypes.Get,
            FdtSignal.Dtm.IDtmMessaging.CancelSendMessages,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmMessaging.CancelSendMessages,
            CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmMessaging.GetPrivateMessageTypes
        };
        #endregion
        #region structures
        //internal structure to keep hold of the supported protocols and the added child dtms of a communication channel
        internal sealed class CommunicationChannelInstance
        {
            /// <summary>
            /// Stores the given protocol list as it is, null included, and always creates a new
            /// empty child list, so AddedChildDtms is not null right after construction.
            /// </summary>
            public CommunicationChannelInstance(FdtList<BusCategory> supportedProtocols)
            {
                SupportedProtocols = supportedProtocols;
                AddedChildDtms = new List<Guid>();
            }

            #region Properties
            /// <summary>
            /// Both properties have setters, so the protocol list and the child list can be
            /// replaced after construction.
            /// </summary>
            internal FdtList<BusCategory> SupportedProtocols { get; set; }
            /// <summary>
            /// DTM system tags of the child DTMs added to this channel. A List&lt;Guid&gt; keeps
            /// insertion order but does not reject a duplicate tag on its own.
            /// </summary>
            internal List<Guid> AddedChildDtms { get; set; }
            #endregion
        }

        //structure which contains the dtm system tag and the role id to handle the proxy for a particular role id for dtm proxy
        private struct DtmRoleAccessProxyKey : IEquatable<DtmRoleAccessProxyKey>
        {
            #region Fields
            /// <summary>
            /// Both fields are readonly and set only in the constructor, so a key never changes
            /// after it is created. default(DtmRoleAccessProxyKey) holds two empty Guids.
            /// </summary>
            private readonly Guid _DtmSystemTag;
            private readonly Guid _RoleId;
            #endregion Fields

            #region Constructors

            /// <summary>
            /// The same system tag with two different role ids gives two distinct keys, so one
            /// entry can exist per DTM and role pair.
            /// </summary>
            public DtmRoleAccessProxyKey(Guid dtmSystemTag, Guid roleId)
            {
                _DtmSystemTag = dtmSystemTag;
                _RoleId = roleId;
            }

            #endregion Constructors

            #region Properties

            public Guid DtmSystemTag
            {
                get
                {
                    return _DtmSystemTag;
                }
            }

            public Guid RoleId
            {
                get
                {
                    return _RoleId;
                }
            }

            #endregion Properties

            #region Other Methods

            /// <summary>
            /// Typed equality with no boxing. Two keys are equal only when both the system tag and
            /// the role id match.
            /// </summary>
            public bool Equals(DtmRoleAccessProxyKey other)
            {
                return other._DtmSystemTag.Equals(_DtmSystemTag) && other._RoleId.Equals(_RoleId);
            }

            public override bool Equals(object obj)
            {
                // A null argument is never equal. This path is used when the key is compared as an
                // object.
                if (obj == null) return false;
                // The exact type check makes any other boxed type return false instead of failing
                // the cast on the next line.
                if (obj.GetType() != typeof(DtmRoleAccessProxyKey)) return false;
                return Equals((DtmRoleAccessProxyKey)obj);
            }

            public override int GetHashCode()
            {
                // The first hash is multiplied by 397 before the XOR so the two fields do not
                // cancel out. If both Guid hashes were 1, a plain XOR would give 0, while this
                // gives 397 ^ 1 = 396. Swapping tag and role also usually changes the result. In
                // an unchecked context the product wraps on overflow.
                return (_DtmSystemTag.GetHashCode() * 397) ^ _RoleId.GetHashCode();
            }

            /// <summary>
            /// The operators delegate to the typed Equals, so == and != agree with Equals and with
            /// dictionary lookups.
            /// </summary>
            public static bool operator ==(DtmRoleAccessProxyKey left, DtmRoleAccessProxyKey right)
            {
                return left.Equals(right);
            }

            /// <summary>
            /// This is the negation of the same field-by-field comparison, so exactly one of == and
            /// != is true for any pair.
            /// </summary>
            public static bool operator !=(DtmRoleAccessProxyKey left, DtmRoleAccessProxyKey right)
            {
                return !left.Equals(right);
            }

            #endregion Other Methods
        }
        #endregion structures
    }
}
