/*
 * Base class for the signal adapters: each adapter keeps its parent and answers connector and
 * logger requests by asking that parent again on every access. Adapters nested under one another
 * therefore see the values of the first ancestor that supplies them itself, and no value is
 * cached.
 */
using System;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;


namespace Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters
{
    internal abstract class SignalAdapter : ISignalAdapter
    {
        private readonly ISignalAdapter _Parent;

        protected SignalAdapter(ISignalAdapter parent)
        {
            // Rejecting null here lets every property below dereference _Parent without a check.
            if (parent == null)
                throw new ArgumentNullException("parent");
            _Parent = parent;
        }

        protected IInteractionControllerSignalConnector IncomingSignalConnector
        {
            get { return _Parent.IncomingSignalConnector; }
        }

        protected DtmLogger Logger
        {
            get { return _Parent.Logger; }
        }

        #region ISignalAdapter Members

        /// <summary>
        /// These explicit interface members let a child adapter, which sees this object only as
        /// ISignalAdapter, reach the same values. OutgoingSignalConnector is exposed only in this
        /// form and has no protected counterpart.
        /// </summary>
        IInteractionControllerSignalConnector ISignalAdapter.IncomingSignalConnector
        {
            get { return _Parent.IncomingSignalConnector; }
        }

        IInteractionControllerSignalConnector ISignalAdapter.OutgoingSignalConnector
        {
            get { return _Parent.OutgoingSignalConnector; }
        }

        DtmLogger ISignalAdapter.Logger
        {
            get { return _Parent.Logger; }
        }

        #endregion
    }
}
