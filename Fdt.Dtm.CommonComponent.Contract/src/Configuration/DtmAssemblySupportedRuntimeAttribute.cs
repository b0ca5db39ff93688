using System;
using Fdt.Deployment;

namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
	/// <summary>
	/// Specifies properties of supported common language runtime(s) for the specified DTM software.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, Inherited=false)]
	public sealed class DtmAssemblySupportedRuntimeAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DtmAssemblySupportedRuntimeAttribute"/> class.
		/// </summary>
		/// <param name="clrVersions">Version of the CLRs, which is supported by the device type implemented in the assembly.</param>
		public DtmAssemblySupportedRuntimeAttribute(string clrVersions)
		{
			this.CLRVersions = clrVersions;
			this.HardwarePlatform = default(HardwarePlatform);
		}

		/// <summary>
		/// Gets or sets the CLR version(s).
		/// </summary>
		public string CLRVersions { get; set; }

		/// <summary>
		/// Gets or sets the hardware platform type on which device type implemented in the assembly is running.
		/// </summary>
		public HardwarePlatform HardwarePlatform { get; set; }
	}
}
