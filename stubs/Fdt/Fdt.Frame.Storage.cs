// Stand-in for the FDT standard types of the namespace Fdt.Frame.Storage (the frame's dataset), written from their
// callers in this repository (the framework's dataset proxies and signal adapters in Core Managers/ParameterManagement).
// Only the members that the code calls or implements are here; the data classes just hold their values.

using System;
using System.Collections.Generic;
using Fdt.Dtm;

namespace Fdt.Frame.Storage
{
    public interface IDataset
    {
        LockResult StartTransaction();

        void CommitTransaction();

        void CloseTransaction(bool commitData);

        Guid FormatId { get; set; }

        IDataSubsetDictionary InstanceData { get; }

        IDataSubsetDictionary BulkData { get; }

        event TransactionStartedEventHandler TransactionStarted;

        event TransactionCommittedEventHandler TransactionCommitted;

        event TransactionClosedEventHandler TransactionClosed;
    }

    public interface IDataSubsetDictionary : IEnumerable<KeyValuePair<string, IDataSubset>>
    {
        IDataSubset Add(string key, byte[] data);

        IDataSubset Add(string key, byte[] data, string descriptor);

        bool Remove(string key);

        void Clear();

        bool ContainsKey(string key);

        bool TryGetValue(string key, out IDataSubset dataSubset);

        IDataSubset this[string key] { get; }
    }

    public interface IDataSubset
    {
        byte[] ReadData();

        void WriteData(byte[] data);

        string Key { get; }

        string Descriptor { get; set; }
    }

    public class DataSubsetInfo
    {
        public string Key { get; set; }

        public DataSubsetModificationAction ModificationAction { get; set; }

        public SubsetDictionary Dictionary { get; set; }
    }

    public enum DataSubsetModificationAction
    {
        Added,
        Changed,
        Removed
    }

    public enum SubsetDictionary
    {
        InstanceData,
        BulkData
    }

    public class LockResult
    {
        public LockResult(bool isLocked)
        {
            IsLocked = isLocked;
        }

        public bool IsLocked { get; private set; }

        public string Message { get; set; }
    }
}
