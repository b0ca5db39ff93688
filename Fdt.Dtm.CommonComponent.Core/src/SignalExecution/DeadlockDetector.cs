/*
 * Watches components that report running operations, and calls a supplied action when operations
 * stay running with no reported change for a whole timer interval. Each report through
 * RunningOperationsChanged updates that sender's state, sets its change mark and rearms a one-shot
 * timer. The timer callback reads and clears the change marks and raises the action if nothing
 * changed. It then rearms or stops the timer depending on whether any operation is still running.
 * Per-sender state is guarded by locking the state dictionary, and the timer by a separate sync
 * object. Dispose waits for a running callback before tearing the timer down.
 */
namespace Fdt.Dtm.CommonComponent.Core.SignalExecution
{
   using System;
   using System.Collections.Generic;
   using System.Diagnostics;
   using System.Linq;
   using System.Threading;
   using Fdt.Dtm.CommonComponent.Contract;
   using Fdt.Dtm.CommonComponent.Contract.Configuration;
   using JetBrains.Annotations;

   public class DeadlockDetector : IDisposable
   {
      private readonly object _DeadlockTimerSyncObject;
      private readonly IDtmLogger _Logger;
      private readonly Dictionary<object, InteractionControllerState> _InteractionControllerStates;
      [CanBeNull] private Action _DeadlockDetectedAction;
      [CanBeNull] private Action _UpdateHistroyAction;
      /// <summary>
      /// Set while a timer callback is working. It is used to skip overlapping callbacks and to let
      /// Dispose wait for the current one.
      /// </summary>
      private volatile bool _DeadlockDetectedCallbackActive;
      /// <summary>
      /// In milliseconds, and 0 disables the timer. A new value does not rearm a timer that is
      /// already armed; it takes effect at the next restart.
      /// </summary>
      private volatile int _DeadlockDetectionInterval;
      [CanBeNull] private Timer _DeadlockDetectionTimer;
      private volatile bool _IsDisposed;

      public DeadlockDetector([NotNull] IDtmLogger logger, [NotNull] Action deadlockDetected,
         [NotNull] Action updateHistory)
      {
         if (logger == null)
         {
            throw new ArgumentNullException("logger");
         }

         if (deadlockDetected == null)
         {
            throw new ArgumentNullException("deadlockDetected");
         }

         if (updateHistory == null)
         {
            throw new ArgumentNullException("updateHistory");
         }

         _Logger = logger;
         _DeadlockDetectionInterval = 10000;
         _DeadlockTimerSyncObject = new object();
         _DeadlockDetectedAction = deadlockDetected;
         _UpdateHistroyAction = updateHistory;
         _DeadlockDetectedCallbackActive = false;
         _InteractionControllerStates = new Dictionary<object, InteractionControllerState>();
         _IsDisposed = false;
      }

      public int DeadlockDetectionInterval
      {
         get { return _DeadlockDetectionInterval; }

         set { _DeadlockDetectionInterval = value; }
      }

      /// <summary>
      /// The manifest value goes through DeadlockDetectionTimeout.NormalizeTimeout. A
      /// DeadlockDetectionTimeoutAttribute on the component's type, or inherited from a base type,
      /// replaces that value as is. A null component keeps the normalized manifest value.
      /// </summary>
      public void SetCustomCodeDeadlockDetectionInterval([NotNull] object component, int manifestTimeout)
      {
         var interval = DeadlockDetectionTimeout.NormalizeTimeout(manifestTimeout);
         if (component != null)
         {
            var attribute = component.GetType().GetCustomAttributes(typeof(DeadlockDetectionTimeoutAttribute), true)
               .OfType<DeadlockDetectionTimeoutAttribute>().FirstOrDefault();
            if (attribute != null)
            {
               interval = attribute.Timeout;
            }
         }

         _DeadlockDetectionInterval = interval;
      }

      #region IDisposable Members

      /// <summary>
      /// The flag is set first so that no new callback can claim the active flag and no restart
      /// happens. The spin loop then only waits for a callback already in progress.
      /// </summary>
      public void Dispose()
      {
         _IsDisposed = true;

         while (_DeadlockDetectedCallbackActive)
         {
            System.Threading.Thread.Sleep(0);
         }

         // With the flag set, StopDeadlockTimer disposes the timer regardless of running
         // operations.
         StopDeadlockTimer();

         _DeadlockDetectedAction = null;
         _UpdateHistroyAction = null;
         _InteractionControllerStates.Clear();
      }

      #endregion

      /// <summary>
      /// Every report counts as a change, even if the running state is the same as before, so each
      /// call postpones the deadlock action by at least one interval. A sender reporting for the
      /// first time gets a new state entry, and entries are only removed by Dispose.
      /// </summary>
      public void RunningOperationsChanged([NotNull] object sender, Func<bool> hasRunningOperations, bool updateHistory)
      {
         var states = _InteractionControllerStates;
         lock (states)
         {
            InteractionControllerState interactionControllerState;

            if (_InteractionControllerStates.ContainsKey(sender))
            {
               interactionControllerState = _InteractionControllerStates[sender];
            }
            else
            {
               interactionControllerState = new InteractionControllerState();
               _InteractionControllerStates[sender] = interactionControllerState;
            }

            interactionControllerState.HasRunningOperations = hasRunningOperations();
            interactionControllerState.Changed = true;
         }

         if (updateHistory)
         {
            // Invoked after the state lock is released.
            _UpdateHistroyAction();
         }

         RestartDeadlockTimer();
      }

