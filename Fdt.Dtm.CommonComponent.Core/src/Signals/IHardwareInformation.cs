using System;
using System.Collections.Generic;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.Hardware;
using Fdt.Dtm.HardwareInformation;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
    partial class FdtSignal
    {
        partial class Dtm
        {
            /// <preliminary>This API might be changed in future versions</preliminary>
            internal class IHardwareInformation
            {
                /// <summary>
                /// Represents the initial signal passed by <see cref="Fdt.Dtm.HardwareInformation.IHardwareInformation.BeginHardwareScan"/>
                /// with the <see cref="SignalFeatures.ProcessAsynchronously"/>
                /// flag feature. This  means that this signal will be processed asynchronously.
                /// </summary>
                /// <include file='SignalXmlComments.IHardwareInformation.xml' path='/SignalXmlComments/Signals/BeginHardwareScan/*' />
                /// <returns>
                ///     <para>
                ///         <see cref="DeviceScanInfo" />
                ///         <br />
                ///         Object returned from Device Model containing the protocol specific devices detected by the current configuration (hardware and options of the Protocol are taken into account).
                ///         <br />
                ///         initial Signal is the feature <see cref="SignalFeatures.ProcessAsynchronously" />
                ///     </para>
                /// </returns>
                public static readonly SignalType<IHardwareInformation, BeginHardwareScanParameters, DeviceScanInfo>
                    BeginHardwareScan = new SignalType
                        <IHardwareInformation, BeginHardwareScanParameters, DeviceScanInfo>("BeginHardwareScan",
                            SignalFeatures.ProcessAsynchronously);

                /// <summary>
                /// Represents the initial signal passed by <see cref="Fdt.Dtm.HardwareInformation.IHardwareInformation.CancelHardwareScan"/>
                /// (void method -&gt; no result value).
                /// </summary>
                /// <include file='SignalXmlComments.IHardwareInformation.xml' path='/SignalXmlComments/Signals/CancelHardwareScan/*' />
                public static readonly
                    SignalType<IHardwareInformation, CancelSignalParameters, VoidSignalResult> CancelHardwareScan =
                        new SignalType<IHardwareInformation, CancelSignalParameters, VoidSignalResult>(
                            "CancelHardwareScan");

                static IHardwareInformation()
                {
                    BeginHardwareScan.ExpectedExceptions = new List<System.Type>
                    {
                        typeof(FdtInvalidReferenceException),
                        typeof(FdtInvalidStateException),
                        typeof(FdtOperationFailedException),
                        typeof(FdtOperationCancelledException),
                        typeof(FdtCommunicationErrorException),
                        typeof(FdtConfigurationErrorException),
                        typeof(FdtConnectRefusedException)
                    };
                    BeginHardwareScan.CreateDefaultException =
                        (processingSignal, innerException)
                        => ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call.", BeginHardwareScan.Cast(processingSignal).FullName);

                    CancelHardwareScan.ExpectedExceptions = new List<System.Type>
                    {
                        typeof(FdtInvalidReferenceException),
                        typeof(FdtInvalidStateException),
                        typeof(FdtCancelFailedException)
                    };
                    CancelHardwareScan.CreateDefaultException =
                        (processingSignal, innerException)
                        => ExceptionFactory.FdtCancelFailedException(innerException, "The device model has raised an exception during the {0} call.", CancelHardwareScan.Cast(processingSignal).FullName);
                }

                public class BeginHardwareScanParameters
                {
                    internal BeginHardwareScanParameters(Guid protocolId)
                    {
                        ProtocolId = protocolId;
                    }

                    public Guid ProtocolId { get; private set; }
                }
            }
        }
    }
}
