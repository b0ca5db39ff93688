/*
 * Stores a small versioned record (format version, active device type, channel topology) in a
 * dataset's instance data as bytes produced by DataContractSerializer. Save serializes the record
 * to bytes first. It opens a transaction only when the dataset is read-only, writes or adds the
 * private subset under the new key, and closes only the transaction it opened itself. Load looks
 * under the new key and falls back to the old one, returning null when no subset is found. Members
 * not known to this contract are kept through IExtensibleDataObject, so saving a loaded record
 * writes them back.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Fdt.Dtm.CommonComponent.Core.Managers.TopologyManagement;

namespace Fdt.Dtm.CommonComponent.Core.Managers.ParameterManagement
{
    [DataContract]
    sealed class PersistentData : IExtensibleDataObject
    {
        #region Fields

        /// <summary>
        /// Only Load reads this key, as a fallback. Save never writes it, so a record found only
        /// here is written under the new key on the next Save.
        /// </summary>
        private const string PersistentDataDatasetKeyOld =
            "DTM Common Component Private Data {02040E05-111D-4B9A-8B6D-0EDC18FD6115}";

        private const string PersistentDataDatasetKeyNew =
           "DTM Common Component Private Data {CE3F73B9-0862-4EA0-904E-8DAFD1AF3975}";

        /// <summary>
        /// Only the constructor assigns this. DataContractSerializer does not run constructors, so
        /// a loaded instance keeps the Version that was stored.
        /// </summary>
        private const int CurrentVersion = 2;

        #endregion Fields

        #region Constructor

        public PersistentData()
        {
            this.Version = CurrentVersion;
            this.ActiveDeviceType = Guid.Empty;
        }

        #endregion Constructor

        #region Properties

        [DataMember]
        public int Version
        {
            get;
            private set;
        }

        [DataMember]
        public Guid ActiveDeviceType
        {
            get;
            set;
        }

        [DataMember]
        public TopologyPersistentData ChannelTopology
        {
            get;
            set;
        }

        #endregion Properties

        #region Interface implementation IExtensibleDataObject

        /// <summary>
        /// Holds XML members this contract does not declare, so a record written with a larger
        /// contract survives a Load and Save through this class.
        /// </summary>
        ExtensionDataObject IExtensibleDataObject.ExtensionData
        {
            get;
            set;
        }

        #endregion Interface implementation IExtensibleDataObject

        #region Load & save methods

        /// <summary>
        /// Serializes the PersistentData object and stores the serialized form in the
        /// instance data.
        /// </summary>
        public static void Save(PersistentData data, DatasetProxy dataset)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            if (dataset == null)
            {
                throw new ArgumentNullException("dataset");
            }

            // Serializing before touching the dataset means a serializer failure surfaces as
            // InvalidOperationException while no transaction is open.
            byte[] serializedObject;
            try
            {
                using (MemoryStream persistenDataStream = new MemoryStream())
                {
                    DataContractSerializer serializer = new DataContractSerializer(typeof(PersistentData));
                    serializer.WriteObject(persistenDataStream, data);
                    serializedObject = persistenDataStream.ToArray();
                }
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("Failed to serialize PersistentData object.", e);
            }

            /* 
             * Opens the dataset and performs the following actions in a transaction
             */
            bool outerTransactionStarted = false;
            try
            {
                /*
                 * Starts an outer transaction if the dataset has not been opened
                 * before.
                 */
                if (dataset.DatasetStateMachine.CurrentState == DatasetProxyState.ReadOnly)
                {
                    // A ReadOnly state means no transaction is open yet, so one is started here
                    // and must come back locked or FdtLockDatasetException is thrown. In any other
                    // state the caller's open transaction is reused and left open.
                    if (!dataset.StartTransaction().IsLocked)
                    {
                        throw new FdtLockDatasetException();
                    }

                    // Set only after the lock succeeded, so the finally block closes only a
                    // transaction this call started, even when writing the subset throws.
                    outerTransactionStarted = true;
                }

                /*
                 * Stores the serialized object in the instance data.
                 */
                DataSubsetDictionaryProxy instanceData = dataset.InstanceData;
                DataSubsetProxy subsetData;
                // An existing subset is overwritten in place; on the first save the subset is
                // created instead.
                if (instanceData.TryGetPrivateValue(PersistentDataDatasetKeyNew, out subsetData))
                {
                    subsetData.WriteData(serializedObject);
                }
                else
                {
                    subsetData = instanceData.AddInternal(PersistentDataDatasetKeyNew, null, serializedObject, true);
                }
            }
            finally
            {
                if (outerTransactionStarted)
                {
                    dataset.CloseTransaction(true);
                }
            }
        }

        /// <summary>
        /// Deserializes the PersistentData object from the data retrieved from
        /// the instance data.
        /// </summary>
        /// <returns>The deserialized object.</returns>
        public static PersistentData Load(DatasetProxy dataset)
        {
            if (dataset == null)
            {
                throw new ArgumentNullException("dataset");
            }

            PersistentData persistentData = null;
            DataSubsetProxy subsetData;
            // Prefers the new key. For example, a dataset holding only the old key gives key =
            // PersistentDataDatasetKeyOld, and a dataset holding both reads the new one.
            string key = dataset.InstanceData.ContainsPrivateKey(PersistentDataDatasetKeyNew) ? PersistentDataDatasetKeyNew : PersistentDataDatasetKeyOld;
            if (dataset.InstanceData.TryGetPrivateValue(key, out subsetData))
            {
                byte[] serializedObject = subsetData.ReadData();
                try
                {
                    // The stream is not writable over the stored bytes. The cast sits inside the
                    // try, so a wrong object type is also wrapped in InvalidOperationException.
                    using (MemoryStream persistenDataStream = new MemoryStream(serializedObject, false))
                    {
                        DataContractSerializer serializer = new DataContractSerializer(typeof(PersistentData));
                        persistentData = (PersistentData)serializer.ReadObject(persistenDataStream);
                    }
                }
                catch (Exception e)
                {
                    throw new InvalidOperationException("Failed to deserialized PersistentData object.", e);
                }
            }
            // Null when no subset exists under the chosen key, so callers must handle a dataset
            // that was never saved.
            return persistentData;
        }

        #endregion Load & save methods
    }
}
