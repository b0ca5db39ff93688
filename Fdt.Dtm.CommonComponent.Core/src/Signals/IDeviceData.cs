/*
 * Declares the signal types for device data access on the IDeviceData owner: paired Begin and
 * Cancel signals for getting data info, reading and writing, a read-only ModifiedInDevice property
 * group, and two change notifications without parameters. Each field is static readonly, so all
 * callers share one instance per signal, created once when the class's statics are initialized.
 */
using Fdt.Dtm.DataAccess;
using Fdt.Dtm.CommonComponent.Contract;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
    partial class FdtSignal
    {
        partial class Dtm
        {
            internal partial class IDeviceData
            {
                /// <summary>
                /// Begin signals take role-aware parameters, are created with
                /// ProcessAsynchronously, and name the type of their result, here DataInfo.
                /// </summary>
                public static readonly
                    SignalType<IDeviceData, IDtm.DeviceRoleAccessParameters, DataInfo>
                    BeginGetDataInfo = new SignalType
                        <IDeviceData, IDtm.DeviceRoleAccessParameters, DataInfo>(
                            "BeginGetDataInfo",
                            SignalFeatures.ProcessAsynchronously);

                /// <summary>
                /// Each Cancel signal here takes CancelWithRoleSignalParameters and yields
                /// VoidSignalResult, so it returns no value; unlike its Begin partner it is created
                /// without a feature flag.
                /// </summary>
                public static readonly
                    SignalType<IDeviceData, CancelWithRoleSignalParameters, VoidSignalResult>
                    CancelGetDataInfo = new SignalType<IDeviceData, CancelWithRoleSignalParameters, VoidSignalResult>
                        (
                        "CancelGetDataInfo");

                /// <summary>
                /// Read and write both return an FdtList of ResponseInfo; only their parameter
                /// types differ.
                /// </summary>
                public static readonly
                    SignalType<IDeviceData, BeginReadParameters, FdtList<ResponseInfo>>
                    BeginRead =
                        new SignalType
                            <IDeviceData, BeginReadParameters, FdtList<ResponseInfo>>(
                                "BeginRead",
                                SignalFeatures.ProcessAsynchronously);

                public static readonly
                    SignalType<IDeviceData, CancelWithRoleSignalParameters, VoidSignalResult> CancelRead =
                        new SignalType<IDeviceData, CancelWithRoleSignalParameters, VoidSignalResult>("CancelRead");

                public static readonly
                    SignalType<IDeviceData, BeginWriteParameters, FdtList<ResponseInfo>>
                    BeginWrite =
                        new SignalType
                            <IDeviceData, BeginWriteParameters, FdtList<ResponseInfo>>(
                                "BeginWrite",
                                SignalFeatures.ProcessAsynchronously);

                public static readonly
                    SignalType<IDeviceData, CancelWithRoleSignalParameters, VoidSignalResult> CancelWrite =
                        new SignalType<IDeviceData, CancelWithRoleSignalParameters, VoidSignalResult>("CancelWrite");

                /// <summary>
                /// Uses ReadonlyPropertyRoleSignalGroup rather than the ReadonlyPropertySignalGroup
                /// of the messaging signals, and carries ModificationInDevice values.
                /// </summary>
                public static readonly
                    ReadonlyPropertyRoleSignalGroup<IDeviceData, ModificationInDevice>
                    ModifiedInDevice =
                        new ReadonlyPropertyRoleSignalGroup<IDeviceData, ModificationInDevice>("ModifiedInDevice");

                /// <summary>
                /// Action signals take only the owner type, with no parameter or result type and no
                /// feature flag; each name string equals its field name.
                /// </summary>
                public static readonly ActionSignalType<IDeviceData> DataInfoChanged =
                    new ActionSignalType<IDeviceData>("DataInfoChanged");

                public static readonly ActionSignalType<IDeviceData> ModifiedInDeviceChanged =
                    new ActionSignalType<IDeviceData>("ModifiedInDeviceChanged");
            }
        }
    }
}
