using System;

namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
	/// <summary>
	/// Marks the DTM DeviceModel as a DTM to an external system.
	/// </summary>
	/// <remarks>
	/// This attribute is specifies that this DTM is used for external system. The DTM configuration data Instance attribute and Connection attribut are used in that case.
	/// </remarks>
	[AttributeUsage(AttributeTargets.Class, Inherited=false)]
	public sealed class DtmDeviceModelAttribute : Attribute
	{
	}
}
