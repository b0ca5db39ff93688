#region Using Directives

using System;
using System.Threading;

using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters;
using Fdt.Dtm.CommonComponent.Core.Managers;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
using Fdt.Dtm.CommonComponent.InfoBuilder.ResourceLoader;
using Fdt.Dtm.IO;
using Fdt.Dtm.ProcessImage;
using Fdt.Frame;
using Fdt.Frame.Storage;

using DtmState = Fdt.Dtm.CommonComponent.Contract.DtmState;

using IDtmSignal = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.IDtm;

#endregion

namespace Fdt.Dtm.CommonComponent.Core
{
	/// <summary>
	/// <para>Entry point to a DTM software component.</para>
	/// </summary>
	public sealed class DtmMain : IDtm2, IDtm, ISignalAdapter
	{
		public DtmMain()
			: this(null, null, null, null, null, null, null) {}

		/// <summary>
		/// <para>Constructor for consumer-driven testing.</para>
		/// </summary>
		internal DtmMain(string testManifestFileName, DtmConfigurationManifest testDtmConfigurationManifest = null,
			IDeviceModel testDeviceModel = null, IDtmConfiguration testDtmConfiguration = null, Version testConfigurationAssemblyVersion = null,
			IDtmResourceLoader testDtmResourceLoader = null, ILogMessageWriter testLogMessageWriter = null)
		{
			TestDtmConfigurationManifest = testDtmConfigurationManifest;
			TestDeviceModel = testDeviceModel;
			TestDtmConfiguration = testDtmConfiguration;
			TestConfigurationAssemblyVersion = testConfigurationAssemblyVersion;
			TestDtmResourceLoader = testDtmResourceLoader;
			TestLogMessageWriter = testLogMessageWriter;

			// Create the lifetime manager
			_LifetimeManager = new LifetimeManager(testManifestFileName, testDtmConfigurationManifest, testDeviceModel,
				testDtmConfiguration, testConfigurationAssemblyVersion, testDtmResourceLoader, testLogMessageWriter);

			// Create signal adapters

			//  This guy directly references those signal adapters, that are always needed (because they
			//	validate access to their parent on their own)...
			_DefaultRoleAccessSignalAdapter = _LifetimeManager.DefaultDeviceRoleContainer.CreateSignalAdapter(Logger, _LifetimeManager.ExecutionEngine, 
				_LifetimeManager.OutgoingEventInvoker);
			//  .. and _not_ the rest of the signal adapters, cause the will be initialized lazily on demand  
			_DtmInformationSignalAdapter = new DtmInformationSignalAdapter(this);
			_HardwareInformationSignalAdapter = new HardwareInformationSignalAdapter(this);


			_ChannelsSignalAdapter = null;
			_ChildDtmEventsSignalAdapter = null;
			_DtmUiMessagingSignalAdapter = null;
			_OnlineOperationSignalAdapter = null;
			_PortsSignalAdapter = null;

			// Hook up events to the signal adapters

			// Events of the IDtm interface are not part of the sub-interfaces and, thus, are directly implemented
			// in the DtmMain class
			OutgoingEventInvoker outgoingEventInvoker = _LifetimeManager.OutgoingEventInvoker;
			outgoingEventInvoker.Dtm.ActiveTypeChangedEventAction = RaiseActiveTypeChangedEvent;
			outgoingEventInvoker.Dtm.OnlineStateChangedEventAction = RaiseOnlineStateChangedEvent;
			outgoingEventInvoker.Dtm.DeviceTypeCheckFinishedEventAction = RaiseDeviceTypeCheckFinishedEvent;
			outgoingEventInvoker.Dtm.CommunicationInProgressChangedEventAction = RaiseCommunicationInProgressChanged;

			_LifetimeManager.DtmLogger.LogVerbose(this, "DtmMain created.");
		}

		public TypeInfo ActiveType
		{
			get
			{
				return SignalExecutionExtension.Execute<IDtmSignal, TypeInfo>(IDtmSignal.ActiveType.Get, Logger,
					IncomingSignalConnector, true);
			}
		}

