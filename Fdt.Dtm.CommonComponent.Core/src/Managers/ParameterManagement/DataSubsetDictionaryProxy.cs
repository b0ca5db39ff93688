/*
 * Mirrors a framework data subset dictionary with proxy objects, splitting its entries into a
 * public map and a private map; an entry is private when its descriptor equals PrivateDataMarker.
 * Reads run inside a DoRead transition and changes inside a DoChanges transition of the owning
 * dataset's state machine, and most of them are also wrapped in a signal execution with the
 * dataset's logger and outgoing connector. Access to both maps and calls to the wrapped dictionary
 * all happen under one lock object. The public IDataSubsetDictionary members see only the public
 * map, while TryGetPrivateValue and ContainsPrivateKey reach the private one. The two
 * SynchronizeData overloads patch or rebuild the maps after the wrapped dictionary changed
 * elsewhere, and each proxy dropped from a map is released.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.StateMachines;

using Fdt.Frame.Storage;

using SignalExtensions = Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;

namespace Fdt.Dtm.CommonComponent.Core.Managers.ParameterManagement
{
    /// <summary>
    /// Count in the debugger display covers only the public map, not private entries.
    /// </summary>
    [DebuggerDisplay("Name={_Name}, Count={_DataSubsets.Count}")]
    internal sealed class DataSubsetDictionaryProxy :
        IDataSubsetDictionary
    {
        /// <summary>
        /// Descriptor value that marks a subset as private: AddInternal writes it for private
        /// subsets, and both SynchronizeData overloads use it to sort newly seen entries into the
        /// private map. Changing it would make subsets already stored with the old value be
        /// classified as public.
        /// </summary>
        private const string PrivateDataMarker = "Private Dta {79C53A7F-7F89-4B98-8738-BD87CA537821}";

        /// <summary>
        /// Every argument is required and name must also be non-empty. The logger given here is
        /// used for exceptions, while the Logger property comes from the dataset.
        /// </summary>
        public DataSubsetDictionaryProxy(Infrastructure.Logging.DtmLogger logger, DatasetProxy dataset, IDataSubsetDictionary originalDataSubsetDictionary, string name)
        {
            if ((object)logger == null)
                throw new ArgumentNullException("logger");
            if (dataset == null)
                throw new ArgumentNullException("dataset");
            if ((object)originalDataSubsetDictionary == null)
                throw new ArgumentNullException("originalDataSubsetDictionary");
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            _Logger = logger;

            _Name = name;

            _Dataset = dataset;
            _OriginalDataSubsetDictionary = originalDataSubsetDictionary;

            // A single lock guards both maps; the maps start empty and are filled only by
            // AddInternal and the SynchronizeData overloads.
            _DataSubsetsSyncObject = new object();

            _PrivateDataSubsets = new Dictionary<string, IDataSubset>();
            _DataSubsets = new Dictionary<string, IDataSubset>();
        }

        public string Name
        {
            get { return _Name; }
        }

        /// <summary>
        /// Logger, connector and state machine are read from the dataset on each call, so every
        /// proxy created here shares the dataset's instances.
        /// </summary>
        internal DtmLogger Logger
        {
            get { return _Dataset.Logger; }
        }

        internal IInteractionControllerSignalConnector OutgoingSignalConnector
        {
            get { return _Dataset.FdtOutgoingSignalConnector; }
        }

        internal DatasetStateMachine DatasetStateMachine
        {
            get { return _Dataset.DatasetStateMachine; }
        }

        /// <summary>
        /// Reads straight from the wrapped dictionary and bypasses both maps, so it also returns
        /// private subsets and gives back the unwrapped framework object; the wrapped indexer
        /// decides what happens on an unknown key.
        /// </summary>
        internal IDataSubset GetOriginalDataSubset(string key)
        {
            IDataSubset dataSubset = null;

            DatasetStateMachine.DoTransition(DatasetProxySignal.DoRead,
                () =>
                    dataSubset = SignalExtensions.SignalExecutionExtension.Execute(Core.Signals.FdtSignal.Frame.Storage.IDataSubsetDictionary.Item.Get,
                    () =>
                    {
                        lock (_DataSubsetsSyncObject)
                        {
                            return _OriginalDataSubsetDictionary[key];
                        }
                    }, Logger, OutgoingSignalConnector)
            );

            return dataSubset;
        }

        /// <summary>
        /// Looks only in the private map, under a read transition but without a signal execution.
        /// </summary>
        internal bool TryGetPrivateValue(string key, out DataSubsetProxy dataSubset)
        {
            bool found = false;
            IDataSubset foundSubset = null;

            DatasetStateMachine.DoTransition(DatasetProxySignal.DoRead,
                () =>
                {
                    lock (_DataSubsetsSyncObject)
                    {
                        found = _PrivateDataSubsets.TryGetValue(key, out foundSubset);
                    }
                }
            );

            dataSubset = foundSubset as DataSubsetProxy;
            return found;
        }

        /// <summary>
        /// Unlike TryGetPrivateValue, this check runs without any state machine transition.
        /// </summary>
        internal bool ContainsPrivateKey(string key)
        {
            lock (_DataSubsetsSyncObject)
            {
                return _PrivateDataSubsets.ContainsKey(key);
            }
        }

        /// <summary>
        /// Adds to the wrapped dictionary, then wraps the result in a new proxy stored in the
        /// public or private map. Example: AddInternal("a", null, bytes, true) turns the empty
        /// descriptor into PrivateDataMarker, calls the three-argument Add and stores the proxy in
        /// the private map; AddInternal("a", null, bytes) calls the two-argument Add and stores it
        /// in the public map.
        /// </summary>
        internal DataSubsetProxy AddInternal(string key,
                                             string descriptor = default(string),
                                             byte[] data = default(byte[]),
                                             bool privateSubset = false)
        {
            if (string.IsNullOrEmpty(key))
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger,
                                                                "The parameter \"key\" cannot be empty or null.");

            IDataSubset subset = null;
            DatasetStateMachine.DoTransition(DatasetProxySignal.DoChanges,
                () =>
                   subset = SignalExtensions.SignalExecutionExtension.Execute(Core.Signals.FdtSignal.Frame.Storage.IDataSubsetDictionary.Add,
                    () =>
                    {
                        lock (_DataSubsetsSyncObject)
                        {
                            Dictionary<string, IDataSubset> subsetCollection = privateSubset ? _PrivateDataSubsets :
                                                                               _DataSubsets;

                            // Only the chosen map is checked, so a key held in the other map
                            // reaches the wrapped dictionary's Add, which then decides.
                            if (subsetCollection.ContainsKey(key))
                            {
                                throw ExceptionFactory.FdtInvalidValueException(this, _Logger,
                                                                                "The data subset with specified key already exists: {0}.",
                                                                                key);
                            }

                            bool omitDescriptor = string.IsNullOrEmpty(descriptor);
                            // A private subset always carries the marker: a missing descriptor and
                            // any other descriptor are both replaced by it.
                            if (privateSubset)
                            {
                                if (omitDescriptor)
                                {
                                    descriptor = PrivateDataMarker;
                                    omitDescriptor = false;
                                }
                                else if (descriptor != PrivateDataMarker)
                                {
                                        descriptor = PrivateDataMarker;
                                }
                            }

                            // The wrapped Add runs before the proxy is stored, so if it throws,
                            // neither map changes.
                            IDataSubset originalSubset = omitDescriptor ? _OriginalDataSubsetDictionary.Add(key, data) :
                                                                          _OriginalDataSubsetDictionary.Add(key, data,
                                                                                                            descriptor);
                            var dataSubset = new DataSubsetProxy(_Logger, this, originalSubset);
                            subsetCollection.Add(key, dataSubset);
                            return dataSubset;
                        }
                    }, Logger, OutgoingSignalConnector)
                );

            return subset as DataSubsetProxy;
        }

        /// <summary>
        /// Applies one change reported by a transaction committed event, looking the key up in the
        /// wrapped dictionary. It runs under the lock but without a state machine transition or
        /// signal.
        /// </summary>
        internal void SynchronizeData(DataSubsetInfo dataSubsetInfo)
        {
            lock (_DataSubsetsSyncObject)
            {
            switch (dataSubsetInfo.ModificationAction)
            {
                case DataSubsetModificationAction.Changed:
                    // A change to a private subset is ignored; only public proxies get their
                    // cached descriptor refreshed.
                    if (_PrivateDataSubsets.ContainsKey(dataSubsetInfo.Key))
                        return;

                    IDataSubset dataSubset;
                    if (_DataSubsets.TryGetValue(dataSubsetInfo.Key, out dataSubset))
                    {
                        var dataSubsetProxy = dataSubset as DataSubsetProxy;
                        // Copies the descriptor from the wrapped dictionary into the proxy's cache
                        // without writing it back.
                        dataSubsetProxy.SetDescriptorInternal(_OriginalDataSubsetDictionary[dataSubsetInfo.Key].
                                                              Descriptor);
                        return;
                    }
                    // A changed key missing from the public map (private keys returned above) is
                    // reported as a failure.
                    throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                                                                       "The 'subsetsChanged' argument of received transaction committed event contains a DataSubsetInfo with unknown Key property value: {0}.",
                                                                       dataSubsetInfo.Key);

                case DataSubsetModificationAction.Added:
                    var originalDataSubset = _OriginalDataSubsetDictionary[dataSubsetInfo.Key];
                    // The new proxy takes its descriptor from the wrapped subset, and that
                    // descriptor picks the map; Dictionary.Add throws if the key is already in the
                    // chosen map.
                    var dataSubsetProxy_Added = new DataSubsetProxy(_Logger, this, originalDataSubset);
                    (dataSubsetProxy_Added.Descriptor == PrivateDataMarker ? _PrivateDataSubsets : _DataSubsets).Add(dataSubsetInfo.Key,
                                                                                                                dataSubsetProxy_Added);
                    return;

                // The public map is searched first, then the private one; the removed proxy is
                // released, so further data access through it fails.
                case DataSubsetModificationAction.Removed:
                    IDataSubset removedSubset;
                    if (_DataSubsets.TryGetValue(dataSubsetInfo.Key, out removedSubset))
                    {
                        _DataSubsets.Remove(dataSubsetInfo.Key);

                        // Detach framework object
                        var dataSubsetProxy_Removed = removedSubset as DataSubsetProxy;
                        dataSubsetProxy_Removed.Release();
                        return;
                    }

                    if (_PrivateDataSubsets.TryGetValue(dataSubsetInfo.Key, out removedSubset))
                    {
                        _PrivateDataSubsets.Remove(dataSubsetInfo.Key);

                        // Detach framework object
                        var dataSubsetProxy_Removed = removedSubset as DataSubsetProxy;
                        dataSubsetProxy_Removed.Release();
                        return;
                    }

                    // A removed key held in neither map is an error.
                    throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                                                                       "The 'subsetsChanged' argument of received transaction committed event contains a DataSubsetInfo with unknown Key property value: {0}.",
                                                                       dataSubsetInfo.Key);
                // Any other action value throws.
                default:
                    throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                                                                       "The 'subsetsChanged' argument of received transaction committed event contains a DataSubsetInfo with unknown ModificationAction property value: {0}.",
                                                                       dataSubsetInfo.ModificationAction);
            }
            }
        }

        /// <summary>
        /// Rebuilds both maps against the whole wrapped dictionary in passes: drop and release
        /// proxies whose keys are gone, refresh the descriptors of remaining public proxies, then
        /// wrap any key not yet tracked. Private proxies that remain are left untouched. It runs
        /// under the lock without a transition or signal.
        /// </summary>
        internal void SynchronizeData()
        {
            lock (_DataSubsetsSyncObject)
            {
                // Remove subsets that left the original collection
                if (_DataSubsets.Any())
                {
                    // Stale entries are copied to a list first, because removing from the
                    // dictionary while the query enumerates it would throw.
                    var leaved_DataSubsets =
                    (from item in _DataSubsets
                        where !_OriginalDataSubsetDictionary.ContainsKey(item.Key)
                        select item.Value).ToList();

                    foreach (var dataSubset in leaved_DataSubsets)
                    {
                        // Removal goes by the proxy's Key, which was captured from the wrapped
                        // subset when the proxy was made.
                        _DataSubsets.Remove(dataSubset.Key);

                        // Detach framework object
                        var dataSubsetProxy = dataSubset as DataSubsetProxy;
                        dataSubsetProxy.Release();
                    }
                }

                if (_PrivateDataSubsets.Any())
                {
                    var leaved_PrivateDataSubsets =
                    (from item in _PrivateDataSubsets
                        where !_OriginalDataSubsetDictionary.ContainsKey(item.Key)
                        select item.Value).ToList();

                    foreach (var dataSubset in leaved_PrivateDataSubsets)
                    {
                        _PrivateDataSubsets.Remove(dataSubset.Key);

                        // Detach framework object
                        var dataSubsetProxy = dataSubset as DataSubsetProxy;
                        dataSubsetProxy.Release();
                    }
                }

                // Update existing subsets and create new subsets that joined the original collection
                foreach (var item in _OriginalDataSubsetDictionary)
                {
                    // Keys already in the private map are skipped entirely, so their descriptors
                    // are never refreshed here.
                    if (!_PrivateDataSubsets.ContainsKey(item.Key))
                    {
                        IDataSubset dataSubsetProxy;
                        if (_DataSubsets.TryGetValue(item.Key, out dataSubsetProxy))
                        {
                            var subsetProxy = dataSubsetProxy as DataSubsetProxy;
                            // A tracked public subset keeps its proxy and only its cached
                            // descriptor is replaced; even if it now equals the marker, it stays
                            // in the public map.
                            subsetProxy.SetDescriptorInternal(item.Value.Descriptor);
                        }
                        else
                        {
                            // An untracked key gets a new proxy sorted by its descriptor; for
                            // example, an entry whose descriptor is PrivateDataMarker lands in the
                            // private map.
                            dataSubsetProxy = new DataSubsetProxy(_Logger, this, item.Value);
                            (item.Value.Descriptor == PrivateDataMarker ? _PrivateDataSubsets : _DataSubsets).Add(item.Key, dataSubsetProxy);
                        }
                    }
                }
            }
        }

        #region IEnumerable<KeyValuePair<string, IDataSubset>> implementation
        /// <summary>
        /// Returns an enumerator over a list copy taken under the lock, so later changes to the map
        /// do not affect a running enumeration; private subsets are not included.
        /// </summary>
        public IEnumerator<KeyValuePair<string, IDataSubset>> GetEnumerator()
        {
            lock (_DataSubsetsSyncObject)
            {
                return _DataSubsets.ToList().GetEnumerator();
            }
        }
        #endregion
        #region IEnumerable implementation
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region IDataSubsetDictionary implementation
        /// <summary>
        /// Passes a null descriptor, so the wrapped dictionary's two-argument Add is used and the
        /// subset goes to the public map.
        /// </summary>
        public IDataSubset Add(string key, byte[] data)
        {
            return AddInternal(key, null, data);
        }

        /// <summary>
        /// An empty descriptor is rejected here instead of falling back to the two-argument Add.
        /// </summary>
        public IDataSubset Add(string key, byte[] data, string descriptor)
        {
            if (string.IsNullOrEmpty(descriptor))
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger,
                                                                "The parameter \"descriptor\" cannot be empty or null.");

            return AddInternal(key, descriptor, data);
        }

        /// <summary>
        /// Returns false for an empty or null key without any transition. Otherwise the wrapped
        /// dictionary decides: only when its Remove returns true is the matching proxy taken out of
        /// the private map, or else the public map, and released.
        /// </summary>
        public bool Remove(string key)
        {
            if (string.IsNullOrEmpty(key))
                return false;

            bool found = false;
            DatasetStateMachine.DoTransition(DatasetProxySignal.DoChanges,
                () =>
                    found = SignalExtensions.SignalExecutionExtension.Execute(Core.Signals.FdtSignal.Frame.Storage.IDataSubsetDictionary.Remove,
                    () =>
                    {
                        lock (_DataSubsetsSyncObject)
                        {
                            var found2 = _OriginalDataSubsetDictionary.Remove(key);
                            if (found2)
                            {
                                IDataSubset dataSubset = null;
                                if (_PrivateDataSubsets.TryGetValue(key, out dataSubset))
                                {
                                    _PrivateDataSubsets.Remove(key);

                                    // Detach framework object
                                    var dataSubsetProxy = dataSubset as DataSubsetProxy;
                                    dataSubsetProxy.Release();
                                }
                                else if (_DataSubsets.TryGetValue(key, out dataSubset))
                                {
                                    _DataSubsets.Remove(key);

                                    // Detach framework object
                                    var dataSubsetProxy = dataSubset as DataSubsetProxy;
                                    dataSubsetProxy.Release();
                                }
                            }
                            return found2;
                        }
                    }, Logger, OutgoingSignalConnector)
            );

            return found;
        }

        /// <summary>
        /// Clears the wrapped dictionary first, then releases and drops every proxy in both maps,
        /// so proxies handed out earlier fail on further data access.
        /// </summary>
        public void Clear()
        {
            DatasetStateMachine.DoTransition(DatasetProxySignal.DoChanges,
                () => SignalExtensions.SignalExecutionExtension.Execute(Core.Signals.FdtSignal.Frame.Storage.IDataSubsetDictionary.Clear,
                    () =>
                    {
                        lock (_DataSubsetsSyncObject)
                        {
                            _OriginalDataSubsetDictionary.Clear();
                            foreach (var dataSubsetProxy in _PrivateDataSubsets.Values.Cast<DataSubsetProxy>())
                                dataSubsetProxy.Release();
                            _PrivateDataSubsets.Clear();

                            foreach (var dataSubsetProxy in _DataSubsets.Values.Cast<DataSubsetProxy>())
                                dataSubsetProxy.Release();
                            _DataSubsets.Clear();
                        }
                    }, Logger, OutgoingSignalConnector)
            );
        }

        /// <summary>
        /// Checks only the public map and runs without a state machine transition; private keys
        /// report false.
        /// </summary>
        public bool ContainsKey(string key)
        {
            lock (_DataSubsetsSyncObject)
            {
                return _DataSubsets.ContainsKey(key);
            }
        }

        /// <summary>
        /// Searches only the public map under a read transition, so private subsets are never found
        /// here.
        /// </summary>
        public bool TryGetValue(string key, out IDataSubset dataSubset)
        {
            bool found = false;
            IDataSubset foundSubset = null;

            DatasetStateMachine.DoTransition(DatasetProxySignal.DoRead,
                () =>
                {
                    lock (_DataSubsetsSyncObject)
                    {
                        found = _DataSubsets.TryGetValue(key, out foundSubset);
                    }
                }
            );

            dataSubset = foundSubset;
            return found;
        }

        /// <summary>
        /// Goes through TryGetValue, so a private key throws FdtInvalidValueException just like a
        /// missing one.
        /// </summary>
        public IDataSubset this[string key]
        {
            get
            {
                IDataSubset value;
                if (!TryGetValue(key, out value))
                    throw ExceptionFactory.FdtInvalidValueException(this, _Logger,
                                                                    "Cannot get data subset with specified key: {0}.",
                                                                    key);

                return value;
            }
        }
        #endregion

        private readonly string _Name;
        private readonly DatasetProxy _Dataset;
        private readonly IDataSubsetDictionary _OriginalDataSubsetDictionary;

        private readonly object _DataSubsetsSyncObject;
        /// <summary>
        /// Both maps are keyed like the wrapped dictionary and are read and written only under
        /// _DataSubsetsSyncObject.
        /// </summary>
        private readonly Dictionary<string, IDataSubset> _PrivateDataSubsets;
        private readonly Dictionary<string, IDataSubset> _DataSubsets;
        private readonly DtmLogger _Logger;
    }
}
