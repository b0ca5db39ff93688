/*
 * Wraps one signal as a ManualDtmOperation whose work is a supplied action, and keys a collection
 * of such operations by signal identifier. The name given to the base combines direction and
 * signal name, and the started and finished hooks are settable so the controller can invoke them
 * around execution. SignalOperationCollection lets the controller find an operation from a signal
 * or progress identifier.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

namespace Fdt.Dtm.CommonComponent.Core.SignalExecution
{
    //----------------------------------------------------------------------------------------------
    internal class SignalOperation : ManualDtmOperation
    {
        /// <summary>
        /// Captured once from signal.FullName in the constructor.
        /// </summary>
        private String _SignalName;
        private SignalDirection _SignalDirection;
        private ISignal _Signal;

        /// <summary>
        /// The action is wrapped in StartSignalExecution, so a null action throws only when the
        /// base runs the operation, not at construction.
        /// </summary>
        public SignalOperation(ISignal signal, SignalDirection signalDirection, Action action)
            : base(CreateOperationName(signal, signalDirection), (currentOperation, cancelToken) => StartSignalExecution(action))
        {
            if (signal == null)
                throw new ArgumentNullException("signal");

            _SignalDirection = signalDirection;
            Signal = signal;
            _SignalName = signal.FullName;
        }

        public SignalOperation(ISignal signal, SignalDirection signalDirection, Action action, AsyncCallback callback, Object state)
            : base(CreateOperationName(signal, signalDirection), cancelToken => StartSignalExecution(action), callback, state)
        {
            if (signal == null)
                throw new ArgumentNullException("signal");

            _SignalDirection = signalDirection;
            Signal = signal;
            _SignalName = signal.FullName;
        }

        public SignalDirection SignalDirection { get { return _SignalDirection; } }
        public ISignal Signal { get { return _Signal; } private set { _Signal = value; } }

        public String SignalName { get { return _SignalName; } }

        /// <summary>
        /// Joins the identifier's string form in brackets, a space and the stored name.
        /// </summary>
        public String SignalNameWithId { get { return "[" + _Signal.Identifier + "] " + _SignalName; } }

        internal override bool IsStartFinishOperationStepTwoAsynchronouslyRequired { get { return false; } }

        public Action<SignalOperation> OperationStartedAction { get; set; }
        public Action<SignalOperation> OperationFinishedAction { get; set; }

        //----------------------------------------------------------------------------------------------
        private static String CreateOperationName(ISignal signal, SignalDirection signalDirection)
        {
            // Example: Outgoing with FullName "X.Y" gives "Execute signal [Outgoing]: X.Y".
            return String.Format(CultureInfo.InvariantCulture, "Execute signal [{0}]: {1}", signalDirection, signal.FullName);
        }

        private static void StartSignalExecution(Action action)
        {
            if (action == null)
                throw new ArgumentNullException("action");

            action();
        }
    }


    //----------------------------------------------------------------------------------------------
    internal class SignalOperationCollection : KeyedCollection<Infrastructure.Runtime.RuntimeIdentifier, SignalOperation>
    {
        /// <summary>
        /// Uses Contains, then the indexer; a missing key returns false with a null value instead
        /// of the indexer's KeyNotFoundException.
        /// </summary>
        public bool TryGetValue(Infrastructure.Runtime.RuntimeIdentifier key, out SignalOperation value)
        {
            if (Contains(key))
            {
                value = this[key];
                return true;
            }

            value = null;
            return false;
        }

        protected override Infrastructure.Runtime.RuntimeIdentifier GetKeyForItem(SignalOperation item)
        {
            // The key comes from Signal, which is set only in the constructor, so an item's key
            // cannot change while it is stored; adding a duplicate identifier throws
            // ArgumentException.
            return item.Signal.Identifier;
        }
    }
}