		public Functions.ICommandFunction CommandFunction
		{
			get
			{
				return _DefaultRoleAccessSignalAdapter.CommandFunction;
			}
		}

		public IComparison Comparison
		{
			get
			{
				return _DefaultRoleAccessSignalAdapter.Comparison;
			}
		}

		public DataAccess.IDeviceData DeviceData
		{
			get
			{
				return _DefaultRoleAccessSignalAdapter.DeviceData;
			}
		}

		public Channels.IChannels Channels
		{
			get
			{
				var createSignalInstances = SignalExecutionExtension.Execute<IDtmSignal, bool>(IDtmSignal.Channels.Get, Logger,
					IncomingSignalConnector, true);
				if (createSignalInstances)
				{
					EnsureChannelsSignalAdapterInitialized();
					return _ChannelsSignalAdapter;
				}
				return null;
			}
		}

		public IChildDtmEvents ChildDtmEvents
		{
			get
			{
				var createSignalInstances = SignalExecutionExtension.Execute<IDtmSignal, bool>(IDtmSignal.ChildDtmEvents.Get, Logger,
					IncomingSignalConnector, true);
				if (createSignalInstances)
				{
					EnsureChildDtmEventsSignalAdapterInitialized();
					return _ChildDtmEventsSignalAdapter;
				}
				return null;
			}
		}

		public IDtmInformation DtmInformation
		{
			get
			{
				SignalExecutionExtension.Execute<IDtmSignal, VoidSignalResult>(IDtmSignal.DtmInformation.Get, Logger,
					IncomingSignalConnector, true);
				return _DtmInformationSignalAdapter;
			}
		}

		public Guid DtmSystemTag
		{
			get
			{
				return SignalExecutionExtension.Execute<IDtmSignal, Guid>(IDtmSignal.DtmSystemTag.Get, Logger,
					IncomingSignalConnector, true);
			}
		}

		public string DtmSystemGuiLabel
		{
			get
			{
				return SignalExecutionExtension.Execute<IDtmSignal, string>(IDtmSignal.DtmSystemGuiLabel.Get, Logger,
					IncomingSignalConnector, true);
			}
			set
			{
				// special signal because it has an IN parameter (so it parameters a signal, but returns nothing)
				SignalExecutionExtension.Execute<IDtmSignal, string, VoidSignalResult>(IDtmSignal.DtmSystemGuiLabel.Set, value,
					Logger, IncomingSignalConnector, true);
			}
		}

		public IDtmUiMessaging DtmUiMessaging
		{
			get
			{
				var createSignalInstances = SignalExecutionExtension.Execute<IDtmSignal, bool>(IDtmSignal.DtmUiMessaging.Get, Logger,
					IncomingSignalConnector, true);
				if (createSignalInstances)
				{
					if (_DtmUiMessagingSignalAdapter == null)
					{
						// needs to be new'ed thread-safe (because of new'ing within a getter method)
						if (Interlocked.CompareExchange(ref _DtmUiMessagingSignalAdapter, new DtmUiMessagingSignalAdapter(this), null) == null)
						{
							// Events of the IDtmUiMessaging interface are not part of the sub-interfaces and, thus, are directly
							// implemented in the DtmMain class
							OutgoingEventInvoker outgoingEventInvoker = _LifetimeManager.OutgoingEventInvoker;
							outgoingEventInvoker.DtmUiMessaging.DtmSpecificEventOccurredEventAction =
								_DtmUiMessagingSignalAdapter.RaiseDtmSpecificEventOccurredEvent;
							outgoingEventInvoker.DtmUiMessaging.TransactionClosedEventAction = _DtmUiMessagingSignalAdapter
								.RaiseTransactionClosedEvent;
							outgoingEventInvoker.DtmUiMessaging.TransactionCommittedEventAction = _DtmUiMessagingSignalAdapter
								.RaiseTransactionCommittedEvent;
							outgoingEventInvoker.DtmUiMessaging.TransactionStartedEventAction = _DtmUiMessagingSignalAdapter
								.RaiseTransactionStartedEvent;
						}
					}
					return _DtmUiMessagingSignalAdapter;
				}
				return null;
			}
		}

