/*
 * Keeps signals whose types are registered as concurrent to each other from running at the same
 * time. A signal that collides with one already running is parked, and it is replayed when the
 * running one finishes. StartSignalExecution either runs the callback at once or records it for
 * later. FinishSignalExecution removes the finished signal's entry and resubmits the signals that
 * waited on it. The shared dictionary maps each running signal to its waiters and is guarded by
 * locking on itself. Every start of a concurrent signal must be paired with a finish for a signal
 * of the same type, or its waiters stay parked.
 */
namespace Fdt.Dtm.CommonComponent.Core.SignalExecution
{
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using Fdt.Dtm.CommonComponent.Core.Signals;
   using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.ParentCommunicationChannel;
   using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel;
   using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel.ChildCommunicationChannel;
   using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm;
   using static Fdt.Dtm.CommonComponent.Core.Signals.InternalSignal.CommonComponent;
   using JetBrains.Annotations;
   using ICommunicationChannelChild = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.ICommunicationChannel.ChildChannel.ICommunication;
   using ICommunicationChannelParent = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.ICommunicationChannel.ParentChannel.ICommunication;

   internal sealed class ConcurrentSignalController
   {
      /// <summary>
      /// The key is a running signal, compared only by signal type. The value stays null until a
      /// first waiter arrives, and then holds the waiters in arrival order.
      /// </summary>
      private readonly Dictionary<ConcurrentSignal, List<PendingSignal>> _ConcurrentSignals;

      /// <summary>
      /// Registers the pairs of signal types that must not overlap. C# runs this once, before the
      /// first instance is created, so the table is in place before any signal passes through;
      /// IsConcurrent and IsConcurrentTo read it back.
      /// </summary>
      static ConcurrentSignalController()
      {
         // IDtm
         IDtm.EnableCommunication.MakeConcurrent(IParentCommunication.Connect.Begin);
         IDtm.EnableCommunication.MakeConcurrent(IScanning.BeginScanRequest);

         ICommunicationChannelParent.AbortCallback.MakeConcurrent(IParentCommunication.Disconnect.Begin);
         ICommunicationChannelParent.AbortCallback.MakeConcurrent(IParentCommunication.Connect.Begin);

         ICommunicationChannelParent.AbortCallback.MakeConcurrent(
            IParentCommunication.SetDeviceTypeCheckResult);

         IChildCommunication.AbortCallback.MakeConcurrent(
            ICommunicationChannelChild.BeginDisconnect);

         IChildCommunication.AbortCallback.MakeConcurrent(
            ICommunicationChannelChild.BeginConnect);

         // CommunicationManager
         CommunicationManager.RaiseOnlineStateChangedEvent.MakeConcurrent(ICommunicationController.StartCommunication);
         CommunicationManager.RaiseOnlineStateChangedEvent.MakeConcurrent(ICommunicationController.StopCommunication.End);
         CommunicationManager.RaiseOnlineStateChangedEvent.MakeConcurrent(ICommunicationController.DisableCommunication);

         CommunicationManager.RaiseOnlineStateChangedEvent.MakeConcurrent(IParentCommunication.Connect.Begin);
         CommunicationManager.RaiseOnlineStateChangedEvent.MakeConcurrent(IParentCommunication.Connect.End);
         CommunicationManager.RaiseOnlineStateChangedEvent.MakeConcurrent(IParentCommunication.Disconnect.Begin);
         CommunicationManager.RaiseOnlineStateChangedEvent.MakeConcurrent(IParentCommunication.Disconnect.End);
         CommunicationManager.RaiseOnlineStateChangedEvent.MakeConcurrent(IParentCommunication.AbortCallback);
         CommunicationManager.RaiseOnlineStateChangedEvent.MakeConcurrent(
            IParentCommunication.SetDeviceTypeCheckResult);
      }

      public ConcurrentSignalController()
      {
         _ConcurrentSignals = new Dictionary<ConcurrentSignal, List<PendingSignal>>();
      }

      /// <summary>
      /// Signals whose type is not marked concurrent skip all bookkeeping and run synchronously on
      /// the caller's thread. A marked signal may instead run later, on the thread that calls
      /// FinishSignalExecution for the signal blocking it.
      /// </summary>
      public void StartSignalExecution([NotNull] ISignal signal, [NotNull] Action executeSignal)
      {
         if (signal == null)
         {
            throw new ArgumentNullException("signal");
         }

         if (executeSignal == null)
         {
            throw new ArgumentNullException("executeSignal");
         }

         if (signal.Type.IsConcurrent())
         {
            var concurrentSignal = CreateConcurrentSignal(signal);
            StartSignalExecution(concurrentSignal, executeSignal);
         }
         else
         {
            executeSignal();
         }
      }

