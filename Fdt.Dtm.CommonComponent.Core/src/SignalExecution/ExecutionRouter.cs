/*
 * Dispatches incoming signals to one of six manager connectors: lifetime, configuration,
 * parameter, topology, function or communication. The constructor fills a SignalProcessor with a
 * routing table that maps either a whole signal interface or a single signal value to one of the
 * private SendTo methods. Execute passes each container to that processor under the signal's
 * identifier. The action registered for that identifier wraps the signal in a new container whose
 * start and finish delegates call back into this router's processor. The manager properties must
 * be set before a signal routed to them arrives, because the SendTo methods call them without a
 * null check.
 */
using System;
using Fdt.Dtm.CommonComponent.Core.Signals;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.Frame;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.ChildCommunicationChannel;
using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm;
using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Frame.Storage;
using static Fdt.Dtm.CommonComponent.Core.Signals.InternalSignal.CommonComponent;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using ICommunicationChannel = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.ICommunicationChannel;

namespace Fdt.Dtm.CommonComponent.Core.SignalExecution
{
    /// <summary>
    /// Implements ISignalConnector itself, so callers hand it a SignalExecutionContainer in the
    /// same way the router hands one to each manager.
    /// </summary>
    internal class ExecutionRouter : ISignalConnector
    {
        #region Fields

        /// <summary>
        /// Owned by this router and never reassigned after construction; the two routing
        /// configuration methods and the SignalStarted and SignalFinished callbacks all act on this
        /// one instance.
        /// </summary>
        private readonly SignalProcessor _SignalProcessor;
        /// <summary>
        /// Backing field of the CommunicationManager property; the other five managers use
        /// auto-properties, so this is the only manager reference kept in an explicit field.
        /// </summary>
        private ISignalConnector _CommunicationManager;

        #endregion

        #region Construction

        /// <summary>
        /// This constructor is used to create a new instance of the <see cref="ExecutionRouter" /> class.
        /// </summary>
        /// <param name="logger">The logger to be used.</param>
        public ExecutionRouter(DtmLogger logger)
        {
            // The processor must exist before the two Configure calls below, since both register
            // their routes on it.
            this._SignalProcessor = new SignalProcessor(logger, "ExecutionRouter");
            // FDT signal routes are registered first and the common component's own signal routes
            // second, all into the same processor, so every route exists before the constructor
            // returns.
            this.ConfigureFdtSignalRouting();
            this.ConfigureInternalSignalRouting();
        }

        #endregion

        #region Methods

        /// <summary>
        /// This method is called by the component to execute the method registered at the input
        /// signal.
        /// </summary>
        /// <param name="signalExecutionContainer">
        /// The container containing the signal which should be executed - Must not be null.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// The argument <paramref name="signalExecutionContainer" /> is null.
        /// </exception>
        public void Execute(SignalExecutionContainer signalExecutionContainer)
        {
            // Rejects a null container before its Signal is read to get the identifier.
            if (null == signalExecutionContainer)
            {
                throw new ArgumentNullException("signalExecutionContainer");
            }

            // The signal's identifier is the key the processor matches against the routes
            // registered in the constructor, and the whole container travels with it.
            this._SignalProcessor.StartAsynchronousSignalProcessing(
                signalExecutionContainer.Signal.Identifier,
                                                                    signalExecutionContainer,
                                                                    true);
        }

        /// <summary>
        /// Used as the finish delegate of every container the SendTo methods build; it reports the
        /// end of the signal to this router's processor by its identifier.
        /// </summary>
        private void SignalFinished(ISignal signal)
        {
            this._SignalProcessor.EndProcessSignal(signal.Identifier);
        }

        /// <summary>
        /// Used as the start delegate of every forwarded container; it and SignalFinished both pass
        /// Signal.Identifier, so the begin and end of one signal reach the processor under the same
        /// key.
        /// </summary>
        private void SignalStarted(ISignal signal)
        {
            this._SignalProcessor.BeginProcessSignal(signal.Identifier);
        }

