/*
 * Keeps two independent first-in-first-out lanes, one for signal operations and one for task
 * operations, each allowing one active operation at a time. An operation is enqueued, then moved
 * to active by the matching Activate method once its lane has no active operation. It must be
 * released with the matching Remove method before the next one can be activated. Each lane locks
 * on its own queue, and a set of names mirrors the pending entries for GetCurrentState.
 */
namespace Fdt.Dtm.CommonComponent.Core.SignalExecution
{
   using System.Collections.Generic;
   using JetBrains.Annotations;

   internal class ExecutionQueue
   {
      private readonly Queue<SignalOperation> _SignalQueue;
      private readonly Queue<SignalOperation> _TaskQueue;

      private SignalOperation _ActiveTaskOperation;
      private SignalOperation _ActiveSignalOperation;

      /// <summary>
      /// Holds the names of pending, not active, operations. As sets, equal SignalNameWithId values
      /// are held once, and removing one on activation drops the name even if another pending
      /// operation shares it.
      /// </summary>
      private readonly HashSet<string> _SignalOperationNames;
      private readonly HashSet<string> _TaskOperationNames;

      public ExecutionQueue()
      {
         _SignalQueue = new Queue<SignalOperation>();
         _TaskQueue = new Queue<SignalOperation>();

         _SignalOperationNames = new HashSet<string>();
         _TaskOperationNames = new HashSet<string>();
      }

      /// <summary>
      /// First means the lane was idle and empty before this call, so the caller has to activate
      /// it; Pending means an active or earlier queued operation is ahead. Example: with nothing
      /// active and an empty queue, a first call returns First and a second returns Pending.
      /// </summary>
      [MustUseReturnValue]
      public EnqueueOperationStatus EnqueueSignalOperation([NotNull] SignalOperation signalOperation)
      {
         EnqueueOperationStatus result;

         var signalQueue = _SignalQueue;
         lock (signalQueue)
         {
            result = _ActiveSignalOperation == null && _SignalQueue.Count == 0
               ? EnqueueOperationStatus.First
               : EnqueueOperationStatus.Pending;

            _SignalQueue.Enqueue(signalOperation);
            _SignalOperationNames.Add(signalOperation.SignalNameWithId);
         }

         return result;
      }

      /// <summary>
      /// Same rules as EnqueueSignalOperation, but on the task lane with its own lock, so the two
      /// lanes never delay each other.
      /// </summary>
      [MustUseReturnValue]
      public EnqueueOperationStatus EnqueueTaskOperation([NotNull] SignalOperation signalOperation)
      {
         EnqueueOperationStatus result;

         var taskQueue = _TaskQueue;
         lock (taskQueue)
         {
            result = _ActiveTaskOperation == null && _TaskQueue.Count == 0
               ? EnqueueOperationStatus.First
               : EnqueueOperationStatus.Pending;

            _TaskQueue.Enqueue(signalOperation);
            _TaskOperationNames.Add(signalOperation.SignalNameWithId);
         }

         return result;
      }

      public bool ActivateNextSignalOperation(out SignalOperation operation)
      {
         var activated = false;

         operation = null;

         var signalQueue = _SignalQueue;
         lock (signalQueue)
         {
            // Returns false both when the queue is empty and when an operation is still active,
            // leaving operation null; the queue head is not consumed in either case.
            if (_SignalQueue.Count > 0)
            {
               if (_ActiveSignalOperation == null)
               {
                  _ActiveSignalOperation = _SignalQueue.Dequeue();
                  _SignalOperationNames.Remove(_ActiveSignalOperation.SignalNameWithId);
                  operation = _ActiveSignalOperation;
                  activated = true;
               }
            }
         }

         return activated;
      }

      public bool ActivateNextTaskOperation(out SignalOperation operation)
      {
         var activated = false;

         operation = null;

         var taskQueue = _TaskQueue;
         lock (taskQueue)
         {
            // Mirrors ActivateNextSignalOperation on the task lane.
            if (_TaskQueue.Count > 0)
            {
               if (_ActiveTaskOperation == null)
               {
                  _ActiveTaskOperation = _TaskQueue.Dequeue();
                  _TaskOperationNames.Remove(_ActiveTaskOperation.SignalNameWithId);
                  operation = _ActiveTaskOperation;
                  activated = true;
               }
            }
         }

         return activated;
      }

      public void RemoveActiveSignalOperation(SignalOperation operation)
      {
         var signalQueue = _SignalQueue;
         lock (signalQueue)
         {
            // Compared by reference, so only the exact instance returned by activation releases
            // the lane. Any other value throws and leaves the active operation in place; passing
            // null when nothing is active does nothing.
            if (!ReferenceEquals(operation, _ActiveSignalOperation))
            {
               throw new System.InvalidOperationException("Wrong signal operation was specified.");
            }

            _ActiveSignalOperation = null;
         }
      }

      public void RemoveActiveTaskOperation(SignalOperation operation)
      {
         var taskQueue = _TaskQueue;
         lock (taskQueue)
         {
            if (!ReferenceEquals(operation, _ActiveTaskOperation))
            {
               throw new System.InvalidOperationException("Wrong task operation was specified.");
            }

            _ActiveTaskOperation = null;
         }
      }

      public void GetCurrentState(out string activeSignalOperation, out string activeTaskOperation,
         [NotNull] out IEnumerable<string> pendingSignalOperations,
         [NotNull] out IEnumerable<string> pendingTaskOperations)
      {
         // Takes the signal lock and then the task lock, so the four values form one consistent
         // snapshot. Empty strings stand for no active operation, and the name lists are copies.
         var signalQueue = _SignalQueue;
         lock (signalQueue)
         {
            var taskQueue = _TaskQueue;
            lock (taskQueue)
            {
               activeSignalOperation = _ActiveSignalOperation != null ? _ActiveSignalOperation.SignalNameWithId : string.Empty;
               pendingSignalOperations = new List<string>(_SignalOperationNames);
               activeTaskOperation = _ActiveTaskOperation != null ? _ActiveTaskOperation.SignalNameWithId : string.Empty;
               pendingTaskOperations = new List<string>(_TaskOperationNames);
            }
         }
      }
   }
}
