using System;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.CommonComponent.Core.Signals;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
	/// <summary>
	/// The signal catalogue for the IChildDtmEvents interface.
	/// </summary>
	internal static partial class FdtSignal
	{
		#region --- Dtm namespace ---

		internal static partial class Dtm
		{
			internal class IChildDtmEvents
			{
				#region --- Signals ---

				public static readonly SignalType<IChildDtmEvents, AddressInfoChangedParameters, VoidSignalResult> AddressInfoChanged = new SignalType<IChildDtmEvents, AddressInfoChangedParameters, VoidSignalResult>("AddressInfoChanged");
				public static readonly SignalType<IChildDtmEvents, DeviceDataInfoChangedParameters, VoidSignalResult> DeviceDataInfoChanged = new SignalType<IChildDtmEvents, DeviceDataInfoChangedParameters, VoidSignalResult>("DeviceDataInfoChanged");
				public static readonly SignalType<IChildDtmEvents, GeneralChildDataChangedParameters, VoidSignalResult> GeneralChildDataChanged = new SignalType<IChildDtmEvents, GeneralChildDataChangedParameters, VoidSignalResult>("GeneralChildDataChanged");
				public static readonly SignalType<IChildDtmEvents, InstanceDataInfoChangedParameters, VoidSignalResult> InstanceDataInfoChanged = new SignalType<IChildDtmEvents, InstanceDataInfoChangedParameters, VoidSignalResult>("InstanceDataInfoChanged");
				public static readonly SignalType<IChildDtmEvents, InstanceDataValueChangedParameters, VoidSignalResult> InstanceDataValueChanged = new SignalType<IChildDtmEvents, InstanceDataValueChangedParameters, VoidSignalResult>("InstanceDataValueChanged");
				public static readonly SignalType<IChildDtmEvents, NetworkDataInfoChangedParameters, VoidSignalResult> NetworkDataInfoChanged = new SignalType<IChildDtmEvents, NetworkDataInfoChangedParameters, VoidSignalResult>("NetworkDataInfoChanged");
				public static readonly SignalType<IChildDtmEvents, ProcessDataInfoChangedParameters, VoidSignalResult> ProcessDataInfoChanged = new SignalType<IChildDtmEvents, ProcessDataInfoChangedParameters, VoidSignalResult>("ProcessDataInfoChanged");

				#endregion

				#region --- Signal Parameter types ---

				public class AddressInfoChangedParameters
				{
					/// <summary>
					/// Gets the value of the argument 'childDtmSystemTag'.
					/// </summary>
					public Guid ChildDtmSystemTag { get; private set; }

					/// <summary>
					/// Gets the value of the argument 'protocolId'.
					/// </summary>
					public Guid ProtocolId { get; private set; }

					internal AddressInfoChangedParameters(Guid childDtmSystemTag, Guid protocolId)
					{
						ChildDtmSystemTag = childDtmSystemTag;
						ProtocolId = protocolId;
					}
				}

				public class DeviceDataInfoChangedParameters
				{
					/// <summary>
					/// Gets the value of the argument 'childDtmSystemTag'.
					/// </summary>
					public Guid ChildDtmSystemTag { get; private set; }

					/// <summary>
					/// Gets the value of the argument 'changedAccessbileData'.
					/// </summary>
					public FdtList<IdReference> ChangedAccessbileData { get; private set; }

					internal DeviceDataInfoChangedParameters(Guid childDtmSystemTag, FdtList<IdReference> changedAccessbileData)
					{
						ChildDtmSystemTag = childDtmSystemTag;
						ChangedAccessbileData = changedAccessbileData;
					}
				}

				public class GeneralChildDataChangedParameters
				{
					/// <summary>
					/// Gets the value of the argument 'childDtmSystemTag'.
					/// </summary>
					public Guid ChildDtmSystemTag { get; private set; }

					internal GeneralChildDataChangedParameters(Guid childDtmSystemTag)
					{
						ChildDtmSystemTag = childDtmSystemTag;
					}
				}

				public class InstanceDataInfoChangedParameters
				{
					/// <summary>
					/// Gets the value of the argument 'childDtmSystemTag'.
					/// </summary>
					public Guid ChildDtmSystemTag { get; private set; }

					/// <summary>
					/// Gets the value of the argument 'changedAccessbileData'.
					/// </summary>
					public FdtList<IdReference> ChangedAccessbileData { get; private set; }

					internal InstanceDataInfoChangedParameters(Guid childDtmSystemTag, FdtList<IdReference> changedAccessbileData)
					{
						ChildDtmSystemTag = childDtmSystemTag;
						ChangedAccessbileData = changedAccessbileData;
					}
				}

				public class InstanceDataValueChangedParameters
				{
					/// <summary>
					/// Gets the value of the argument 'childDtmSystemTag'.
					/// </summary>
					public Guid ChildDtmSystemTag { get; private set; }

					/// <summary>
					/// Gets the value of the argument 'changedAccessbileData'.
					/// </summary>
					public FdtList<IdReference> ChangedAccessbileData { get; private set; }

					internal InstanceDataValueChangedParameters(Guid childDtmSystemTag, FdtList<IdReference> changedAccessbileData)
					{
						ChildDtmSystemTag = childDtmSystemTag;
						ChangedAccessbileData = changedAccessbileData;
					}
				}

				public class NetworkDataInfoChangedParameters
				{
					/// <summary>
					/// Gets the value of the argument 'childDtmSystemTag'.
					/// </summary>
					public Guid ChildDtmSystemTag { get; private set; }

					/// <summary>
					/// Gets the value of the argument 'protocolId'.
					/// </summary>
					public Guid ProtocolId { get; private set; }

					/// <summary>
					/// Gets the value of the argument 'changedNetworkDataItems'.
					/// </summary>
					public FdtList<IdReference> ChangedNetworkDataItems { get; private set; }

					internal NetworkDataInfoChangedParameters(Guid childDtmSystemTag, Guid protocolId, FdtList<IdReference> changedNetworkDataItems)
					{
						ChildDtmSystemTag = childDtmSystemTag;
						ProtocolId = protocolId;
						ChangedNetworkDataItems = changedNetworkDataItems;
					}
				}

				public class ProcessDataInfoChangedParameters
				{
					/// <summary>
					/// Gets the value of the argument 'childDtmSystemTag'.
					/// </summary>
					public Guid ChildDtmSystemTag { get; private set; }
					/// <summary>
					/// Gets the value of the argument 'protocolId'.
					/// </summary>
					public Guid ProtocolId { get; private set; }
					/// <summary>
					/// Gets the value of the argument 'changedIOSignalInfos'.
					/// </summary>
					public FdtList<IdReference> ChangedIOSignalInfos { get; private set; }

					internal ProcessDataInfoChangedParameters(Guid childDtmSystemTag, Guid protocolId, FdtList<IdReference> changedIOSignalInfos)
					{
						ChildDtmSystemTag = childDtmSystemTag;
						ProtocolId = protocolId;
						ChangedIOSignalInfos = changedIOSignalInfos;
					}
				}

				#endregion
			}
		}

		#endregion
	}
}
