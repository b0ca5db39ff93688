/*
 * Describes one attempted state change of a StateMachine. An allowed transition carries a finish
 * callback that runs at most once, while a declined one carries a reason and has no callback.
 * Waiters block on a completion event that SetCompleted signals.
 */
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

using System;
using System.Threading;

namespace Fdt.Dtm.CommonComponent.Infrastructure.StateMachines
{
    public sealed class Transition<TState, TSignal>
    {
        /// <summary>
        /// The null check runs after the private constructor has already stored the fields; a null
        /// finish still throws before the object is handed out.
        /// </summary>
        internal Transition(StateMachine<TState, TSignal> owner, TSignal signal, bool isParallel, TState sourceState, TState targetState, Action<Transition<TState, TSignal>, Exception> finish)
            : this(owner, signal, true, isParallel, sourceState, targetState, finish)
        {
            if (finish == null)
                throw new ArgumentNullException("finish");
        }

        /// <summary>
        /// Declined transitions must give a non-empty reason; needsWaitForCurrentTransition is
        /// stored only on this path, so allowed transitions always report false.
        /// </summary>
        internal Transition(StateMachine<TState, TSignal> owner, TSignal signal, bool isParallel, TState sourceState, TState targetState, string declineReason, bool needsWaitForCurrentTransition = false)
            : this(owner, signal, false, isParallel, sourceState, targetState, null)
        {
            if (String.IsNullOrEmpty(declineReason))
                throw new ArgumentNullException("declineReason");
            _DeclineReason = declineReason;
            _NeedsWaitForCurrentTransition = needsWaitForCurrentTransition;
        }

        private Transition(StateMachine<TState, TSignal> owner, TSignal signal, bool allowed, bool isParallel, TState sourceState, TState targetState, Action<Transition<TState, TSignal>, Exception> finish)
        {
            _Owner = owner;
            _Signal = signal;
            _Allowed = allowed;
            _IsParallel = isParallel;
            _SourceState = sourceState;
            _TargetState = targetState;
            _Finish = finish;
            // Declined transitions pass true here and allowed ones pass false, so the completion
            // event is set up differently for the two kinds.
            _CompletedEvent = new CompletedEvent(finish == null);
            _NeedsWaitForCurrentTransition = false;
            _DeclineReason = null;
        }

        public TSignal Signal
        {
            get { return _Signal; }
        }

        public bool Allowed
        {
            get { return _Allowed; }
        }

        public bool IsParallel
        {
            get { return _IsParallel; }
        }

        /// <summary>
        /// True from the start for a declined transition, and for an allowed one as soon as
        /// FinishTransition has cleared _Finish, which happens just before the callback runs.
        /// </summary>
        public bool IsFinished
        {
            get { return _Finish == null; }
        }

        public TState SourceState
        {
            get { return _SourceState; }
        }

        public TState TargetState
        {
            get { return _TargetState; }
        }

        public void Wait()
        {
            _CompletedEvent.Wait();
        }

        public bool Wait(int millisecondsTimeout)
        {
            return _CompletedEvent.Wait(millisecondsTimeout);
        }

        public void Finish()
        {
            FinishTransition();
        }

        /// <summary>
        /// A null exception is rejected, so a finish without an error must use the parameterless
        /// overload.
        /// </summary>
        public void Finish(Exception unhandledException)
        {
            if (unhandledException == null)
                throw new ArgumentNullException("unhandledException");

            FinishTransition(unhandledException);
        }

        /// <summary>
        /// CompareExchange lets exactly one caller swap the callback for null; repeated or
        /// concurrent calls either read null or lose the exchange and return without invoking it.
        /// For example, when two threads call Finish at once, one runs finish(this, exception) on
        /// its own thread and the other does nothing.
        /// </summary>
        private void FinishTransition(Exception unhandledException = null)
        {
            var finish = _Finish;
            if (finish == null)
                return;

            if (Interlocked.CompareExchange(ref _Finish, null, finish) == finish)
                finish(this, unhandledException);
        }

        internal void SetCompleted()
        {
            _CompletedEvent.SetCompleted();
        }

        internal bool NeedsWaitForCurrentTransition
        {
            get { return _NeedsWaitForCurrentTransition; }
        }

        internal string DeclineReason
        {
            get { return _DeclineReason; }
        }

        private readonly StateMachine<TState, TSignal> _Owner;
        /// <summary>
        /// Not readonly because FinishTransition clears it atomically.
        /// </summary>
        private Action<Transition<TState, TSignal>, Exception> _Finish;
        private readonly CompletedEvent _CompletedEvent;
        private readonly TSignal _Signal;
        private readonly bool _Allowed;
        private readonly bool _IsParallel;
        private readonly TState _SourceState;
        private readonly TState _TargetState;
        private readonly bool _NeedsWaitForCurrentTransition;
        private readonly string _DeclineReason;
    }
}
