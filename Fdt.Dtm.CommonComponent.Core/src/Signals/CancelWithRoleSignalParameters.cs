/*
 * Cancellation parameters that also carry a device role container. Because the class implements
 * IDeviceRoleAccessParameters, the Signal constructor reads RoleContainer from it and derives the
 * signal's role-specific full name.
 */
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
	internal class CancelWithRoleSignalParameters : CancelSignalParameters, FdtSignal.Dtm.IDtm.IDeviceRoleAccessParameters
	{
		public IDeviceRoleContainer RoleContainer { get; private set; }

		public CancelWithRoleSignalParameters(IDeviceRoleContainer roleContainer)
		{
			this.RoleContainer = roleContainer;
		}

		internal CancelWithRoleSignalParameters(IDeviceRoleContainer roleContainer, ISignal signal) : base(signal)
		{
			this.RoleContainer = roleContainer;
		}
	}
}
