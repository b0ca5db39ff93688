using System;

namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
	/// <summary>
    /// Identifies a GUI function.
	/// </summary>
    /// <remarks>
    /// Providing GUI as a service requires identification of GUI functions since target Vendor DTMs may specify several specific GUI functions. 
    /// The indentification of GUI functions must become part of the GUIAsAService configuration.
    /// </remarks>
	[AttributeUsage(AttributeTargets.Class, Inherited=false, AllowMultiple=true)]
	public sealed class DtmUserInterfaceFunctionAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DtmUserInterfaceFunctionAttribute"/> class.
		/// </summary>
		/// <param name="functionId">Identifier of the GUI function.</param>
		public DtmUserInterfaceFunctionAttribute(int functionId)
		{
			this.FunctionId = functionId;
			this.InitData = null;
		}

		/// <summary>
		/// Gets the identifier of the GUI function.
		/// </summary>
		public int FunctionId { get; private set; }

		/// <summary>
		/// Gets and sets the initialization data. This data may be used by the DTM for initialization purposes.
		/// </summary>
		public string InitData { get; set; }
	}
}