		public IDtmMessaging DtmMessaging
		{
			get
			{
				var createSignalInstances = SignalExecutionExtension.Execute<IDtmSignal, bool>(IDtmSignal.DtmMessaging.Get, Logger,
					IncomingSignalConnector, true);
				IDtmMessaging result = null;
				if (createSignalInstances)
				{
					if (_DtmMessagingSignalAdapter == null)
					{
						// needs to be new'ed thread-safe (because of new'ing within a getter method)
						Interlocked.CompareExchange(ref _DtmMessagingSignalAdapter, new DtmMessagingSignalAdapter(this), null);
					}
					result = _DtmMessagingSignalAdapter;
				}
				return result;
			}
		}

		public Version FdtVersion
		{
			get
			{
				return SignalExecutionExtension.Execute<IDtmSignal, Version>(IDtmSignal.FdtVersion.Get, Logger,
					IncomingSignalConnector, true);
			}
		}

		public Functions.IFunction Functions
		{
			get
			{
				return _DefaultRoleAccessSignalAdapter.Functions;
			}
		}

		public IHardwareInformation HardwareInformation
		{
			get
			{
				SignalExecutionExtension.Execute<IDtmSignal, VoidSignalResult>(IDtmSignal.HardwareInformation.Get, Logger,
					IncomingSignalConnector, true);
				return _HardwareInformationSignalAdapter;
			}
		}

		public DataAccess.IInstanceData InstanceData
		{
			get
			{
				return _DefaultRoleAccessSignalAdapter.InstanceData;
			}
		}

		public Network.INetworkData NetworkData
		{
			get
			{
				return _DefaultRoleAccessSignalAdapter.NetworkData;
			}
		}

		public INetworkInfoValidation NetworkInfoValidation
		{
			get
			{
				var createSignalInstances = SignalExecutionExtension.Execute<IDtmSignal, bool>(IDtmSignal.NetworkInfoValidation.Get,
					Logger, IncomingSignalConnector, true);
				if (createSignalInstances)
				{
					EnsureNetworkInfoValidationSignalAdapterInitialized();
					return _NetworkInfoValidationSignalAdapter;
				}
				return null;
			}
		}

		public Network.IPorts Ports
		{
			get
			{
				var createSignalInstances = SignalExecutionExtension.Execute<IDtmSignal, bool>(IDtmSignal.Ports.Get, Logger,
					IncomingSignalConnector, true);
				if (createSignalInstances)
				{
					EnsurePortsSignalAdapterInitialized();
					return _PortsSignalAdapter;
				}
				return null;
			}
		}

		public IOnlineOperation OnlineOperations
		{
			get
			{
				var createSignalInstances = SignalExecutionExtension.Execute<IDtmSignal, bool>(IDtmSignal.OnlineOperations.Get, Logger,
					IncomingSignalConnector, true);
				if (createSignalInstances)
				{
					EnsureOnlineOperationSignalAdapterInitialized();
					return _OnlineOperationSignalAdapter;
				}
				return null;
			}
		}

		public IProcessData ProcessData
		{
			get
			{
				return _DefaultRoleAccessSignalAdapter.ProcessData;
			}
		}

		public IProcessImage ProcessImage
		{
			get
			{
				var createSignalInstances = SignalExecutionExtension.Execute<IDtmSignal, bool>(IDtmSignal.ProcessImage.Get, Logger,
					IncomingSignalConnector, true);
				if (createSignalInstances)
				{
					EnsureProcessImageSignalAdapterInitialized();
					return _ProcessImageSignalAdapter;
				}
				return null;
			}
		}

		public IReporting Reporting
		{
			get
			{
				return _DefaultRoleAccessSignalAdapter.Reporting;
			}
		}

		/// <summary>
		/// Test instance extension to be used within unit tests
		/// </summary>
		internal ILogMessageWriter TestLogMessageWriter { get; private set; }

		/// <summary>
		/// Test instance extension to be used within unit tests
		/// </summary>
		internal DtmConfigurationManifest TestDtmConfigurationManifest { get; private set; }

		/// <summary>
		/// Test instance extension to be used within unit tests
		/// </summary>
		internal IDeviceModel TestDeviceModel { get; private set; }