      private void RestartDeadlockTimer()
      {
         if (_IsDisposed)
         {
            return;
         }

         var syncObj = _DeadlockTimerSyncObject;
         lock (syncObj)
         {
            // An interval of 0 becomes Timeout.Infinite, which leaves the timer armed but never
            // firing. The period is always Infinite, so each arming yields at most one callback.
            var interval = (_DeadlockDetectionInterval == 0) ? Timeout.Infinite : _DeadlockDetectionInterval;

            if (_DeadlockDetectionTimer == null)
            {
               _Logger.LogVerbose(this, "Deadlock detection: Create new timer");
               _DeadlockDetectionTimer = new Timer(DeadlockDetectionCallback, null, interval, Timeout.Infinite);
            }
            else
            {
               _DeadlockDetectionTimer.Change(interval, Timeout.Infinite);
            }
         }
      }

      private void StopDeadlockTimer()
      {
         var syncObj = _DeadlockTimerSyncObject;
         lock (syncObj)
         {
            if (_DeadlockDetectionTimer != null)
            {
               if (_IsDisposed || (!HasRunningOperations()))
               {
                  _DeadlockDetectionTimer.Dispose();
                  _DeadlockDetectionTimer = null;
                  _Logger.LogVerbose(this, "Deadlock detection: Deadlock timer disposed");
               }
            }
         }
      }

      private void DeadlockDetectionCallback(object state)
      {
         var callbackActive = false;
         var syncObj = _DeadlockTimerSyncObject;
         lock (syncObj)
         {
            // Only one callback proceeds at a time, and none once Dispose has begun. A skipped
            // callback does not rearm the timer.
            if (_DeadlockDetectedCallbackActive == false && !_IsDisposed)
            {
               _DeadlockDetectedCallbackActive = true;
               callbackActive = true;
            }
         }

         if (callbackActive)
         {
            bool hasChanges;
            bool hasRunningOperations;

            var interactionControllerState = _InteractionControllerStates;
            // Both flags are read and the marks cleared under one lock, so a report arriving
            // meanwhile is either seen now or kept for the next tick. The helpers lock the same
            // object and simply re-enter.
            lock (interactionControllerState)
            {
               hasRunningOperations = HasRunningOperations();
               hasChanges = HasChanges();
               ResetChanges();
            }

            // Example with the default 10000 ms: a report at 0 s sets Changed, and the callback at
            // 10 s sees the change, clears it and rearms. If nothing is reported by 20 s, that
            // callback finds running operations without changes and calls the action. This repeats
            // every 10 s until a report arrives or no operation runs.
            if (hasRunningOperations)
            {
               if (!hasChanges)
               {
                  _Logger.LogVerbose(this, "Deadlock detection: Call to device model");
                  var deadlockDetectedAction = _DeadlockDetectedAction;
                  // A null action is tolerated only once disposal has begun.
                  Debug.Assert(_IsDisposed || deadlockDetectedAction != null, "_DeadlockDetectedAction != null");
                  if (deadlockDetectedAction != null)
                  {
                     deadlockDetectedAction();
                  }
               }

               RestartDeadlockTimer();
            }
            else
            {
               // StopDeadlockTimer rechecks running operations under the sync lock. It disposes
               // the timer only if none remain or the detector is disposed, and the next report
               // then creates a new timer.
               StopDeadlockTimer();
            }

            // Cleared last, after rearming or stopping, so Dispose does not proceed until this
            // tick has left the timer in its final state.
            _DeadlockDetectedCallbackActive = false;
         }
      }

      private bool HasRunningOperations()
      {
         var result = false;

         var states = _InteractionControllerStates;
         lock (states)
         {
            foreach (var entry in _InteractionControllerStates)
            {
               if (entry.Value.HasRunningOperations)
               {
                  result = true;
                  break;
               }
            }
         }

         return result;
      }

      private bool HasChanges()
      {
         var result = false;

         var states = _InteractionControllerStates;
         lock (states)
         {
            foreach (var entry in _InteractionControllerStates)
            {
               if (entry.Value.Changed)
               {
                  result = true;
                  break;
               }
            }
         }

         return result;
      }

      private void ResetChanges()
      {
         var states = _InteractionControllerStates;
         lock (states)
         {
            foreach (var entry in _InteractionControllerStates)
            {
               entry.Value.Changed = false;
            }
         }
      }

      /// <summary>
      /// Per-sender record: HasRunningOperations is the last reported value, and Changed marks a
      /// report since the last timer tick.
      /// </summary>
      private class InteractionControllerState
      {
         public bool HasRunningOperations;

         public bool Changed;
      }
   }
}
