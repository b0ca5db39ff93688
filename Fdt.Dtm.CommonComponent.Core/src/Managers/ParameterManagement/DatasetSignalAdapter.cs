/*
 * Wraps a dataset proxy so that its transaction calls, FormatId and the InstanceData and BulkData
 * dictionaries are reached through common-component signals. Each call passes the logger and the
 * interaction controller's incoming signal connector to Execute. The two dictionaries are handed
 * out as DataSubsetDictionarySignalAdapter instances, made once on first access and then reused,
 * so their per-key adapter caches last across gets. Members are implemented explicitly, so they
 * are reachable only through an IDataset reference. The transaction events are forwarded straight
 * to the proxy without any signal.
 */
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Frame.Storage;
using System;
using CommonComponentSignals = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent;

namespace Fdt.Dtm.CommonComponent.Core.Managers.ParameterManagement
{
    internal sealed class DatasetSignalAdapter : IDataset
    {
        private readonly DtmLogger _Logger;
        private readonly InteractionController<InteractionControllerState> _InteractionController;
        private readonly DatasetProxy _DatasetProxy;
        /// <summary>
        /// Null until the first InstanceData get, which sets it inside that getter's signal lambda.
        /// </summary>
        private DataSubsetDictionarySignalAdapter _InstanceDataSignalAdapter;
        /// <summary>
        /// Null until the first BulkData get, which sets it the same way.
        /// </summary>
        private DataSubsetDictionarySignalAdapter _BulkDataSignalAdapter;
        public DatasetSignalAdapter(DtmLogger logger, InteractionController<InteractionControllerState> interactionController, DatasetProxy datasetProxy)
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
            this._DatasetProxy = datasetProxy;
        }

        /// <summary>
        /// StartTransaction, CommitTransaction and CloseTransaction each forward to the proxy
        /// unchanged. This adapter tracks no transaction state, so any order these calls need is
        /// enforced by the proxy, not here.
        /// </summary>
        LockResult IDataset.StartTransaction()
        {
            return CommonComponentSignals.IDataset.StartTransaction.Execute(() =>
                _DatasetProxy.StartTransaction(), _Logger, _InteractionController.IncomingSignalConnector, null, true);
        }

        void IDataset.CommitTransaction()
        {
            CommonComponentSignals.IDataset.CommitTransaction.Execute(() =>
                _DatasetProxy.CommitTransaction(), _Logger, _InteractionController.IncomingSignalConnector, null, true);
        }

        /// <summary>
        /// commitData is passed through to the proxy as given.
        /// </summary>
        void IDataset.CloseTransaction(bool commitData)
        {
            CommonComponentSignals.IDataset.CloseTransaction.Execute(() =>
                _DatasetProxy.CloseTransaction(commitData), _Logger, _InteractionController.IncomingSignalConnector, null, true);
        }

        Guid IDataset.FormatId
        {
            get
            {
                return CommonComponentSignals.IDataset.FormatId.Get.Execute(() =>
                    _DatasetProxy.FormatId, _Logger, _InteractionController.IncomingSignalConnector, null, true);
            }

            set
            {
                // The setter uses a statement lambda because the assignment gives Execute no value
                // to return.
                CommonComponentSignals.IDataset.FormatId.Set.Execute(() =>
                {
                    _DatasetProxy.FormatId = value;
                }, _Logger, _InteractionController.IncomingSignalConnector, null, true);
            }
        }

        IDataSubsetDictionary IDataset.InstanceData
        {
            get
            {
                return CommonComponentSignals.IDataset.InstanceData.Get.Execute<CommonComponentSignals.IDataset, IDataSubsetDictionary>(() =>
                {
                    // Creation happens inside the signal lambda, so the proxy's InstanceData is
                    // read only on the first get; later gets return the same adapter without
                    // touching that property.
                    if (_InstanceDataSignalAdapter == null)
                    {
                        _InstanceDataSignalAdapter = new DataSubsetDictionarySignalAdapter(_Logger, _InteractionController,
                            _DatasetProxy.InstanceData);
                    }

                    return _InstanceDataSignalAdapter;
                }, _Logger, _InteractionController.IncomingSignalConnector, null, true);
            }
        }

        IDataSubsetDictionary IDataset.BulkData
        {
            get
            {
                return CommonComponentSignals.IDataset.BulkData.Get.Execute<CommonComponentSignals.IDataset, IDataSubsetDictionary>(() =>
                {
                    // Same lazy pattern as InstanceData, with a separate adapter and key cache for
                    // BulkData.
                    if (_BulkDataSignalAdapter == null)
                    {
                        _BulkDataSignalAdapter = new DataSubsetDictionarySignalAdapter(_Logger, _InteractionController,
                            _DatasetProxy.BulkData);
                    }

                    return _BulkDataSignalAdapter;
                }, _Logger, _InteractionController.IncomingSignalConnector, null, true);
            }
        }

        event TransactionStartedEventHandler IDataset.TransactionStarted
        {
            // Handlers attach to the proxy's event directly, so these events bypass signal
            // execution here; removing a handler detaches it from the proxy.
            add { _DatasetProxy.TransactionStarted += value; }
            remove { _DatasetProxy.TransactionStarted -= value; }
        }

        event TransactionCommittedEventHandler IDataset.TransactionCommitted
        {
            add { _DatasetProxy.TransactionCommitted += value; }
            remove { _DatasetProxy.TransactionCommitted -= value; }
        }

        event TransactionClosedEventHandler IDataset.TransactionClosed
        {
            add { _DatasetProxy.TransactionClosed += value; }
            remove { _DatasetProxy.TransactionClosed -= value; }
        }
    }
}
