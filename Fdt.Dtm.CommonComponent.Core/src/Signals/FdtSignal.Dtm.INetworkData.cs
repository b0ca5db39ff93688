/*
 * Declares the signal types for reading and changing a device's network address and network data,
 * and for validating network information. Each field binds an owner type, a parameter type and a
 * result type to a signal name, with VoidSignalResult marking signals that return nothing.
 * ActionSignalType fields carry only the owner and a name. In this file only the validation signal
 * is flagged to process asynchronously, and only the validation class sets expected exceptions and
 * default-exception factories in its static constructor. The parameter classes pass the device
 * role container to their base class and hold the protocol id or data the call needs.
 */
namespace Fdt.Dtm.CommonComponent.Core.Signals
{
	using System;
	using System.Collections.Generic;
	using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
	using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
	using Fdt.Dtm.Network;

	internal static partial class FdtSignal
	{
		internal static partial class Dtm
		{
			internal class INetworkData
			{
				public INetworkData()
				{
				}

				/// <summary>
				/// The string argument is the signal's name; unlike BeginValidateNetworkInfo, no
				/// SignalFeatures are passed.
				/// </summary>
				public static readonly SignalType<INetworkData, GetAddressInfoParameters, Fdt.Dtm.Network.AddressInfo> GetAddressInfo =
					new SignalType<INetworkData, GetAddressInfoParameters, Fdt.Dtm.Network.AddressInfo>("GetAddressInfo");

				public static readonly SignalType<INetworkData, GetNetworkDataInfoParameters, Fdt.Dtm.Network.NetworkDataInfo> GetNetworkDataInfo =
					new SignalType<INetworkData, GetNetworkDataInfoParameters, Fdt.Dtm.Network.NetworkDataInfo>("GetNetworkDataInfo");

				public static readonly SignalType<INetworkData, SetAddressInfoParameters, VoidSignalResult> SetAddressInfo =
					new SignalType<INetworkData, SetAddressInfoParameters, VoidSignalResult>("SetAddressInfo");

				public static readonly SignalType<INetworkData, SetNetworkDataParameters, VoidSignalResult> SetNetworkData =
					new SignalType<INetworkData, SetNetworkDataParameters, VoidSignalResult>("SetNetworkData");

				public static readonly PropertyRoleSignalGroup<INetworkData, FdtList<BusCategory>> ActiveProtocols =
					new PropertyRoleSignalGroup<INetworkData, FdtList<BusCategory>>("ActiveProtocols");


				/// <summary>
				/// Change notifications take no parameters and return no result, so only the owner
				/// and the name are given.
				/// </summary>
				public static readonly ActionSignalType<INetworkData> AddressInfoChanged =
					new ActionSignalType<INetworkData>("AddressInfoChanged");


				public static readonly ActionSignalType<INetworkData> NetworkDataInfoChanged =
					new ActionSignalType<INetworkData>("NetworkDataInfoChanged");
				
				/// <summary>
				/// Both get signals identify the protocol by a Guid, which is stored as given with
				/// no check against the protocols in ActiveProtocols.
				/// </summary>
				public class GetAddressInfoParameters : IDtm.DeviceRoleAccessParameters
				{
					public Guid ProtocolId { get; private set; }

					internal GetAddressInfoParameters(IDeviceRoleContainer roleContainer, Guid protocolId)
						: base(roleContainer)
					{
						ProtocolId = protocolId;
					}
				}

				public class GetNetworkDataInfoParameters : IDtm.DeviceRoleAccessParameters
				{
					public Guid ProtocolId { get; private set; }

					internal GetNetworkDataInfoParameters(IDeviceRoleContainer roleContainer, Guid protocolId)
						: base(roleContainer)
					{
						ProtocolId = protocolId;
					}
				}

				public class SetAddressInfoParameters : IDtm.DeviceRoleAccessParameters
				{
					public AddressInfo DeviceAddresses { get; private set; }

					internal SetAddressInfoParameters(IDeviceRoleContainer roleContainer, AddressInfo deviceAddresses)
						: base(roleContainer)
					{
						DeviceAddresses = deviceAddresses;
					}
				}

				public class SetNetworkDataParameters : IDtm.DeviceRoleAccessParameters
				{
					public NetworkData NetworkData { get; private set; }

					internal SetNetworkDataParameters(IDeviceRoleContainer roleContainer, NetworkData networkData)
						: base(roleContainer)
					{
						NetworkData = networkData;
					}
				}
			}

			internal class INetworkInfoValidation
			{
				public INetworkInfoValidation()
				{
				}

				/// <summary>
				/// Returns a bool and is marked ProcessAsynchronously, unlike the get and set
				/// signals above; CancelValidateNetworkInfo is the matching cancel signal.
				/// </summary>
				public static readonly SignalType<INetworkInfoValidation, BeginValidateNetworkInfoParameters, bool> BeginValidateNetworkInfo =
					new SignalType<INetworkInfoValidation, BeginValidateNetworkInfoParameters, bool>("BeginValidateNetworkInfo", SignalFeatures.ProcessAsynchronously);

				public static readonly SignalType<INetworkInfoValidation, CancelSignalParameters, VoidSignalResult> CancelValidateNetworkInfo =
					new SignalType<INetworkInfoValidation, CancelSignalParameters, VoidSignalResult>("CancelValidateNetworkInfo");

				/// <summary>
				/// The field initializers above run before this body, so both signal fields are
				/// already created when they are configured here.
				/// </summary>
				static INetworkInfoValidation()
				{
					BeginValidateNetworkInfo.ExpectedExceptions = new List<System.Type>
					{
						typeof(FdtInvalidReferenceException),
						typeof(FdtInvalidStateException),
						typeof(FdtOperationFailedException),
						typeof(FdtOperationCancelledException),
						typeof(FdtInvalidValueException)
					};
					BeginValidateNetworkInfo.CreateDefaultException = (processingSignal, innerException) =>
					{
						var signal = BeginValidateNetworkInfo.Cast(processingSignal);
						return ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call.", signal.FullName);
					};
					// The same three types as the other cancel signals, listed in a different
					// order.
					CancelValidateNetworkInfo.ExpectedExceptions = new List<System.Type>
					{
						typeof(FdtInvalidStateException),
						typeof(FdtInvalidReferenceException),
						typeof(FdtCancelFailedException)
					};
					CancelValidateNetworkInfo.CreateDefaultException = (processingSignal, innerException) =>
					{
						var signal = CancelValidateNetworkInfo.Cast(processingSignal);
						return ExceptionFactory.FdtCancelFailedException(innerException, "The device model has raised an exception during the {0} call.", signal.FullName);
					};
				}

				/// <summary>
				/// Unlike the other parameter classes, this one has no base class and no role
				/// container; it holds only the network information to validate.
				/// </summary>
				public class BeginValidateNetworkInfoParameters
				{
					public NetworkDataInfo NetworkInfo { get; private set; }

					internal BeginValidateNetworkInfoParameters(NetworkDataInfo networkInfo)
					{
						NetworkInfo = networkInfo;
					}
				}
			}
		}
	}
}
