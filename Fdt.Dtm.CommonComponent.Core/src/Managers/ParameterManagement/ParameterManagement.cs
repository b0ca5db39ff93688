/*
 * Declares the signals a dataset proxy accepts and the states it moves between.
 */
#region Using-Directives
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters;

#endregion

namespace Fdt.Dtm.CommonComponent.Core.Managers.ParameterManagement
{
	internal enum DatasetProxySignal
	{
		AccessOriginalDataset,
		StartTransaction,
		StartTransactionSucceeded,
        DoRead,
        DoChanges,
        Commit,
        CloseTransaction,
        Release
	}

    /// <summary>
    /// ReadOnly is the first declared value, so it is the default of an uninitialised
    /// DatasetProxyState field.
    /// </summary>
    internal enum DatasetProxyState
    {
        ReadOnly,	
        TransactionStarted,	
        Modified,	
        Released
    }
}
