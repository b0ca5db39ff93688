namespace Fdt.Dtm.CommonComponent.Core.Managers.ParameterManagement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Fdt;
    using Fdt.Dtm.CommonComponent.Core.Signals;
    using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal;
    using Fdt.Dtm.CommonComponent.Infrastructure;
    using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
    using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
    using Fdt.Dtm.CommonComponent.Infrastructure.StateMachines;
    using Fdt.Dtm.CommonComponent.Core.SignalExecution;
    using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
    using Fdt.Frame.Storage;

    using FdtDatasetSignal = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame.Storage.IDataset;
    using DeviceModelDatasetSignal = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IDataset;

    internal sealed class DatasetProxy : IDataset
    {
        #region Constructors

        public DatasetProxy(DtmLogger logger, IInteractionControllerSignalConnector fdtOutgoingSignalConnector, IInteractionControllerSignalConnector deviceModelOutgoingSignalConnector, IDataset originalDataset, Action committingTransaction)
        {
            if (logger == null) throw new ArgumentNullException("logger");
            if (originalDataset == null) throw new ArgumentNullException("originalDataset");
            if (fdtOutgoingSignalConnector == null) throw new ArgumentNullException("fdtOutgoingSignalConnector");
            if (deviceModelOutgoingSignalConnector == null) throw new ArgumentNullException("deviceModelOutgoingSignalConnector");
            if (committingTransaction == null) throw new ArgumentNullException("committingTransaction");

            _Logger = logger;
            _FdtOutgoingSignalConnector = fdtOutgoingSignalConnector;
            _DeviceModelOutgoingSignalConnector = deviceModelOutgoingSignalConnector;
            _OriginalDataset = originalDataset;
            _CommittingTransaction = committingTransaction;

            // Initialize state machine.
            _DatasetStateMachine = new DatasetStateMachine(_Logger);

            _IsFormatIdReadonly = false;

            // Initialize lazy loaded dataset proxies.
            _InstanceDataProxy = new LazyReference<DataSubsetDictionaryProxy>(
                () => new DataSubsetDictionaryProxy(_Logger, this, GetRawInstanceData(), "InstanceData"));

            _BulkDataProxy = new LazyReference<DataSubsetDictionaryProxy>(
                () => new DataSubsetDictionaryProxy(_Logger, this, GetRawBulkData(), "BulkData"));

            // Synchronize proxy data from the original dataset.
            SynchronizeData();

            // Logging.
            Logger.LogVerbose(this, "DatasetProxy created.");
        }

        #endregion Constructors

        #region Fdt (Downstream) Interfaces

        #region Properties

        public LockResult StartTransaction()
        {
            LockResult result = null;

            // Do transition prior to call into the original dataset.
            Transition<DatasetProxyState, DatasetProxySignal> transition = DatasetStateMachine.BeginTransition(DatasetProxySignal.StartTransaction);
            if (transition.Allowed)
            {
                // Do outgoing call.
                try
                {
                    result = FdtDatasetSignal.StartTransaction.Execute(
                        signalAction: () => _OriginalDataset.StartTransaction(),
                        logger: Logger,
                        signalConnector: FdtOutgoingSignalConnector);
                }
                catch (FdtOperationFailedException ex)
                {
                    var e = ExceptionFactory.FdtOperationFailedException(this, Logger, ex, "Frame application raised exception: " + ex.Message);
                    throw e;
                }
                catch (Exception ex)
                {
                    var e = ExceptionFactory.FdtOperationFailedException(this, Logger, ex, "Unhandled exception during the IDataset.StartTransaction call.");
                    throw e;
                }
                finally
                {
                    transition.Finish();

                    // Process request's result.
                    if (result != null && result.IsLocked)
                    {
                        DatasetStateMachine.DoTransition(DatasetProxySignal.StartTransactionSucceeded);
                    }
                }
            }
            else
            {
                // Do not forward call to the original dataset, the dataset state machine denied transition.
                // This implementation intentionally does not throw the exception but reports the negative result instead.
                result = new LockResult(false);
                result.Message = "The dataset is already locked.";
            }

            return result;
        }

        public void CommitTransaction()
        {
            DatasetStateMachine.DoTransition(DatasetProxySignal.Commit, () =>
            {
                // Copy this proxy state into the original dataset before it is committed.
                _CommittingTransaction();

                // Do outgoing call.
                FdtDatasetSignal.CommitTransaction.Execute(
                    signalAction: () =>
                    {
                        try
                        {
                            _OriginalDataset.CommitTransaction();
                        }
                        catch (FdtInvalidStateException ex)
                        {
                            var e = ExceptionFactory.FdtInvalidStateException(this, Logger, ex, "Frame application raised exception: " + ex.Message);
                            throw e;
                        }
                        catch (FdtOperationFailedException ex)
                        {
                            var e = ExceptionFactory.FdtOperationFailedException(this, Logger, ex, "Frame application raised exception: " + ex.Message);
                            throw e;
                        }
                        catch (FdtCommitTransactionFailedException ex)
                        {
                            var e = ExceptionFactory.FdtCommitTransactionFailedException(this, Logger, ex, "Frame application raised exception: " + ex.Message);
                            throw e;
                        }
                        catch (Exception ex)
                        {
                            var e = ExceptionFactory.FdtOperationFailedException(this, Logger, ex, "Unhandled exception during the IDataset.CommitTransaction call.");
                            throw e;
                        }
                    },
                    logger: Logger,
                    signalConnector: FdtOutgoingSignalConnector);
            });
        }

        public void CloseTransaction(bool commitData)
        {
            DatasetStateMachine.DoTransition(DatasetProxySignal.CloseTransaction, () =>
            {
                // Copy this proxy state into the original dataset before it is closed.
                if (commitData)
                    _CommittingTransaction();

                // Do outgoing call.
                FdtDatasetSignal.CloseTransaction.Execute(
                    signalAction: () =>
                    {
                        try
                        {
                            _OriginalDataset.CloseTransaction(commitData);
                        }
                        catch (FdtInvalidStateException ex)
                        {
                            var e = ExceptionFactory.FdtInvalidStateException(this, Logger, ex, "Frame application raised exception: " + ex.Message);
                            throw e;
                        }
                        catch (FdtOperationFailedException ex)
                        {
                            var e = ExceptionFactory.FdtOperationFailedException(this, Logger, ex, "Frame application raised exception: " + ex.Message);
                            throw e;
                        }
                        catch (Exception ex)
                        {
                            var e = ExceptionFactory.FdtOperationFailedException(this, Logger, ex, "Unhandled exception during the IDataset.CloseTransaction call.");
                            throw e;
                        }
                    },
                    logger: Logger,
                    signalConnector: FdtOutgoingSignalConnector);

                // Synchronize proxy data from the original dataset.
                // Synchronize the dataset proxy only if it is dirty, i.e. it was modified during the transaction.
                // When the dataset proxy is not dirty we expect that there were no changes to the dtm data during
                // the transaction therefore the synchronization step is not needed. In this case the cost of synchronizing
                // all data unnecessarily is too high. This is the case for example with reactive dtms, i.e. dtms which only
                // respond to frame events but do not actively communicate with a device.
                // When we close the transaction without committing it is also possible that there were changes but here we
                // follow an "all or nothing" approach and don't synchronize any changes to the proxy dataset.
                // NOTE: From stat, measurement which was done with an arbitrary FDT 1.2 DTM.
                // Synchronization of 2576 property values is relative long (550 ms on 2,67GHz CPU) so I tried to avoid it where possible.
                if (!commitData && DatasetStateMachine.CurrentState == DatasetProxyState.Modified)
                    SynchronizeData();
            });
        }

        public System.Guid FormatId
        {
            get
            {
                System.Guid formatId = System.Guid.Empty;

                DatasetStateMachine.DoTransition(DatasetProxySignal.DoRead, () =>
                {
                    // Do outgoing call.
                    try
                    {
                        formatId = FdtDatasetSignal.FormatId.Get.Execute(
                            signalAction: () => _OriginalDataset.FormatId,
                            logger: Logger,
                            signalConnector: FdtOutgoingSignalConnector);
                    }
                    catch (FdtInvalidStateException ex)
                    {
                        var e = ExceptionFactory.FdtInvalidStateException(this, Logger, ex, "Frame application raised exception: " + ex.Message);
                        throw e;
                    }
                    catch (Exception ex)
                    {
                        var e = ExceptionFactory.FdtOperationFailedException(this, Logger, ex, "Unhandled exception during the IDataset.FormatId.Get call.");
                        throw e;
                    }
                });

                return formatId;
            }

            set
            {
                if (_IsFormatIdReadonly)
                {
                    var e = ExceptionFactory.FdtOperationFailedException(this, _Logger,
                        @"The IDataset.FormatId value stored in the DTM Dataset cannot be changed after the DTM was properly initialized.");
                    throw e;
                }

                DatasetStateMachine.DoTransition(DatasetProxySignal.DoChanges, () =>
                {
                    // Do outgoing call.
                    try
                    {
                        FdtDatasetSignal.FormatId.Set.Execute(
                            signalAction: () => _OriginalDataset.FormatId = value,
                            logger: Logger,
                            signalConnector: FdtOutgoingSignalConnector);
                    }
                    catch (FdtInvalidStateException ex)
                    {
                        var e = ExceptionFactory.FdtInvalidStateException(this, Logger, ex, "Frame application raised exception: " + ex.Message);
                        throw e;
                    }
                    catch (Exception ex)
                    {
                        var e = ExceptionFactory.FdtOperationFailedException(this, Logger, ex, "Unhandled exception during the IDataset.FormatId.Get call.");
                        throw e;
                    }
                });
            }
        }

        IDataSubsetDictionary IDataset.InstanceData
        {
            get { return InstanceData; }
        }

        IDataSubsetDictionary IDataset.BulkData
        {
            get { return BulkData; }
        }

        #endregion Properties

        #region Events

        public event TransactionStartedEventHandler TransactionStarted;
        public event TransactionCommittedEventHandler TransactionCommitted;
        public event TransactionClosedEventHandler TransactionClosed;

        #endregion Events

        #endregion Fdt (Downstream) Interfaces

        #region DataSubsetDictionary Proxy members

        public DataSubsetDictionaryProxy InstanceData
        {
            get { return _InstanceDataProxy.Value; }
        }

        public DataSubsetDictionaryProxy BulkData
        {
            get { return _BulkDataProxy.Value; }
        }

        #endregion DataSubsetDictionary Proxy members

        public void SetFormaIdReadOnly()
        {
            _IsFormatIdReadonly = true;
        }

        public Signals.FdtSignalAdapters.OutgoingEventInvoker OutgoingEventInvoker { get; set; }

        public IDataset OriginalDataset
        {
            get { return _OriginalDataset; }
        }


        #region Save/Load API

        public void Save(PersistentData data)
        {
            PersistentData.Save(data, this);
        }

        public PersistentData Load()
        {
            return PersistentData.Load(this);
        }

        #endregion

        public static readonly string Fdt12DataKey = "data_of_1.2.x_DTM";

        #region Outgoing messaging members

        /// <summary>
        /// Raises an TransactionStarted event to the DeviceModel and to the DTM Contract.
        /// </summary>
        public void RaiseTransactionStartedProxyEvent()
        {
            DatasetStateMachine.DoTransition(DatasetProxySignal.AccessOriginalDataset, () =>
            {
                // Just raise all events configured for the current state.

                // Invoke event handlers of the underlying DTM's developer or CX, 
                // register to IDataset events (TransactionStarted, TransactionCommitted and TransactionClosed events).
                DeviceModelDatasetSignal.TransactionStarted.Execute(
                    signalAction: () =>
                    {
                        if (TransactionStarted != null)
                            TransactionStarted();
                    },
                    logger: Logger,
                    signalConnector: _DeviceModelOutgoingSignalConnector
                );

                // Invoke IDataset.TransactionStarted on the Frame application and DTM Contract of the application hosting the DTM,
                // In practice these are the events to perform an transaction (e.g. see PDM Parametrization feature addon).
                FdtDatasetSignal.TransactionStartedProxy.Execute(
                    signalAction: () =>
                    {
                        if (OutgoingEventInvoker != null)
                            OutgoingEventInvoker.DtmUiMessaging.RaiseTransactionStartedEvent();
                    },
                    logger: Logger,
                    signalConnector: FdtOutgoingSignalConnector);
            });
        }

        /// <summary>
        /// Raises an TransactionClosed event to the DeviceModel and to the DTM Contract.
        /// </summary>
        public void RaiseTransactionClosedProxyEvent()
        {
            DatasetStateMachine.DoTransition(DatasetProxySignal.AccessOriginalDataset, () =>
            {
                // Just raise all events configured for the current state.

                // Invoke event handlers of the underlying DTM's developer or CX, 
                // register to IDataset events (TransactionStarted, TransactionCommitted and TransactionClosed events).
                DeviceModelDatasetSignal.TransactionClosed.Execute(
                    signalAction: () =>
                    {
                        if (TransactionClosed != null)
                            TransactionClosed();
                    },
                    logger: Logger,
                    signalConnector: _DeviceModelOutgoingSignalConnector
                );

                // Invoke IDataset.TransactionClosed on the Frame application and DTM Contract of the application hosting the DTM,
                // In practise these are the events to perform an transaction (e.g. see PDM Parametrization feature addon).
                FdtDatasetSignal.TransactionClosedProxy.Execute(
                    signalAction: () =>
                    {
                        if (OutgoingEventInvoker != null)
                            OutgoingEventInvoker.DtmUiMessaging.RaiseTransactionClosedEvent();
                    },
                    logger: Logger,
                    signalConnector: FdtOutgoingSignalConnector);
            });
        }


        /// <summary>
        /// Raises an TransactionCommitted event to the DeviceModel and to the DTM Contract.
        /// </summary>
        public void RaiseTransactionCommittedProxyEvent(FdtDatasetSignal.TransactionCommittedParameters parameters)
        {
            DatasetStateMachine.DoTransition(DatasetProxySignal.AccessOriginalDataset, () =>
            {
                // Just raise all events configured for the current state.
                // First synchronize the replicas, so that the receivers have the proper data available.
                // The proper data is already commited during the DoTransition.
                SynchronizeData(parameters.SubsetsChanged);

                // Invoke event handlers of the underlying DTM's developer or CX, 
                // register to IDataset events (TransactionStarted, TransactionCommitted and TransactionClosed events).
                DeviceModelDatasetSignal.TransactionCommitted.Execute(
                signalAction: () =>
                {
                    if (TransactionCommitted != null)
                        TransactionCommitted(parameters.SubsetsChanged);
                },
                logger: Logger,
                signalConnector: _DeviceModelOutgoingSignalConnector);

                // Invoke IDataset.TransactionCommitted on the Frame application and DTM Contract of the application hosting the DTM,
                // In practice these are the events to perform an transaction (e.g. see PDM Parametrization feature addon).
                FdtDatasetSignal.TransactionCommittedProxy.Execute(
                    signalAction: () =>
                    {
                        if (OutgoingEventInvoker != null)
                            OutgoingEventInvoker.DtmUiMessaging.RaiseTransactionCommittedEvent(parameters.SubsetsChanged);
                    },
                    logger: Logger,
                    signalConnector: FdtOutgoingSignalConnector);
            });
        }

        public void Release()
        {
            DatasetStateMachine.DoTransition(DatasetProxySignal.Release);
            DatasetStateMachine.Release();
            _Logger.LogVerbose(this, "DatasetProxy released.");
        }

        #endregion Outgoing messaging members

        #region Properties

        internal DtmLogger Logger
        {
            get { return _Logger; }
        }
        internal IInteractionControllerSignalConnector FdtOutgoingSignalConnector
        {
            get { return _FdtOutgoingSignalConnector; }
        }
        internal DatasetStateMachine DatasetStateMachine
        {
            get { return _DatasetStateMachine; }
        }

        #endregion Properties

        internal bool IsFdt12UpgradeDataAvailable()
        {
            return InstanceData.ContainsKey(Fdt12DataKey);
        }

        #region Implementation

        /// <summary>
        /// Returns the original dataset's raw IDataset.InstanceData.
        /// </summary>
        private IDataSubsetDictionary GetRawInstanceData()
        {
            IDataSubsetDictionary instanceData = null;

            // Do transition prior to call into the original dataset.
            DatasetStateMachine.DoTransition(DatasetProxySignal.AccessOriginalDataset, () =>
            {
                // Do outgoing call.
                try
                {
                    instanceData = FdtDatasetSignal.InstanceData.Get.Execute(
                        signalAction: () => _OriginalDataset.InstanceData,
                        logger: Logger,
                        signalConnector: FdtOutgoingSignalConnector);
                }
                catch (FdtInvalidStateException ex)
                {
                    var e = ExceptionFactory.FdtInvalidStateException(this, Logger, ex, "Frame application raised exception: " + ex.Message);
                    throw e;
                }
                catch (Exception ex)
                {
                    var e = ExceptionFactory.FdtOperationFailedException(this, Logger, ex, "Unhandled exception during the IDataset.InstanceData.Get call.");
                    throw e;
                }
            });

            return instanceData;
        }

        private IDataSubsetDictionary GetRawBulkData()
        {
            IDataSubsetDictionary bulkData = null;

            // Do transition prior to call into the original dataset.
            DatasetStateMachine.DoTransition(DatasetProxySignal.AccessOriginalDataset, () =>
            {
                // Do outgoing call.
                try
                {
                    bulkData = FdtDatasetSignal.BulkData.Get.Execute(
                        signalAction: () => _OriginalDataset.BulkData,
                        logger: Logger,
                        signalConnector: FdtOutgoingSignalConnector);
                }
                catch (FdtInvalidStateException ex)
                {
                    var e = ExceptionFactory.FdtInvalidStateException(this, Logger, ex, "Frame application raised exception: " + ex.Message);
                    throw e;
                }
                catch (Exception ex)
                {
                    var e = ExceptionFactory.FdtOperationFailedException(this, Logger, ex, "Unhandled exception during the IDataset.BulkData.Get call.");
                    throw e;
                }
            });

            return bulkData;
        }

        /// <summary>
        /// Synchronize proxy data from the original dataset.
        /// </summary>
        private void SynchronizeData(IEnumerable<DataSubsetInfo> subsetsChanged = null)
        {
            if (subsetsChanged != null)
            {
                foreach (DataSubsetInfo subsetInfo in subsetsChanged)
                {
                    if (subsetInfo == null)
                        throw ExceptionFactory.FdtInvalidReferenceException(this, _Logger,
                           @"The 'subsetsChanged' argument of received transaction committed event contains a null-reference DataSubsetInfo.");

                    if (subsetInfo.Dictionary == SubsetDictionary.InstanceData)
                        _InstanceDataProxy.Value.SynchronizeData(subsetInfo);
                    else if (subsetInfo.Dictionary == SubsetDictionary.BulkData)
                        _BulkDataProxy.Value.SynchronizeData(subsetInfo);
                    else
                        throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                            @"The 'subsetsChanged' argument of received transaction committed event contains a DataSubsetInfo with unknown Dictionary property value: {0}.",
                            subsetInfo.Dictionary);
                }
            }
            else
            {
                // InstanceData
                if (_OriginalDataset.InstanceData.Any())
                    _InstanceDataProxy.Value.SynchronizeData();
                else if (_InstanceDataProxy.IsValueCreated)
                    _InstanceDataProxy.Value.Clear();

                // BulkData
                if (_OriginalDataset.BulkData.Any())
                    _BulkDataProxy.Value.SynchronizeData();
                else if (_BulkDataProxy.IsValueCreated)
                    _BulkDataProxy.Value.Clear();
            }
        }

        #endregion Internal


        #region Fields

        private readonly DtmLogger _Logger;

        private readonly IInteractionControllerSignalConnector _FdtOutgoingSignalConnector;
        private readonly IInteractionControllerSignalConnector _DeviceModelOutgoingSignalConnector;

        private readonly DatasetStateMachine _DatasetStateMachine;
        private readonly IDataset _OriginalDataset;
        private readonly LazyReference<DataSubsetDictionaryProxy> _InstanceDataProxy;
        private readonly LazyReference<DataSubsetDictionaryProxy> _BulkDataProxy;
        private readonly Action _CommittingTransaction;

        private bool _IsFormatIdReadonly;

        #endregion Fields
    }
}