		/// <summary>
		/// Test instance extension to be used within unit tests
		/// </summary>
		internal IDtmConfiguration TestDtmConfiguration { get; private set; }

		/// <summary>
		/// Test instance extension to be used within unit tests
		/// </summary>
		internal Version TestConfigurationAssemblyVersion { get; private set; }

		/// <summary>
		/// Test instance extension to be used within unit tests
		/// </summary>
		internal IDtmResourceLoader TestDtmResourceLoader { get; private set; }

		/// <summary>
		/// Test instance extension to be used within unit tests
		/// </summary>
		internal int TestDeadlockDetectionInterval
		{
			get
			{
				return _LifetimeManager.DeadlockDetector.DeadlockDetectionInterval;
			}
			set
			{
				_LifetimeManager.DeadlockDetector.DeadlockDetectionInterval = value;
			}
		}

		/// <summary>
		/// Test instance extension to be used within unit tests
		/// </summary>
		internal DtmDiagnosticInformation TestDtmDiagnosticInformation
		{
			get
			{
				return _LifetimeManager.GetDtmDiagnosticInformation();
			}
		}

		/// <summary>
		/// Test instance extension to be used within unit tests
		/// </summary>
		internal DtmState CurrentDtmState
		{
			get
			{
				return _LifetimeManager.DtmState;
			}
		}

		/// <summary>
		/// Test instance extension to be used within unit tests
		/// </summary>
		internal OnlineState CurrentDtmOnlineState
		{
			get
			{
				return _LifetimeManager.DtmOnlineState;
			}
		}

		public Fdt.Frame.TraceEventType TraceLevel
		{
			get
			{
				return SignalExecutionExtension.Execute<IDtmSignal, Fdt.Frame.TraceEventType>(IDtmSignal.TraceLevel.Get, Logger,
					IncomingSignalConnector, true);
			}
			set
			{
				// special signal because it has an IN parameter (so it parameters a signal, but returns nothing)
				SignalExecutionExtension.Execute<IDtmSignal, Fdt.Frame.TraceEventType, VoidSignalResult>(IDtmSignal.TraceLevel.Set,
					value, Logger, IncomingSignalConnector, true);
			}
		}

		public Fdt.Dtm.AccessControl.IInstanceCustomConfiguration InstanceCustomConfiguration
		{
			get
			{
				var createSignalInstances = SignalExecutionExtension.Execute<IDtmSignal, bool>(
					IDtmSignal.InstanceCustomConfiguration.Get, Logger, IncomingSignalConnector, true);
				if (createSignalInstances)
				{
					EnsureInstanceCustomConfigurationSignalAdapterInitialized();
					return _InstanceCustomConfigurationSignalAdapter;
				}
				return null;
			}
		}

		public Fdt.Dtm.AccessControl.IDeviceCustomConfiguration DeviceCustomConfiguration
		{
			get
			{
				var createSignalInstances = SignalExecutionExtension.Execute<IDtmSignal, bool>(
					IDtmSignal.DeviceCustomConfiguration.Get, Logger, IncomingSignalConnector, true);
				if (createSignalInstances)
				{
					EnsureDeviceCustomConfigurationSignalAdapterInitialized();
					return _DeviceCustomConfigurationSignalAdapter;
				}
				return null;
			}
		}

		public void Init(string dtmRootPath, string dtmInitData, Guid dtmSystemTag, UserInfo userInfo, IFrame frame)
		{
			var parameters = new IDtmSignal.InitParameters(dtmRootPath, dtmInitData, dtmSystemTag, userInfo, frame);
			SignalExecutionExtension.Execute<IDtmSignal, IDtmSignal.InitParameters, VoidSignalResult>(IDtmSignal.Init, parameters,
				Logger, IncomingSignalConnector, true);
		}

		public void InitData(System.Guid typeId, IDataset dataset)
		{
			var parameters = new IDtmSignal.InitDataParameters(typeId, dataset);
			SignalExecutionExtension.Execute<IDtmSignal, IDtmSignal.InitDataParameters, VoidSignalResult>(IDtmSignal.InitData,
				parameters, Logger, IncomingSignalConnector, true);
		}

