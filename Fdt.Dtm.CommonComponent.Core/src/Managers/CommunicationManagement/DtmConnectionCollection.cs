using System;
using System.Collections.ObjectModel;

namespace Fdt.Dtm.CommonComponent.Core.Managers.CommunicationManagement
{
    /// <summary>
    /// Provides a collection of DTM connections.
    /// </summary>
    /// <remarks>Connections are uniquely identified by their communication reference.</remarks>
    internal sealed class DtmConnectionCollection : KeyedCollection<Guid, DtmConnection>
    {
        /// <summary>
        /// Extracts the key out of a connection.
        /// </summary>
        /// <param name="item">A DTM connection.</param>
        /// <returns>The DTM's communication reference.</returns>
        protected override Guid GetKeyForItem(DtmConnection item)
        {
            return item.CommunicationReference;
        }

        /// <summary>
        /// Allows to retrieve a connection by its channel identifier.
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <param name="dtmSystemTag">System DTM tag that was used to create the connection.</param>
        /// <param name="value">Output value for the connection.</param>
        /// <returns>True if the connection identified by the specified channel identifier exists.</returns>
        public bool TryGetValue(string channelId, Guid dtmSystemTag, out DtmConnection value)
        {
            foreach (DtmConnection connection in this)
            {
                if (connection.ChannelId == channelId && 
                    connection.DtmSystemTag == dtmSystemTag)
                {
                    value = connection;

                    return true;
                }
            }

            value = null;

            return false;
        }
    }
}
