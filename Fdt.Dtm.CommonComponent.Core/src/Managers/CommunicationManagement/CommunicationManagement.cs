/*
 * Declares the enumerations used to describe communication connections: which side of a connection
 * a node sits on, the signals a connection handles, the states a connection passes through, and
 * the online states shared by both sides.
 */
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.DeviceType.Interfaces;

namespace Fdt.Dtm.CommonComponent.Core.Managers.CommunicationManagement
{
    #region ConnectionNode side

    /// <summary>
    /// Distinguishes a child DTM from the three kinds of parent DTM a connection can run through:
    /// real device, real gateway, or virtual communication.
    /// </summary>
    public enum ConnectionType
    {
        ChildDtm,
        ParentRealDeviceDtm,
        ParentRealGatewayDtm,
        ParentVirtualCommDtm
    }

    #endregion

    #region Connection side

    /// <summary>
    /// Connect and disconnect are each split into a begin signal and separate success and failure
    /// end signals.
    /// </summary>
    internal enum DtmConnectionSignal
    {
        BeginConnect,
        EndConnectSuccess,
        EndConnectFailure,
        BeginDisconnect,
        EndDisconnectSuccess,
        EndDisconnectFailure,
        AbortConnection,
        EnqueueCommunicationRequest,
        ProcessCommunicationRequest,
        RegisterSubscription,
        UnregisterSubscription,
        SetPendingDisconnect,
        RegisterChildConnection,
        UnregisterChildConnection
    }

    internal enum DtmConnectionState
    {
        Disconnected,
        Connecting,
        Connected,
        Disconnecting,
        Aborted
    }

    #endregion

    #region Common side

    internal enum DtmOnlineState
    {
        CommunicationNotAllowed,
        CommunicationAllowed,
        NotConnected,
        Standby,
        Disturbed,
        Connecting,
        Connected,
        CheckingDevice,
        Online,
        Disconnecting,
        Inactive,
    }

    #endregion
}
