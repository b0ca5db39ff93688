using System;
using System.Collections.Generic;
using Fdt.Dtm.Channels;
using System.Runtime.Serialization;


namespace Fdt.Dtm.CommonComponent.Core.Managers.TopologyManagement
{
    /// <summary>
    /// Class is used to transport the persistent topology information.
    /// </summary>
    [DataContract]
    internal sealed class TopologyPersistentData : IExtensibleDataObject
    {
        private const int CurrentVersion = 1;

        /// <summary>
        /// Initializes a new instance of the TopologyPersistentData class.
        /// </summary>
        public TopologyPersistentData(CommunicationChannelInfo communicationChannelInfos,
                                      Dictionary<string, TopologyManager.CommunicationChannelInstance> communicationChannelInstances)
        {
            Version = CurrentVersion;
            CommunicationChannelInfos = communicationChannelInfos;
            CommunicationChannelInstances = new Dictionary<string, CommunicationChannelInstance>();
            foreach (KeyValuePair<string, TopologyManager.CommunicationChannelInstance> channel in communicationChannelInstances)
            {
                var communicationChannelInstance = new CommunicationChannelInstance(channel.Value.SupportedProtocols, channel.Value.AddedChildDtms);
                CommunicationChannelInstances.Add(channel.Key, communicationChannelInstance);
            }
        }

        /// <summary>
        /// Gets the data version. 
        /// This is used for backward compatibility for files created with older versions.
        /// </summary>
        [DataMember]
        public int Version { get; private set; }

        /// <summary>
        /// Gets the dtm communication channel information. Provided by the IChannelController.
        /// </summary>
        [DataMember]
        public CommunicationChannelInfo CommunicationChannelInfos { get; private set; }

        /// <summary>
        /// Gets a dictionary that allows looking up the CommunicationChannelInstance for a given channel id.
        /// </summary>
        [DataMember]
        public Dictionary<string, CommunicationChannelInstance> CommunicationChannelInstances { get; private set; }
        
        /// <summary>
        /// Gets the communication channel instances.
        /// </summary>
        public Dictionary<string, TopologyManager.CommunicationChannelInstance> GetCommunicationChannelInstances()
        {
            var communicationChannelInstancesDic = new Dictionary<string, TopologyManager.CommunicationChannelInstance>();
            foreach (KeyValuePair<string, CommunicationChannelInstance> communicationChannelInstance in CommunicationChannelInstances)
            {
                var channelInstance = new TopologyManager.CommunicationChannelInstance(communicationChannelInstance.Value.SupportedProtocols);
                channelInstance.AddedChildDtms = communicationChannelInstance.Value.AddedChildDtms;
                communicationChannelInstancesDic.Add(communicationChannelInstance.Key, channelInstance);
            }
            return communicationChannelInstancesDic;
        }

        /// <summary>
        /// Gets the context for deserialization from a serializable object.
        /// This is an implementation of an Interface for serialization.
        /// </summary>
        ExtensionDataObject IExtensibleDataObject.ExtensionData { get; set; }
        #region serialization classes

        /// <summary>
        /// Represents a communication channel instance.
        /// </summary>
        [DataContract]
        internal sealed class CommunicationChannelInstance
        {
            /// <summary>
            /// Initializes a new instance of the CommunicationChannelInstance class.
            /// </summary>
            public CommunicationChannelInstance(FdtList<BusCategory> supportedProtocols, List<Guid> addedChildDtms)
            {
                SupportedProtocols = supportedProtocols;
                AddedChildDtms = addedChildDtms;
            }

            /// <summary>
            /// Gets the system tags of the added child dtms.
            /// </summary>
            [DataMember]
            public List<Guid> AddedChildDtms { get; private set; }

            /// <summary>
            /// Gets the list of currently supported protocols.
            /// </summary>
            [DataMember]
            public FdtList<BusCategory> SupportedProtocols { get; private set; }
        }
        #endregion
    }
}