		public IAsyncResult BeginConfiguration(ProgressCallback progress, AsyncCallback callback, object asyncState)
		{
			return SignalExecutionExtension.StartExecution<IDtmSignal, VoidSignalResult>(IDtmSignal.BeginConfiguration, Logger,
				IncomingSignalConnector, progress, callback, asyncState);
		}

		public void EndConfiguration(IAsyncResult asyncResult)
		{
			SignalExecutionExtension.EndExecution<IDtmSignal, VoidSignalResult>(IDtmSignal.BeginConfiguration, Logger,
				asyncResult, true);
		}

		public void Run()
		{
			SignalExecutionExtension.Execute<IDtmSignal, VoidSignalResult>(IDtmSignal.Run, Logger, IncomingSignalConnector, true);
		}

		public void LoadData(Guid newTypeId, IDataset dataset)
		{
			var parameters = new IDtmSignal.LoadDataWithNewTypeIdParameters(newTypeId, dataset);
			SignalExecutionExtension.Execute<IDtmSignal, IDtmSignal.LoadDataParameters, VoidSignalResult>(IDtmSignal.LoadData,
				parameters, Logger, IncomingSignalConnector, true);
		}

		public void LoadData(IDataset dataset, bool isCloned, FdtList<ChangedTopologyNodes> newChildTopology)
		{
			var parameters = new IDtmSignal.LoadDataWithNewChildTopologyParameters(dataset, isCloned, newChildTopology);
			SignalExecutionExtension.Execute<IDtmSignal, IDtmSignal.LoadDataParameters, VoidSignalResult>(IDtmSignal.LoadData,
				parameters, Logger, IncomingSignalConnector, true);
		}

		public IAsyncResult BeginRelease(bool deleteInstance, ProgressCallback progress, AsyncCallback callback,
			object asyncState)
		{
			var parameters = new IDtmSignal.BeginReleaseParameters(deleteInstance);
			return SignalExecutionExtension.StartExecution<IDtmSignal, IDtmSignal.BeginReleaseParameters, VoidSignalResult>(
				IDtmSignal.Release.Begin, parameters, Logger, IncomingSignalConnector, progress, callback, asyncState);
		}

		public void EndRelease(IAsyncResult asyncResult)
		{
			var signalOperation = asyncResult as SignalOperation;
			if (signalOperation == null)
			{
				throw ExceptionFactory.FdtInvalidReferenceException(this, Logger, "Invalid type of asyncResult found.");
			}

			var loggingScope = ((CallLogger) Logger.LogFdtCall).Asynchronous(CallDirection.In,
				signalOperation.Signal.Identifier, "Fdt.Dtm.IDtm.EndRelease");
			loggingScope.EntryEnd();
			Exception exc = null;
			try
			{
				SignalExecutionExtension.EndExecution<IDtmSignal, IDtmSignal.BeginReleaseParameters, VoidSignalResult>(
					IDtmSignal.Release.Begin, Logger, asyncResult, false);
				_LifetimeManager.Release(delegate
				{
					SignalExecutionExtension.Execute<IDtmSignal, VoidSignalResult>(IDtmSignal.Release.End, signalOperation.Signal,
						Logger, IncomingSignalConnector, false);
				});
			}
			catch (Exception e)
			{
				exc = e;
				throw;
			}
			finally
			{
				loggingScope.ExitEnd(exc);
			}
		}

		public IAsyncResult BeginStopCommunication(ProgressCallback progress, AsyncCallback callback, object asyncState)
		{
			return SignalExecutionExtension.StartExecution<IDtmSignal, VoidSignalResult>(IDtmSignal.StopCommunication.Begin,
				Logger, IncomingSignalConnector, progress, callback, asyncState);
		}

		public void DisableCommunication()
		{
			SignalExecutionExtension.Execute<IDtmSignal, VoidSignalResult>(IDtmSignal.DisableCommunication, Logger,
				IncomingSignalConnector, true);
		}

