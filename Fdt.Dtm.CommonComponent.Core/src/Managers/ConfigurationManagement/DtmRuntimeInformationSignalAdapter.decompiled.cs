/*
 * Exposes the DTM's runtime information through the IDtmRuntimeInformation contract without
 * holding any of that data itself. Each property read or method call builds an
 * IDtmLifetimeInformation signal and sends it through SignalExecutionExtension.Execute, together
 * with the logger and the interaction controller's IncomingSignalConnector, then returns whatever
 * result comes back. Nothing is cached, so reading the same property twice sends two signals and
 * may give two different answers. The label-changed event is the one piece of local state, and it
 * is raised only when the internal RaiseDtmSystemGuiLabelChangedEvent method is called.
 */
using System;
using System.Collections.Generic;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Core.Signals;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;

namespace Fdt.Dtm.CommonComponent.Core.Managers.ConfigurationManagement
{
	/// <summary>
	/// Adapter whose members share one calling pattern: a signal identifier, an optional parameters
	/// object, _Logger and the controller's IncomingSignalConnector go into Execute, and the value
	/// or exception it produces reaches the caller directly.
	/// </summary>
	internal class DtmRuntimeInformationSignalAdapter : Fdt.Dtm.CommonComponent.Contract.IDtmRuntimeInformation
	{
		/// <summary>
		/// Passed into every Execute call; it is never used directly in this class.
		/// </summary>
		private readonly Fdt.Dtm.CommonComponent.Infrastructure.Logging.DtmLogger _Logger;

		/// <summary>
		/// Only its IncomingSignalConnector is read, and it is read again on each call rather than
		/// kept in a field of its own.
		/// </summary>
		private readonly Fdt.Dtm.CommonComponent.Core.SignalExecution.InteractionController<Fdt.Dtm.CommonComponent.Core.Managers.InteractionControllerState> _InteractionController;

		/// <summary>
		/// The getter runs a fresh signal each time it is read, so callers that need a stable value
		/// across several reads should copy it into a local once.
		/// </summary>
		public System.Guid ActiveDeviceType => Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions.SignalExecutionExtension.Execute<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, System.Guid>(Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.ActiveDeviceType.Get, _Logger, _InteractionController.IncomingSignalConnector, true);

		/// <summary>
		/// The enumerable from the signal result is handed back as it is, with no copy and no
		/// filtering applied here.
		/// </summary>
		public System.Collections.Generic.IEnumerable<Fdt.Dtm.CommonComponent.Contract.Configuration.CompatibleDatasetFormat> CompatibleDatasetFormats => Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions.SignalExecutionExtension.Execute<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, System.Collections.Generic.IEnumerable<Fdt.Dtm.CommonComponent.Contract.Configuration.CompatibleDatasetFormat>>(Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.CompatibleDatasetFormats.Get, _Logger, _InteractionController.IncomingSignalConnector, true);

		public string DtmRootPath => Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions.SignalExecutionExtension.Execute<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, string>(Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.DtmRootPath.Get, _Logger, _InteractionController.IncomingSignalConnector, true);

		public System.Guid DtmSystemTag => Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions.SignalExecutionExtension.Execute<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, System.Guid>(Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.DtmSystemTag.Get, _Logger, _InteractionController.IncomingSignalConnector, true);

		public Fdt.Dtm.CommonComponent.Contract.IDtmCustomSettings CustomSettings => Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions.SignalExecutionExtension.Execute<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, Fdt.Dtm.CommonComponent.Contract.IDtmCustomSettings>(Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.CustomSettings.Get, _Logger, _InteractionController.IncomingSignalConnector, true);

		public Fdt.UserInfo UserInfo => Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions.SignalExecutionExtension.Execute<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, Fdt.UserInfo>(Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.UserInfo.Get, _Logger, _InteractionController.IncomingSignalConnector, true);

		public string DtmSystemGuiLabel => Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions.SignalExecutionExtension.Execute<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, string>(Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.DtmSystemGuiLabel.Get, _Logger, _InteractionController.IncomingSignalConnector, true);

		/// <summary>
		/// Nothing in this class subscribes to a signal for label changes; subscribers are notified
		/// only through RaiseDtmSystemGuiLabelChangedEvent.
		/// </summary>
		public event Fdt.Dtm.CommonComponent.Contract.DtmSystemGuiLabelChangedEventHandler DtmSystemGuiLabelChanged;

