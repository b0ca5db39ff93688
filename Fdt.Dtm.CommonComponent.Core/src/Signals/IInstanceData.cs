using System.Collections.Generic;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.DataAccess;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
    partial class FdtSignal
    {
        partial class Dtm
        {
            /// <preliminary>This API might be changed in future versions</preliminary>
            internal class IInstanceData
            {
                /// <summary>
                /// Represents the initial signal passed by <see cref="Fdt.Dtm.DataAccess.IInstanceData.BeginGetDataInfo"/> with the <see cref="SignalFeatures.ProcessAsynchronously"/> flag
                /// feature set.
                /// </summary>
                /// <include file='SignalXmlComments.IInstanceData.xml' path='/SignalXmlComments/Signals/BeginGetDataInfo/*' />
                /// <returns>
                ///     <para>
                ///         <see cref="DataInfo" />
                ///         <br />
                ///         Value returned from the Device Model containing information about data being supported by the
                ///         device.
                ///     </para>
                /// </returns>
                public static readonly SignalType<IInstanceData, IDtm.DeviceRoleAccessParameters, DataInfo> BeginGetDataInfo = new SignalType<IInstanceData, IDtm.DeviceRoleAccessParameters, DataInfo>("BeginGetDataInfo", SignalFeatures.ProcessAsynchronously);

                /// <summary>
                /// Represents the initial signal passed by <see cref="Fdt.Dtm.DataAccess.IInstanceData.CancelGetDataInfo"/> (void method -&gt; no result value).
                /// </summary>
                /// <include file='SignalXmlComments.IInstanceData.xml' path='/SignalXmlComments/Signals/CancelGetDataInfo/*' />
                public static readonly SignalType<IInstanceData, CancelWithRoleSignalParameters, VoidSignalResult> CancelGetDataInfo = new SignalType<IInstanceData, CancelWithRoleSignalParameters, VoidSignalResult>("CancelGetDataInfo");

                /// <summary>
                /// Represents the initial signal passed by <see cref="Fdt.Dtm.DataAccess.IInstanceData.BeginRead"/> with the <see cref="SignalFeatures.ProcessAsynchronously"/>
                /// flag feature set.
                /// </summary>
                /// <include file='SignalXmlComments.IInstanceData.xml' path='/SignalXmlComments/Signals/BeginRead/*' />
                /// <returns>
                ///     <para>
                ///         <see cref="ResponseInfo">Collection of ResponseInfo</see>
                ///         <br />
                ///         Value returned from the Device Model containing information about result of reading of data.
                ///     </para>
                /// </returns>
                public static readonly SignalType<IInstanceData, BeginReadParameters, FdtList<ResponseInfo>> BeginRead = new SignalType<IInstanceData, BeginReadParameters, FdtList<ResponseInfo>>("BeginRead", SignalFeatures.ProcessAsynchronously);

                /// <summary>
                /// Represents the initial signal passed by <see cref="Fdt.Dtm.DataAccess.IInstanceData.CancelRead"/> (void method -&gt; no result value).
                /// </summary>
                /// <include file='SignalXmlComments.IInstanceData.xml' path='/SignalXmlComments/Signals/CancelRead/*' />
                public static readonly SignalType<IInstanceData, CancelWithRoleSignalParameters, VoidSignalResult> CancelRead = new SignalType<IInstanceData, CancelWithRoleSignalParameters, VoidSignalResult>("CancelRead");

                /// <summary>
                /// Represents the initial signal passed by <see cref="Fdt.Dtm.DataAccess.IInstanceData.BeginWrite"/> with the <see cref="SignalFeatures.ProcessAsynchronously"/>
                /// flag feature set.
                /// </summary>
                /// <include file='SignalXmlComments.IInstanceData.xml' path='/SignalXmlComments/Signals/BeginWrite/*' />
                /// <returns>
                ///     <para>
                ///         <see cref="ResponseInfo">Collection of ResponseInfo</see>
                ///         <br />
                ///         Value returned from the Device Model containing information about result of writing of data.
                ///     </para>
                /// </returns>
                public static readonly SignalType<IInstanceData, BeginWriteParameters, FdtList<ResponseInfo>> BeginWrite = new SignalType<IInstanceData, BeginWriteParameters, FdtList<ResponseInfo>>("BeginWrite", SignalFeatures.ProcessAsynchronously);

                /// <summary>
                /// Represents the initial signal passed by <see cref="Fdt.Dtm.DataAccess.IInstanceData.CancelWrite"/> (void method -&gt; no result value).
                /// </summary>
                /// <include file='SignalXmlComments.IInstanceData.xml' path='/SignalXmlComments/Signals/CancelWrite/*' />
                public static readonly SignalType<IInstanceData, CancelWithRoleSignalParameters, VoidSignalResult> CancelWrite = new SignalType<IInstanceData, CancelWithRoleSignalParameters, VoidSignalResult>("CancelWrite");

                /// <summary>
                /// Represents the initial signal passed by <see cref="Fdt.Dtm.DataAccess.IInstanceData.ModifiedInDtm"/>.
                /// </summary>
                /// <include file='SignalXmlComments.IInstanceData.xml' path='/SignalXmlComments/Signals/ModifiedInDtm/*' />
                public static readonly ReadonlyPropertyRoleSignalGroup<IInstanceData, ModificationInDtm> ModifiedInDtm = new ReadonlyPropertyRoleSignalGroup<IInstanceData, ModificationInDtm>("ModifiedInDtm");

                /// <summary>
                /// Represents the initial signal passed by <see cref="Fdt.Dtm.DataAccess.IInstanceData.DataInfoChanged"/>.
                /// </summary>
                /// <include file='SignalXmlComments.IInstanceData.xml' path='/SignalXmlComments/Signals/DataInfoChanged/*' />
                public static readonly ActionSignalType<IInstanceData> DataInfoChanged = new ActionSignalType<IInstanceData>("DataInfoChanged");

                /// <summary>
                /// Represents the initial signal passed by <see cref="Fdt.Dtm.DataAccess.IInstanceData.DataValueChanged"/>.
                /// </summary>
                /// <include file='SignalXmlComments.IInstanceData.xml' path='/SignalXmlComments/Signals/DataValueChanged/*' />
                public static readonly ActionSignalType<IInstanceData> DataValueChanged = new ActionSignalType<IInstanceData>("DataValueChanged");

                /// <summary>
                /// Represents the initial signal passed by <see cref="Fdt.Dtm.DataAccess.IInstanceData.ModifiedInDtmChanged"/>.
                /// </summary>
                /// <include file='SignalXmlComments.IInstanceData.xml' path='/SignalXmlComments/Signals/ModifiedInDtmChanged/*' />
                public static readonly ActionSignalType<IInstanceData> ModifiedInDtmChanged = new ActionSignalType<IInstanceData>("ModifiedInDtmChanged");

                static IInstanceData()
                {
                    BeginGetDataInfo.ExpectedExceptions = new List<System.Type>
                    {
                        typeof(FdtInvalidReferenceException),
                        typeof(FdtInvalidStateException),
                        typeof(FdtOperationFailedException),
                        typeof(FdtOperationCancelledException),
                        typeof(FdtCommunicationErrorException),
                        typeof(FdtConnectRefusedException),
                        typeof(FdtConnectionAbortedException),
                        typeof(FdtDeviceTypeNotSupportedException)
                    };
                    BeginGetDataInfo.CreateDefaultException =
                        (processingSignal, innerException)
                        => ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call.", BeginGetDataInfo.Cast(processingSignal).FullName);

                    CancelGetDataInfo.ExpectedExceptions = new List<System.Type>
                    {
                        typeof(FdtInvalidReferenceException),
                        typeof(FdtInvalidStateException),
                        typeof(FdtCancelFailedException)
                    };
                    CancelGetDataInfo.CreateDefaultException =
                        (processingSignal, innerException)
                        => ExceptionFactory.FdtCancelFailedException(innerException, "The device model has raised an exception during the {0} call.", CancelGetDataInfo.Cast(processingSignal).FullName);


                    BeginRead.ExpectedExceptions = new List<System.Type>
                    {
                        typeof(FdtInvalidReferenceException),
                        typeof(FdtInvalidStateException),
                        typeof(FdtOperationFailedException),
                        typeof(FdtOperationCancelledException),
                        typeof(FdtConnectRefusedException),
                        typeof(FdtDeviceTypeNotSupportedException),
                        typeof(FdtInvalidDataObjectException),
                        typeof(FdtNoReadAccessException)
                    };
                    BeginRead.CreateDefaultException =
                        (processingSignal, innerException)
                        => ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call.", BeginRead.Cast(processingSignal).FullName);

                    CancelRead.ExpectedExceptions = new List<System.Type>
                    {
                        typeof(FdtInvalidReferenceException),
                        typeof(FdtInvalidStateException),
                        typeof(FdtCancelFailedException)
                    };
                    CancelRead.CreateDefaultException =
                        (processingSignal, innerException)
                        => ExceptionFactory.FdtCancelFailedException(innerException, "The device model has raised an exception during the {0} call.", CancelRead.Cast(processingSignal).FullName);


                    BeginWrite.ExpectedExceptions = new List<System.Type>
                    {
                        typeof(FdtInvalidReferenceException),
                        typeof(FdtInvalidStateException),
                        typeof(FdtOperationFailedException),
                        typeof(FdtOperationCancelledException),
                        typeof(FdtConnectRefusedException),
                        typeof(FdtDeviceTypeNotSupportedException),
                        typeof(FdtInvalidUserPermissionsException),
                        typeof(FdtInvalidValueException),
                        typeof(FdtInvalidDataObjectException),
                        typeof(FdtLockDatasetException),
                        typeof(FdtCommitTransactionFailedException),
                        typeof(FdtNoWriteAccessException)
                    };
                    BeginWrite.CreateDefaultException =
                        (processingSignal, innerException)
                        => ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call.", BeginWrite.Cast(processingSignal).FullName);

                    CancelWrite.ExpectedExceptions = new List<System.Type>
                    {
                        typeof(FdtInvalidReferenceException),
                        typeof(FdtInvalidStateException),
                        typeof(FdtCancelFailedException)
                    };
                    CancelWrite.CreateDefaultException =
                        (processingSignal, innerException)
                        => ExceptionFactory.FdtCancelFailedException(innerException, "The device model has raised an exception during the {0} call.", CancelWrite.Cast(processingSignal).FullName);
                }

                public class BeginReadParameters : IDtm.DeviceRoleAccessParameters
                {
                    internal BeginReadParameters(IDeviceRoleContainer roleContainer, FdtList<ReadRequest> readRequests)
                        : base(roleContainer)
                    {
                        ReadRequests = readRequests;
                    }

                    public FdtList<ReadRequest> ReadRequests { get; private set; }
                }

                public class BeginWriteParameters : IDtm.DeviceRoleAccessParameters
                {
                    internal BeginWriteParameters(IDeviceRoleContainer roleContainer, FdtList<WriteRequest> writeRequests)
                        : base(roleContainer)
                    {
                        WriteRequests = writeRequests;
                    }

                    public FdtList<WriteRequest> WriteRequests { get; private set; }
                }
            }
        }
    }
}
