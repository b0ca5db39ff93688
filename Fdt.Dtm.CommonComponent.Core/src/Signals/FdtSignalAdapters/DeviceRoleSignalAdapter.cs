using System;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;

namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
	/// <summary>
	/// Base class for all signal adapters that need to access the device role.
	/// </summary>
	internal abstract class DeviceRoleSignalAdapter : SignalAdapter, IDeviceRoleSignalAdapter
	{
		#region Fields

		private readonly Func<IDeviceRoleContainer> _GetDeviceRoleContainer;

		#endregion

		#region Ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="DeviceRoleSignalAdapter"/> class.
		/// </summary>
		/// <param name="parent">The parent.</param>
		protected DeviceRoleSignalAdapter(IDeviceRoleSignalAdapter parent)
			: base((ISignalAdapter)parent)
		{
			this._GetDeviceRoleContainer = () => parent.DeviceRoleContainer;
		}

		#endregion

		#region Properties

		protected IDeviceRoleContainer DeviceRoleContainer
		{
			get
			{
				return _GetDeviceRoleContainer();
			}
		}
		IDeviceRoleContainer IDeviceRoleSignalAdapter.DeviceRoleContainer
		{
			get
			{
				return _GetDeviceRoleContainer();
			}
		}

		#endregion
	}
}