      public void FinishSignalExecution([NotNull] ISignal signal)
      {
         if (signal == null)
         {
            throw new ArgumentNullException("signal");
         }

         // Non-concurrent signals were never recorded, so there is nothing to release.
         if (signal.Type.IsConcurrent())
         {
            List<PendingSignal> pendingSignals;

            var signals = _ConcurrentSignals;
            // The entry is taken and removed under the lock, but the waiters are replayed after it
            // is released; the private overload takes the lock itself and runs callbacks only
            // outside it.
            lock (signals)
            {
               var concurrentSignal = CreateConcurrentSignal(signal);

               // If no entry exists for this type, pendingSignals stays null and Remove does
               // nothing.
               _ConcurrentSignals.TryGetValue(concurrentSignal, out pendingSignals);

               _ConcurrentSignals.Remove(concurrentSignal);
            }

            if (pendingSignals != null)
            {
               // Waiters are replayed in arrival order. The first finds no conflicting key,
               // becomes the new key and runs on this thread, and later ones that collide with it
               // are parked again under it. Example: with waiters B and C of one type, B is added
               // as key and runs, and C goes into B's list.
               foreach (var entry in pendingSignals)
               {
                  StartSignalExecution(entry.Signal, entry.Execute);
               }
            }
         }
      }

      /// <summary>
      /// The lookup matches a key of the same type, or a key whose type reports itself concurrent
      /// to this signal's type. While such a match exists, the new signal never becomes a key of
      /// its own.
      /// </summary>
      private void StartSignalExecution(ConcurrentSignal signal, Action executeSignal)
      {
         var signals = _ConcurrentSignals;
         lock (signals)
         {
            var entry = _ConcurrentSignals.FirstOrDefault(entry2 =>
               entry2.Key.Equals(signal) || entry2.Key.IsConcurentTo(signal));

            // KeyValuePair is a struct, so FirstOrDefault returns a default pair with a null key
            // when nothing matches.
            if (entry.Key != null)
            {
               var pendingSignals = entry.Value;

               if (pendingSignals == null)
               {
                  pendingSignals = new List<PendingSignal>();
                  // The list is stored through the indexer because the pair from the lookup is a
                  // copy, and its null value cannot be replaced in place.
                  _ConcurrentSignals[entry.Key] = pendingSignals;
               }

               var pendingSignal = new PendingSignal
               {
                  Signal = signal,
                  Execute = executeSignal
               };

               pendingSignals.Add(pendingSignal);

               // Clearing the callback marks it as deferred, so the call below is skipped;
               // finishing the key's signal runs it later.
               executeSignal = null;
            }
            else
            {
               // A null list marks the signal as running with no waiters. Example: type T started
               // on an empty dictionary adds {T: null} and runs, and a second T then waits in
               // [second T] until the first finishes.
               _ConcurrentSignals.Add(signal, null);
            }
         }

         // Runs outside the lock so other threads can use the controller while the callback
         // executes.
         if (executeSignal != null)
         {
            executeSignal();
         }
      }

      private static ConcurrentSignal CreateConcurrentSignal([NotNull] ISignal signal)
      {
         return new ConcurrentSignal(signal);
      }

      #region Nested type: ConcurrentSignal

      /// <summary>
      /// Dictionary key wrapper that treats two signals as equal purely by their Type, so distinct
      /// signal instances of one type share an entry; the hash code follows the same rule.
      /// </summary>
      private sealed class ConcurrentSignal : IEquatable<ConcurrentSignal>
      {
         private readonly ISignal _Signal;

         public ConcurrentSignal(ISignal signal)
         {
            _Signal = signal;
         }

         public bool IsConcurentTo(ConcurrentSignal signal)
         {
            return _Signal.Type.IsConcurrentTo(signal._Signal.Type);
         }

         #region IEquatable<ConcurrentSignal> Members

         public bool Equals(ConcurrentSignal other)
         {
            if (ReferenceEquals(other, null))
            {
               return false;
            }

            if (ReferenceEquals(this, other))
            {
               return true;
            }

            return Equals(other._Signal.Type, _Signal.Type);
         }

         #endregion

         public override bool Equals(object obj)
         {
            if (obj == null)
            {
               return false;
            }

            if (ReferenceEquals(this, obj))
            {
               return true;
            }

            // The class is sealed, so this exact type check admits only ConcurrentSignal
            // instances.
            if (obj.GetType() != typeof(ConcurrentSignal))
            {
               return false;
            }

            return Equals((ConcurrentSignal)obj);
         }

         public override int GetHashCode()
         {
            return _Signal.Type.GetHashCode();
         }

         public static bool operator ==(ConcurrentSignal left, ConcurrentSignal right)
         {
            return Equals(left, right);
         }

         public static bool operator !=(ConcurrentSignal left, ConcurrentSignal right)
         {
            return !Equals(left, right);
         }
      }

      #endregion

      #region Nested type: PendingSignal

      /// <summary>
      /// A deferred start: the wrapped signal to resubmit and the callback to run once the signal
      /// is allowed.
      /// </summary>
      private struct PendingSignal
      {
         public ConcurrentSignal Signal { get; set; }

         public Action Execute { get; set; }
      }

      #endregion
   }
}
