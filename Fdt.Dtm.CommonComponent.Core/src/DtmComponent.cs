/*
 * Gathers the services a DTM works with into one context object. The constructor rejects any null
 * argument and keeps the services it exposes in read-only fields, and each property hands back the
 * same instance for the object's whole lifetime. The only state that can change later is the
 * parent communication channel: it starts as null and can be set from inside the assembly, so
 * readers must expect null until that happens.
 */
using System;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Contract.Topology;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;

namespace Fdt.Dtm.CommonComponent.Core
{
    /// <summary>
    ///     Implementation of the <see cref="IDtmComponent" /> interface.
    /// </summary>
    internal class DtmComponent : IDtmComponent
    {
		#region Fields

        private readonly IDtmLogger _Logger;

        private readonly IDtmRuntimeInformation _RuntimeInformation;

        private readonly IFrameApplication _FrameApplication;

        private readonly Fdt.Frame.Storage.IDataset _Dataset;

        private readonly IFunctionController _FunctionController;

        private readonly IDtmOperationController _DtmOperationController;

	    private readonly IChannelController _ChannelController;

	    /// <summary>
	    /// Volatile so that a channel assigned on one thread is seen by reads on other threads
	    /// without a lock; it holds null until the internal setter runs.
	    /// </summary>
	    private volatile IParentCommunicationChannel _ParentCommunicationChannel;
		#endregion Fields

        #region Constructors

        public DtmComponent(IDtmLogger logger, 
			ConcurrentSignalController concurrentSignalController,
			IDtmRuntimeInformation runtimeInformation,
			IFrameApplication frameApplication,
			Fdt.Frame.Storage.IDataset dataset,
			IFunctionController functionController, 
			IDtmOperationController dtmOperationController,
			IChannelController channelController)
        {
			// The checks run in parameter order, so when several arguments are null the exception
			// names the first one. No field is assigned until all checks pass.
			if (logger == null)
			{
                throw new ArgumentNullException("logger");
			}

            if (concurrentSignalController == null)
            {
                throw new ArgumentNullException("concurrentSignalController");
            }

			if (runtimeInformation == null)
			{
                throw new ArgumentNullException("runtimeInformation");
			}

		    if (frameApplication == null)
		    {
                throw new ArgumentNullException("frameApplication");
		    }

		    if (dataset == null)
		    {
                throw new ArgumentNullException("dataset");
		    }

		    if (functionController == null)
		    {
                throw new ArgumentNullException("functionController");
		    }

		    if (dtmOperationController == null)
		    {
                throw new ArgumentNullException("dtmOperationController");
		    }

	        if (channelController == null)
	        {
                throw new ArgumentNullException("channelController");
	        }

            _Logger = logger;
		    _RuntimeInformation = runtimeInformation;
		    _FrameApplication = frameApplication;
		    _Dataset = dataset;
		    _FunctionController = functionController;
		    _DtmOperationController = dtmOperationController;
		    _ChannelController = channelController;
		    // Null is also the field's default value. Until ParentCommunicationChannel is
		    // assigned, its getter returns null.
		    _ParentCommunicationChannel = null;
        }
        #endregion Constructors

        #region "Interface-Implementation 'ICommonContext'"
        /// <summary>
        ///     Gets uniform logging entry point for DTM.
        /// </summary>
        public IDtmLogger Logger
        {
            get
            {
                // This field is read-only and checked in the constructor, so this getter never
                // returns null; the same holds for the other service properties.
                return this._Logger;
            }
        }

        /// <summary>
        ///     Gets information about the used DTM-Runtime.
        /// </summary>
        public IDtmRuntimeInformation RuntimeInformation
        {
            get
            {
                return this._RuntimeInformation;
            }
        }

        /// <summary>
        ///     Gets object representing the FDT APPLICATIONMODEL.
        /// </summary>
        public IFrameApplication FrameApplication
        {
            get
            {
                return this._FrameApplication;
            }
        }

        /// <summary>
        ///     Gets generic access to the FDT storage mechanism.
        /// </summary>
        public Fdt.Frame.Storage.IDataset Dataset
        {
            get
            {
                return this._Dataset;
            }
        }

        /// <summary>
        ///     Gets function specific services provided through the DTM callback mechanism.
        /// </summary>
        public IFunctionController Functions
        {
            get
            {
                return this._FunctionController;
            }
        }

        /// <summary>
        ///     Gets the DTM operation controller, containing the logic for calling DTM operations.
        /// </summary>
        public IDtmOperationController DtmOperation
        {
            get
            {
                return this._DtmOperationController;
            }
        }

	    /// <summary>
	    /// Returns the channel controller passed to the constructor, which the constructor
	    /// guarantees is not null.
	    /// </summary>
	    public IChannelController Channels
	    {
			get { return _ChannelController; }
	    }

		public IParentCommunicationChannel ParentCommunicationChannel
		{
			get { return _ParentCommunicationChannel; }
			// Only code in this assembly can assign the channel, while outside code can only read
			// it. Each assignment replaces the previous channel, and assigning null puts the
			// property back in its initial state.
			internal set { _ParentCommunicationChannel = value; }
		}
    }
    #endregion "Interface-Implementation 'ICommonContext'"
}
