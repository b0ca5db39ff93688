/*
 * Serves a DTM's parameter, process data, process image, comparison, reporting and access-control
 * signals, and owns the proxy around the frame's dataset. Execute hands each signal to a
 * SignalProcessor whose handler table the constructor fills. Begin signals run asynchronously and
 * forward to custom code through StartNestedAsyncSignal, Cancel signals reach them through
 * CancelNestedOperation, and custom code events fan out to the role container's event invokers.
 * InitData or LoadData creates the DatasetProxy, whose transaction events are reposted as signals
 * and raised on the proxy; persistent data is saved on modified commits or retried on
 * TransactionClosed. ExecutionEngine must be set first.
 */
namespace Fdt.Dtm.CommonComponent.Core.Managers
{
    using System;
    using System.Globalization;
    using System.Linq;
    using Fdt;
    using Fdt.Dtm.AccessControl;
    using Fdt.Dtm.CommonComponent.Contract;
    using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
    using Fdt.Dtm.CommonComponent.Core.Managers.ParameterManagement;
    using Fdt.Dtm.CommonComponent.Core.SignalExecution;
    using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
    using Fdt.Dtm.CommonComponent.Core.Signals;
    using Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters;
    using Fdt.Dtm.CommonComponent.Infrastructure;
    using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
    using Fdt.Dtm.Comparison;
    using Fdt.Dtm.DataAccess;
    using Fdt.Dtm.Functions;
    using Fdt.Dtm.IO;
    using Fdt.Dtm.Network;
    using Fdt.Dtm.ProcessImage;
    using Fdt.Dtm.Reporting;
    using Fdt.Frame;
    using Fdt.Frame.Storage;

    /// <summary>
    /// The manager controls Parameter showing and editing.
    /// </summary>
    internal sealed class ParameterManager : ISignalConnector
    {
        /// <summary>
        /// Shared by every handler for verbose and warning output, and handed to ExceptionFactory
        /// so that each failure raised here is logged against this instance before it is thrown.
        /// </summary>
        private readonly DtmLogger _Logger;

        /// <summary>
        /// Created in the constructor and filled by ConfigureSignalProcessing. Execute routes every
        /// incoming signal into it, and the Begin and Cancel handlers use it to start nested
        /// asynchronous calls into custom code and to cancel them again by the cancelling signal.
        /// </summary>
        private readonly SignalProcessor _SignalProcessor;

        /// <summary>
        /// Its OutgoingSignalConnector carries the custom code signal wrappers around device model
        /// calls, and it is the controller passed to StartNestedAsyncSignal by every Begin handler
        /// except the frame process image validation, which uses the lifetime manager's execution
        /// engine instead. It is also handed to the DatasetProxy and the DatasetSignalAdapter.
        /// </summary>
        private readonly InteractionController<InteractionControllerState> _InteractionController;

        /// <summary>
        /// Supplies the DeviceModel used by the child DTM, network validation, custom configuration
        /// and process image handlers, and the ExecutionEngine whose outgoing connector carries the
        /// FDT events and the calls to the frame.
        /// </summary>
        private readonly LifetimeManager _LifetimeManager;

        /// <summary>
        /// Read for the active device type when saving or loading persistent data, for the bus
        /// categories that decide which protocol ids BeginGetProcessData accepts, and for the
        /// ProgIds of supported FDT 1.2.x DTMs during an upgrade load.
        /// </summary>
        private readonly ConfigurationManager _ConfigurationManager;

        /// <summary>
        /// Holds the channel topology that SavePrivateData persists and the LoadData path restores;
        /// the constructor gives it a callback into SavePrivateData.
        /// </summary>
        private readonly TopologyManager _TopologyManager;

        /// <summary>
        /// Null until InitData or LoadData parameters are processed, and null again after Release.
        /// The public DatasetProxy property throws FdtInvalidStateException while it is null,
        /// whereas the transaction handlers and StopEventProcessing read the field directly and so
        /// expect it to be set.
        /// </summary>
        private DatasetProxy _DatasetProxy;

        /// <summary>
        /// Created right after the proxy and wrapping that same proxy, and cleared together with
        /// it, so the two fields are either both set or both null.
        /// </summary>
        private DatasetSignalAdapter _DatasetSignalAdapter;

        /// <summary>
        /// Set once by SetFrameInterface and read only by the two frame process image validation
        /// handlers.
        /// </summary>
        private IFrame _FrameInterface;

        /// <summary>
        /// Becomes true when SavePrivateData could not lock the dataset and false after a
        /// successful save; ProcessTransactionClosedEvent retries the save while it is true. Any
        /// other save failure leaves the flag unchanged.
        /// </summary>
        private bool _HasNotSavedPersistentData
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the ParameterManager class.
        /// </summary>
        /// <param name="logger">The logger object.</param>
        /// <param name="interactionController">The Interaction Controller object.</param>
        /// <param name="lifetimeManager">The Lifetime Manager object.</param>
        /// <param name="configurationManager">The Configuration Manager object.</param>
        /// <param name="topologyManager">The Topology Manager object.</param>
        public ParameterManager(DtmLogger logger, InteractionController<InteractionControllerState> interactionController, LifetimeManager lifetimeManager, ConfigurationManager configurationManager, TopologyManager topologyManager)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (interactionController == null)
            {
                throw new ArgumentNullException("interactionController");
            }

            if (configurationManager == null)
            {
                throw new ArgumentNullException("configurationManager");
            }

            this._Logger = logger;
            this._LifetimeManager = lifetimeManager;
            // The processor receives the shared logger and a name string; its handler table is
            // still empty until ConfigureSignalProcessing runs below.
            this._SignalProcessor = new SignalProcessor(this._Logger, "ParemeterManager");
            this._InteractionController = interactionController;
            this._ConfigurationManager = configurationManager;
            this._TopologyManager = topologyManager;
            // Lets the topology manager trigger a save of the active device type and channel
            // topology at any time it chooses. The lambda reaches the dataset through the
            // DatasetProxy property inside SavePrivateData, so a save needs InitData or LoadData
            // to have created the proxy.
            this._TopologyManager.SavePersistentData = () => this.SavePrivateData();
            // Starts in the released state: no dataset proxy, no adapter, no frame interface and
            // nothing pending to save. The getters below treat this as the released state of the
            // DTM.
            this._DatasetProxy = null;
            this._DatasetSignalAdapter = null;
            this._FrameInterface = null;
            this._HasNotSavedPersistentData = false;

            // Registering in the constructor fills the handler table before any signal can reach
            // Execute, so no signal arrives while the table is only partly built.
            this.ConfigureSignalProcessing();

            this._Logger.LogVerbose(this, "ParameterManager created.");
        }

        /// <summary>
        /// Execute the incoming signal processing.
        /// </summary>
        /// <param name="signalExecutionContainer">The signal execution container containing a Signal with parameters and result.</param>
        public void Execute(SignalExecutionContainer signalExecutionContainer)
        {
            if (signalExecutionContainer == null)
            {
                throw new ArgumentNullException("signalExecutionContainer");
            }

            // Exactly these eighteen Begin signals take the asynchronous path, and each of their
            // handlers delegates the work through StartNestedAsyncSignal. Every other registered
            // signal, such as Cancel requests, property get and set, SetIOSignalInfo, transaction,
            // child DTM and custom code events, is processed synchronously. Adding a new Begin
            // handler that uses StartNestedAsyncSignal therefore also needs its signal added to
            // this condition. In both branches the signal's Identifier is passed together with the
            // container.
            if (signalExecutionContainer.Signal.Type == Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.IInstanceData.BeginGetDataInfo || signalExecutionContainer.Signal.Type == Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.IInstanceData.BeginRead || signalExecutionContainer.Signal.Type == Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.IInstanceData.BeginWrite || signalExecutionContainer.Signal.Type == Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.IDeviceData.BeginGetDataInfo || signalExecutionContainer.Signal.Type == Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.IDeviceData.BeginRead || signalExecutionContainer.Signal.Type == Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.IDeviceData.BeginWrite || signalExecutionContainer.Signal.Type == Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.IProcessData.BeginGetProcessData || signalExecutionContainer.Signal.Type == Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.IProcessImage.BeginGetProcessImageInfo || signalExecutionContainer.Signal.Type == Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.IProcessImage.BeginSetProcessImageInfo || signalExecutionContainer.Signal.Type == Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.INetworkInfoValidation.BeginValidateNetworkInfo || signalExecutionContainer.Signal.Type == Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.AccessControl.IDeviceCustomConfiguration.BeginGetAllDataInfo || signalExecutionContainer.Signal.Type == Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.AccessControl.IDeviceCustomConfiguration.BeginEnableParameters || signalExecutionContainer.Signal.Type == Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.AccessControl.IInstanceCustomConfiguration.BeginGetAllDataInfo || signalExecutionContainer.Signal.Type == Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.AccessControl.IInstanceCustomConfiguration.BeginEnableParameters || signalExecutionContainer.Signal.Type == Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.IComparison.BeginDeviceDataCompare || signalExecutionContainer.Signal.Type == Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.IComparison.BeginInstanceDataCompare || signalExecutionContainer.Signal.Type == Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.IReporting.BeginGenerateReport || signalExecutionContainer.Signal.Type == CustomCodeSignal.CommonComponent.Frame.IProcessImageValidation.BeginValidateProcessImage)
            {
                this._SignalProcessor.StartAsynchronousSignalProcessing(signalExecutionContainer.Signal.Identifier, signalExecutionContainer, false);
            }
            else
            {
                this._SignalProcessor.StartSynchronousSignalProcessing(signalExecutionContainer.Signal.Identifier, signalExecutionContainer);
            }
        }

