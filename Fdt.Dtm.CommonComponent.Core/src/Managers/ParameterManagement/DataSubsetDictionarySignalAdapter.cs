/*
 * Wraps a data subset dictionary proxy so that each dictionary operation runs through its matching
 * common-component signal, and hands out per-key DataSubsetSignalAdapter wrappers instead of the
 * raw subset proxies. Every call passes Execute a lambda that calls the proxy, along with the
 * logger and the interaction controller's incoming signal connector. A key-to-adapter cache is
 * kept in step with the proxy. Add, TryGetValue and enumeration fill it, and Remove and Clear
 * prune it, so repeated lookups of one key yield the same adapter instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Frame.Storage;
using CommonComponentSignals = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent;

namespace Fdt.Dtm.CommonComponent.Core.Managers.ParameterManagement
{
    internal sealed class DataSubsetDictionarySignalAdapter : IDataSubsetDictionary
    {
        private readonly DtmLogger _Logger;
        private readonly InteractionController<InteractionControllerState> _InteractionController;
        private readonly DataSubsetDictionaryProxy _DataSubsetDictionaryProxy;
        /// <summary>
        /// Cache of wrappers by key, shared by every member of this class and filled lazily by
        /// GetDataSubsetSignalAdapter.
        /// </summary>
        private readonly Dictionary<string, IDataSubset> _DataSubsetSignalAdapters;
        public DataSubsetDictionarySignalAdapter(DtmLogger logger,
            InteractionController<InteractionControllerState> interactionController, 
            DataSubsetDictionaryProxy dataSubsetDictionaryProxy)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (interactionController == null)
            {
                throw new ArgumentNullException("interactionController");
            }

            this._Logger = logger;
            this._InteractionController = interactionController;
            this._DataSubsetDictionaryProxy = dataSubsetDictionaryProxy;
            _DataSubsetSignalAdapters = new Dictionary<string, IDataSubset>();
        }

        /// <summary>
        /// Returns the cached adapter for the key, creating and storing one around the given proxy
        /// on the first request. Once a key is cached, any proxy passed in later is ignored, so the
        /// adapter keeps wrapping the subset seen first. The cast requires a DataSubsetProxy; any
        /// other non-null IDataSubset implementation throws InvalidCastException.
        /// </summary>
        private IDataSubset GetDataSubsetSignalAdapter(string key, IDataSubset dataSubsetProxy)
        {
            IDataSubset result;
            if (!_DataSubsetSignalAdapters.TryGetValue(key, out result))
            {
                result = new DataSubsetSignalAdapter(_Logger, _InteractionController,
                    (DataSubsetProxy)dataSubsetProxy);
                _DataSubsetSignalAdapters.Add(key, result);
            }

            return result;
        }

        public IEnumerator<KeyValuePair<string, IDataSubset>> GetEnumerator()
        {
            // The proxy's enumeration itself runs through the signal; the loop below only uses its
            // pairs to make sure every yielded key has an adapter.
            var enumerator = CommonComponentSignals.IDataSubsetDictionary.GetGenericEnumerator.Execute(
                () => _DataSubsetDictionaryProxy.GetEnumerator(), _Logger, _InteractionController.IncomingSignalConnector, null, true);

            while (enumerator.MoveNext())
            {
                var pair = enumerator.Current;
                GetDataSubsetSignalAdapter(pair.Key, pair.Value);
            }
            
            // Enumerates the cache rather than the proxy, so callers receive adapters; after the
            // loop it holds one entry per key the proxy yielded, plus any keys cached earlier.
            return _DataSubsetSignalAdapters.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IDataSubset Add(string key, byte[] data)
        {
            var result = CommonComponentSignals.IDataSubsetDictionary.Add.Execute(
                () => _DataSubsetDictionaryProxy.Add(key, data), _Logger, _InteractionController.IncomingSignalConnector, null, true);
            // If the key was already cached, that existing adapter is returned instead of one
            // around the proxy's new result.
            return GetDataSubsetSignalAdapter(key, result);
        }

        public IDataSubset Add(string key, byte[] data, string descriptor)
        {
            var result = CommonComponentSignals.IDataSubsetDictionary.Add.Execute(
                () => _DataSubsetDictionaryProxy.Add(key, data, descriptor), _Logger, _InteractionController.IncomingSignalConnector, null, true);
            return GetDataSubsetSignalAdapter(key, result);
        }

        public bool Remove(string key)
        {
            var result = CommonComponentSignals.IDataSubsetDictionary.Remove.Execute(
                () => _DataSubsetDictionaryProxy.Remove(key), _Logger, _InteractionController.IncomingSignalConnector, null, true);

            // The adapter is dropped only when the proxy reports a removal, so a false result
            // leaves the cache unchanged.
            if (result)
            {
                _DataSubsetSignalAdapters.Remove(key);
            }

            return result;
        }

        public void Clear()
        {
            CommonComponentSignals.IDataSubsetDictionary.Clear.Execute(
                () => _DataSubsetDictionaryProxy.Clear(), _Logger, _InteractionController.IncomingSignalConnector, null, true);

            // Emptied only after the signal call returns, so the cache matches the proxy's now
            // empty contents.
            _DataSubsetSignalAdapters.Clear();
        }

        public bool ContainsKey(string key)
        {
            // Answered by the proxy alone; the cache is neither read nor filled here.
            return CommonComponentSignals.IDataSubsetDictionary.ContainsKey.Execute(
                () => _DataSubsetDictionaryProxy.ContainsKey(key), _Logger, _InteractionController.IncomingSignalConnector, null, true);
        }

        public bool TryGetValue(string key, out IDataSubset dataSubset)
        {
            // A local is needed because a C# lambda cannot capture an out parameter; the proxy
            // writes into it inside the lambda, and it is read after Execute returns.
            IDataSubset dataSubsetProxy = null;
            var result = CommonComponentSignals.IDataSubsetDictionary.TryGetValue.Execute(
                () => _DataSubsetDictionaryProxy.TryGetValue(key, out dataSubsetProxy), _Logger, _InteractionController.IncomingSignalConnector, null, true);
            // On a miss the out value is null and no adapter is created or cached.
            dataSubset = result ? GetDataSubsetSignalAdapter(key, dataSubsetProxy) : null;
            return result;
        }

        public IDataSubset this[string key]
        {
            get
            {
                IDataSubset value;
                // A get-only indexer built on TryGetValue, so a successful lookup also caches the
                // adapter, while a missing key throws through ExceptionFactory instead of
                // returning null.
                if (!TryGetValue(key, out value))
                {
                    throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "Cannot get data subset with specified key: {0}.", key);
                }

                return value;
            }
        }
    }
}