		public void EnableCommunication(ICommunicationChannelProxy parentCommunicationChannel, ConnectMode onlineConnectMode)
		{
			var parameters = new IDtmSignal.EnableCommunicationParameters(parentCommunicationChannel, onlineConnectMode,
				DeviceTypeCheckMode.NoCheck); // Use NoCheck because we have the old EnableComunication here that would cause an enum to not be zero-based
			SignalExecutionExtension.Execute<IDtmSignal, IDtmSignal.EnableCommunicationParameters, VoidSignalResult>(
				IDtmSignal.EnableCommunication, parameters, Logger, IncomingSignalConnector, true);
		}

		public void EndStopCommunication(IAsyncResult asyncResult)
		{
			var signalOperation = asyncResult as SignalOperation;
			if (signalOperation == null)
			{
				throw ExceptionFactory.FdtInvalidReferenceException(this, Logger, "Invalid type of asyncResult found.");
			}
			// BeginStopCommunication is typically known as failing, so we treat it in a special way:
			// Logging a failure results in DtmSync msg -> user gets all diag msgs later than real occured
			// -> faster approach: log the failure in the catch block (which is executed at first).
			bool exceptionThrownByIDtmEnd = false;
			try
			{
				SignalExecutionExtension.EndExecution<IDtmSignal, VoidSignalResult>(IDtmSignal.StopCommunication.Begin, Logger,
					asyncResult, true);
			}
			catch (Exception exc)
			{
				exceptionThrownByIDtmEnd = true;
				Logger.LogError(this, exc, "Cannot execute Idtm.EndStopCommunication signal.");
				throw;
			}
			finally
			{
				try
				{
					// Anyway execute EndStopCommunication
					SignalExecutionExtension.Execute<IDtmSignal, VoidSignalResult>(IDtmSignal.StopCommunication.End,
						signalOperation.Signal, Logger, IncomingSignalConnector, true);
				}
				catch (Exception exc)
				{
					if (!exceptionThrownByIDtmEnd)
					{
						Logger.LogError(this, exc, "Cannot execute Idtm.EndStopCommunication signal.");
						// FDT spec.: Exceptions Raised
						// Exception type	Description
						// <NONE>
						if (exc is FdtOperationFailedException || exc is FdtInvalidReferenceException ||
							exc is FdtInvalidStateException)
						{
							throw;
						}
						else
						{
							throw new FdtOperationFailedException(exc.Message, exc);
						}
					}
				}
			}
		}

		public IDtmRoleAccess GetDtmRoleAccess(Guid roleId)
		{
			var parameters = new IDtmSignal.GetDtmRoleAccessParameters(roleId);
			return SignalExecutionExtension.Execute<IDtmSignal, IDtmSignal.GetDtmRoleAccessParameters, IDtmRoleAccess>(
				IDtmSignal.GetDtmRoleAccess, parameters, Logger, IncomingSignalConnector, true);
		}


		#region Give extended interface declarations a chance to be realized

		// Extended interface IDtm2
		public event ActiveTypeChangedEventHandler ActiveTypeChanged;
		public event OnlineStateChangedEventHandler OnlineStateChanged;
		public event DeviceTypeCheckFinishedEventHandler DeviceTypeCheckFinished;
		public event CommunicationInProgressChangedEventHandler CommunicationInProgressChanged;

		public void EnableCommunication2(ICommunicationChannelProxy parentCommunicationChannel, ConnectMode onlineConnectMode, DeviceTypeCheckMode deviceTypeCheckMode)
		{
			IDtmSignal.EnableCommunicationParameters parameters = new IDtmSignal.EnableCommunicationParameters(parentCommunicationChannel, onlineConnectMode, deviceTypeCheckMode);
			SignalExecutionExtension.Execute<IDtmSignal, IDtmSignal.EnableCommunicationParameters, VoidSignalResult>(
				IDtmSignal.EnableCommunication, parameters, Logger, IncomingSignalConnector, true);
		}

		#endregion



		// Support old but well known signal entry style which directs all signals through common handlers
		IInteractionControllerSignalConnector ISignalAdapter.IncomingSignalConnector
		{
			get
			{
				return _LifetimeManager.ExecutionEngine.IncomingSignalConnector;
			}
		}

