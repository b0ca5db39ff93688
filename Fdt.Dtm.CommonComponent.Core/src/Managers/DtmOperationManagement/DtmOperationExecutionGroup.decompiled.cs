/*
 * Tracks and runs a named group of DTM operations on two schedulers: a sequential one and a
 * thread-pool one for parallel work. Starting operations records each one in one of two
 * dictionaries, which map the operation to a display name, and then hands it to the matching
 * scheduler. The scheduler calls back when the operation finishes, and the callback removes the
 * entry. The status-changed action is invoked after every registration and every removal. Whenever
 * both dictionaries are locked together, the sequential lock is taken first, so the nested locks
 * never reverse. Once Release has run, the group refuses any new starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;

namespace Fdt.Dtm.CommonComponent.Core.Managers.DtmOperationManagement
{
	/// <summary>
	/// Each instance owns its two schedulers and the bookkeeping for the operations it started
	/// through them.
	/// </summary>
	internal class DtmOperationExecutionGroup
	{
		private readonly Fdt.Dtm.CommonComponent.Contract.IDtmLogger _Logger;

		/// <summary>
		/// Volatile so that a Start on another thread sees the flag set by Release without taking a
		/// lock. It is set once and never cleared.
		/// </summary>
		private volatile bool _Released;

		private readonly Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperationSequentialScheduler _SequentialScheduler;

		private readonly Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperationThreadPoolScheduler _ParallelScheduler;

		/// <summary>
		/// Invoked outside the dictionary locks, both after an operation is registered and after it
		/// finishes, so the callback may safely call GetCurrentStatus or HasRunningOperations.
		/// </summary>
		private readonly Action _StatusChangedActionAction;

		/// <summary>
		/// The values are "Name [ExecutionGroupName]" strings, used in status snapshots and in
		/// CancelAll error messages. Each dictionary is also used as its own lock object.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperation, string> _RunningParallelOperations;

		/// <summary>
		/// Unlike the parallel map, the values here are the bare operation.Name with no group
		/// suffix.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperation, string> _RunningSequentialOperations;

		private readonly string _GroupName;

		/// <summary>
		/// Stays null until SetUserInterfaceThreadDispather is called; while it is null,
		/// ThrowIfCalledOnGuiThread never throws.
		/// </summary>
		private Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.UserInterfaceThreadDispatcher _UserInterfcaceThreadDispatcher;

		/// <summary>
		/// Set only by the constructor, and copied into both schedulers at the same time.
		/// </summary>
		public bool IsUserInterfcaceThreadSupported { get; private set; }

		/// <summary>
		/// Each scheduler receives this instance's finished callback, which is what later removes
		/// entries from the running dictionaries. An empty groupName is also reported as
		/// ArgumentNullException.
		/// </summary>
		public DtmOperationExecutionGroup(string groupName, Fdt.Dtm.CommonComponent.Contract.IDtmLogger logger, Action statusChangedAction, bool isUserInterfcaceThreadSupported = false)
		{
			if (logger == null)
			{
				throw new System.ArgumentNullException("logger");
			}
			if (statusChangedAction == null)
			{
				throw new System.ArgumentNullException("statusChangedAction");
			}
			if (string.IsNullOrEmpty(groupName))
			{
				throw new System.ArgumentNullException("groupName");
			}
			this._GroupName = groupName;
			this._Logger = logger;
			this._StatusChangedActionAction = statusChangedAction;
			this.IsUserInterfcaceThreadSupported = isUserInterfcaceThreadSupported;
			this._ParallelScheduler = new Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperationThreadPoolScheduler(ParallelOperationFinished)
			{
				IsUserInterfcaceThreadSupported = isUserInterfcaceThreadSupported
			};
			this._SequentialScheduler = new Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperationSequentialScheduler(SequentialOperationFinished)
			{
				IsUserInterfcaceThreadSupported = isUserInterfcaceThreadSupported
			};
			this._RunningParallelOperations = new System.Collections.Generic.Dictionary<Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperation, string>();
			this._RunningSequentialOperations = new System.Collections.Generic.Dictionary<Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperation, string>();
			this._UserInterfcaceThreadDispatcher = null;
			this._Logger.LogVerbose(this, "DtmOperationExecutionGroup with name {0} is created.", groupName);
		}

		/// <summary>
		/// Checks the status early and then wraps the operation in a one-item list; the list
		/// overload repeats that check along with the others.
		/// </summary>
		public void Start(Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperation operation, Fdt.Dtm.CommonComponent.Contract.DtmOperations.DtmOperationExecutionType schedulerType)
		{
			if (operation == null)
			{
				throw Fdt.Dtm.CommonComponent.Infrastructure.Logging.ExceptionFactory.ArgumentNullException("operation");
			}
			if (operation.Status != Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperationStatus.Created)
			{
				throw Fdt.Dtm.CommonComponent.Infrastructure.Logging.ExceptionFactory.FdtOperationFailedException("Cannot start operation that was already started.");
			}
			Start(new System.Collections.Generic.List<Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperation> { operation }, schedulerType);
		}

		/// <summary>
		/// Every operation is validated before anything is scheduled, so one invalid item rejects
		/// the whole batch and none of it starts.
		/// </summary>
		public void Start(System.Collections.Generic.IEnumerable<Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperation> operations, Fdt.Dtm.CommonComponent.Contract.DtmOperations.DtmOperationExecutionType schedulerType)
		{
			if (operations == null)
			{
				throw Fdt.Dtm.CommonComponent.Infrastructure.Logging.ExceptionFactory.ArgumentNullException("operations");
			}
			// The input is materialised once, so a lazy sequence is not enumerated again by
			// validation, registration and scheduling.
			System.Collections.Generic.List<Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperation> list = operations.ToList();
			if (!list.Any())
			{
				throw Fdt.Dtm.CommonComponent.Infrastructure.Logging.ExceptionFactory.ArgumentException("The collection cannot be empty.", "operations");
			}
			foreach (Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperation item in list)
			{
				if (item.Status != Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperationStatus.Created)
				{
					throw Fdt.Dtm.CommonComponent.Infrastructure.Logging.ExceptionFactory.FdtOperationFailedException("Cannot start operation that was already started.");
				}
				if (item.IsContinuation)
				{
					throw Fdt.Dtm.CommonComponent.Infrastructure.Logging.ExceptionFactory.FdtOperationFailedException("Cannot start continuation operation directly. Continuations are started by its parent operation automatically when parant operation is completed.");
				}
				if (!IsUserInterfcaceThreadSupported && item.HasUserInterfaceContinuations())
				{
					throw Fdt.Dtm.CommonComponent.Infrastructure.Logging.ExceptionFactory.FdtOperationFailedException("The operation cannot be started as it has continuation operations to be executed on user interface thread, but user interface thread execution is not supported.");
				}
			}
			// The released check comes after validation, so invalid input gets its own error even
			// on a released group.
			if (_Released)
			{
				throw Fdt.Dtm.CommonComponent.Infrastructure.Logging.ExceptionFactory.FdtInvalidStateException(this, _Logger, "It is not possible to start operation because the DTM is releasing now.");
			}
			switch (schedulerType)
			{
			case Fdt.Dtm.CommonComponent.Contract.DtmOperations.DtmOperationExecutionType.Sequentially:
				StartOperationsSequential(list);
				break;
			case Fdt.Dtm.CommonComponent.Contract.DtmOperations.DtmOperationExecutionType.Parallel:
				StartOperationsParallel(list);
				break;
			default:
				throw new System.ArgumentOutOfRangeException("schedulerType");
			}
		}

		/// <summary>
		/// SetThreadType runs before the user-interface check, so an operation rejected here has
		/// already had its thread type changed.
		/// </summary>
		public void Start(Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperation operation, Fdt.Dtm.CommonComponent.Contract.DtmOperations.DtmOperationExecutionType schedulerType, Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperationThreadType threadType)
		{
			if (operation == null)
			{
				throw Fdt.Dtm.CommonComponent.Infrastructure.Logging.ExceptionFactory.ArgumentNullException("operation");
			}
			if (operation.Status != Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperationStatus.Created)
			{
				throw Fdt.Dtm.CommonComponent.Infrastructure.Logging.ExceptionFactory.FdtOperationFailedException("Cannot start operation that was already started.");
			}
			operation.SetThreadType(threadType);
			if (!IsUserInterfcaceThreadSupported && operation.IsUserInterfaceOperation)
			{
				throw Fdt.Dtm.CommonComponent.Infrastructure.Logging.ExceptionFactory.ArgumentException("The execution on user interface thread is not supported.", "threadType");
			}
			Start(new System.Collections.Generic.List<Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperation> { operation }, schedulerType);
		}

		/// <summary>
		/// Blocking call that is refused on the GUI thread, as identified by the dispatcher.
		/// </summary>
		public void WaitAll()
		{
			ThrowIfCalledOnGuiThread();
			// The loop waits on both schedulers again until both dictionaries are empty, so
			// operations registered while an earlier wait was running are waited for as well.
			do
			{
				_SequentialScheduler.WaitAll();
				_ParallelScheduler.WaitAll();
			}
			while (HasRunningOperations());
		}

		/// <summary>
		/// All-or-nothing: if even one running operation cannot be cancelled, none are cancelled
		/// and an exception lists the offenders.
		/// </summary>
		public void CancelAll()
		{
			lock (_RunningSequentialOperations)
			{
				lock (_RunningParallelOperations)
				{
					// Union on the key/value pairs removes duplicates. The names come from both
					// maps, so a message may read "   - Read" for a sequential entry and "   -
					// Write [Main]" for a parallel one.
					System.Collections.Generic.List<string> list = (from item in _RunningSequentialOperations.Union(_RunningParallelOperations)
						where !item.Key.IsCancellationEnabled
						select item.Value).ToList();
					if (list.Any())
					{
						System.Text.StringBuilder messageBuilder = new System.Text.StringBuilder().AppendFormat("The CancelAll() cannot be performed since non-cancelable operation are available in '{0}' execution group:", _GroupName);
						list.Aggregate(messageBuilder, (System.Text.StringBuilder builder, string operation) => builder.AppendLine().Append("   - ").Append(operation));
						throw Fdt.Dtm.CommonComponent.Infrastructure.Logging.ExceptionFactory.FdtCancelFailedException(this, _Logger, messageBuilder.ToString());
					}
					// Cancel is only requested here. The entries leave the dictionaries later,
					// through the finished callbacks.
					System.Collections.Generic.IEnumerable<Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperation> runningOperations = _RunningSequentialOperations.Keys.Union(_RunningParallelOperations.Keys);
					foreach (Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperation runningOperation in runningOperations)
					{
						runningOperation.Cancel();
					}
				}
			}
		}

		/// <summary>
		/// The dispatcher is stored here for GUI-thread detection and also handed to both
		/// schedulers, so UI-thread operations can be dispatched.
		/// </summary>
		public void SetUserInterfaceThreadDispather(Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.UserInterfaceThreadDispatcher dispather)
		{
			if (!IsUserInterfcaceThreadSupported)
			{
				throw new Fdt.FdtOperationFailedException("The operation execution on UserInterface thread is not supported.");
			}
			if (dispather == null)
			{
				throw new System.ArgumentNullException("dispather", "The user interface thread dispatcher cannot be null.");
			}
			_UserInterfcaceThreadDispatcher = dispather;
			_SequentialScheduler.SetUserInterfcaceThreadDispather(dispather);
			_ParallelScheduler.SetUserInterfcaceThreadDispather(dispather);
		}

		/// <summary>
		/// The flag is set before the locks are taken, so new starts are refused at once, even
		/// while Release is waiting for a lock.
		/// </summary>
		public void Release()
		{
			_Released = true;
			lock (_RunningSequentialOperations)
			{
				lock (_RunningParallelOperations)
				{
					// The parallel scheduler is released before the sequential one. A failure from
					// either one is wrapped and rethrown, and the verbose log is then skipped.
					try
					{
						_ParallelScheduler.Release();
						_SequentialScheduler.Release();
					}
					catch (System.Exception inner)
					{
						throw Fdt.Dtm.CommonComponent.Infrastructure.Logging.ExceptionFactory.FdtOperationFailedException(this, _Logger, inner, "Failed to release DtmOperationManager due to still running operations.");
					}
				}
			}
			_Logger.LogVerbose(this, "DtmOperationExecutionGroup with name {0} is released.", _GroupName);
		}

		/// <summary>
		/// Both lists are copied while the locks are held, so callers can enumerate them after the
		/// locks are released.
		/// </summary>
		public void GetCurrentStatus(out System.Collections.Generic.IEnumerable<string> parallelOperations, out System.Collections.Generic.IEnumerable<string> sequentialOperations)
		{
			lock (_RunningSequentialOperations)
			{
				lock (_RunningParallelOperations)
				{
					parallelOperations = _RunningParallelOperations.Values.ToList();
					sequentialOperations = _RunningSequentialOperations.Values.ToList();
				}
			}
		}

		public bool HasRunningOperations()
		{
			lock (_RunningSequentialOperations)
			{
				lock (_RunningParallelOperations)
				{
					bool hasRunningSequential = _RunningSequentialOperations.Any();
					// Both dictionaries are read under the same pair of locks, so the answer
					// reflects a single consistent moment.
					return _RunningParallelOperations.Any() || hasRunningSequential;
				}
			}
		}

		private void ThrowIfCalledOnGuiThread()
		{
			if (_UserInterfcaceThreadDispatcher != null && _UserInterfcaceThreadDispatcher.CheckAccess())
			{
				throw Fdt.Dtm.CommonComponent.Infrastructure.Logging.ExceptionFactory.FdtOperationFailedException(this, _Logger, "It is not allowed to call blocking methods on GUI thread.");
			}
		}

		/// <summary>
		/// Registration happens before enqueueing, so SequentialOperationFinished finds an entry to
		/// remove. An operation that is already tracked is added only once.
		/// </summary>
		private void StartOperationsSequential(System.Collections.Generic.IEnumerable<Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperation> operations)
		{
			lock (_RunningSequentialOperations)
			{
				foreach (Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperation operation in operations)
				{
					if (!_RunningSequentialOperations.ContainsKey(operation))
					{
						_RunningSequentialOperations.Add(operation, operation.Name);
					}
				}
			}
			_StatusChangedActionAction.Invoke();
			_SequentialScheduler.EnqueueOperations(operations);
		}

		/// <summary>
		/// Each operation is registered and started in turn. If one throws, the error names it with
		/// its Id, operations after it are not started, and operations before it keep running.
		/// </summary>
		private void StartOperationsParallel(System.Collections.Generic.IEnumerable<Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperation> operations)
		{
			foreach (Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperation item in operations)
			{
				try
				{
					lock (_RunningParallelOperations)
					{
						if (!_RunningParallelOperations.ContainsKey(item))
						{
							_RunningParallelOperations.Add(item, GetOperationName(item));
						}
					}
					_StatusChangedActionAction.Invoke();
					item.Start(_ParallelScheduler);
				}
				catch (System.Exception inner)
				{
					throw Fdt.Dtm.CommonComponent.Infrastructure.Logging.ExceptionFactory.FdtOperationFailedException(this, _Logger, inner, "The DTM operation cannot be started. Name: {0}, Identifier: {1}", item.Name, item.Id);
				}
			}
		}

		/// <summary>
		/// Example: Name "Read" in ExecutionGroupName "Main" gives "Read [Main]".
		/// </summary>
		private string GetOperationName(Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperation operation)
		{
			return string.Format("{0} [{1}]", operation.Name, operation.ExecutionGroupName);
		}

		/// <summary>
		/// The status action runs even when the operation was not tracked, so every finish triggers
		/// a notification.
		/// </summary>
		private void SequentialOperationFinished(Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperation operation)
		{
			lock (_RunningSequentialOperations)
			{
				if (_RunningSequentialOperations.ContainsKey(operation))
				{
					_RunningSequentialOperations.Remove(operation);
				}
			}
			_StatusChangedActionAction.Invoke();
		}

		/// <summary>
		/// Mirrors the sequential callback for operations started on the thread-pool scheduler.
		/// </summary>
		private void ParallelOperationFinished(Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperation operation)
		{
			lock (_RunningParallelOperations)
			{
				if (_RunningParallelOperations.ContainsKey(operation))
				{
					_RunningParallelOperations.Remove(operation);
				}
			}
			_StatusChangedActionAction.Invoke();
		}
	}
}