        /// <summary>
        /// Generic overloads register a route for a whole signal interface, and non-generic
        /// overloads register a route for one named signal value. IDtm is registered both ways in
        /// this method.
        /// </summary>
        private void ConfigureFdtSignalRouting()
        {
            // Dtm Signals
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Dtm.IDtm>(this.SendToLifetimeManager);
            // Alongside the IDtm-wide route to the lifetime manager registered just above, these
            // four single IDtm signals go to the configuration manager and the next three go to
            // the communication manager. Which of two matching registrations applies is decided
            // inside SignalProcessor.
            this._SignalProcessor.RegisterProcessingAction(Signals.FdtSignal.Dtm.IDtm.DtmSystemGuiLabel, this.SendToConfigurationManager);
            this._SignalProcessor.RegisterProcessingAction(Signals.FdtSignal.Dtm.IDtm.DtmSystemTag, this.SendToConfigurationManager);
            this._SignalProcessor.RegisterProcessingAction(Signals.FdtSignal.Dtm.IDtm.ActiveType, this.SendToConfigurationManager);
            this._SignalProcessor.RegisterProcessingAction(Signals.FdtSignal.Dtm.IDtm.FdtVersion, this.SendToConfigurationManager);
            this._SignalProcessor.RegisterProcessingAction(Signals.FdtSignal.Dtm.IDtm.EnableCommunication, this.SendToCommunicationManager);
            this._SignalProcessor.RegisterProcessingAction(Signals.FdtSignal.Dtm.IDtm.DisableCommunication, this.SendToCommunicationManager);
            this._SignalProcessor.RegisterProcessingAction(Signals.FdtSignal.Dtm.IDtm.StopCommunication, this.SendToCommunicationManager);
            // IDtmInformation shares the configuration manager with the single IDtm label, tag,
            // type and version signals registered above.
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Dtm.IDtmInformation>(this.SendToConfigurationManager);
            // The UI messaging interface goes to the function manager, while the plain
            // IDtmMessaging on the next line goes to the topology manager.
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Dtm.IDtmUiMessaging>(this.SendToFunctionManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Dtm.IDtmMessaging>(this.SendToTopologyManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Dtm.IFunction>(this.SendToFunctionManager);
            this._SignalProcessor.RegisterProcessingAction<ICommandFunction>(this.SendToFunctionManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Dtm.INetworkData>(this.SendToTopologyManager);
            
            // The Dtm data, validation, comparison, reporting and child event interfaces from here
            // to IChildDtmEvents all route to the parameter manager.
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Dtm.IInstanceData>(this.SendToParameterManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Dtm.IDeviceData>(this.SendToParameterManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Dtm.IProcessData>(this.SendToParameterManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Dtm.IProcessImage>(this.SendToParameterManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Dtm.INetworkInfoValidation>(this.SendToParameterManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Dtm.IComparison>(this.SendToParameterManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Dtm.IReporting>(this.SendToParameterManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Dtm.IChildDtmEvents>(this.SendToParameterManager);
            
            // ChannelModel
            this._SignalProcessor.RegisterProcessingAction<IChannels>(this.SendToTopologyManager);
            // Channel and port signals belong to the topology manager, the same target as the
            // Frame.DtmProxy port route further down.
            this._SignalProcessor.RegisterProcessingAction<IPorts>(this.SendToTopologyManager);

            // Roles
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Dtm.IDtmRoleAccess>(this.SendToLifetimeManager);
            // The AccessControl custom configuration interfaces go to the parameter manager, while
            // IDtmRoleAccess just above goes to the lifetime manager.
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Dtm.AccessControl.IDeviceCustomConfiguration>
                (this.SendToParameterManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Dtm.AccessControl.IInstanceCustomConfiguration>
                (this.SendToParameterManager);

            // Frame
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Frame.Storage.IDataset>(
                this.SendToParameterManager);
            
            // Frame.DtmProxy
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Frame.DtmProxy.IComparison>(this.SendToTopologyManager);
            // Every Frame.DtmProxy interface goes to the topology manager, including IDeviceData,
            // IInstanceData and IProcessData. The Dtm interfaces with the same short names go to
            // the parameter manager, so the namespace, not the short name, selects the route.
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Frame.DtmProxy.IDeviceData>(this.SendToTopologyManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Frame.DtmProxy.IDtmMessaging>(this.SendToTopologyManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Frame.DtmProxy.IDtmProxy>(this.SendToTopologyManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Frame.DtmProxy.IHardwareInformation>(this.SendToTopologyManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Frame.DtmProxy.IInstanceData>(this.SendToTopologyManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Frame.DtmProxy.INetworkData>(this.SendToTopologyManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Frame.DtmProxy.IPorts>(this.SendToTopologyManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Frame.DtmProxy.IProcessData>(this.SendToTopologyManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Frame.DtmProxy.IReporting>(this.SendToTopologyManager);
            
            // Communication
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Dtm.IOnlineOperation>(this.SendToCommunicationManager);

            // HardwareInformation
            this._SignalProcessor.RegisterProcessingAction<Signals.FdtSignal.Dtm.IHardwareInformation>(this.SendToCommunicationManager);

            // CommunicationChannel
            this._SignalProcessor.RegisterProcessingAction(
                ICommunicationChannel.ChildChannel.Communication, this.SendToTopologyManager);
            this._SignalProcessor.RegisterProcessingAction(
                ICommunicationChannel.ChildChannel.Scanning, this.SendToTopologyManager);
            this._SignalProcessor.RegisterProcessingAction(
                ICommunicationChannel.ChildChannel.Subscription, this.SendToTopologyManager);
            this._SignalProcessor.RegisterProcessingAction(
                ICommunicationChannel.ChildChannel.SubTopology, this.SendToTopologyManager);
            this._SignalProcessor.RegisterProcessingAction(
                ICommunicationChannel.ChildChannel.SupportedProtocols, this.SendToTopologyManager);
            // ICommunication, IScanning and ISubscription route to the communication manager,
            // unlike the single ChildChannel values above, which go to the topology manager. For
            // example, the ChildChannel.Communication value is routed to topology, while signals
            // of ChildChannel.ICommunication are routed to communication. ISubTopology stays with
            // the topology manager, like the SubTopology value.
            this._SignalProcessor.RegisterProcessingAction<ICommunicationChannel.ChildChannel.ICommunication>(
                this.SendToCommunicationManager);
            this._SignalProcessor.RegisterProcessingAction<ICommunicationChannel.ChildChannel.IScanning>(
                this.SendToCommunicationManager);
            this._SignalProcessor.RegisterProcessingAction<ICommunicationChannel.ChildChannel.ISubscription>(
                this.SendToCommunicationManager);
            this._SignalProcessor.RegisterProcessingAction<ICommunicationChannel.ChildChannel.ISubTopology>(
                this.SendToTopologyManager);

            // ParentCommunicationChannel
            this._SignalProcessor.RegisterProcessingAction(ICommunicationChannel.ParentChannel.SupportedProtocols.Get,
                                                           this.SendToCommunicationManager);
            // On the parent side, only SupportedProtocols.Get is registered as a single value. It
            // and all three ParentChannel interfaces go to the communication manager, so no parent
            // channel signal reaches the topology manager.
            this._SignalProcessor.RegisterProcessingAction<ICommunicationChannel.ParentChannel.ICommunication>(
                this.SendToCommunicationManager);
            this._SignalProcessor.RegisterProcessingAction<ICommunicationChannel.ParentChannel.IScanning>(
                this.SendToCommunicationManager);
            this._SignalProcessor.RegisterProcessingAction<ICommunicationChannel.ParentChannel.ISubscription>(
                this.SendToCommunicationManager);
        }

        /// <summary>
        /// Registers routes for the CustomCodeSignal and InternalSignal interfaces. It runs after
        /// ConfigureFdtSignalRouting and uses the same processor, so both sets of routes live in
        /// one table.
        /// </summary>
        private void ConfigureInternalSignalRouting()
        {
            // Dtm Signals : CommonComponent
            this._SignalProcessor.RegisterProcessingAction<IDtmLifetimeInformation>(this.SendToConfigurationManager);
            // Lifetime information goes to the configuration manager, while function control goes
            // to the function manager.
            this._SignalProcessor.RegisterProcessingAction<IFunctionController>(this.SendToFunctionManager);

            // Communication : CommonComponent
            this._SignalProcessor.RegisterProcessingAction<Signals.CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication>(
                this.SendToCommunicationManager);
            // The common component's parent channel interfaces mirror the FDT ParentChannel routes
            // and likewise go to the communication manager.
            this._SignalProcessor.RegisterProcessingAction<Signals.CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IScanning>(
                this.SendToCommunicationManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription>(
                this.SendToCommunicationManager);
            // IChannelController goes to the topology manager, although the parent channel
            // interfaces around it go to the communication manager.
            this._SignalProcessor.RegisterProcessingAction<IChannelController>(this.SendToTopologyManager);
            // These two single callback values of the child channel interfaces are registered on
            // their own and go to the communication manager. The interface name IChildSubscribtion
            // is used as declared.
            this._SignalProcessor.RegisterProcessingAction(
                IChildSubscribtion.SubscriptionCallback,
                this.SendToCommunicationManager);
            this._SignalProcessor.RegisterProcessingAction(
                IChildCommunication.AbortCallback,
                this.SendToCommunicationManager);

            // Router
            this._SignalProcessor.RegisterProcessingAction<CommunicationManager>(this.SendToCommunicationManager);

            // Topology
            this._SignalProcessor.RegisterProcessingAction<Signals.CustomCodeSignal.CommonComponent.INetworkData>(this.SendToTopologyManager);

            // Communication
            this._SignalProcessor.RegisterProcessingAction<Signals.CustomCodeSignal.CommonComponent.IOnlineOperation>(this.SendToCommunicationManager);
            
            // Parameter
            this._SignalProcessor.RegisterProcessingAction<Signals.CustomCodeSignal.CommonComponent.IInstanceData>(this.SendToParameterManager);
            // The custom-code data interfaces mirror the FdtSignal.Dtm data interfaces and share
            // their target, the parameter manager.
            this._SignalProcessor.RegisterProcessingAction<Signals.CustomCodeSignal.CommonComponent.IDeviceData>(this.SendToParameterManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.CustomCodeSignal.CommonComponent.IProcessData>(this.SendToParameterManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.CustomCodeSignal.CommonComponent.IProcessImage>(this.SendToParameterManager);

            // FDT2.0
            this._SignalProcessor.RegisterProcessingAction<IDtmMessageConnector>(this.SendToTopologyManager);

            // Frame
            this._SignalProcessor.RegisterProcessingAction<Signals.CustomCodeSignal.CommonComponent.Frame.IFrameApplication>(
                this.SendToLifetimeManager);
            // Frame UI and progress UI signals go to the function manager. IFrameApplication above
            // and IAuditTrail below go to the lifetime manager.
            this._SignalProcessor.RegisterProcessingAction<Signals.CustomCodeSignal.CommonComponent.Frame.IFrameUi>(this.SendToFunctionManager);
            this._SignalProcessor.RegisterProcessingAction<IProgressUi>(this.SendToFunctionManager);
            // Logical and physical topology signals from the frame both route to the topology
            // manager.
            this._SignalProcessor.RegisterProcessingAction<ITopology>(this.SendToTopologyManager);
            this._SignalProcessor.RegisterProcessingAction<IPhysicalTopology>(this.SendToTopologyManager);
            this._SignalProcessor.RegisterProcessingAction<IAuditTrail>(this.SendToLifetimeManager);
            // Process image validation goes to the parameter manager, the same target as the
            // IProcessImage route registered above.
            this._SignalProcessor.RegisterProcessingAction<IProcessImageValidation>(
                this.SendToParameterManager);

            // Frame.DtmProxy
            this._SignalProcessor.RegisterProcessingAction<Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.IComparison>(
                this.SendToTopologyManager);
            // As with the FDT DtmProxy routes, every custom-code Frame.DtmProxy interface from
            // IComparison to IReporting goes to the topology manager.
            this._SignalProcessor.RegisterProcessingAction<Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDeviceData>(
                this.SendToTopologyManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmMessaging>(
                this.SendToTopologyManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy>(
                this.SendToTopologyManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.IHardwareInformation>(
                this.SendToTopologyManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.IInstanceData>(
                this.SendToTopologyManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.INetworkData>(
                this.SendToTopologyManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.IPorts>(
                this.SendToTopologyManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.IProcessData>(
                this.SendToTopologyManager);
            this._SignalProcessor.RegisterProcessingAction<Signals.CustomCodeSignal.CommonComponent.Frame.DtmProxy.IReporting>(
                this.SendToTopologyManager);
        }

        /// <summary>
        /// The six SendTo methods differ only in the target property. Each builds a new container
        /// from the signal alone and attaches this router's SignalStarted and SignalFinished, so
        /// the target manager's start and finish reports reach this router's processor.
        /// </summary>
        private void SendToLifetimeManager(ISignal signal)
        {
            // Throws NullReferenceException if LifetimeManager was never assigned before a
            // lifetime-routed signal arrives.
            this.LifetimeManager.Execute(new SignalExecutionContainer(signal,
                                                                      this.SignalStarted,
                                                                      this.SignalFinished));
        }

        private void SendToConfigurationManager(ISignal signal)
        {
            // Receives both interface-wide routes, such as IDtmInformation, and the single IDtm
            // signals registered for configuration; throws NullReferenceException while
            // ConfigurationManager is unset.
            this.ConfigurationManager.Execute(new SignalExecutionContainer(signal,
                                                                           this.SignalStarted,
                                                                           this.SignalFinished));
        }

        private void SendToParameterManager(ISignal signal)
        {
            // Throws NullReferenceException while ParameterManager is unset; the manager receives
            // the signal object unchanged inside the new container.
            this.ParameterManager.Execute(new SignalExecutionContainer(signal,
                                                                       this.SignalStarted,
                                                                       this.SignalFinished));
        }

        private void SendToTopologyManager(ISignal signal)
        {
            // Receives the largest group of routes, including all DtmProxy interfaces and the
            // single child channel values; throws NullReferenceException while TopologyManager is
            // unset.
            this.TopologyManager.Execute(new SignalExecutionContainer(signal,
                                                                      this.SignalStarted,
                                                                      this.SignalFinished));
        }

        private void SendToFunctionManager(ISignal signal)
        {
            // Throws NullReferenceException while FunctionManager is unset; UI, progress and
            // function signals reach the manager by this path.
            this.FunctionManager.Execute(new SignalExecutionContainer(signal,
                                                                      this.SignalStarted,
                                                                      this.SignalFinished));
        }

        private void SendToCommunicationManager(ISignal signal)
        {
            // Reads the value through the property getter, which returns _CommunicationManager;
            // the method throws NullReferenceException while that field is null.
            this.CommunicationManager.Execute(new SignalExecutionContainer(signal,
                                                                           this.SignalStarted,
                                                                           this.SignalFinished));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the instance of the Lifetime Manager.
        /// </summary>
        public ISignalConnector LifetimeManager { private get; set; }

        /// <summary>
        /// Gets or sets the instance of the Configuration Manager.
        /// </summary>
        public ISignalConnector ConfigurationManager { private get; set; }

        /// <summary>
        /// Gets or sets the instance of the Parameter Manager.
        /// </summary>
        public ISignalConnector ParameterManager { private get; set; }

        /// <summary>
        /// Gets or sets the instance of the Topology Manager.
        /// </summary>
        public ISignalConnector TopologyManager { private get; set; }

        /// <summary>
        /// Gets or sets the instance of the Function Manager.
        /// </summary>
        public ISignalConnector FunctionManager { private get; set; }

        /// <summary>
        /// Gets or sets the instance of the Communication Manager.
        /// </summary>
        public ISignalConnector CommunicationManager
        {
            // The getter is private, so outside code can assign the communication manager but can
            // never read it back; the same holds for the other five manager properties.
            private get
            {
                return this._CommunicationManager;
            }
            set
            {
                // A new value affects only signals forwarded after the assignment, since each
                // SendTo call reads the property at the moment it runs; containers already handed
                // to the previous manager stay with it.
                this._CommunicationManager = value;
            }
        }

        #endregion
    }
}
