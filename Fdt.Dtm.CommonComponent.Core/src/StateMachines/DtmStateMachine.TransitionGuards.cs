/*
 * Holds the two flags that guard the configuration transitions of the DTM state machine, together
 * with the guard methods that read them. BeginConfigurationSucceed decides whether Configuring
 * repeats BeginConfiguration or allows Run. CustomConfigurationAllowed opens the custom
 * configuration interfaces in Running. OnTransitionExecuted, which Configure hooks in as the
 * begin-transition callback, clears that flag.
 */
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Infrastructure.StateMachines;

namespace Fdt.Dtm.CommonComponent.Core.StateMachines
{
	internal sealed partial class DtmStateMachine : FdtStateMachine<DtmState, ISignalType>
	{
		public bool BeginConfigurationSucceed { get; set; }

		public bool CustomConfigurationAllowed { get; set; }

		/// <summary>
		/// Clears the flag on the first allowed signal from Running that is none of the following:
		/// the two custom configuration getters, a member of either custom configuration interface,
		/// or the internal callback from the common component. For example, an allowed
		/// EnableCommunication clears it, while a DeviceCustomConfiguration.Get leaves it set.
		/// </summary>
		private void OnTransitionExecuted(Fdt.Dtm.CommonComponent.Infrastructure.StateMachines.Transition<DtmState, ISignalType> transition)
		{
			if (this.CustomConfigurationAllowed && transition.Allowed && transition.SourceState == DtmState.Running && transition.Signal != FdtSignal.Dtm.IDtm.DeviceCustomConfiguration.Get && transition.Signal != FdtSignal.Dtm.IDtm.InstanceCustomConfiguration.Get && transition.Signal != InternalSignal.Core.AsyncCallbackFromCommonComponent && !transition.Signal.IsMemberOf<FdtSignal.Dtm.AccessControl.IDeviceCustomConfiguration>() && !transition.Signal.IsMemberOf<FdtSignal.Dtm.AccessControl.IInstanceCustomConfiguration>())
			{
				this.CustomConfigurationAllowed = false;
			}
		}

		private bool IsBeginConfigurationSucceeded(DtmState state, ISignalType signal)
		{
			return this.BeginConfigurationSucceed;
		}

		private bool IsBeginConfigurationFailed(DtmState state, ISignalType signal)
		{
			return !this.BeginConfigurationSucceed;
		}

		private bool IsCustomConfigurationAllowed(DtmState state, ISignalType type)
		{
			return this.CustomConfigurationAllowed;
		}

		private bool CanAccessCustomConfiguration(DtmState state, ISignalType type)
		{
			return this.CustomConfigurationAllowed;
		}
	}
}
