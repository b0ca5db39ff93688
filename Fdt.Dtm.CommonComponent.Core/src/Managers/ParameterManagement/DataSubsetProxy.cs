/*
 * Wraps one framework data subset, caches its key and descriptor, and forwards data reads, data
 * writes and descriptor updates to it inside the dataset's state machine and a signal execution.
 * The owning DataSubsetDictionaryProxy supplies the state machine, logger and outgoing connector;
 * it calls SetDescriptorInternal during sync and Release when the subset leaves the dictionary.
 * After Release the DatasetStateMachine property throws FdtInvalidStateException, so ReadData,
 * WriteData and the Descriptor setter fail, while Key and the Descriptor getter keep returning the
 * cached values.
 */
using System;
using System.Diagnostics;

using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;

using Fdt.Frame.Storage;

using SignalExtensions = Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;

namespace Fdt.Dtm.CommonComponent.Core.Managers.ParameterManagement
{
    [DebuggerDisplay("Key={_Key}, Descriptor={_Descriptor}")]
    internal sealed class DataSubsetProxy :
        Frame.Storage.IDataSubset
    {
        /// <summary>
        /// Key and descriptor are copied from the wrapped subset once, and the key never changes
        /// afterwards.
        /// </summary>
        public DataSubsetProxy(Infrastructure.Logging.DtmLogger logger, DataSubsetDictionaryProxy dataSubsetDictionary, IDataSubset originalDataSubset)
        {
            if ((object)logger == null)
                throw new ArgumentNullException("logger");
            if (dataSubsetDictionary == null)
                throw new ArgumentNullException("dataSubsetDictionary");
            if ((object)originalDataSubset == null)
                throw new ArgumentNullException("originalDataSubset");

            _Logger = logger;

            _DataSubsetDictionary = dataSubsetDictionary;
            _OriginalDataSubset = originalDataSubset;
            _Key = originalDataSubset.Key;
            _Descriptor = originalDataSubset.Descriptor;
        }

        /// <summary>
        /// Reads through the wrapped subset under a read transition; the released check in
        /// DatasetStateMachine runs before the transition starts.
        /// </summary>
        public byte[] ReadData()
        {
            byte[] data = null;

            DatasetStateMachine.DoTransition(DatasetProxySignal.DoRead,
                () =>
                    data = SignalExtensions.SignalExecutionExtension.Execute(Core.Signals.FdtSignal.Frame.Storage.IDataSubset.ReadData,
                    () => OriginalDataSubset.ReadData(), Logger, OutgoingSignalConnector)
            );

            return data;
        }

        public void WriteData(byte[] data)
        {
            // Null data is rejected with FdtOperationFailedException before the released check is
            // reached.
            if (data == null)
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                                                                   "Parameter \"data\" cannot be null.");

            DatasetStateMachine.DoTransition(DatasetProxySignal.DoChanges,
                () => SignalExtensions.SignalExecutionExtension.Execute(Core.Signals.FdtSignal.Frame.Storage.IDataSubset.WriteData,
                                               () => OriginalDataSubset.WriteData(data), Logger,
                                               OutgoingSignalConnector)
            );
        }

        public string Key
        {
            get { return _Key; }
        }

        public string Descriptor
        {
            get
            {
                return _Descriptor;
            }
            // The wrapped subset is updated first and the cache after it, so if the wrapped setter
            // throws, the cached descriptor keeps its old value.
            set
            {
                DatasetStateMachine.DoTransition(DatasetProxySignal.DoChanges,
                    () =>
                       SignalExtensions.SignalExecutionExtension.Execute(Core.Signals.FdtSignal.Frame.Storage.IDataSubset.Descriptor.Set,
                                               () =>
                                               {
                                                   OriginalDataSubset.Descriptor = value;

                                                   _Descriptor = value;
                                               }, Logger, OutgoingSignalConnector)
                );
            }
        }

        private DtmLogger Logger
        {
            get { return _DataSubsetDictionary.Logger; }
        }

        private IInteractionControllerSignalConnector OutgoingSignalConnector
        {
            get { return _DataSubsetDictionary.OutgoingSignalConnector; }
        }

        /// <summary>
        /// Every state machine access goes through here, which is what makes a released proxy
        /// unusable for reads, writes and descriptor changes.
        /// </summary>
        private DatasetStateMachine DatasetStateMachine
        {
            get 
            {
                if (_OriginalDataSubset == null)
                    throw ExceptionFactory.FdtInvalidStateException(this, _Logger, "The data subset is already released an cannot be accessed.");

                return _DataSubsetDictionary.DatasetStateMachine; 
            }
        }

        internal IDataSubset OriginalDataSubset
        {
            get { return _OriginalDataSubset; }
        }

        /// <summary>
        /// Only updates the cache, without a transition and without writing to the wrapped subset,
        /// and it also works on a released proxy.
        /// </summary>
        internal void SetDescriptorInternal(string value)
        {
            _Descriptor = value;
        }

        /// <summary>
        /// Drops the link to the wrapped subset; nothing sets it again, so a released proxy stays
        /// unusable.
        /// </summary>
        internal void Release()
        {
            _OriginalDataSubset = null;
        }

        private readonly DataSubsetDictionaryProxy _DataSubsetDictionary;
        private readonly string _Key;
        private IDataSubset _OriginalDataSubset;
        private string _Descriptor;
        private readonly DtmLogger _Logger;
    }
}
