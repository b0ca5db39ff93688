using System;
using System.Collections.Generic;

namespace Fdt.Dtm.CommonComponent.Core.Managers.CommunicationManagement
{
    using Fdt.Communication;
    using Fdt.Dtm.CommonComponent.Contract.Topology;
    using Fdt.Dtm.CommonComponent.Core.SignalExecution;
    using static Fdt.Dtm.CommonComponent.Core.Signals.InternalSignal.CommonComponent;

    // WSP: DocEP DTM-V1R3: Annex A.12.2
    // WSP: DocEP DTM-V1R3: Annex A.12.3
    /// <summary>
    /// Class for ParentCommunicationChannel. That adapts the
    /// device DTM specific implementation of IParentCommunication to
    /// the IParentCommunciationChannel interface that is given as
    /// ChannelParameters to the device DTM via IFdtDM.BeginInitializeChannel.
    /// In addition that channel implementation controls which device
    /// DTM function parameter sets are be accepted and which methods of
    /// device DTM function parameters are to be called.
    /// </summary>
    internal class ParentCommunicationChannel : IParentCommunicationChannel
    {
        #region Data

        private readonly IEnumerable<BusCategory> _SupportedProtocols;

        private readonly InteractionController<DtmOnlineState> _InteractionController;

        private readonly IParentCommunication _ParentCommuncation;

        private readonly IScanning _ParentScanning;

        private readonly ISubscription _ParentSubscription;

        #endregion // Data

        #region Construction

        /// <summary>
        /// This constructs a new instance of the <see cref="ParentCommunicationChannel"/>
        /// type.
        /// </summary>
        /// <param name="interactionController">The interaction controller that is to be used.</param>
        /// <param name="parentCommunication">The parent communication that is to be used.</param>
        /// <param name="parentScanning">The parent scanning that is to be used.</param>
        /// <param name="parentSubscription">The parent event subscription that is to be used.</param>
        /// <param name="channelBusCategories">The bus categories that are to be supported.</param>
        public ParentCommunicationChannel(
            InteractionController<DtmOnlineState> interactionController,
            IParentCommunication parentCommunication,
            IScanning parentScanning,
            ISubscription parentSubscription,
            IEnumerable<BusCategory> channelBusCategories)
        {
            // Prüfung Übergabeparameter auf null.
            if (interactionController == null)
            {
                throw new ArgumentNullException("interactionController");
            }

            // Prüfung Übergabeparameter auf null.
            if (parentCommunication == null)
            {
                throw new ArgumentNullException("parentCommunication");
            }

            // Prüfung Übergabeparameter auf null.
            if (parentScanning == null)
            {
                throw new ArgumentNullException("parentScanning");
            }

            // Prüfung Übergabeparameter auf null.
            if (parentSubscription == null)
            {
                throw new ArgumentNullException("parentSubscription");
            }

            this._InteractionController = interactionController;
            this._SupportedProtocols = channelBusCategories;
            this._ParentCommuncation = parentCommunication;
            this._ParentScanning = parentScanning;
            this._ParentSubscription = parentSubscription;
            this.UseSequentialCommunication = false;
        }

        /// <summary>
        /// This constructs a new instance of the <see cref="ParentCommunicationChannel"/>
        /// type.
        /// </summary>
        /// <param name="interactionController">The interaction controller that is to be used.</param>
        /// <param name="parentCommunication">The parent communication that is to be used.</param>
        /// <param name="parentScanning">The parent scanning that is to be used.</param>
        /// <param name="channelBusCategories">The bus categories that are to be supported.</param>
        public ParentCommunicationChannel(
            InteractionController<DtmOnlineState> interactionController,
            IParentCommunication parentCommunication,
            IScanning parentScanning,
            IEnumerable<BusCategory> channelBusCategories)
        {
            // Prüfung Übergabeparameter auf null.
            if (interactionController == null)
            {
                throw new ArgumentNullException("interactionController");
            }

            // Prüfung Übergabeparameter auf null.
            if (parentCommunication == null)
            {
                throw new ArgumentNullException("parentCommunication");
            }

            // Prüfung Übergabeparameter auf null.
            if (parentScanning == null)
            {
                throw new ArgumentNullException("parentScanning");
            }

            this._InteractionController = interactionController;
            this._SupportedProtocols = channelBusCategories;
            this._ParentCommuncation = parentCommunication;
            this._ParentScanning = parentScanning;
            this._ParentSubscription = null;
            this.UseSequentialCommunication = false;
        }

