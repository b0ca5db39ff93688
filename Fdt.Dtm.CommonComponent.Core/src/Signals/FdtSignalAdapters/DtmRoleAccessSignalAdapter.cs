/*
 * Exposes a device role's DTM functions to callers as one object that hands out a separate adapter
 * for each area. Each property getter checks that the role container has not been released, runs
 * the matching IDtm signal through the incoming connector, and returns an adapter. The function,
 * instance-data, network-data and reporting adapters are built once in the constructor. The
 * device-data, command-function, process-data and comparison adapters are created lazily, and only
 * when their signal returns true. Outgoing event actions on the invoker are pointed at the
 * adapters' raise methods, so events pass through the same adapter instances the getters hand out.
 */
using System;
using System.Threading;
using Fdt.Dtm.AccessControl;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.Comparison;
using Fdt.Dtm.DataAccess;
using Fdt.Dtm.Functions;
using Fdt.Dtm.IO;
using Fdt.Dtm.Network;
using Fdt.Dtm.Reporting;

namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
	/// <summary>
	/// Implements the <see cref="Fdt.Dtm.AccessControl.IDtmRoleAccess"/>
	/// </summary>
	internal sealed class DtmRoleAccessSignalAdapter : IDtmRoleAccess, IDeviceRoleSignalAdapter
	{
		#region Constants

		/// <summary>
		/// Values of _State: Dispose moves it from running to disposed atomically, so only one
		/// caller runs the dispose sequence.
		/// </summary>
		private const int RunnigState = 1;
		private const int DisposedState = 2;

		#endregion

		#region Fields

		//These objects are declared as fields, to avoid unnecessary memory allocation.
		private DeviceDataSignalAdapter _DeviceDataSignalAdapter;
		private readonly InstanceDataSignalAdapter _InstanceDataSignalAdapter;
		private readonly FunctionSignalAdapter _FunctionSignalAdapter;
		private CommandFunctionSignalAdapter _CommandFunctionSignalAdapter = null;
		private readonly NetworkDataSignalAdapter _NetworkDataSignalAdapter;
		private ProcessDataSignalAdapter _ProcessDataSignalAdapter;
		private ComparisonSignalAdapter _ComparisonSignalAdapter;
		private readonly ReportingSignalAdapter _ReportingSignalAdapter;
		private readonly DtmLogger _Logger;
		private readonly IInteractionControllerSignalConnector _IncomingSignalConnector;
		private readonly OutgoingEventInvoker _OutgoingEventInvoker;
		private readonly DeviceRoleContainerInstanceDecorator _DeviceRoleContainer;
		/// <summary>
		/// Starts as running, so the first Dispose call wins the compare-exchange.
		/// </summary>
		private int _State = RunnigState;

		#endregion

		#region Ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="DtmRoleAccessSignalAdapter"/> class.
		/// </summary>
		/// <param name="logger">The logger to use.</param>
		/// <param name="incomingSignalConnector">The connector for calls through the FDT Interface (IN).</param>
		/// <param name="deviceRoleContainer">The related Device Role.</param>
		/// <param name="outgoingEventInvoker">The outgoing event invoker.</param>
		internal DtmRoleAccessSignalAdapter(DtmLogger logger,
		                                    IInteractionControllerSignalConnector incomingSignalConnector,
		                                    DeviceRoleContainer deviceRoleContainer,
		                                    OutgoingEventInvoker outgoingEventInvoker)
		{
			this._Logger = logger;
			this._IncomingSignalConnector = incomingSignalConnector;
			// The container is wrapped once, and the wrapper is what the adapters see through
			// DeviceRoleContainer and what ThrowIfDisposed checks for release.
			this._DeviceRoleContainer = new DeviceRoleContainerInstanceDecorator(logger, deviceRoleContainer);
			this._OutgoingEventInvoker = outgoingEventInvoker;

			// Each adapter gets this object, so it reaches the logger, connector, container and
			// event invoker through the public properties of this class.
			this._FunctionSignalAdapter = new FunctionSignalAdapter(this);
			this._InstanceDataSignalAdapter = new InstanceDataSignalAdapter(this);
			this._NetworkDataSignalAdapter = new NetworkDataSignalAdapter(this);
			this._ReportingSignalAdapter = new ReportingSignalAdapter(this);

			// These stay null until a getter's signal reports the capability; the Ensure helpers
			// then create them.
			this._DeviceDataSignalAdapter = null;
			this._CommandFunctionSignalAdapter = null;
			this._ProcessDataSignalAdapter = null;
			this._ComparisonSignalAdapter = null;

			// Outgoing function, instance-data and network-data events are routed to the adapters
			// built above, so they are wired before any getter runs.
			outgoingEventInvoker.Functions.FunctionsChangedEventAction = this._FunctionSignalAdapter.RaiseFunctionsChangedEvent;

			outgoingEventInvoker.InstanceData.DataInfoChangedEventAction = this._InstanceDataSignalAdapter.RaiseDataInfoChangedEvent;
			outgoingEventInvoker.InstanceData.DataValueChangedEventAction = this._InstanceDataSignalAdapter.RaiseDataValueChangedEvent;
			outgoingEventInvoker.InstanceData.ModifiedInDtmChangedEventAction = this._InstanceDataSignalAdapter.RaiseModifiedInDtmChangedEvent;

			outgoingEventInvoker.NetworkData.AddressInfoChangedEventAction = this._NetworkDataSignalAdapter.RaiseAddressInfoChangedEvent;
			outgoingEventInvoker.NetworkData.NetworkDataInfoChangedEventAction = this._NetworkDataSignalAdapter.RaiseNetworkDataInfoChangedEvent;
		}

		#endregion

		#region IDtmRoleAccess Member

		public void Dispose()
		{
			// Only the caller that swaps running to disposed proceeds; a second or concurrent call
			// returns without doing anything.
			if (Interlocked.CompareExchange(ref _State, DisposedState, RunnigState) == RunnigState)
			{
				try
				{
					var parameter = new FdtSignal.Dtm.IDtmRoleAccess.DisposeParameters(
						_DeviceRoleContainer,
						this);

					// The dispose signal runs before Release, so getters still work while it runs,
					// because ThrowIfDisposed only checks the container's release flag.
					FdtSignal.Dtm.IDtmRoleAccess.Dispose.Execute(parameter, _Logger, _IncomingSignalConnector);

					_DeviceRoleContainer.Release();
				}
				catch (Exception)
				{
					// If the signal or Release throws, the state goes back to running, so a later
					// Dispose can try the whole sequence again.
					Interlocked.Exchange(ref _State, RunnigState);
					throw;
				}
			}
		}

		#region Public Properties

		public IDeviceData DeviceData
		{
			get
			{
				ThrowIfDisposed();
				// The signal decides availability on each access; when it returns false, null is
				// returned even if an adapter was created by an earlier call.
				Boolean hasDeviceData = FdtSignal.Dtm.IDtm.DeviceData.Get.Execute(
					DeviceRoleContainer, _Logger, _IncomingSignalConnector);

				if (hasDeviceData)
				{
					EnsureDeviceDataSignalAdapterInitialized();
					return _DeviceDataSignalAdapter;
				}
				else
				{
					return null;
				}
			}
		}

		public IInstanceData InstanceData
		{
			get
			{
				ThrowIfDisposed();
				// The signal runs for its effect, and the same constructor-built adapter is
				// returned whatever it yields; NetworkData, Functions and Reporting follow the
				// same pattern.
				FdtSignal.Dtm.IDtm.InstanceData.Get.Execute(
					DeviceRoleContainer, _Logger, _IncomingSignalConnector);

				return _InstanceDataSignalAdapter;

			}
		}

		public IFunction Functions
		{
			get
			{
				ThrowIfDisposed();
				FdtSignal.Dtm.IDtm.Functions.Get.Execute(
					DeviceRoleContainer, _Logger, _IncomingSignalConnector);

				return _FunctionSignalAdapter;
			}
		}

		public ICommandFunction CommandFunction
		{
			get
			{
				ThrowIfDisposed();
				// The adapter is created only the first time the signal returns true, and later
				// true results reuse it.
				if (FdtSignal.Dtm.IDtm.CommandFunction.Get.Execute(
					DeviceRoleContainer, _Logger, _IncomingSignalConnector))
				{
					EnsureCommandFunctionSignalAdapterInitialized();
					return _CommandFunctionSignalAdapter;
				}
				else
				{
					return null;
				}
			}
		}

		public INetworkData NetworkData
		{
			get
			{
				ThrowIfDisposed();
				FdtSignal.Dtm.IDtm.NetworkData.Get.Execute(
					DeviceRoleContainer, _Logger, _IncomingSignalConnector);

				return _NetworkDataSignalAdapter;
			}
		}

		public IProcessData ProcessData
		{
			get
			{
				ThrowIfDisposed();
				if (FdtSignal.Dtm.IDtm.ProcessData.Get.Execute(
					DeviceRoleContainer, _Logger, _IncomingSignalConnector))
				{
					EnsureProcessDataSignalAdapterInitialized();
					return _ProcessDataSignalAdapter;
				}
				else
				{
					return null;
				}
			}
		}

		public IComparison Comparison
		{
			get
			{
				ThrowIfDisposed();
				if (FdtSignal.Dtm.IDtm.Comparison.Get.Execute(
					DeviceRoleContainer, _Logger, _IncomingSignalConnector))
				{
					EnsureComparisonSignalAdapterInitialized();
					return _ComparisonSignalAdapter;
				}
				else
				{
					return null;
				}
			}
		}

		public IReporting Reporting
		{
			get
			{
				ThrowIfDisposed();
				FdtSignal.Dtm.IDtm.Reporting.Get.Execute(
					DeviceRoleContainer, _Logger, _IncomingSignalConnector);

				return _ReportingSignalAdapter;
			}
		}

		#endregion

		#endregion

		#region Signal Stuff

		public OutgoingEventInvoker OutgoingEventInvoker
		{
			get
			{
				return _OutgoingEventInvoker;
			}
		}

		public IInteractionControllerSignalConnector IncomingSignalConnector
		{
			get
			{
				return _IncomingSignalConnector;
			}
		}

		public IInteractionControllerSignalConnector OutgoingSignalConnector
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public DtmLogger Logger
		{
			get
			{
				return _Logger;
			}
		}

		public IDeviceRoleContainer DeviceRoleContainer
		{
			get
			{
				return _DeviceRoleContainer;
			}
		}

		#endregion

		#region Helper Methods

		/// <summary>
		/// The null check skips the allocation once the field is set. When two threads race, the
		/// compare-exchange keeps only the first instance stored, and the other new instance is
		/// dropped.
		/// </summary>
		private void EnsureCommandFunctionSignalAdapterInitialized()
		{
			if (_CommandFunctionSignalAdapter == null)
			{
				Interlocked.CompareExchange(
					ref _CommandFunctionSignalAdapter,
					new CommandFunctionSignalAdapter(this),
					null);
			}
		}

		private void EnsureProcessDataSignalAdapterInitialized()
		{
			if (_ProcessDataSignalAdapter == null)
			{
				// A null result means this thread's instance was stored, so only the winning
				// thread wires the process-data event action, and it does so once.
				if (Interlocked.CompareExchange(
					ref _ProcessDataSignalAdapter,
					new ProcessDataSignalAdapter(this),
					null) == null)
				{
					// The field is read again here and holds the instance that was just stored, so
					// the event action points at the adapter the getter returns.
					this.OutgoingEventInvoker.ProcessData.ProcessDataChangedEventAction =
						_ProcessDataSignalAdapter.RaiseProcessDataChangedEvent;
				}
			}
		}

		private void EnsureComparisonSignalAdapterInitialized()
		{
			if (_ComparisonSignalAdapter == null)
			{
				Interlocked.CompareExchange(
					ref _ComparisonSignalAdapter,
					new ComparisonSignalAdapter(this),
					null);
			}
		}

		private void EnsureDeviceDataSignalAdapterInitialized()
		{
			if (_DeviceDataSignalAdapter == null)
			{
				// As with process data, only the thread whose instance was stored wires the two
				// device-data event actions.
				if (Interlocked.CompareExchange(
					ref _DeviceDataSignalAdapter,
					new DeviceDataSignalAdapter(this),
					null) == null)
				{
					this.OutgoingEventInvoker.DeviceData.DataInfoChangedEventAction =
						_DeviceDataSignalAdapter.RaiseDataInfoChangedEvent;
					this.OutgoingEventInvoker.DeviceData.ModifiedInDeviceChangedEventAction =
						_DeviceDataSignalAdapter.RaiseModifiedInDeviceChangedEvent;
				}
			}
		}

		/// <summary>
		/// Throws exception if the object is disposed.
		/// </summary>
		private void ThrowIfDisposed()
		{
			// Disposal is detected through the container's release flag rather than _State, so
			// this throws only after Release has completed in Dispose.
			if (_DeviceRoleContainer.IsReleased)
			{
				throw
					Infrastructure.Logging.ExceptionFactory.FdtOperationFailedException(this, this._Logger,
					"The IDtmRoleAccess instance is disposed. RoleId={0}, InstanceId={1}",
					this._DeviceRoleContainer.RoleId, this._DeviceRoleContainer.SignalAdapterInstanceId);
			}
		}
		#endregion
	}
}
