// Stand-in for the frame's storage (Fdt.Frame.Storage.IDataset): a new, empty dataset of one DTM instance, held in
// memory for as long as the frame runs, written from what the framework's ParameterManager calls.

using System;
using System.Collections;
using System.Collections.Generic;
using Fdt.Dtm;
using Fdt.Frame.Storage;

namespace Frame
{
    /// <summary>
    /// Keeps a DTM's instance data and bulk data in memory, as two dictionaries of byte-array
    /// subsets keyed by string; adding a key already present throws, as Dictionary.Add does.
    /// Transactions do nothing, starting one always succeeds, and the transaction events keep no
    /// handlers.
    /// </summary>
    public sealed class Dataset : IDataset
    {
        private readonly DataSubsets _InstanceData = new DataSubsets();
        private readonly DataSubsets _BulkData = new DataSubsets();

        public LockResult StartTransaction() { return new LockResult(true); }
        public void CommitTransaction() { }
        public void CloseTransaction(bool commitData) { }
        public Guid FormatId { get; set; }
        public IDataSubsetDictionary InstanceData { get { return _InstanceData; } }
        public IDataSubsetDictionary BulkData { get { return _BulkData; } }
        public event TransactionStartedEventHandler TransactionStarted { add { } remove { } }
        public event TransactionCommittedEventHandler TransactionCommitted { add { } remove { } }
        public event TransactionClosedEventHandler TransactionClosed { add { } remove { } }

        private sealed class DataSubsets : IDataSubsetDictionary
        {
            private readonly Dictionary<string, IDataSubset> _Subsets = new Dictionary<string, IDataSubset>();

            public IDataSubset Add(string key, byte[] data) { return Add(key, data, null); }
            public IDataSubset Add(string key, byte[] data, string descriptor) { var subset = new DataSubset(key, data, descriptor); _Subsets.Add(key, subset); return subset; }
            public bool Remove(string key) { return _Subsets.Remove(key); }
            public void Clear() { _Subsets.Clear(); }
            public bool ContainsKey(string key) { return _Subsets.ContainsKey(key); }
            public bool TryGetValue(string key, out IDataSubset dataSubset) { return _Subsets.TryGetValue(key, out dataSubset); }
            public IDataSubset this[string key] { get { return _Subsets[key]; } }
            public IEnumerator<KeyValuePair<string, IDataSubset>> GetEnumerator() { return _Subsets.GetEnumerator(); }
            IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        }

        private sealed class DataSubset : IDataSubset
        {
            private byte[] _Data;

            public DataSubset(string key, byte[] data, string descriptor) { Key = key; _Data = data; Descriptor = descriptor; }
            public byte[] ReadData() { return _Data; }
            public void WriteData(byte[] data) { _Data = data; }
            public string Key { get; private set; }
            public string Descriptor { get; set; }
        }
    }
}