        /// <summary>
        /// This constructs a new instance of the <see cref="ParentCommunicationChannel"/>
        /// type.
        /// </summary>
        /// <param name="interactionController">The interaction controller that is to be used.</param>
        /// <param name="parentCommunication">The parent communication that is to be used.</param>
        /// <param name="parentSubscription">The parent event subscription that is to be used.</param>
        /// <param name="channelBusCategories">The bus categories that are to be supported.</param>
        public ParentCommunicationChannel(
            InteractionController<DtmOnlineState> interactionController,
            IParentCommunication parentCommunication,
            ISubscription parentSubscription,
            IEnumerable<BusCategory> channelBusCategories)
        {
            // Prüfung Übergabeparameter auf null.
            if (interactionController == null)
            {
                throw new ArgumentNullException("interactionController");
            }

            // Prüfung Übergabeparameter auf null.
            if (parentCommunication == null)
            {
                throw new ArgumentNullException("parentCommunication");
            }

            // Prüfung Übergabeparameter auf null.
            if (parentSubscription == null)
            {
                throw new ArgumentNullException("parentSubscription");
            }

            this._InteractionController = interactionController;
            this._SupportedProtocols = channelBusCategories;
            this._ParentCommuncation = parentCommunication;
            this._ParentScanning = null;
            this._ParentSubscription = parentSubscription;
            this.UseSequentialCommunication = false;
        }

        /// <summary>
        /// This constructs a new instance of the <see cref="ParentCommunicationChannel"/>
        /// type.
        /// </summary>
        /// <param name="interactionController">The interaction controller that is to be used.</param>
        /// <param name="parentCommunication">The parent communication that is to be used.</param>
        /// <param name="channelBusCategories">The bus categories that are to be supported.</param>
        public ParentCommunicationChannel(
            InteractionController<DtmOnlineState> interactionController,
            IParentCommunication parentCommunication,
            IEnumerable<BusCategory> channelBusCategories)
        {
            // Prüfung Übergabeparameter auf null.
            if (interactionController == null)
            {
                throw new ArgumentNullException("interactionController");
            }

            // Prüfung Übergabeparameter auf null.
            if (parentCommunication == null)
            {
                throw new ArgumentNullException("parentCommunication");
            }

            this._InteractionController = interactionController;
            this._SupportedProtocols = channelBusCategories;
            this._ParentCommuncation = parentCommunication;
            this._ParentScanning = null;
            this._ParentSubscription = null;
            this.UseSequentialCommunication = false;
        }

        #endregion // Construction

        #region Properties

        /// <inheritdoc />
        public IParentCommunication Communication
        {
            get
            {
                this._InteractionController.CheckReleasedState();
                return this._ParentCommuncation;
            }
        }

        /// <inheritdoc />
        public IScanning Scanning
        {
            get
            {
                this._InteractionController.CheckReleasedState();
                return this._ParentScanning;
            }
        }

        /// <inheritdoc />
        public ISubscription Subscription
        {
            get
            {
                this._InteractionController.CheckReleasedState();
                return this._ParentSubscription;
            }
        }

        /// <inheritdoc />
        public IEnumerable<BusCategory> SupportedProtocols
        {
            get
            {
                this._InteractionController.CheckReleasedState();
                return this._SupportedProtocols;
            }
        }

        /// <inheritdoc />
        public bool UseSequentialCommunication { get; set; }

        #endregion
    }
}