        /// <summary>
        /// Gets or sets the execution engine.
        /// </summary>
        public IInteractionController ExecutionEngine
        {
            // Must be assigned before InitData or LoadData: InitializeDatasetProxy passes its
            // OutgoingSignalConnector to the proxy, and the three transaction event handlers post
            // through its IncomingSignalConnector.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the outgoing event invoker.
        /// </summary>
        public OutgoingEventInvoker OutgoingEventInvoker
        {
            // Assigned to the DatasetProxy when the proxy is created; assigning a different
            // invoker here afterwards does not change the value the existing proxy already holds.
            get;
            set;
        }

        /// <summary>
        /// Gets the dataset.
        /// </summary>
        public DatasetProxy DatasetProxy
        {
            get
            {
                // A null proxy means either that no dataset has been given yet or that Release has
                // run; both cases are reported with the same released-state message.
                if (this._DatasetProxy == null)
                {
                    throw ExceptionFactory.FdtInvalidStateException(this, this._Logger, "The Dataset cannot be accessed in Released state of the DTM.");
                }

                return this._DatasetProxy;
            }
        }

        /// <summary>
        /// Gets the dataset.
        /// </summary>
        public IDataset DatasetSignalAdapter
        {
            get
            {
                // Exposes the adapter as IDataset; the same null rule applies as for DatasetProxy
                // because the two fields are set and cleared together.
                if (this._DatasetSignalAdapter == null)
                {
                    throw ExceptionFactory.FdtInvalidStateException(this, this._Logger, "The Dataset cannot be accessed in Released state of the DTM.");
                }

                return this._DatasetSignalAdapter;
            }
        }

        /// <summary>
        /// Stops the processing of events coming from the dataset.
        /// </summary>
        public void StopEventProcessing()
        {
            // Detaches exactly the three handlers that InitializeDatasetProxy attached, so the
            // original dataset no longer calls back into this manager. It reads _DatasetProxy
            // without a null check and therefore expects a proxy to exist, as ReleaseDatasetProxy
            // ensures before calling it.
            this._DatasetProxy.OriginalDataset.TransactionStarted -= this.OnOriginalDatasetTransactionStarted;
            this._DatasetProxy.OriginalDataset.TransactionCommitted -= this.OnOriginalDatasetTransactionCommitted;
            this._DatasetProxy.OriginalDataset.TransactionClosed -= this.OnOriginalDatasetTransactionClosed;
        }

        /// <summary>
        /// Releases the resources.
        /// </summary>
        public void Release()
        {
            // When no dataset was ever given, ReleaseDatasetProxy finds no proxy and does nothing;
            // the frame interface and the other collaborators are left as they are.
            this.ReleaseDatasetProxy();

            this._Logger.LogVerbose(this, "ParameterManager released.");
        }

        /// <summary>
        /// Sets the FrameInterface instance.
        /// </summary>
        /// <param name="frameInterface">The Frame Interface object.</param>
        public void SetFrameInterface(IFrame frameInterface)
        {
            if (frameInterface == null)
            {
                throw ExceptionFactory.ArgumentNullException(this, this._Logger, "frameInterface");
            }

            // The frame interface can be set only once; a second call throws
            // InvalidOperationException even when it passes the same object again.
            if (this._FrameInterface != null)
            {
                throw ExceptionFactory.InvalidOperationException(this, this._Logger, "FrameInterface is already set.");
            }

            this._FrameInterface = frameInterface;
        }

        /// <summary>
        /// Builds the dispatch table: each RegisterProcessingAction pairs a signal with the handler
        /// of this class invoked for it. A signal registered here but absent from Execute's
        /// asynchronous list is processed synchronously.
        /// </summary>
        private void ConfigureSignalProcessing()
        {
            // Signal Processing of incoming signals:
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Frame.Storage.IDataset.TransactionClosed, this.ProcessTransactionClosedEvent);
            // The three dataset transaction signals are the ones posted by the
            // OnOriginalDatasetTransaction handlers; their Process*Event handlers raise the
            // matching events on the proxy.
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Frame.Storage.IDataset.TransactionCommitted, this.ProcessTransactionCommittedEvent);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Frame.Storage.IDataset.TransactionStarted, this.ProcessTransactionStartedEvent);
            // Data access is registered as Begin and Cancel pairs; a Cancel handler finds its
            // operation through the CancellingSignal in its parameters, not through any state
            // stored in this class.
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IInstanceData.BeginGetDataInfo, this.ProcessInstanceDataBeginGetDataInfo);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IInstanceData.CancelGetDataInfo, this.ProcessInstanceDataCancelGetDataInfo);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IInstanceData.BeginRead, this.ProcessInstanceDataBeginRead);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IInstanceData.CancelRead, this.ProcessInstanceDataCancelRead);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IInstanceData.BeginWrite, this.ProcessInstanceDataBeginWrite);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IInstanceData.CancelWrite, this.ProcessInstanceDataCancelWrite);
            // Property reads such as ModifiedInDtm and ModifiedInDevice are answered synchronously
            // from the device role container carried in the signal.
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IInstanceData.ModifiedInDtm.Get, this.ProcessInstanceDataGetModifiedInDtm);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDeviceData.BeginGetDataInfo, this.ProcessDeviceDataBeginGetDataInfo);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDeviceData.CancelGetDataInfo, this.ProcessDeviceDataCancelGetDataInfo);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDeviceData.BeginRead, this.ProcessDeviceDataBeginRead);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDeviceData.CancelRead, this.ProcessDeviceDataCancelRead);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDeviceData.BeginWrite, this.ProcessDeviceDataBeginWrite);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDeviceData.CancelWrite, this.ProcessDeviceDataCancelWrite);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDeviceData.ModifiedInDevice.Get, this.ProcessDeviceDataGetModifiedInDevice);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IProcessData.BeginGetProcessData, this.ProcessProcessDataBeginGetProcessData);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IProcessData.SetIOSignalInfo, this.ProcessProcessDataSetIoSignalInfo);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IProcessImage.BeginGetProcessImageInfo, this.ProcessProcessImageBeginGetProcessImageInfo);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IProcessImage.CancelGetProcessImageInfo, this.ProcessProcessImageCancelGetProcessImageInfo);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IProcessImage.BeginSetProcessImageInfo, this.ProcessProcessImageBeginSetProcessImageInfo);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IProcessImage.SetIOSignalInfo, this.ProcessProcessImageSetIOSignalInfo);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IProcessImage.BusMasterInfo.Get, this.ProcessProcessImageGetBusMasterInfo);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IProcessImage.BusMasterInfo.Set, this.ProcessProcessImageSetBusMasterInfo);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.INetworkInfoValidation.BeginValidateNetworkInfo, this.ProcessBeginValidateNetworkInfo);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.INetworkInfoValidation.CancelValidateNetworkInfo, this.ProcessCancelValidateNetworkInfo);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.AccessControl.IDeviceCustomConfiguration.BeginGetAllDataInfo, this.ProcessBeginGetAllDataInfoOfDevice);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.AccessControl.IDeviceCustomConfiguration.BeginEnableParameters, this.ProcessBeginEnableParametersOfDevice);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.AccessControl.IInstanceCustomConfiguration.BeginGetAllDataInfo, this.ProcessBeginGetAllDataInfoOfInstance);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.AccessControl.IInstanceCustomConfiguration.BeginEnableParameters, this.ProcessBeginEnableParametersOfInstance);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IComparison.BeginDeviceDataCompare, this.ProcessBeginDeviceDataCompare);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IComparison.CancelDeviceDataCompare, this.ProcessCancelDeviceDataCompare);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IComparison.BeginInstanceDataCompare, this.ProcessBeginInstanceDataCompare);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IComparison.CancelInstanceDataCompare, this.ProcessCancelInstanceDataCompare);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IReporting.Reports.Get, this.ProcessReportingGetReports);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IReporting.BeginGenerateReport, this.ProcessReportingBeginGenerateReport);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IReporting.CancelGenerateReport, this.ProcessReportingCancelGenerateReport);
            // Child DTM notifications are validated here and then forwarded to the device model's
            // ChildDtmEvents.
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IChildDtmEvents.AddressInfoChanged, this.ProcessChildDtmAddressInfoChanged);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IChildDtmEvents.DeviceDataInfoChanged, this.ProcessChildDtmDeviceDataInfoChanged);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IChildDtmEvents.GeneralChildDataChanged, this.ProcessChildDtmGeneralChildDataChanged);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IChildDtmEvents.InstanceDataInfoChanged, this.ProcessChildDtmInstanceDataInfoChanged);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IChildDtmEvents.InstanceDataValueChanged, this.ProcessChildDtmInstanceDataValueChanged);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IChildDtmEvents.NetworkDataInfoChanged, this.ProcessChildDtmNetworkDataInfoChanged);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IChildDtmEvents.ProcessDataInfoChanged, this.ProcessChildDtmProcessDataInfoChanged);
            // This pair runs in the other direction: custom code asks the frame to validate a
            // process image through the frame interface set by SetFrameInterface.
            this._SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.Frame.IProcessImageValidation.BeginValidateProcessImage, this.ProcessBeginValidateProcessImageCall);
            this._SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.Frame.IProcessImageValidation.CancelValidateProcessImage, this.ProcessCancelValidateProcessImageCall);

            // Signal Processing of CustomCode events:
            this._SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.IInstanceData.DataInfoChanged, this.ProcessInstanceDataInfoChangedEvent);
            // Each custom code event below is turned into an FDT event sent to every outgoing
            // event invoker of the role container carried in the signal.
            this._SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.IInstanceData.DataValueChanged, this.ProcessInstanceDataValueChangedEvent);
            this._SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.IInstanceData.ModifiedInDtmChanged, this.ProcessInstanceDataModifiedInDtmChangedEvent);
            this._SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.IDeviceData.DataInfoChanged, this.ProcessDeviceDataInfoChangedEvent);
            this._SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.IDeviceData.ModifiedInDeviceChanged, this.ProcessDeviceDataModifiedInDeviceChangedEvent);
            this._SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.IProcessData.ProcessDataChanged, this.ProcessProcessDataChangedEvent);
            this._SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.IProcessImage.ProcessImageChanged, this.ProcessProcessImageChangedEvent);
        }

        /// <summary>
        /// Used only by the process image validation completion, before EndValidateProcessImage, to
        /// turn a null IAsyncResult into FdtInvalidReferenceException instead of passing it to the
        /// frame.
        /// </summary>
        private void CheckParameters(IAsyncResult checkingAsyncResult)
        {
            if (checkingAsyncResult == null)
            {
                throw ExceptionFactory.FdtInvalidReferenceException(this, this._Logger, "Invalid IAsyncResult object was found.");
            }
        }

        /// <summary>
        /// Reached from three places: the topology manager callback set in the constructor,
        /// OnDatasetCommittingTransation when the proxy is in the Modified state, and
        /// ProcessTransactionClosedEvent while an earlier save is still pending.
        /// </summary>
        private void SavePrivateData()
        {
            // Snapshots the active device type and the topology manager's persistent data at the
            // moment of the call. A deferred save does not reuse this object: the retry builds a
            // fresh snapshot, so changes made in between are included.
            PersistentData data = new PersistentData
            {
                ActiveDeviceType = this._ConfigurationManager.ActiveDeviceType,
                ChannelTopology = this._TopologyManager.GetPersistentData()
            };
            // Three outcomes: success clears the pending flag; FdtLockDatasetException, raised
            // while another transaction holds the dataset, sets the flag so the save is retried on
            // TransactionClosed; any other exception is wrapped in FdtOperationFailedException and
            // the flag keeps its previous value.
            try
            {
                PersistentData.Save(data, this.DatasetProxy);
                this._HasNotSavedPersistentData = false;
            }
            catch (FdtLockDatasetException)
            {
                // Another transaction is currently opened, cannot write private data
                this._Logger.LogWarning(this, "Cannot lock dataset to write internal persistent data (channels, active device type etc). The save will be tried later after TransactionClosed event is received.");
                this._HasNotSavedPersistentData = true;
                // Later private data will be saved when transaction is closed
            }
            catch (Exception ex)
            {
                // The wrapping keeps the original exception as inner exception while giving the
                // caller a single FDT exception type for every non-lock failure.
                throw ExceptionFactory.FdtOperationFailedException(ex, "Cannot write internal persistent data (channels, known child DTMs, active device type etc).");
            }
        }

        /// <summary>
        /// Validates the frame's dataset, wraps it in a DatasetProxy, subscribes to the original
        /// dataset's transaction events and builds the signal adapter over the proxy. The dataset,
        /// its InstanceData and its BulkData must all be non-null; each missing part throws
        /// FdtInvalidValueException before anything is created or subscribed.
        /// </summary>
        private void InitializeDatasetProxy(IDataset originalDataset)
        {
            if (originalDataset == null)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, this._Logger, "The DTM Dataset cannot be null.");
            }

            if (originalDataset.InstanceData == null)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, this._Logger, "The InstanceData of the DTM Dataset cannot be null.");
            }

            if (originalDataset.BulkData == null)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, this._Logger, "The BulkData of the DTM Dataset cannot be null.");
            }

            // The proxy gets the execution engine's outgoing connector, the interaction
            // controller's outgoing connector and OnDatasetCommittingTransation as its commit
            // callback, so ExecutionEngine must already be set. OutgoingEventInvoker takes the
            // value this manager holds right now.
            this._DatasetProxy = new DatasetProxy(this._Logger, this.ExecutionEngine.OutgoingSignalConnector, this._InteractionController.OutgoingSignalConnector, originalDataset, this.OnDatasetCommittingTransation)
                                {
                                    OutgoingEventInvoker = this.OutgoingEventInvoker
                                };
            // The handlers are attached to OriginalDataset, the object the proxy wraps, and
            // StopEventProcessing removes the same three handlers from it.
            this._DatasetProxy.OriginalDataset.TransactionStarted += this.OnOriginalDatasetTransactionStarted;
            this._DatasetProxy.OriginalDataset.TransactionCommitted += this.OnOriginalDatasetTransactionCommitted;
            this._DatasetProxy.OriginalDataset.TransactionClosed += this.OnOriginalDatasetTransactionClosed;
            // Built last because it wraps the finished proxy together with the interaction
            // controller.
            this._DatasetSignalAdapter = new DatasetSignalAdapter(this._Logger, this._InteractionController, this._DatasetProxy);
        }

        /// <summary>
        /// The null check makes a repeated Release harmless: the second call finds no proxy and
        /// does nothing.
        /// </summary>
        private void ReleaseDatasetProxy()
        {
            if (this._DatasetProxy != null)
            {
                // Unsubscribing before the proxy is released keeps transaction events from being
                // posted for a proxy that is being torn down; clearing both fields afterwards
                // makes the public getters report the released state.
                this.StopEventProcessing();
                this._DatasetProxy.Release();
                this._DatasetProxy = null;
                this._DatasetSignalAdapter = null;
            }
        }

        /// <summary>
        /// Transaction events of the original dataset are not handled where they are raised. Each
        /// one is posted with AsyncExecute as a signal to the execution engine's
        /// IncomingSignalConnector, and the handler registered for that signal in
        /// ConfigureSignalProcessing then raises the proxy event.
        /// </summary>
        private void OnOriginalDatasetTransactionClosed()
        {
            FdtSignal.Frame.Storage.IDataset.TransactionClosed.AsyncExecute(VoidSignalParameters.Value, this._Logger, this.ExecutionEngine.IncomingSignalConnector);
        }

        /// <summary>
        /// The list of changed subsets is carried in the signal parameters so that
        /// ProcessTransactionCommittedEvent can hand it to the proxy unchanged.
        /// </summary>
        private void OnOriginalDatasetTransactionCommitted(FdtList<DataSubsetInfo> subsetsChanged)
        {
            FdtSignal.Frame.Storage.IDataset.TransactionCommittedParameters subsetsChangedParameters = new FdtSignal.Frame.Storage.IDataset.TransactionCommittedParameters(subsetsChanged);
            FdtSignal.Frame.Storage.IDataset.TransactionCommitted.AsyncExecute(subsetsChangedParameters, this._Logger, this.ExecutionEngine.IncomingSignalConnector);
        }

        private void OnOriginalDatasetTransactionStarted()
        {
            FdtSignal.Frame.Storage.IDataset.TransactionStarted.AsyncExecute(VoidSignalParameters.Value, this._Logger, this.ExecutionEngine.IncomingSignalConnector);
        }

        /// <summary>
        /// Commit callback given to the proxy. Private data is written only when the proxy's state
        /// machine is Modified; a commit in any other state writes nothing, so committing an
        /// untouched dataset leaves the stored private data as it is.
        /// </summary>
        private void OnDatasetCommittingTransation()
        {
            if (this._DatasetProxy.DatasetStateMachine.CurrentState == DatasetProxyState.Modified)
            {
                this.SavePrivateData();
            }
        }

        /// <summary>
        /// InitData path for a new instance: the dataset proxy is created from the supplied dataset
        /// first, then a non-empty TypeId is required and made the active device type. No
        /// persistent data is read or written here.
        /// </summary>
        internal void ProcessSignalParameters(FdtSignal.Dtm.IDtm.InitDataParameters parameters)
        {
            this.InitializeDatasetProxy(parameters.Dataset);

            if (parameters.TypeId == Guid.Empty)
            {
                throw ExceptionFactory.FdtInvalidTypeIdException(this, this._Logger, "The DTM TypeId cannot be empty Guid.");
            }

            this._ConfigurationManager.SetActiveDeviceTypeInternal(parameters.TypeId);
        }

        /// <summary>
        /// LoadData path for an existing dataset. It creates the proxy, loads persistent data,
        /// which may be null, and branches on the concrete parameters type: an upgrade to a new
        /// type id yields Upgraded, a load with child topology yields Loaded or Cloned. The out
        /// values tell the caller the resulting dataset state and the new child topology, if any.
        /// </summary>
        internal void ProcessSignalParameters(FdtSignal.Dtm.IDtm.LoadDataParameters parameters, out DatasetState datasetState, out FdtList<ChangedTopologyNodes> newChildTopology)
        {
            this.InitializeDatasetProxy(parameters.Dataset);
            // A null result means the dataset holds no private data of this DTM; the upgrade
            // branch then looks for FDT 1.2.x data, while the child topology branch rejects the
            // dataset.
            PersistentData persistentData = PersistentData.Load(this.DatasetProxy);

            // Upgrade to another type id: the active device type becomes NewTypeId rather than the
            // persisted one, and there is never a new child topology in this branch.
            if (parameters is FdtSignal.Dtm.IDtm.LoadDataWithNewTypeIdParameters)
            {
                FdtSignal.Dtm.IDtm.LoadDataWithNewTypeIdParameters newTypeIdParameters = (FdtSignal.Dtm.IDtm.LoadDataWithNewTypeIdParameters)parameters;

                // An empty NewTypeId is rejected before the dataset contents are examined.
                if (newTypeIdParameters.NewTypeId == Guid.Empty)
                {
                    throw ExceptionFactory.FdtInvalidTypeIdException(this, this._Logger, "The DTM NewTypeId cannot be empty Guid.");
                }

                // When private data is present, the dataset must also carry a non-empty FormatId.
                if (persistentData != null)
                {
                    if (newTypeIdParameters.Dataset.FormatId == Guid.Empty)
                    {
                        throw new FdtInvalidValueException("The FormatId of the DTM Dataset cannot be empty Guid.");
                    }
                }
                else
                {
                    // Missing PersistencyInternalData; verify if it is FDT 1.2.x DTM's data
                    IDataSubset fdtVersionDataSubset;
                    // Without private data, the dataset is accepted only if InstanceData holds the
                    // FDT 1.2 compatibility entry and that entry's Descriptor, used as ProgId, is
                    // among the configuration manager's supported FDT 1.2.x ProgIds. For example,
                    // a Descriptor that matches no listed ProgId throws
                    // FdtOperationFailedException naming that ProgId.
                    if (this.DatasetProxy.InstanceData.TryGetValue(DatasetProxy.Fdt12DataKey, out fdtVersionDataSubset))
                    {
                        // The new data contains compatibility data
                        string fdt12ProgId = fdtVersionDataSubset.Descriptor;
                        if (!this._ConfigurationManager.GetProgIdsOfSupportedFdt12Dtms().Any(progId => progId == fdt12ProgId))
                        {
                            throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The Dataset provided by frame application contains FDT 1.2.x DTM persistence data that cannot be loaded. The DTM ProgId='{0}' is not supported.", fdt12ProgId);
                        }
                    }
                    else
                    {
                        // Neither private data nor the compatibility entry: the dataset is in no
                        // format this code can load.
                        throw ExceptionFactory.FdtInvalidValueException(this, this._Logger, "The Dataset provided by frame application has invalid format and cannot be loaded.");
                    }
                }

                // Set only after all checks passed, so a rejected upgrade leaves the active device
                // type untouched.
                this._ConfigurationManager.SetActiveDeviceTypeInternal(newTypeIdParameters.NewTypeId);
                datasetState = DatasetState.Upgraded;
                newChildTopology = null;
            }
            else if (parameters is FdtSignal.Dtm.IDtm.LoadDataWithNewChildTopologyParameters)
            {
                FdtSignal.Dtm.IDtm.LoadDataWithNewChildTopologyParameters newChildTopologyParameters = (FdtSignal.Dtm.IDtm.LoadDataWithNewChildTopologyParameters)parameters;
                if (persistentData == null)
                {
                    throw ExceptionFactory.FdtInvalidValueException(this, this._Logger, "The Dataset provided by frame application has invalid format and cannot be loaded.");
                }

                if (newChildTopologyParameters.Dataset.FormatId == Guid.Empty)
                {
                    throw new FdtInvalidValueException("The FormatId of the DTM Dataset cannot be empty Guid.");
                }

                // A null NewChildTopology is accepted and passed on as null; only a non-null empty
                // list is rejected. For example, null gives newChildTopology = null, an empty list
                // throws FdtOperationFailedException, and a list with one entry reaches the
                // topology manager.
                if (newChildTopologyParameters.NewChildTopology != null && newChildTopologyParameters.NewChildTopology.Count == 0)
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The newChildTopology is an empty list.");
                }

                this._ConfigurationManager.SetActiveDeviceTypeInternal(persistentData.ActiveDeviceType);
                // IsCloned selects Cloned over Loaded; the Cloned state is also what makes
                // SetPersistentData below treat the stored topology as a clone.
                datasetState = newChildTopologyParameters.IsCloned ? DatasetState.Cloned : DatasetState.Loaded;
                newChildTopology = newChildTopologyParameters.NewChildTopology;
            }
            else
            {
                // Any parameters object that is neither of the two checked types ends here with
                // ArgumentException naming its type; the proxy has already been created at this
                // point.
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The FdtSignal.Dtm.IDtm.LoadData signal parameters class is unknown: {0}.", parameters.GetType()));
            }

            // Topology is restored only when private data exists, so an upgrade from FDT 1.2.x
            // data leaves the topology manager untouched. The clone flag and the new child
            // topology go along with the stored channel topology.
            if (persistentData != null)
            {
                this._TopologyManager.SetPersistentData(persistentData.ChannelTopology, datasetState == DatasetState.Cloned, newChildTopology);
            }
        }

        /// <summary>
        /// Handler for the posted TransactionCommitted signal: hands the changed subset list to the
        /// proxy's committed event and completes with a void result. Persistent data is not saved
        /// here; that happens through the commit callback.
        /// </summary>
        private void ProcessTransactionCommittedEvent(ISignal processingSignal)
        {
            Signal<FdtSignal.Frame.Storage.IDataset.TransactionCommittedParameters, VoidSignalResult> signal = FdtSignal.Frame.Storage.IDataset.TransactionCommitted.Cast(processingSignal);

            this._DatasetProxy.RaiseTransactionCommittedProxyEvent(signal.Parameters);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        private void ProcessTransactionClosedEvent(ISignal processingSignal)
        {
            Signal<VoidSignalParameters, VoidSignalResult> signal = FdtSignal.Frame.Storage.IDataset.TransactionClosed.Cast(processingSignal);

            // The pending save is retried before the proxy raises its closed event. Example: a
            // topology change during an open transaction makes SavePrivateData hit
            // FdtLockDatasetException and set the flag; when that transaction closes, this handler
            // saves again and clears the flag, or leaves it set if the dataset is locked again.
            if (this._HasNotSavedPersistentData)
            {
                this.SavePrivateData();
            }

            this._DatasetProxy.RaiseTransactionClosedProxyEvent();

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Only forwards the start of a transaction to the proxy; persistent data is not touched.
        /// </summary>
        private void ProcessTransactionStartedEvent(ISignal processingSignal)
        {
            Signal<VoidSignalParameters, VoidSignalResult> signal = FdtSignal.Frame.Storage.IDataset.TransactionStarted.Cast(processingSignal);
            this._DatasetProxy.RaiseTransactionStartedProxyEvent();
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Child DTM address change: both the child's system tag and the protocol id must be
        /// non-empty Guids, then the device model's ChildDtmEvents is told synchronously through
        /// the custom code wrapper on the interaction controller's outgoing connector.
        /// </summary>
        private void ProcessChildDtmAddressInfoChanged(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.IChildDtmEvents.AddressInfoChangedParameters, VoidSignalResult> signal =
                FdtSignal.Dtm.IChildDtmEvents.AddressInfoChanged.Cast(processingSignal);

            Guid childDtmSystemTag = signal.Parameters.ChildDtmSystemTag;
            Guid protocolId = signal.Parameters.ProtocolId;

            if (childDtmSystemTag == Guid.Empty)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The childDtmSystemTag parameter is empty.");
            }

            if (protocolId == Guid.Empty)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The protocolId parameter is empty.");
            }

            Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IChildDtmEvents.AddressInfoChanged.Execute(() =>
            {
                this._LifetimeManager.DeviceModel.ChildDtmEvents.AddressInfoChanged(childDtmSystemTag, protocolId);
            }, this._Logger, this._InteractionController.OutgoingSignalConnector);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Device data info change of a child: the changed item list may be empty but not null. An
        /// empty system tag or a null list throws FdtOperationFailedException before any custom
        /// code runs.
        /// </summary>
        private void ProcessChildDtmDeviceDataInfoChanged(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.IChildDtmEvents.DeviceDataInfoChangedParameters, VoidSignalResult> signal =
                FdtSignal.Dtm.IChildDtmEvents.DeviceDataInfoChanged.Cast(processingSignal);

            Guid childDtmSystemTag = signal.Parameters.ChildDtmSystemTag;
            FdtList<IdReference> changedAccessbileData = signal.Parameters.ChangedAccessbileData;

            if (childDtmSystemTag == Guid.Empty)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The childDtmSystemTag parameter is empty.");
            }

            if (changedAccessbileData == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The changedAccessbileData parameter is null.");
            }

            Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IChildDtmEvents.DeviceDataInfoChanged.Execute(() =>
            {
                this._LifetimeManager.DeviceModel.ChildDtmEvents.DeviceDataInfoChanged(childDtmSystemTag, changedAccessbileData);
            }, this._Logger, this._InteractionController.OutgoingSignalConnector);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Needs only a non-empty child system tag; this event carries no item list.
        /// </summary>
        private void ProcessChildDtmGeneralChildDataChanged(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.IChildDtmEvents.GeneralChildDataChangedParameters, VoidSignalResult> signal =
                FdtSignal.Dtm.IChildDtmEvents.GeneralChildDataChanged.Cast(processingSignal);

            Guid childDtmSystemTag = signal.Parameters.ChildDtmSystemTag;

            if (childDtmSystemTag == Guid.Empty)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The childDtmSystemTag parameter is empty.");
            }

            Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IChildDtmEvents.GeneralChildDataChanged.Execute(() =>
            {
                this._LifetimeManager.DeviceModel.ChildDtmEvents.GeneralChildDataChanged(childDtmSystemTag);
            }, this._Logger, this._InteractionController.OutgoingSignalConnector);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Same checks as the device data variant: a non-empty tag and a non-null, possibly empty,
        /// list.
        /// </summary>
        private void ProcessChildDtmInstanceDataInfoChanged(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.IChildDtmEvents.InstanceDataInfoChangedParameters, VoidSignalResult> signal =
                FdtSignal.Dtm.IChildDtmEvents.InstanceDataInfoChanged.Cast(processingSignal);

            Guid childDtmSystemTag = signal.Parameters.ChildDtmSystemTag;
            FdtList<IdReference> changedAccessbileData = signal.Parameters.ChangedAccessbileData;

            if (childDtmSystemTag == Guid.Empty)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The childDtmSystemTag parameter is empty.");
            }

            if (changedAccessbileData == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The changedAccessbileData parameter is null.");
            }

            Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IChildDtmEvents.InstanceDataInfoChanged.Execute(() =>
            {
                this._LifetimeManager.DeviceModel.ChildDtmEvents.InstanceDataInfoChanged(childDtmSystemTag, changedAccessbileData);
            }, this._Logger, this._InteractionController.OutgoingSignalConnector);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Value changes of a child's instance data use the same tag and list checks as the info
        /// change.
        /// </summary>
        private void ProcessChildDtmInstanceDataValueChanged(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.IChildDtmEvents.InstanceDataValueChangedParameters, VoidSignalResult> signal =
                FdtSignal.Dtm.IChildDtmEvents.InstanceDataValueChanged.Cast(processingSignal);

            Guid childDtmSystemTag = signal.Parameters.ChildDtmSystemTag;
            FdtList<IdReference> changedAccessbileData = signal.Parameters.ChangedAccessbileData;

            if (childDtmSystemTag == Guid.Empty)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The childDtmSystemTag parameter is empty.");
            }

            if (changedAccessbileData == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The changedAccessbileData parameter is null.");
            }

            Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IChildDtmEvents.InstanceDataValueChanged.Execute(() =>
            {
                this._LifetimeManager.DeviceModel.ChildDtmEvents.InstanceDataValueChanged(childDtmSystemTag, changedAccessbileData);
            }, this._Logger, this._InteractionController.OutgoingSignalConnector);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Strictest of the child events: tag and protocol errors throw FdtInvalidValueException, a
        /// null list FdtInvalidReferenceException, and an empty list FdtOperationFailedException,
        /// so at least one changed network item must be sent.
        /// </summary>
        private void ProcessChildDtmNetworkDataInfoChanged(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.IChildDtmEvents.NetworkDataInfoChangedParameters, VoidSignalResult> signal =
                FdtSignal.Dtm.IChildDtmEvents.NetworkDataInfoChanged.Cast(processingSignal);

            Guid childDtmSystemTag = signal.Parameters.ChildDtmSystemTag;
            Guid protocolId = signal.Parameters.ProtocolId;
            FdtList<IdReference> changedNetworkDataItems = signal.Parameters.ChangedNetworkDataItems;

            if (childDtmSystemTag == Guid.Empty)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, this._Logger, "The childDtmSystemTag parameter is empty.");
            }

            if (protocolId == Guid.Empty)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, this._Logger, "The protocolId parameter is empty.");
            }

            if (changedNetworkDataItems == null)
            {
                throw ExceptionFactory.FdtInvalidReferenceException(this, this._Logger, "The changedNetworkDataItems parameter is null.");
            }

            if (!changedNetworkDataItems.Any())
            {
                throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The changedNetworkDataItems parameter is an empty list.");
            }

            Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IChildDtmEvents.NetworkDataInfoChanged.Execute(() =>
            {
                this._LifetimeManager.DeviceModel.ChildDtmEvents.NetworkDataInfoChanged(childDtmSystemTag, protocolId, changedNetworkDataItems);
            }, this._Logger, this._InteractionController.OutgoingSignalConnector);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Requires a tag, a protocol id and a non-null list; unlike NetworkDataInfoChanged, an
        /// empty list of changed IO signal infos is passed on to custom code.
        /// </summary>
        private void ProcessChildDtmProcessDataInfoChanged(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.IChildDtmEvents.ProcessDataInfoChangedParameters, VoidSignalResult> signal =
                FdtSignal.Dtm.IChildDtmEvents.ProcessDataInfoChanged.Cast(processingSignal);

            Guid childDtmSystemTag = signal.Parameters.ChildDtmSystemTag;
            Guid protocolId = signal.Parameters.ProtocolId;
            FdtList<IdReference> changedIoSignalInfos = signal.Parameters.ChangedIOSignalInfos;

            if (childDtmSystemTag == Guid.Empty)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The childDtmSystemTag parameter is empty.");
            }

            if (protocolId == Guid.Empty)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The protocolId parameter is empty.");
            }

            if (changedIoSignalInfos == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The changedIOSignalInfos parameter is null.");
            }

            Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IChildDtmEvents.ProcessDataInfoChanged.Execute(() =>
            {
                this._LifetimeManager.DeviceModel.ChildDtmEvents.ProcessDataInfoChanged(childDtmSystemTag, protocolId, changedIoSignalInfos);
            }, this._Logger, this._InteractionController.OutgoingSignalConnector);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        #region Comparison
        /// <summary>
        /// Pattern shared by the Begin handlers: the target interface is taken from the role
        /// container in the signal now, then StartNestedAsyncSignal gets the custom code signal,
        /// the outer signal, logger, controller, an optional check lambda (null when there is
        /// none), a begin lambda passing the progress and completion callbacks with a null state,
        /// and a completion lambda. The completion calls the matching End method with the nested
        /// IAsyncResult and sets the returned value as the outer signal's result.
        /// </summary>
        private void ProcessBeginDeviceDataCompare(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.IDtm.DeviceRoleAccessParameters, ComparisonResult> signal =
                FdtSignal.Dtm.IComparison.BeginDeviceDataCompare.Cast(processingSignal);

            IDeviceRoleContainer deviceRoleContainer = signal.Parameters.RoleContainer;
            IComparison deviceComparison = deviceRoleContainer.DeviceModelRoleAccess.Comparison;

            this._SignalProcessor.StartNestedAsyncSignal<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IComparison>(
                Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IComparison.BeginDeviceDataCompare,
                signal,
                this._Logger,
                this._InteractionController,
                null,
                (progressCallback, asyncCallback) => deviceComparison.BeginDeviceDataCompare(progressCallback, asyncCallback, null),
                asyncResult =>
                {
                    ComparisonResult comparisonResult = deviceComparison.EndDeviceDataCompare(asyncResult);
                    signal.SetExecutionResult(comparisonResult);
                });
        }

        /// <summary>
        /// Pattern shared by the Cancel handlers: CancelNestedOperation gets the CancellingSignal
        /// from the parameters and a lambda that passes the async result it receives to the custom
        /// code's Cancel method through the custom code signal wrapper. The cancel signal itself
        /// completes with a void result right after the request is made.
        /// </summary>
        private void ProcessCancelDeviceDataCompare(ISignal processingSignal)
        {
            var signal = FdtSignal.Dtm.IComparison.CancelDeviceDataCompare.Cast(processingSignal);

            IDeviceRoleContainer deviceRoleContainer = signal.Parameters.RoleContainer;
            IComparison deviceComparison = deviceRoleContainer.DeviceModelRoleAccess.Comparison;

            this._SignalProcessor.CancelNestedOperation(
                signal.Parameters.CancellingSignal,
                asyncResult => Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IComparison.CancelDeviceDataCompare.Execute(() => deviceComparison.CancelDeviceDataCompare(asyncResult), this._Logger, this._InteractionController.OutgoingSignalConnector));

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        private void ProcessBeginInstanceDataCompare(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.IComparison.BeginInstanceDataCompareParameters, ComparisonResult> signal =
                FdtSignal.Dtm.IComparison.BeginInstanceDataCompare.Cast(processingSignal);

            IDataset datasetToCompare = signal.Parameters.DatasetToCompare;
            IDeviceRoleContainer deviceRoleContainer = signal.Parameters.RoleContainer;
            IComparison deviceComparison = deviceRoleContainer.DeviceModelRoleAccess.Comparison;

            // The null check on datasetToCompare runs as the nested signal's check lambda, not
            // before StartNestedAsyncSignal is called.
            this._SignalProcessor.StartNestedAsyncSignal<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IComparison>(
                Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IComparison.BeginInstanceDataCompare,
                signal,
                this._Logger,
                this._InteractionController,
                () =>
                {
                    if (datasetToCompare == null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The datasetToCompare parameter is null.");
                    }
                },
                (progressCallback, asyncCallback) => deviceComparison.BeginInstanceDataCompare(datasetToCompare, progressCallback, asyncCallback, null),
                asyncResult =>
                {
                    ComparisonResult comparisonResult = deviceComparison.EndInstanceDataCompare(asyncResult);
                    signal.SetExecutionResult(comparisonResult);
                });
        }

        private void ProcessCancelInstanceDataCompare(ISignal processingSignal)
        {
            var signal = FdtSignal.Dtm.IComparison.CancelInstanceDataCompare.Cast(processingSignal);
            IDeviceRoleContainer deviceRoleContainer = signal.Parameters.RoleContainer;
            IComparison deviceComparison = deviceRoleContainer.DeviceModelRoleAccess.Comparison;

            this._SignalProcessor.CancelNestedOperation(
                signal.Parameters.CancellingSignal,
                asyncResult => Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IComparison.CancelInstanceDataCompare.Execute(() => deviceComparison.CancelInstanceDataCompare(asyncResult), this._Logger, this._InteractionController.OutgoingSignalConnector));

            signal.SetExecutionResult(VoidSignalResult.Value);
        }
        #endregion

        #region IDeviceData
        /// <summary>
        /// Device data info is requested from the role container's DeviceData with no input to
        /// check; the DataInfo from EndGetDataInfo is returned as it is.
        /// </summary>
        private void ProcessDeviceDataBeginGetDataInfo(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.IDtm.DeviceRoleAccessParameters, DataInfo> signal =
                FdtSignal.Dtm.IDeviceData.BeginGetDataInfo.Cast(processingSignal);

            IDeviceRoleContainer deviceRoleContainer = signal.Parameters.RoleContainer;
            IDeviceData deviceData = deviceRoleContainer.DeviceModelRoleAccess.DeviceData;

            this._SignalProcessor.StartNestedAsyncSignal<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IDeviceData>(
                Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IDeviceData.BeginGetDataInfo,
                signal,
                this._Logger,
                this._InteractionController,
                null,
                (progressCallback, asyncCallback) => deviceData.BeginGetDataInfo(progressCallback, asyncCallback, null),
                asyncResult =>
                {
                    DataInfo dataInfo = deviceData.EndGetDataInfo(asyncResult);
                    signal.SetExecutionResult(dataInfo);
                });
        }

        private void ProcessDeviceDataCancelGetDataInfo(ISignal processingSignal)
        {
            var signal = FdtSignal.Dtm.IDeviceData.CancelGetDataInfo.Cast(processingSignal);

            IDeviceRoleContainer deviceRoleContainer = signal.Parameters.RoleContainer;
            IDeviceData deviceData = deviceRoleContainer.DeviceModelRoleAccess.DeviceData;

            this._SignalProcessor.CancelNestedOperation(
                signal.Parameters.CancellingSignal,
                asyncResult => Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IDeviceData.CancelGetDataInfo.Execute(() => deviceData.CancelGetDataInfo(asyncResult), this._Logger, this._InteractionController.OutgoingSignalConnector));

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// ReadRequests must be non-null, which the check lambda enforces; the ResponseInfo list
        /// from EndRead becomes the result without any check of its contents.
        /// </summary>
        private void ProcessDeviceDataBeginRead(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.IDeviceData.BeginReadParameters, FdtList<ResponseInfo>> signal =
                FdtSignal.Dtm.IDeviceData.BeginRead.Cast(processingSignal);

            FdtList<ReadRequest> readRequests = signal.Parameters.ReadRequests;
            IDeviceRoleContainer deviceRoleContainer = signal.Parameters.RoleContainer;
            IDeviceData deviceData = deviceRoleContainer.DeviceModelRoleAccess.DeviceData;

            this._SignalProcessor.StartNestedAsyncSignal<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IDeviceData, FdtList<ResponseInfo>>(
                Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IDeviceData.BeginRead,
                signal,
                this._Logger,
                this._InteractionController,
                () =>
                {
                    if (readRequests == null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The readRequests parameter is null.");
                    }
                },
                (progressCallback, asyncCallback) => deviceData.BeginRead(readRequests, progressCallback, asyncCallback, null),
                asyncResult =>
                {
                    FdtList<ResponseInfo> responseInfo = deviceData.EndRead(asyncResult);
                    signal.SetExecutionResult(responseInfo);
                });
        }

        private void ProcessDeviceDataCancelRead(ISignal processingSignal)
        {
            var signal = FdtSignal.Dtm.IDeviceData.CancelRead.Cast(processingSignal);

            IDeviceRoleContainer deviceRoleContainer = signal.Parameters.RoleContainer;
            IDeviceData deviceData = deviceRoleContainer.DeviceModelRoleAccess.DeviceData;

            this._SignalProcessor.CancelNestedOperation(
                signal.Parameters.CancellingSignal,
                asyncResult => Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IDeviceData.CancelRead.Execute(() => deviceData.CancelRead(asyncResult), this._Logger, this._InteractionController.OutgoingSignalConnector));

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Counterpart of BeginRead for writes, with the same null check applied to WriteRequests.
        /// </summary>
        private void ProcessDeviceDataBeginWrite(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.IDeviceData.BeginWriteParameters, FdtList<ResponseInfo>> signal =
                FdtSignal.Dtm.IDeviceData.BeginWrite.Cast(processingSignal);

            FdtList<WriteRequest> writeRequests = signal.Parameters.WriteRequests;
            IDeviceRoleContainer deviceRoleContainer = signal.Parameters.RoleContainer;
            IDeviceData deviceData = deviceRoleContainer.DeviceModelRoleAccess.DeviceData;

            this._SignalProcessor.StartNestedAsyncSignal<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IDeviceData, FdtList<ResponseInfo>>(
                Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IDeviceData.BeginWrite,
                signal,
                this._Logger,
                this._InteractionController,
                () =>
                {
                    if (writeRequests == null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The writeRequests parameter is null.");
                    }
                },
                (progressCallback, asyncCallback) => deviceData.BeginWrite(writeRequests, progressCallback, asyncCallback, null),
                asyncResult =>
                {
                    FdtList<ResponseInfo> responseInfo = deviceData.EndWrite(asyncResult);
                    signal.SetExecutionResult(responseInfo);
                });
        }

        private void ProcessDeviceDataCancelWrite(ISignal processingSignal)
        {
            var signal = FdtSignal.Dtm.IDeviceData.CancelWrite.Cast(processingSignal);

            IDeviceRoleContainer deviceRoleContainer = signal.Parameters.RoleContainer;
            IDeviceData deviceData = deviceRoleContainer.DeviceModelRoleAccess.DeviceData;

            this._SignalProcessor.CancelNestedOperation(
                signal.Parameters.CancellingSignal,
                asyncResult => Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IDeviceData.CancelWrite.Execute(() => deviceData.CancelWrite(asyncResult), this._Logger, this._InteractionController.OutgoingSignalConnector));

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Synchronous read of ModifiedInDevice from the role container's DeviceData, wrapped in
        /// the custom code signal; the value is returned without checks.
        /// </summary>
        private void ProcessDeviceDataGetModifiedInDevice(ISignal processingSignal)
        {
            Signal<IDeviceRoleContainer, ModificationInDevice> signal =
                FdtSignal.Dtm.IDeviceData.ModifiedInDevice.Get.Cast(processingSignal);

            IDeviceRoleContainer deviceRoleContainer = signal.Parameters;
            IDeviceData deviceData = deviceRoleContainer.DeviceModelRoleAccess.DeviceData;
            ModificationInDevice result = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IDeviceData.ModifiedInDevice.Get.Execute(() => deviceData.ModifiedInDevice, this._Logger, this._InteractionController.OutgoingSignalConnector);

            signal.SetExecutionResult(result);
        }

        /// <summary>
        /// Turns a custom code DataInfoChanged event into the FDT DeviceData event: the lambda
        /// loops over every outgoing event invoker of the role container in the parameters and
        /// sends each one the same system tag and changed items. The FDT signal runs on the
        /// lifetime manager's execution engine outgoing connector together with that role
        /// container.
        /// </summary>
        private void ProcessDeviceDataInfoChangedEvent(ISignal processingSignal)
        {
            Signal<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDeviceData.DataInfoChangedParameters, VoidSignalResult> signal =
                CustomCodeSignal.CommonComponent.IDeviceData.DataInfoChanged.Cast(processingSignal);

            Guid dtmSystemTag = signal.Parameters.DtmSystemTag;
            FdtList<IdReference> changedAccessibleData = signal.Parameters.ChangedAccessibleData;

            FdtSignal.Dtm.IDeviceData.DataInfoChanged.Execute(
                () =>
                {
                    foreach (OutgoingEventInvoker outgoingEventInvoker in signal.Parameters.RoleContainer.GetOutgoingEventInvokers())
                    {
                        outgoingEventInvoker.DeviceData.DataInfoChangedEvent(dtmSystemTag, changedAccessibleData);
                    }
                }, this._Logger, this._LifetimeManager.ExecutionEngine.OutgoingSignalConnector, signal.Parameters.RoleContainer);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Same fan-out for ModifiedInDevice changes, carrying the modifiedOnline flag to each
        /// invoker.
        /// </summary>
        private void ProcessDeviceDataModifiedInDeviceChangedEvent(ISignal processingSignal)
        {
            Signal<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IDeviceData.ModifiedInDeviceChangedParameters, VoidSignalResult> signal =
                CustomCodeSignal.CommonComponent.IDeviceData.ModifiedInDeviceChanged.Cast(processingSignal);

            Guid dtmSystemTag = signal.Parameters.DtmSystemTag;
            bool modifiedOnline = signal.Parameters.ModifiedOnline;

            FdtSignal.Dtm.IDeviceData.ModifiedInDeviceChanged.Execute(
                () =>
                {
                    foreach (OutgoingEventInvoker outgoingEventInvoker in signal.Parameters.RoleContainer.GetOutgoingEventInvokers())
                    {
                        outgoingEventInvoker.DeviceData.ModifiedInDeviceChangedEvent(dtmSystemTag, modifiedOnline);
                    }
                }, this._Logger, this._LifetimeManager.ExecutionEngine.OutgoingSignalConnector, signal.Parameters.RoleContainer);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }
        #endregion

        #region IInstanceData
        /// <summary>
        /// Instance counterpart of the device data info request; the role container's InstanceData
        /// is the target.
        /// </summary>
        private void ProcessInstanceDataBeginGetDataInfo(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.IDtm.DeviceRoleAccessParameters, DataInfo> signal =
                FdtSignal.Dtm.IInstanceData.BeginGetDataInfo.Cast(processingSignal);

            IDeviceRoleContainer deviceRoleContainer = signal.Parameters.RoleContainer;
            IInstanceData instanceData = deviceRoleContainer.DeviceModelRoleAccess.InstanceData;

            this._SignalProcessor.StartNestedAsyncSignal<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IInstanceData>(
                Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IInstanceData.BeginGetDataInfo,
                signal,
                this._Logger,
                this._InteractionController,
                null,
                (progressCallback, asyncCallback) => instanceData.BeginGetDataInfo(progressCallback, asyncCallback, null),
                asyncResult =>
                {
                    DataInfo dataInfo = instanceData.EndGetDataInfo(asyncResult);
                    signal.SetExecutionResult(dataInfo);
                });
        }

        private void ProcessInstanceDataCancelGetDataInfo(ISignal processingSignal)
        {
            var signal = FdtSignal.Dtm.IInstanceData.CancelGetDataInfo.Cast(processingSignal);

            IDeviceRoleContainer deviceRoleContainer = signal.Parameters.RoleContainer;
            IInstanceData instanceData = deviceRoleContainer.DeviceModelRoleAccess.InstanceData;

            this._SignalProcessor.CancelNestedOperation(
                signal.Parameters.CancellingSignal,
                asyncResult => Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IInstanceData.CancelGetDataInfo.Execute(() => instanceData.CancelGetDataInfo(asyncResult), this._Logger, this._InteractionController.OutgoingSignalConnector));

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Read requests go to the role container's InstanceData, and the response list from
        /// EndRead is the result.
        /// </summary>
        private void ProcessInstanceDataBeginRead(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.IInstanceData.BeginReadParameters, FdtList<ResponseInfo>> signal =
                FdtSignal.Dtm.IInstanceData.BeginRead.Cast(processingSignal);

            FdtList<ReadRequest> readRequests = signal.Parameters.ReadRequests;
            IDeviceRoleContainer deviceRoleContainer = signal.Parameters.RoleContainer;
            IInstanceData instanceData = deviceRoleContainer.DeviceModelRoleAccess.InstanceData;

            this._SignalProcessor.StartNestedAsyncSignal<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IInstanceData, FdtList<ResponseInfo>>(
                Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IInstanceData.BeginRead,
                signal,
                this._Logger,
                this._InteractionController,
                null,
                (progressCallback, asyncCallback) => instanceData.BeginRead(readRequests, progressCallback, asyncCallback, null),
                asyncResult =>
                {
                    FdtList<ResponseInfo> responseInfo = instanceData.EndRead(asyncResult);
                    signal.SetExecutionResult(responseInfo);
                });
        }

        private void ProcessInstanceDataCancelRead(ISignal processingSignal)
        {
            var signal = FdtSignal.Dtm.IInstanceData.CancelRead.Cast(processingSignal);

            IDeviceRoleContainer deviceRoleContainer = signal.Parameters.RoleContainer;
            IInstanceData instanceData = deviceRoleContainer.DeviceModelRoleAccess.InstanceData;

            this._SignalProcessor.CancelNestedOperation(
                signal.Parameters.CancellingSignal,
                asyncResult => Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IInstanceData.CancelRead.Execute(() => instanceData.CancelRead(asyncResult), this._Logger, this._InteractionController.OutgoingSignalConnector));

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Write requests go to the role container's InstanceData, and the response list from
        /// EndWrite is the result.
        /// </summary>
        private void ProcessInstanceDataBeginWrite(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.IInstanceData.BeginWriteParameters, FdtList<ResponseInfo>> signal =
                FdtSignal.Dtm.IInstanceData.BeginWrite.Cast(processingSignal);

            FdtList<WriteRequest> writeRequests = signal.Parameters.WriteRequests;
            IDeviceRoleContainer deviceRoleContainer = signal.Parameters.RoleContainer;
            IInstanceData instanceData = deviceRoleContainer.DeviceModelRoleAccess.InstanceData;

            this._SignalProcessor.StartNestedAsyncSignal<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IInstanceData, FdtList<ResponseInfo>>(
                Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IInstanceData.BeginWrite,
                signal,
                this._Logger,
                this._InteractionController,
                null,
                (progressCallback, asyncCallback) => instanceData.BeginWrite(writeRequests, progressCallback, asyncCallback, null),
                asyncResult =>
                {
                    FdtList<ResponseInfo> responseInfo = instanceData.EndWrite(asyncResult);
                    signal.SetExecutionResult(responseInfo);
                });
        }

        private void ProcessInstanceDataCancelWrite(ISignal processingSignal)
        {
            var signal = FdtSignal.Dtm.IInstanceData.CancelWrite.Cast(processingSignal);

            IDeviceRoleContainer deviceRoleContainer = signal.Parameters.RoleContainer;
            IInstanceData instanceData = deviceRoleContainer.DeviceModelRoleAccess.InstanceData;

            this._SignalProcessor.CancelNestedOperation(
                signal.Parameters.CancellingSignal,
                asyncResult => Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IInstanceData.CancelWrite.Execute(() => instanceData.CancelWrite(asyncResult), this._Logger, this._InteractionController.OutgoingSignalConnector));

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Synchronous read of ModifiedInDtm from the role container's InstanceData through the
        /// custom code wrapper.
        /// </summary>
        private void ProcessInstanceDataGetModifiedInDtm(ISignal processingSignal)
        {
            Signal<IDeviceRoleContainer, ModificationInDtm> signal =
                FdtSignal.Dtm.IInstanceData.ModifiedInDtm.Get.Cast(processingSignal);

            IDeviceRoleContainer deviceRoleContainer = signal.Parameters;
            IInstanceData instanceData = deviceRoleContainer.DeviceModelRoleAccess.InstanceData;
            ModificationInDtm result = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IInstanceData.ModifiedInDtm.Get.Execute(() => instanceData.ModifiedInDtm, this._Logger, this._InteractionController.OutgoingSignalConnector);

            signal.SetExecutionResult(result);
        }

        /// <summary>
        /// Fan-out of instance data info changes to each outgoing event invoker of the role
        /// container.
        /// </summary>
        private void ProcessInstanceDataInfoChangedEvent(ISignal processingSignal)
        {
            Signal<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IInstanceData.DataInfoChangedParameters, VoidSignalResult> signal =
                CustomCodeSignal.CommonComponent.IInstanceData.DataInfoChanged.Cast(processingSignal);

            Guid dtmSystemTag = signal.Parameters.DtmSystemTag;
            FdtList<IdReference> changedAccessibleData = signal.Parameters.ChangedAccessibleData;

            FdtSignal.Dtm.IInstanceData.DataInfoChanged.Execute(
                () =>
                {
                    foreach (OutgoingEventInvoker outgoingEventInvoker in signal.Parameters.RoleContainer.GetOutgoingEventInvokers())
                    {
                        outgoingEventInvoker.InstanceData.DataInfoChangedEvent(dtmSystemTag, changedAccessibleData);
                    }
                }, this._Logger, this._LifetimeManager.ExecutionEngine.OutgoingSignalConnector, signal.Parameters.RoleContainer);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Fan-out of instance data value changes, with the same tag and changed item list for
        /// every invoker.
        /// </summary>
        private void ProcessInstanceDataValueChangedEvent(ISignal processingSignal)
        {
            Signal<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IInstanceData.DataValueChangedParameters, VoidSignalResult> signal =
                CustomCodeSignal.CommonComponent.IInstanceData.DataValueChanged.Cast(processingSignal);

            Guid dtmSystemTag = signal.Parameters.DtmSystemTag;
            FdtList<IdReference> changedAccessibleData = signal.Parameters.ChangedAccessibleData;

            FdtSignal.Dtm.IInstanceData.DataValueChanged.Execute(
                () =>
                {
                    foreach (OutgoingEventInvoker outgoingEventInvoker in signal.Parameters.RoleContainer.GetOutgoingEventInvokers())
                    {
                        outgoingEventInvoker.InstanceData.DataValueChangedEvent(dtmSystemTag, changedAccessibleData);
                    }
                }, this._Logger, this._LifetimeManager.ExecutionEngine.OutgoingSignalConnector, signal.Parameters.RoleContainer);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Fan-out of the ModifiedInDtm flag change to every outgoing event invoker of the role
        /// container.
        /// </summary>
        private void ProcessInstanceDataModifiedInDtmChangedEvent(ISignal processingSignal)
        {
            Signal<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IInstanceData.ModifiedInDtmChangedParameters, VoidSignalResult> signal =
                CustomCodeSignal.CommonComponent.IInstanceData.ModifiedInDtmChanged.Cast(processingSignal);

            Guid dtmSystemTag = signal.Parameters.DtmSystemTag;
            bool modifiedInDtm = signal.Parameters.ModifiedInDtm;

            FdtSignal.Dtm.IInstanceData.ModifiedInDtmChanged.Execute(
                () =>
                {
                    foreach (OutgoingEventInvoker outgoingEventInvoker in signal.Parameters.RoleContainer.GetOutgoingEventInvokers())
                    {
                        outgoingEventInvoker.InstanceData.ModifiedInDtmChangedEvent(dtmSystemTag, modifiedInDtm);
                    }
                }, this._Logger, this._LifetimeManager.ExecutionEngine.OutgoingSignalConnector, signal.Parameters.RoleContainer);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }
        #endregion

        #region INetworkInfoValidation
        /// <summary>
        /// Network info validation goes to the lifetime manager's device model, not to a role
        /// container. A null NetworkInfo fails in the check lambda, and the bool from
        /// EndValidateNetworkInfo is the result.
        /// </summary>
        private void ProcessBeginValidateNetworkInfo(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.INetworkInfoValidation.BeginValidateNetworkInfoParameters, bool> signal =
                FdtSignal.Dtm.INetworkInfoValidation.BeginValidateNetworkInfo.Cast(processingSignal);

            NetworkDataInfo networkInfo = signal.Parameters.NetworkInfo;

            this._SignalProcessor.StartNestedAsyncSignal<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.INetworkInfoValidation>(
                Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.INetworkInfoValidation.BeginValidateNetworkInfo,
                signal,
                this._Logger,
                this._InteractionController,
                () =>
                {
                    if (networkInfo == null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The networkInfo parameter is null.");
                    }
                },
                (progressCallback, asyncCallback) => this._LifetimeManager.DeviceModel.NetworkInfoValidation.BeginValidateNetworkInfo(networkInfo, progressCallback, asyncCallback, null),
                asyncResult =>
                {
                    bool networkInfoValid = this._LifetimeManager.DeviceModel.NetworkInfoValidation.EndValidateNetworkInfo(asyncResult);
                    signal.SetExecutionResult(networkInfoValid);
                });
        }

        /// <summary>
        /// Cancels through the same device model NetworkInfoValidation that the Begin call used.
        /// </summary>
        private void ProcessCancelValidateNetworkInfo(ISignal processingSignal)
        {
            var signal = FdtSignal.Dtm.INetworkInfoValidation.CancelValidateNetworkInfo.Cast(processingSignal);

            this._SignalProcessor.CancelNestedOperation(
                signal.Parameters.CancellingSignal,
                asyncResult => Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.INetworkInfoValidation.CancelValidateNetworkInfo.Execute(() => this._LifetimeManager.DeviceModel.NetworkInfoValidation.CancelValidateNetworkInfo(asyncResult), this._Logger, this._InteractionController.OutgoingSignalConnector));

            signal.SetExecutionResult(VoidSignalResult.Value);
        }
        #endregion

        #region AccessControl
        /// <summary>
        /// Asks the device model's DeviceCustomConfiguration for all data info; only asyncCallback
        /// is forwarded to it, not the progress callback.
        /// </summary>
        private void ProcessBeginGetAllDataInfoOfDevice(ISignal processingSignal)
        {
            Signal<VoidSignalParameters, DataInfo> signal =
                FdtSignal.Dtm.AccessControl.IDeviceCustomConfiguration.BeginGetAllDataInfo.Cast(processingSignal);

            this._SignalProcessor.StartNestedAsyncSignal<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IDeviceCustomConfiguration>(
                Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IDeviceCustomConfiguration.BeginGetAllDataInfo,
                signal,
                this._Logger,
                this._InteractionController,
                null,
                (progressCallback, asyncCallback) => this._LifetimeManager.DeviceModel.DeviceCustomConfiguration.BeginGetAllDataInfo(asyncCallback, null),
                asyncResult =>
                {
                    DataInfo dataInfo = this._LifetimeManager.DeviceModel.DeviceCustomConfiguration.EndGetAllDataInfo(asyncResult);

                    // Result rules: a null DataInfo fails; DeviceDataItems may be null, but if
                    // present it must be non-empty and free of null entries. For example, items []
                    // or [a, null] throw, while items null or [a] pass.
                    if (dataInfo == null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException("The Custom Code has returned null DataInfo.");
                    }

                    if (dataInfo.DeviceDataItems != null)
                    {
                        if (dataInfo.DeviceDataItems.Count == 0)
                        {
                            throw ExceptionFactory.FdtOperationFailedException("The Custom Code has returned empty DataInfo.DeviceDataItems collection.");
                        }

                        if (dataInfo.DeviceDataItems.Contains(null))
                        {
                            throw ExceptionFactory.FdtOperationFailedException("The Custom Code has returned DataInfo.DeviceDataItems collection with some null elements.");
                        }
                    }

                    signal.SetExecutionResult(dataInfo);
                });
        }

        /// <summary>
        /// AccessibleDataItemIds must be non-null (FdtInvalidReferenceException) and non-empty
        /// (FdtOperationFailedException); both checks run in the check lambda. EndEnableParameters
        /// returns nothing, so the completion sets a void result.
        /// </summary>
        private void ProcessBeginEnableParametersOfDevice(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.AccessControl.ICustomConfiguration.BeginEnableParametersParameters, VoidSignalResult> signal =
                FdtSignal.Dtm.AccessControl.IDeviceCustomConfiguration.BeginEnableParameters.Cast(processingSignal);

            FdtList<IdReference> accessibleDataItemIds = signal.Parameters.AccessibleDataItemIds;

            this._SignalProcessor.StartNestedAsyncSignal<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IDeviceCustomConfiguration>(
                Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IDeviceCustomConfiguration.BeginEnableParameters,
                signal,
                this._Logger,
                this._InteractionController,
                () =>
                {
                    if (accessibleDataItemIds == null)
                    {
                        throw ExceptionFactory.FdtInvalidReferenceException(this, this._Logger, "The accessibleDataItemIds parameter is null.");
                    }

                    if (!accessibleDataItemIds.Any())
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The accessibleDataItemIds parameter is an empty list.");
                    }
                },
                (progressCallback, asyncCallback) => this._LifetimeManager.DeviceModel.DeviceCustomConfiguration.BeginEnableParameters(accessibleDataItemIds, asyncCallback, null),
                asyncResult =>
                {
                    this._LifetimeManager.DeviceModel.DeviceCustomConfiguration.EndEnableParameters(asyncResult);
                    signal.SetExecutionResult(VoidSignalResult.Value);
                });
        }

        /// <summary>
        /// Instance counterpart using InstanceCustomConfiguration; its result is checked with the
        /// same rules on DataInfo.DeviceDataItems.
        /// </summary>
        private void ProcessBeginGetAllDataInfoOfInstance(ISignal processingSignal)
        {
            Signal<VoidSignalParameters, DataInfo> signal =
                FdtSignal.Dtm.AccessControl.IInstanceCustomConfiguration.BeginGetAllDataInfo.Cast(processingSignal);

            this._SignalProcessor.StartNestedAsyncSignal<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IInstanceCustomConfiguration>(
                Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IInstanceCustomConfiguration.BeginGetAllDataInfo,
                signal,
                this._Logger,
                this._InteractionController,
                null,
                (progressCallback, asyncCallback) => this._LifetimeManager.DeviceModel.InstanceCustomConfiguration.BeginGetAllDataInfo(asyncCallback, null),
                asyncResult =>
                {
                    DataInfo dataInfo = this._LifetimeManager.DeviceModel.InstanceCustomConfiguration.EndGetAllDataInfo(asyncResult);

                    if (dataInfo == null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException("The Custom Code has returned null DataInfo.");
                    }

                    if (dataInfo.DeviceDataItems != null)
                    {
                        if (dataInfo.DeviceDataItems.Count == 0)
                        {
                            throw ExceptionFactory.FdtOperationFailedException("The Custom Code has returned empty DataInfo.DeviceDataItems collection.");
                        }

                        if (dataInfo.DeviceDataItems.Contains(null))
                        {
                            throw ExceptionFactory.FdtOperationFailedException("The Custom Code has returned DataInfo.DeviceDataItems collection with some null elements.");
                        }
                    }

                    signal.SetExecutionResult(dataInfo);
                });
        }

        /// <summary>
        /// Instance counterpart with the same non-null, non-empty rules for the item ids.
        /// </summary>
        private void ProcessBeginEnableParametersOfInstance(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.AccessControl.ICustomConfiguration.BeginEnableParametersParameters, VoidSignalResult> signal =
                FdtSignal.Dtm.AccessControl.IInstanceCustomConfiguration.BeginEnableParameters.Cast(processingSignal);

            FdtList<IdReference> accessibleDataItemIds = signal.Parameters.AccessibleDataItemIds;

            this._SignalProcessor.StartNestedAsyncSignal<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IInstanceCustomConfiguration>(
                Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IInstanceCustomConfiguration.BeginEnableParameters,
                signal,
                this._Logger,
                this._InteractionController,
                () =>
                {
                    if (accessibleDataItemIds == null)
                    {
                        throw ExceptionFactory.FdtInvalidReferenceException(this, this._Logger, "The accessibleDataItemIds parameter is null.");
                    }

                    if (!accessibleDataItemIds.Any())
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The accessibleDataItemIds parameter is an empty list.");
                    }
                },
                (progressCallback, asyncCallback) => this._LifetimeManager.DeviceModel.InstanceCustomConfiguration.BeginEnableParameters(accessibleDataItemIds, asyncCallback, null),
                asyncResult =>
                {
                    this._LifetimeManager.DeviceModel.InstanceCustomConfiguration.EndEnableParameters(asyncResult);
                    signal.SetExecutionResult(VoidSignalResult.Value);
                });
        }
        #endregion

        #region IProcessData
        /// <summary>
        /// Process data request for one protocol from the role container's ProcessData; only
        /// asyncCallback is forwarded to custom code.
        /// </summary>
        private void ProcessProcessDataBeginGetProcessData(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.IProcessData.BeginGetProcessDataParameters, ProcessDataInfo> signal =
                FdtSignal.Dtm.IProcessData.BeginGetProcessData.Cast(processingSignal);

            Guid protocolId = signal.Parameters.ProtocolId;
            IDeviceRoleContainer deviceRoleContainer = signal.Parameters.RoleContainer;
            IProcessData processData = deviceRoleContainer.DeviceModelRoleAccess.ProcessData;

            this._SignalProcessor.StartNestedAsyncSignal<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IProcessData>(
                Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IProcessData.BeginGetProcessData,
                signal,
                this._Logger,
                this._InteractionController,
                () =>
                {
                    if (protocolId == Guid.Empty)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The protocolId parameter cannot be an empty Guid.");
                    }

                    // The protocol must be one of the active device type's bus categories whose
                    // CommunicationType equals default(BusCategory.CategoryType); a category with
                    // the same ProtocolId but any other communication type does not count. For
                    // example, if the only entry for protocol P has a non-default type, the
                    // request for P fails.
                    if (this._ConfigurationManager.GetActiveDeviceTypeBusCategories().FirstOrDefault(protocol => protocol.ProtocolId == protocolId && protocol.CommunicationType == default(BusCategory.CategoryType)) == null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "Specified protocolId is not supported by DTM.");
                    }
                },
                (progressCallback, asyncCallback) => processData.BeginGetProcessData(protocolId, asyncCallback, null),
                asyncResult =>
                {
                    ProcessDataInfo processDataInfo = processData.EndGetProcessData(asyncResult);
                    // A null ProcessDataInfo fails and a null item list passes; a present list
                    // must be non-empty with no null entries.
                    if (processDataInfo == null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException("The Custom Code has returned null ProcessDataInfo.");
                    }

                    if (processDataInfo.ProcessDataItems != null)
                    {
                        if (processDataInfo.ProcessDataItems.Count == 0)
                        {
                            throw ExceptionFactory.FdtOperationFailedException("The Custom Code has returned empty ProcessDataInfo.ProcessDataItems collection.");
                        }

                        if (processDataInfo.ProcessDataItems.Contains(null))
                        {
                            throw ExceptionFactory.FdtOperationFailedException("The Custom Code has returned ProcessDataInfo.ProcessDataItems collection with some null elements.");
                        }
                    }

                    signal.SetExecutionResult(processDataInfo);
                });
        }

        /// <summary>
        /// Synchronous: an empty protocol id is rejected, while id, frame application tag and lock
        /// flag go to custom code as given; unlike BeginGetProcessData, the protocol is not matched
        /// against the bus categories.
        /// </summary>
        private void ProcessProcessDataSetIoSignalInfo(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.IProcessData.SetIOSignalInfoParameters, VoidSignalResult> signal =
                FdtSignal.Dtm.IProcessData.SetIOSignalInfo.Cast(processingSignal);

            Guid protocolId = signal.Parameters.ProtocolId;
            string id = signal.Parameters.Id;
            string frameApplicationTag = signal.Parameters.FrameApplicationTag;
            bool isLocked = signal.Parameters.IsLocked;
            IDeviceRoleContainer deviceRoleContainer = signal.Parameters.RoleContainer;
            IProcessData processData = deviceRoleContainer.DeviceModelRoleAccess.ProcessData;

            if (protocolId == Guid.Empty)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The protocolId parameter cannot be an empty Guid.");
            }

            Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IProcessData.SetIOSignalInfo.Execute(() => processData.SetIOSignalInfo(protocolId, id, frameApplicationTag, isLocked), this._Logger, this._InteractionController.OutgoingSignalConnector);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Fan-out of process data changes, with protocol id and changed IO signal infos, to each
        /// outgoing event invoker.
        /// </summary>
        private void ProcessProcessDataChangedEvent(ISignal processingSignal)
        {
            Signal<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IProcessData.ProcessDataChangedParameters, VoidSignalResult> signal =
                CustomCodeSignal.CommonComponent.IProcessData.ProcessDataChanged.Cast(processingSignal);

            Guid dtmSystemTag = signal.Parameters.DtmSystemTag;
            Guid protocolId = signal.Parameters.ProtocolId;
            FdtList<IdReference> changedIoSignalInfos = signal.Parameters.ChangedIoSignalInfos;

            FdtSignal.Dtm.IProcessData.ProcessDataChanged.Execute(
                () =>
                {
                    foreach (OutgoingEventInvoker outgoingEventInvoker in signal.Parameters.RoleContainer.GetOutgoingEventInvokers())
                    {
                        outgoingEventInvoker.ProcessData.ProcessDataChangedEvent(dtmSystemTag, protocolId, changedIoSignalInfos);
                    }
                }, this._Logger, this._LifetimeManager.ExecutionEngine.OutgoingSignalConnector, signal.Parameters.RoleContainer);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }
        #endregion

        #region IProcessImage
        /// <summary>
        /// Process image info for one bus master; every check runs in the check lambda before
        /// custom code is called.
        /// </summary>
        private void ProcessProcessImageBeginGetProcessImageInfo(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.IProcessImage.BeginGetProcessImageInfoParameters, ProcessImageInfo> signal =
                FdtSignal.Dtm.IProcessImage.BeginGetProcessImageInfo.Cast(processingSignal);

            string masterId = signal.Parameters.MasterId;

            this._SignalProcessor.StartNestedAsyncSignal<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IProcessImage>(
                Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IProcessImage.BeginGetProcessImageInfo,
                signal,
                this._Logger,
                this._InteractionController,
                () =>
                {
                    if (string.IsNullOrEmpty(masterId))
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The masterId parameter cannot be null or empty.");
                    }

                    // The bus master list is read from custom code and validated (non-null,
                    // non-empty, no null entries) before masterId is looked up in it; the lookup
                    // reads the property again. Example: masters with ids M1 and M2 accept
                    // masterId M1 and reject M3.
                    this.CheckBusMasterInfo();
                    if (this._LifetimeManager.DeviceModel.ProcessImage.BusMasterInfo.FirstOrDefault(busMasterInfo => busMasterInfo.Id == masterId) == null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "Invalid bus masterId parameter was specified.");
                    }
                },
                (progressCallback, asyncCallback) => this._LifetimeManager.DeviceModel.ProcessImage.BeginGetProcessImageInfo(masterId, progressCallback, asyncCallback, null),
                asyncResult =>
                {
                    ProcessImageInfo processImageInfo = this._LifetimeManager.DeviceModel.ProcessImage.EndGetProcessImageInfo(asyncResult);

                    // The returned image must belong to the requested master, so a reply for M2 to
                    // a request for M1 fails; its item list then follows CheckProcessImageInfo's
                    // rules.
                    if (processImageInfo.BusMasterId != masterId)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The Custom Code has returned invalid BusMasterId.");
                    }

                    this.CheckProcessImageInfo(processImageInfo.ProcessImageItems);

                    signal.SetExecutionResult(processImageInfo);
                });
        }

        private void ProcessProcessImageCancelGetProcessImageInfo(ISignal processingSignal)
        {
            var signal = FdtSignal.Dtm.IProcessImage.CancelGetProcessImageInfo.Cast(processingSignal);

            this._SignalProcessor.CancelNestedOperation(
                signal.Parameters.CancellingSignal,
                asyncResult => Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IProcessImage.CancelGetProcessImageInfo.Execute(() => this._LifetimeManager.DeviceModel.ProcessImage.CancelGetProcessImageInfo(asyncResult), this._Logger, this._InteractionController.OutgoingSignalConnector));

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Setting a process image applies the Get checks to the input instead of to a reply: a
        /// non-empty masterId, a known bus master, a description whose BusMasterId equals masterId,
        /// and valid items. All run in the check lambda before custom code is called.
        /// </summary>
        private void ProcessProcessImageBeginSetProcessImageInfo(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.IProcessImage.BeginSetProcessImageInfoParameters, VoidSignalResult> signal =
                FdtSignal.Dtm.IProcessImage.BeginSetProcessImageInfo.Cast(processingSignal);

            string masterId = signal.Parameters.MasterId;
            ProcessImageInfo processImageDescription = signal.Parameters.ProcessImageDescription;

            this._SignalProcessor.StartNestedAsyncSignal<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IProcessImage>(
                Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IProcessImage.BeginSetProcessImageInfo,
                signal,
                this._Logger,
                this._InteractionController,
                () =>
                {
                    if (string.IsNullOrEmpty(masterId))
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The masterId parameter is null or empty.");
                    }

                    this.CheckBusMasterInfo();

                    if (this._LifetimeManager.DeviceModel.ProcessImage.BusMasterInfo.FirstOrDefault(busMasterInfo => busMasterInfo.Id == masterId) == null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "Invalid bus masterId parameter was specified.");
                    }

                    if (processImageDescription.BusMasterId != masterId)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The Frame application has set invalid BusMasterId for ProcessImageDescription parameter.");
                    }

                    this.CheckProcessImageInfo(processImageDescription.ProcessImageItems);
                },
                (progressCallback, asyncCallback) => this._LifetimeManager.DeviceModel.ProcessImage.BeginSetProcessImageInfo(masterId, processImageDescription, progressCallback, asyncCallback, null),
                asyncResult =>
                {
                    this._LifetimeManager.DeviceModel.ProcessImage.EndSetProcessImageInfo(asyncResult);

                    signal.SetExecutionResult(VoidSignalResult.Value);
                });
        }

        /// <summary>
        /// Synchronous and without checks: id, tag and lock flag go straight to the device model's
        /// ProcessImage.
        /// </summary>
        private void ProcessProcessImageSetIOSignalInfo(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.IProcessImage.SetIOSignalInfoParameters, VoidSignalResult> signal =
                FdtSignal.Dtm.IProcessImage.SetIOSignalInfo.Cast(processingSignal);

            string id = signal.Parameters.Id;
            string frameApplicationTag = signal.Parameters.FrameApplicationTag;
            bool isLocked = signal.Parameters.IsLocked;

            Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IProcessImage.SetIOSignalInfo.Execute(() =>
            {
                this._LifetimeManager.DeviceModel.ProcessImage.SetIOSignalInfo(id, frameApplicationTag, isLocked);
            }, this._Logger, this._InteractionController.OutgoingSignalConnector);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        private void ProcessProcessImageGetBusMasterInfo(ISignal processingSignal)
        {
            Signal<VoidSignalParameters, FdtList<BusMasterInfo>> signal =
                FdtSignal.Dtm.IProcessImage.BusMasterInfo.Get.Cast(processingSignal);

            // Read through the custom code wrapper and then validated, so a null or empty list, or
            // one with null entries, reaches the frame only as FdtOperationFailedException.
            FdtList<BusMasterInfo> result = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IProcessImage.BusMasterInfo.Get.Execute(() => this._LifetimeManager.DeviceModel.ProcessImage.BusMasterInfo, this._Logger, this._InteractionController.OutgoingSignalConnector);
            this.CheckBusMasterInfo(result);

            signal.SetExecutionResult(result);
        }

        private void ProcessProcessImageSetBusMasterInfo(ISignal processingSignal)
        {
            Signal<FdtList<BusMasterInfo>, VoidSignalResult> signal =
                FdtSignal.Dtm.IProcessImage.BusMasterInfo.Set.Cast(processingSignal);

            var busMasterInfo = signal.Parameters;

            // The frame's list is validated before it is assigned to custom code; a null or empty
            // list, or one with null entries, never reaches the device model.
            this.CheckBusMasterInfo(busMasterInfo);

            Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IProcessImage.BusMasterInfo.Set.Execute(() => { this._LifetimeManager.DeviceModel.ProcessImage.BusMasterInfo = busMasterInfo; }, this._Logger, this._InteractionController.OutgoingSignalConnector);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Fan-out of process image changes, with master id and changed items, to each outgoing
        /// event invoker.
        /// </summary>
        private void ProcessProcessImageChangedEvent(ISignal processingSignal)
        {
            Signal<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IProcessImage.ProcessImageChangedParameters, VoidSignalResult> signal =
                CustomCodeSignal.CommonComponent.IProcessImage.ProcessImageChanged.Cast(processingSignal);

            Guid dtmSystemTag = signal.Parameters.DtmSystemTag;
            string masterId = signal.Parameters.MasterId;
            FdtList<IdReference> changedProcessImageItems = signal.Parameters.ChangedProcessImageItems;

            FdtSignal.Dtm.IProcessImage.ProcessImageChanged.Execute(
                () =>
                {
                    foreach (OutgoingEventInvoker outgoingEventInvoker in signal.Parameters.RoleContainer.GetOutgoingEventInvokers())
                    {
                        outgoingEventInvoker.ProcessImage.ProcessImageChangedEvent(dtmSystemTag, masterId, changedProcessImageItems);
                    }
                }, this._Logger, this._LifetimeManager.ExecutionEngine.OutgoingSignalConnector, signal.Parameters.RoleContainer);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Variant used by the process image Begin checks: reads BusMasterInfo directly from the
        /// device model, outside the custom code signal wrapper, turns any read failure into
        /// FdtOperationFailedException carrying the original exception, then applies the list
        /// rules.
        /// </summary>
        private void CheckBusMasterInfo()
        {
            FdtList<BusMasterInfo> rc;

            try
            {
                rc = this._LifetimeManager.DeviceModel.ProcessImage.BusMasterInfo;
            }
            catch (Exception ex)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, ex, "Cannot get IDeviceModel.ProcessImage.BusMasterInfo property.");
            }

            this.CheckBusMasterInfo(rc);
        }

        /// <summary>
        /// List rules shared by the get, set and check paths: a null or empty list fails with one
        /// message, null elements with another.
        /// </summary>
        private void CheckBusMasterInfo(FdtList<BusMasterInfo> busMasterInfo)
        {
            if (busMasterInfo == null || busMasterInfo.Count == 0)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The IDeviceModel.ProcessImage.BusMasterInfo property shall be not null and contain at least one element.");
            }

            if (busMasterInfo.Contains(null))
            {
                throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The Custom Code has returned IDeviceModel.ProcessImage.BusMasterInfo property with null elements.");
            }
        }

        /// <summary>
        /// A null item collection is allowed; otherwise it needs at least one element and no null
        /// elements.
        /// </summary>
        private void CheckProcessImageInfo(FdtList<ProcessImageItem> processImageItems)
        {
            if (processImageItems != null)
            {
                if (processImageItems.Count == 0)
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The collection with ProcessImageItems shall be not empty.");
                }

                if (processImageItems.Contains(null))
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The collection with ProcessImageItems contains null elements.");
                }
            }
        }
        #endregion

        #region Reporting
        /// <summary>
        /// Report generation validates before the nested call starts, outside any check lambda: the
        /// report list is read and verified, and the requested ReportId must exist with its linked
        /// function usable. Only then does StartNestedAsyncSignal run, without a check lambda; the
        /// file name from EndGenerateReport must be non-empty.
        /// </summary>
        private void ProcessReportingBeginGenerateReport(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.IReporting.BeginGenerateReportParameters, string> signal =
                FdtSignal.Dtm.IReporting.BeginGenerateReport.Cast(processingSignal);

            int iReportId = signal.Parameters.ReportId;
            Uri uriDirectoryPath = signal.Parameters.DirectoryPath;
            IDeviceRoleContainer deviceRoleContainer = signal.Parameters.RoleContainer;
            IReporting deviceReporting = deviceRoleContainer.DeviceModelRoleAccess.Reporting;
            // deviceReporting.Reports is read here, as the argument to GetReports, before the
            // custom code wrapper inside GetReports runs.
            ReportInfo reports = this.GetReports(deviceReporting.Reports);
            this.ValidateReportFunctions(deviceRoleContainer, reports, iReportId);

            this._SignalProcessor.StartNestedAsyncSignal<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IReporting>(
                Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IReporting.BeginGenerateReport,
                signal,
                this._Logger,
                this._InteractionController,
                null,
                (progressCallback, asyncCallback) => deviceReporting.BeginGenerateReport(iReportId, uriDirectoryPath, progressCallback, asyncCallback, null),
                asyncResult =>
                {
                    string sReportFileName = deviceReporting.EndGenerateReport(asyncResult);
                    if (string.IsNullOrEmpty(sReportFileName))
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The Report file name is invalid.");
                    }

                    signal.SetExecutionResult(sReportFileName);
                });
        }

        /// <summary>
        /// Cancels through the Reporting of the role container carried in the cancel signal.
        /// </summary>
        private void ProcessReportingCancelGenerateReport(ISignal processingSignal)
        {
            var signal = FdtSignal.Dtm.IReporting.CancelGenerateReport.Cast(processingSignal);

            IDeviceRoleContainer deviceRoleContainer = signal.Parameters.RoleContainer;
            IReporting deviceReporting = deviceRoleContainer.DeviceModelRoleAccess.Reporting;

            this._SignalProcessor.CancelNestedOperation(
                signal.Parameters.CancellingSignal,
                asyncResult => Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IReporting.CancelGenerateReport.Execute(() => deviceReporting.CancelGenerateReport(asyncResult), this._Logger, this._InteractionController.OutgoingSignalConnector));

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Synchronous property get: the verified ReportInfo from GetReports is returned.
        /// </summary>
        private void ProcessReportingGetReports(ISignal processingSignal)
        {
            Signal<IDeviceRoleContainer, ReportInfo> signal =
                FdtSignal.Dtm.IReporting.Reports.Get.Cast(processingSignal);

            IDeviceRoleContainer deviceRoleContainer = signal.Parameters;
            IReporting deviceReporting = deviceRoleContainer.DeviceModelRoleAccess.Reporting;

            ReportInfo reportInfo = this.GetReports(deviceReporting.Reports);

            signal.SetExecutionResult(reportInfo);
        }

        /// <summary>
        /// Receives a ReportInfo the caller has already read; the custom code wrapper around the
        /// lambda only returns that value. A null result fails, otherwise Verify is called on it
        /// before it is returned.
        /// </summary>
        private ReportInfo GetReports(ReportInfo reportInfo)
        {
            ReportInfo result = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.IReporting.GetReports.Execute(() => reportInfo, this._Logger, this._InteractionController.OutgoingSignalConnector);

            if (result != null)
            {
                result.Verify();
            }
            else
            {
                throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The IReporting.Reports property cannot be null and should return valid ReportInfo object.");
            }

            return result;
        }

        /// <summary>
        /// Looks for reportId among top-level ExecutableReport entries and among the items of
        /// top-level ReportGroup entries, one level deep, casting group items to ExecutableReport.
        /// Every match is checked with CheckReportFunction, so a duplicate id is checked twice.
        /// Example: entries [report 1, group [report 3]] with reportId 3 match inside the group;
        /// reportId 7 matches nothing and throws.
        /// </summary>
        private void ValidateReportFunctions(IDeviceRoleContainer roleContainer, ReportInfo reports, int reportId)
        {
            bool isSend = false;
            foreach (var entry in reports.AvailableReports)
            {
                if (entry is ExecutableReport)
                {
                    if (((ExecutableReport)entry).ReportId == reportId)
                    {
                        isSend = true;
                        this.CheckReportFunction(((ExecutableReport)entry), roleContainer);
                    }
                }
                else if (entry is ReportGroup)
                {
                    foreach (var subEntry in ((ReportGroup)entry).ReportItems)
                    {
                        if (((ExecutableReport)subEntry).ReportId == reportId)
                        {
                            isSend = true;
                            this.CheckReportFunction(((ExecutableReport)subEntry), roleContainer);
                        }
                    }
                }
            }

            // isSend stays false only when no entry matched, which is reported with the requested
            // id.
            if (!isSend)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "ReportId '{0}' is not available.", reportId);
            }
        }

        /// <summary>
        /// A report without LinkedFunctionId needs no check. Otherwise the role container's
        /// FunctionItems must exist and contain an ExecutableFunction with that id that is enabled
        /// and not hidden; other function kinds are skipped. Example: linked id F1 with F1 enabled
        /// and visible passes, F1 hidden fails, and no F1 fails as not found.
        /// </summary>
        private void CheckReportFunction(ExecutableReport report, IDeviceRoleContainer roleContainer)
        {
            if (report.LinkedFunctionId != null)
            {
                var found = false;

                if (roleContainer.FunctionInfo.FunctionItems == null)
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "LinkedFunctionId '{0}' is set, but no Function is set.'", report.LinkedFunctionId);
                }

                foreach (var function in roleContainer.FunctionInfo.FunctionItems)
                {
                    if (function is ExecutableFunction)
                    {
                        var executableFunction = (ExecutableFunction)function;

                        if (report.LinkedFunctionId == executableFunction.FunctionId)
                        {
                            found = true;

                            if (!executableFunction.Enabled || executableFunction.Hidden)
                            {
                                throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "Function '{0}' ('{1}') is hidden or disabled.'", executableFunction.Label, executableFunction.FunctionId);
                            }
                        }
                    }
                }

                if (!found)
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "Function with Id '{0}' not found.", report.LinkedFunctionId);
                }
            }
        }
        #endregion

        #region IProcessImageValidation
        /// <summary>
        /// Custom code asks the frame to validate a process image. The frame interface's
        /// ProcessImageValidation is read when the signal is processed, so SetFrameInterface must
        /// have run; a null ProcessImageValidation or a null ProcessImageInfo fails in the check
        /// lambda. The nested signal is an FdtSignal to the frame and runs on the lifetime
        /// manager's execution engine.
        /// </summary>
        private void ProcessBeginValidateProcessImageCall(ISignal processingSignal)
        {
            Signal<Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.IProcessImageValidation.BeginValidateProcessImageParameters, bool> signal =
                Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.IProcessImageValidation.BeginValidateProcessImage.Cast(processingSignal);

            IProcessImageValidation frameProcessImageValidationInterface = this._FrameInterface.ProcessImageValidation;
            ProcessImageInfo processImageInfo = signal.Parameters.ProcessImageInfo;

            this._SignalProcessor.StartNestedAsyncSignal<Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame.IProcessImageValidation>(
                Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame.IProcessImageValidation.BeginValidateProcessImage,
                signal,
                this._Logger,
                this._LifetimeManager.ExecutionEngine,
                () =>
                {
                    if (frameProcessImageValidationInterface == null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The FrameUi interface is currently not available.");
                    }

                    if (processImageInfo == null)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, "The processImageInfo parameter is null.");
                    }
                },
                (progressCallback, asyncCallback) => frameProcessImageValidationInterface.BeginValidateProcessImage(processImageInfo, progressCallback, asyncCallback, null),
                asyncResult =>
                {
                    // The IAsyncResult is checked for null before it is passed to
                    // EndValidateProcessImage, and the frame's bool verdict becomes the result.
                    this.CheckParameters(asyncResult);
                    bool result = frameProcessImageValidationInterface.EndValidateProcessImage(asyncResult);
                    signal.SetExecutionResult(result);
                });
        }

        /// <summary>
        /// Cancellation goes to the frame through the execution engine's outgoing connector, the
        /// same direction as the Begin call.
        /// </summary>
        private void ProcessCancelValidateProcessImageCall(ISignal processingSignal)
        {
            var signal = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame.IProcessImageValidation.CancelValidateProcessImage.Cast(processingSignal);

            IProcessImageValidation frameProcessImageValidationInterface = this._FrameInterface.ProcessImageValidation;

            this._SignalProcessor.CancelNestedOperation(
                signal.Parameters.CancellingSignal,
                asyncResult => Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame.IProcessImageValidation.CancelValidateProcessImage.Execute(() => frameProcessImageValidationInterface.CancelValidateProcessImage(asyncResult), this._Logger, this._LifetimeManager.ExecutionEngine.OutgoingSignalConnector));

            signal.SetExecutionResult(VoidSignalResult.Value);
        }
        #endregion
    }
}