		// Support old but well known signal entry style which directs all signals through common handlers
		IInteractionControllerSignalConnector ISignalAdapter.OutgoingSignalConnector
		{
			get
			{
				return _LifetimeManager.ExecutionEngine.IncomingSignalConnector;
			}
		}

		// Support old but well known signal entry style which directs all signals through common handlers
		DtmLogger ISignalAdapter.Logger
		{
			get
			{
				return _LifetimeManager.DtmLogger;
			}
		}

		private void EnsureChannelsSignalAdapterInitialized()
		{
			if (_ChannelsSignalAdapter == null)
			{
				// needs to be new'ed thread-safe (because of new'ing within a getter method)
				if (Interlocked.CompareExchange(ref _ChannelsSignalAdapter, new ChannelsSignalAdapter(this), null) == null)
				{
					// Events of the IChannels interface are not part of the sub-interfaces and, thus, are
					// directly implemented in the ChannelsSignalAdapter class
					OutgoingEventInvoker outgoingEventInvoker = _LifetimeManager.OutgoingEventInvoker;
					outgoingEventInvoker.Channels.ChannelsChangedEventAction = _ChannelsSignalAdapter.RaiseChannelsChangedEvent;
				}
			}
		}

		private void EnsureChildDtmEventsSignalAdapterInitialized()
		{
			if (_ChildDtmEventsSignalAdapter == null)
			{
				// needs to be new'ed thread-safe (because of new'ing within a getter method)
				Interlocked.CompareExchange(ref _ChildDtmEventsSignalAdapter, new ChildDtmEventsSignalAdapter(this), null);
			}
		}

		private void EnsureOnlineOperationSignalAdapterInitialized()
		{
			if (_OnlineOperationSignalAdapter == null)
			{
				// needs to be new'ed thread-safe (because of new'ing within a getter method)
				if (Interlocked.CompareExchange(ref _OnlineOperationSignalAdapter, new OnlineOperationSignalAdapter(this), null) == null)
				{
					// Events of the IOnlineOperation interface are not part of the sub-interfaces and, thus, are
					// directly implemented in the OnlineOperationSignalAdapter class
					OutgoingEventInvoker outgoingEventInvoker = _LifetimeManager.OutgoingEventInvoker;
					outgoingEventInvoker.OnlineOperation.DeviceStatusChangedEventAction = _OnlineOperationSignalAdapter.RaiseDeviceStatusChangedEvent;
				}
			}
		}

		private void EnsureProcessImageSignalAdapterInitialized()
		{
			if (_ProcessImageSignalAdapter == null)
			{
				// needs to be new'ed thread-safe (because of new'ing within a getter method)
				if (Interlocked.CompareExchange(ref _ProcessImageSignalAdapter, new ProcessImageSignalAdapter(this), null) == null)
				{
					// Events of the IProcessImage interface are not part of the sub-interfaces and, thus, are
					// directly implemented in the ProcessImageSignalAdapter class
					OutgoingEventInvoker outgoingEventInvoker = _LifetimeManager.OutgoingEventInvoker;
					outgoingEventInvoker.ProcessImage.ProcessImageChangedEventAction = _ProcessImageSignalAdapter.RaiseProcessImageChangedEvent;
				}
			}
		}

		private void EnsureNetworkInfoValidationSignalAdapterInitialized()
		{
			if (_NetworkInfoValidationSignalAdapter == null)
			{
				// needs to be new'ed thread-safe (because of new'ing within a getter method)
				Interlocked.CompareExchange(ref _NetworkInfoValidationSignalAdapter, new NetworkInfoValidationSignalAdapter(this), null);
			}
		}

		private void EnsurePortsSignalAdapterInitialized()
		{
			if (_PortsSignalAdapter == null)
			{
				// needs to be new'ed thread-safe (because of new'ing within a getter method)
				Interlocked.CompareExchange(ref _PortsSignalAdapter, new PortsSignalAdapter(this), null);
			}
		}

		private void EnsureDeviceCustomConfigurationSignalAdapterInitialized()
		{
			if (_DeviceCustomConfigurationSignalAdapter == null)
			{
				// needs to be new'ed thread-safe (because of new'ing within a getter method)
				Interlocked.CompareExchange(ref _DeviceCustomConfigurationSignalAdapter, new DeviceCustomConfigurationSignalAdapter(this), null);
			}
		}

