using System;

namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
	/// <summary>
	/// Marks the static functions of a DTM DeviceModel as system wide static functions.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class DtmStaticFunctionProviderAttribute:Attribute
	{
	}
}
