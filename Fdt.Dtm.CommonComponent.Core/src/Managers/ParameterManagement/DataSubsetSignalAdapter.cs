/*
 * Wraps one data subset proxy so that reading and writing its bytes, and reading its Key and
 * reading or setting its Descriptor, each run through the matching common-component signal's
 * Execute. Each call also passes the logger and the interaction controller's incoming signal
 * connector. The wrapper holds no data of its own, and every member reaches the proxy through a
 * lambda rather than through a stored value. DataSubsetDictionarySignalAdapter creates these
 * instances and caches one per key.
 */
using System;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Frame.Storage;
using CommonComponentSignals = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent;

namespace Fdt.Dtm.CommonComponent.Core.Managers.ParameterManagement
{
    internal sealed class DataSubsetSignalAdapter : IDataSubset
    {
        private readonly DtmLogger _Logger;
        private readonly InteractionController<InteractionControllerState> _InteractionController;
        /// <summary>
        /// In the dictionary adapter this is the subset it received, cast to DataSubsetProxy before
        /// being passed in.
        /// </summary>
        private readonly DataSubsetProxy _DataSubsetProxy;
        public DataSubsetSignalAdapter(DtmLogger logger,
            InteractionController<InteractionControllerState> interactionController, 
            DataSubsetProxy dataSubsetProxy)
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
            this._DataSubsetProxy = dataSubsetProxy;
        }

        public byte[] ReadData()
        {
            return CommonComponentSignals.IDataSubset.ReadData.Execute(() =>
                _DataSubsetProxy.ReadData(), _Logger, _InteractionController.IncomingSignalConnector, null, true);
        }

        public void WriteData(byte[] data)
        {
            CommonComponentSignals.IDataSubset.WriteData.Execute(() =>
                _DataSubsetProxy.WriteData(data), _Logger, _InteractionController.IncomingSignalConnector, null, true);
        }

        public string Key
        {
            get
            {
                // The Key and Descriptor accessors pass explicit type arguments to Execute, while
                // ReadData and WriteData let them be inferred.
                return CommonComponentSignals.IDataSubset.Key.Get.Execute<CommonComponentSignals.IDataset, string>(() =>
                    _DataSubsetProxy.Key, _Logger, _InteractionController.IncomingSignalConnector, null, true);
            }
        }

        public string Descriptor
        {
            get
            {
                return CommonComponentSignals.IDataSubset.Descriptor.Get.Execute<CommonComponentSignals.IDataset, string>(() =>
                    _DataSubsetProxy.Descriptor, _Logger, _InteractionController.IncomingSignalConnector, null, true);
            }

            set
            {
                CommonComponentSignals.IDataSubset.Descriptor.Set.Execute<CommonComponentSignals.IDataset>(() =>
                {
                    // The new descriptor reaches the proxy only inside the signal call, not before
                    // Execute runs the lambda.
                    _DataSubsetProxy.Descriptor = value;
                }, _Logger, _InteractionController.IncomingSignalConnector, null, true);
            }
        }
    }
}