		private void EnsureInstanceCustomConfigurationSignalAdapterInitialized()
		{
			if (_InstanceCustomConfigurationSignalAdapter == null)
			{
				// needs to be new'ed thread-safe (because of new'ing within a getter method)
				Interlocked.CompareExchange(ref _InstanceCustomConfigurationSignalAdapter, new InstanceCustomConfigurationSignalAdapter(this), null);
			}
		}


		// Support old but well known signal entry style which directs all signals through common handlers
		private IInteractionControllerSignalConnector IncomingSignalConnector
		{
			get
			{
				return _LifetimeManager.ExecutionEngine.IncomingSignalConnector;
			}
		}

		// Support old but well known signal entry style which directs all signals through common handlers
		private IInteractionControllerSignalConnector OutgoingSignalConnector
		{
			get
			{
				return _LifetimeManager.ExecutionEngine.IncomingSignalConnector;
			}
		}

		// Support old but well known signal entry style which directs all signals through common handlers
		private DtmLogger Logger
		{
			get
			{
				return _LifetimeManager.DtmLogger;
			}
		}

		private void RaiseActiveTypeChangedEvent(Guid dtmSystemTag, TypeInfo deviceTypeInfo)
		{
			ActiveTypeChangedEventHandler activeTypeChangedEventHandlers = ActiveTypeChanged;
			if (activeTypeChangedEventHandlers != null)
			{
				activeTypeChangedEventHandlers(dtmSystemTag, deviceTypeInfo);
			}
		}

		private void RaiseOnlineStateChangedEvent(Guid dtmSystemTag, Dtm.OnlineState onlineState, Fdt.Communication.CommunicationError error)
		{
			OnlineStateChangedEventHandler onlineStateChangedEventHandlers = OnlineStateChanged;
			if (onlineStateChangedEventHandlers != null)
			{
				onlineStateChangedEventHandlers(dtmSystemTag, onlineState, error);
			}
		}

		private void RaiseDeviceTypeCheckFinishedEvent(Guid dtmSystemTag, DeviceTypeCheckResult checkResult)
		{
			DeviceTypeCheckFinishedEventHandler deviceTypeCheckFinishedHandlers = DeviceTypeCheckFinished;
			if (deviceTypeCheckFinishedHandlers != null)
			{
				deviceTypeCheckFinishedHandlers(dtmSystemTag, checkResult);
			}
		}

		private void RaiseCommunicationInProgressChanged(Guid dtmSystemTag, bool isCommunicating)
		{
			CommunicationInProgressChangedEventHandler communicationInProgressChangedHandlers = CommunicationInProgressChanged;
			if (communicationInProgressChangedHandlers != null)
			{
				communicationInProgressChangedHandlers(dtmSystemTag, isCommunicating);
			}
		}


		#region Signal adapter container

		private readonly DtmInformationSignalAdapter _DtmInformationSignalAdapter;

		private readonly DtmRoleAccessSignalAdapter _DefaultRoleAccessSignalAdapter;

		private DtmUiMessagingSignalAdapter _DtmUiMessagingSignalAdapter;

		private DtmMessagingSignalAdapter _DtmMessagingSignalAdapter;

		private ChannelsSignalAdapter _ChannelsSignalAdapter;

		private ChildDtmEventsSignalAdapter _ChildDtmEventsSignalAdapter;

		private readonly HardwareInformationSignalAdapter _HardwareInformationSignalAdapter;

		private OnlineOperationSignalAdapter _OnlineOperationSignalAdapter;

		private ProcessImageSignalAdapter _ProcessImageSignalAdapter;

		private NetworkInfoValidationSignalAdapter _NetworkInfoValidationSignalAdapter;

		private PortsSignalAdapter _PortsSignalAdapter;

		private InstanceCustomConfigurationSignalAdapter _InstanceCustomConfigurationSignalAdapter;

		private DeviceCustomConfigurationSignalAdapter _DeviceCustomConfigurationSignalAdapter;

		#endregion

		private readonly LifetimeManager _LifetimeManager;
	}
}
