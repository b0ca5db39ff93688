namespace Fdt.Dtm.CommonComponent.Core.Managers.ParameterManagement
{
    using System;

    using Fdt.Dtm.CommonComponent.Infrastructure;
    using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
    using Fdt.Dtm.CommonComponent.Infrastructure.StateMachines;

    internal class DatasetStateMachine : FdtStateMachine<DatasetProxyState, DatasetProxySignal>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DatasetStateMachine"/> class.
        /// </summary>
        public DatasetStateMachine(DtmLogger logger)
        {
            if (logger == null)
                throw new ArgumentNullException("logger");
            Logger = logger;

            Configure();
        }

        private void Configure()
        {
            Name = "Dataset StateMachine";

            Configure(DatasetProxyState.ReadOnly)
                .Allow(DatasetProxySignal.StartTransaction)
                .Allow(DatasetProxySignal.StartTransactionSucceeded, DatasetProxyState.TransactionStarted)
                .Allow(DatasetProxySignal.Release, DatasetProxyState.Released)
                .AllowParallel(DatasetProxySignal.DoRead)
            // When there are no changes in the host system's dataset while remote dataset state
            // is ReadOnly, the proxy is still synchronized during the TransactionClosed,
            // to reflect any effects of the DTM.
                .AllowParallel(DatasetProxySignal.AccessOriginalDataset);

            Configure(DatasetProxyState.TransactionStarted)
                .Allow(DatasetProxySignal.DoChanges, DatasetProxyState.Modified)
                .Allow(DatasetProxySignal.CloseTransaction, DatasetProxyState.ReadOnly)
                .AllowParallel(DatasetProxySignal.DoRead)
                .AllowParallel(DatasetProxySignal.AccessOriginalDataset);

            Configure(DatasetProxyState.Modified)
                .Allow(DatasetProxySignal.CloseTransaction, DatasetProxyState.ReadOnly)
                .Allow(DatasetProxySignal.Commit, DatasetProxyState.TransactionStarted)
                .AllowParallel(DatasetProxySignal.DoRead)
                .AllowParallel(DatasetProxySignal.DoChanges)
                .AllowParallel(DatasetProxySignal.AccessOriginalDataset);

            Start(DatasetProxyState.ReadOnly);
        }
    }
}