		public Fdt.Dtm.CommonComponent.Contract.Configuration.IdentityInfo DtmIdentity => Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions.SignalExecutionExtension.Execute<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, Fdt.Dtm.CommonComponent.Contract.Configuration.IdentityInfo>(Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.DtmIdentity.Get, _Logger, _InteractionController.IncomingSignalConnector, true);

		public Fdt.Dtm.CommonComponent.Contract.DtmState DtmState => Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions.SignalExecutionExtension.Execute<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, Fdt.Dtm.CommonComponent.Contract.DtmState>(Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.DtmState.Get, _Logger, _InteractionController.IncomingSignalConnector, true);

		public OnlineState DtmOnlineState => Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions.SignalExecutionExtension.Execute<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, OnlineState>(Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.DtmOnlineState.Get, _Logger, _InteractionController.IncomingSignalConnector, true);

		/// <summary>
		/// Both dependencies are rejected when null, so every getter and method can dereference the
		/// readonly fields without further checks.
		/// </summary>
		public DtmRuntimeInformationSignalAdapter(Fdt.Dtm.CommonComponent.Infrastructure.Logging.DtmLogger logger, Fdt.Dtm.CommonComponent.Core.SignalExecution.InteractionController<Fdt.Dtm.CommonComponent.Core.Managers.InteractionControllerState> interactionController)
		{
			if (logger == null)
			{
				throw new System.ArgumentNullException("logger");
			}
			if (interactionController == null)
			{
				throw new System.ArgumentNullException("interactionController");
			}
			_Logger = logger;
			_InteractionController = interactionController;
		}

		/// <summary>
		/// Writes go through the same path as reads. The Guid is wrapped in a parameters object and
		/// the signal is declared with VoidSignalResult, so the result is thrown away and only
		/// exceptions reach the caller.
		/// </summary>
		public void SetActiveDeviceType(System.Guid deviceTypeId)
		{
			Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.SetActiveDeviceTypeParameters parameters = new Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.SetActiveDeviceTypeParameters(deviceTypeId);
			Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions.SignalExecutionExtension.Execute<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.SetActiveDeviceTypeParameters, Fdt.Dtm.CommonComponent.Core.Signals.VoidSignalResult>(Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.SetActiveDeviceType, parameters, _Logger, _InteractionController.IncomingSignalConnector, true);
		}

		/// <summary>
		/// Every call sends a new signal, so each call returns a new answer from the signal
		/// handler.
		/// </summary>
		public System.Collections.Generic.IEnumerable<Fdt.Dtm.CommonComponent.Contract.Configuration.ITypeConfiguration> GetDeviceTypes()
		{
			return Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions.SignalExecutionExtension.Execute<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, System.Collections.Generic.IEnumerable<Fdt.Dtm.CommonComponent.Contract.Configuration.ITypeConfiguration>>(Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.GetDeviceTypes, _Logger, _InteractionController.IncomingSignalConnector, true);
		}

		/// <summary>
		/// The identifier travels inside a GetDeviceTypeParameters object. What comes back for an
		/// unknown identifier depends entirely on the signal handler.
		/// </summary>
		public Fdt.Dtm.CommonComponent.Contract.Configuration.ITypeConfiguration GetDeviceType(System.Guid identifier)
		{
			Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.GetDeviceTypeParameters parameters = new Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.GetDeviceTypeParameters(identifier);
			return Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions.SignalExecutionExtension.Execute<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation, Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.GetDeviceTypeParameters, Fdt.Dtm.CommonComponent.Contract.Configuration.ITypeConfiguration>(Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.GetDeviceType, parameters, _Logger, _InteractionController.IncomingSignalConnector, true);
		}

		/// <summary>
		/// Internal entry point that lets the owning component forward label changes to subscribers
		/// of the contract event.
		/// </summary>
		internal void RaiseDtmSystemGuiLabelChangedEvent(string dtmSystemGuiLabel)
		{
			// The delegate is copied to a local first, so a subscriber that unsubscribes between
			// the null check and the call cannot cause a NullReferenceException.
			Fdt.Dtm.CommonComponent.Contract.DtmSystemGuiLabelChangedEventHandler dtmSystemGuiLabelChanged = this.DtmSystemGuiLabelChanged;
			if (dtmSystemGuiLabelChanged != null)
			{
				dtmSystemGuiLabelChanged(dtmSystemGuiLabel);
			}
		}
	}
}
