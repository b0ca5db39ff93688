/*
 * Routes DTM operations into named execution groups, creating each group on its first start and
 * keeping all of them in one dictionary that also serves as the lock for every cross-group action.
 * Start overloads without a group name use the "Default" group, and every start is refused once
 * Release has set the released flag. WaitAll, CancelAll and GetCurrentStatus work across all
 * groups, on one named group, or on the groups whose names pass a filter. When the user interface
 * thread is supported, a dispatcher is pushed to existing groups and remembered for groups created
 * later. Each group reports its status changes back here, and the manager then gives the deadlock
 * detector a check that covers all groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Core.Managers.DtmOperationManagement;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;

namespace Fdt.Dtm.CommonComponent.Core.Managers
{
	public class DtmOperationManager : IDtmOperationController
	{
		/// <summary>
		/// Group used by the Start overloads that take no group name; DefaultExecutionGroupName
		/// also returns it.
		/// </summary>
		private const string DefaultExecutionGroup = "Default";
		private readonly IDtmLogger _Logger;
		/// <summary>
		/// Marked volatile so that Start calls on other threads see a Release without taking the
		/// lock. Nothing resets it, so after Release every later Start throws.
		/// </summary>
		private volatile bool _Released;
		private readonly DeadlockDetector _DeadlockDetector;
		/// <summary>
		/// Keyed by group name with the default string comparer, which is ordinal and
		/// case-sensitive, so "Default" and "default" would be two separate groups.
		/// </summary>
		private readonly Dictionary<string, DtmOperationExecutionGroup> _ExecutionGroups;
		/// <summary>
		/// Null until SetUserInterfaceThreadDispather is called. It is kept so that groups created
		/// afterwards get the same dispatcher.
		/// </summary>
		private UserInterfaceThreadDispatcher _DtmOperationDispatcher;

		public DtmOperationManager(IDtmLogger logger, DeadlockDetector deadlockDetector, bool isUserInterfcaceThreadSupported = false)
		{
			if (logger == null)
			{
				throw new ArgumentNullException("logger");
			}

			if (deadlockDetector == null)
			{
				throw new ArgumentNullException("deadlockDetector");
			}

			_Logger = logger;
			_DeadlockDetector = deadlockDetector;
			this.IsUserInterfaceThreadSupported = isUserInterfcaceThreadSupported;
			_ExecutionGroups = new Dictionary<string, DtmOperationExecutionGroup>();

			_Logger.LogVerbose(this, "DtmOperationManager created.");
		}

		public string DefaultExecutionGroupName
		{
			get { return DefaultExecutionGroup; }
		}

		public void Start(DtmOperation operation, DtmOperationExecutionType schedulerType)
		{
			this.Start(this.DefaultExecutionGroupName, operation, schedulerType);
		}

		public void Start(IEnumerable<DtmOperation> operations, DtmOperationExecutionType schedulerType)
		{
			this.Start(this.DefaultExecutionGroupName, operations, schedulerType);
		}

		public void Start(DtmOperation operation, DtmOperationExecutionType schedulerType, DtmOperationThreadType threadType)
		{
			this.Start(this.DefaultExecutionGroupName, operation, schedulerType, threadType);
		}

		/// <summary>
		/// A null or an empty name both raise the argument exception. The two-argument overloads
		/// forward here with the default group.
		/// </summary>
		public void Start(string executionGroupName, DtmOperation operation, DtmOperationExecutionType schedulerType)
		{
			if (string.IsNullOrEmpty(executionGroupName))
			{
				throw ExceptionFactory.ArgumentNullException(this, this._Logger, "executionGroupName");
			}

			if (_Released)
			{
				throw ExceptionFactory.FdtInvalidStateException(this, this._Logger, "It is not possible to start operation because the DTM is releasing now.");
			}

			// If this is the first start for the name, the group is created here.
			GetDtmOperationExecutionGroup(executionGroupName).Start(operation, schedulerType);
		}

		public void Start(string executionGroupName, IEnumerable<DtmOperation> operations, DtmOperationExecutionType schedulerType)
		{
			if (string.IsNullOrEmpty(executionGroupName))
			{
				throw ExceptionFactory.ArgumentNullException(this, this._Logger, "executionGroupName");
			}

			if (_Released)
			{
				throw ExceptionFactory.FdtInvalidStateException(this, this._Logger, "It is not possible to start operation because the DTM is releasing now.");
			}

			GetDtmOperationExecutionGroup(executionGroupName).Start(operations, schedulerType);
		}

		public void Start(string executionGroupName, DtmOperation operation, DtmOperationExecutionType schedulerType, DtmOperationThreadType threadType)
		{
			if (string.IsNullOrEmpty(executionGroupName))
			{
				throw ExceptionFactory.ArgumentNullException(this, this._Logger, "executionGroupName");
			}

			if (_Released)
			{
				throw ExceptionFactory.FdtInvalidStateException(this, this._Logger, "It is not possible to start operation because the DTM is releasing now.");
			}

			GetDtmOperationExecutionGroup(executionGroupName).Start(operation, schedulerType, threadType);
		}

		/// <summary>
		/// Takes a snapshot of the groups under the lock, then waits on them outside it, so other
		/// threads can still start operations or add groups. It repeats until no group reports
		/// running operations, which also covers groups or operations added during a pass.
		/// </summary>
		public void WaitAll()
		{
			do
			{
				List<DtmOperationExecutionGroup> allGroups;
				lock (_ExecutionGroups)
				{
					allGroups = _ExecutionGroups.Values.ToList();
				}

				foreach (var group in allGroups)
				{
					group.WaitAll();
				}
			}
			while (HasRunningOperations());
		}

		/// <summary>
		/// Unlike the other overloads, this waits on the group only once and does not loop. An
		/// unknown name only logs a warning.
		/// </summary>
		public void WaitAll(string executionGroupName)
		{
			if (string.IsNullOrEmpty(executionGroupName))
			{
				throw ExceptionFactory.ArgumentNullException(this, this._Logger, "executionGroupName");
			}

			DtmOperationExecutionGroup operationGroup;
			lock (_ExecutionGroups)
			{
				if (!_ExecutionGroups.TryGetValue(executionGroupName, out operationGroup))
				{
					_Logger.LogWarning(this, "Execution group was not found (it was not used until now): " + executionGroupName);
				}
			}

			if (operationGroup != null)
			{
				operationGroup.WaitAll();
			}
		}

		/// <summary>
		/// The filter sees group names only. It runs under the lock on each pass and again in every
		/// HasRunningOperations check.
		/// </summary>
		public void WaitAll(Func<string, bool> executionGroupFilter)
		{
			if (executionGroupFilter == null)
			{
				throw new ArgumentNullException("executionGroupFilter");
			}

			do
			{
				List<DtmOperationExecutionGroup> groupsToWait;
				lock (_ExecutionGroups)
				{
					groupsToWait = _ExecutionGroups.Where(item => executionGroupFilter(item.Key)).Select(item => item.Value).ToList();
				}

				foreach (var group in groupsToWait)
				{
					group.WaitAll();
				}
			}
			while (HasRunningOperations(executionGroupFilter));
		}

		/// <summary>
		/// Cancels while holding the lock, so no group can be added halfway through the loop.
		/// </summary>
		public void CancelAll()
		{
			lock (_ExecutionGroups)
			{
				foreach (var group in _ExecutionGroups.Values)
				{
					group.CancelAll();
				}
			}
		}

		public void CancelAll(string executionGroupName)
		{
			if (string.IsNullOrEmpty(executionGroupName))
			{
				throw ExceptionFactory.ArgumentNullException(this, this._Logger, "executionGroupName");
			}

			lock (_ExecutionGroups)
			{
				DtmOperationExecutionGroup operationGroup;
				if (!_ExecutionGroups.TryGetValue(executionGroupName, out operationGroup))
				{
					_Logger.LogWarning(this, "Execution group was not found (it was not used until now): " + executionGroupName);
					return;
				}

				operationGroup.CancelAll();
			}
		}

		public void CancelAll(Func<string, bool> executionGroupFilter)
		{
			if (executionGroupFilter == null)
			{
				throw new ArgumentNullException("executionGroupFilter");
			}

			lock (_ExecutionGroups)
			{
				// This query is deferred. The foreach below runs it, so the filter is called while
				// the lock is held.
				var groupsToCancel = _ExecutionGroups
					.Where(item => executionGroupFilter(item.Key))
					.Select(item => item.Value);

				foreach (var groupToCancel in groupsToCancel)
				{
					groupToCancel.CancelAll();
				}
			}
		}

		public bool IsUserInterfaceThreadSupported { get; private set; }

		/// <summary>
		/// Throws unless the manager was built with the user interface thread supported. The
		/// dispatcher is stored and spread under the same lock that group creation uses. A new
		/// group therefore either finds the dispatcher already stored or is already in the
		/// dictionary when the loop runs.
		/// </summary>
		public void SetUserInterfaceThreadDispather(UserInterfaceThreadDispatcher dispather)
		{
			if (!IsUserInterfaceThreadSupported)
			{
				throw new Fdt.FdtOperationFailedException("The operation execution on UserInterface thread is not supported.");
			}

			lock (_ExecutionGroups)
			{
				_DtmOperationDispatcher = dispather;
				// Set dispatcher for all existing groups.
				foreach (var executionGroup in _ExecutionGroups)
				{
					executionGroup.Value.SetUserInterfaceThreadDispather(dispather);
				}
			}
		}

		public void Release()
		{
			// The flag is set before the groups are released, so new starts are turned away while
			// the release is in progress.
			_Released = true;
			lock (_ExecutionGroups)
			{
				foreach (var executionGroup in _ExecutionGroups)
				{
					executionGroup.Value.Release();
				}
			}

			_Logger.LogVerbose(this, "DtmOperationManager is released.");
		}

		/// <summary>
		/// Joins the running and waiting lists of all groups in dictionary order. For example,
		/// group A with running [x] and group B with running [y] and waiting [z] give running [x,
		/// y] and waiting [z].
		/// </summary>
		public DtmOperationInformation GetCurrentStatus()
		{
			var running = new List<string>();
			var waiting = new List<string>();
			lock (_ExecutionGroups)
			{
				foreach (var executionGroup in _ExecutionGroups)
				{
					IEnumerable<string> gRunning, gWaiting;
					executionGroup.Value.GetCurrentStatus(out gRunning, out gWaiting);
					running.AddRange(gRunning);
					waiting.AddRange(gWaiting);
				}
			}
			return new DtmOperationInformation(running, waiting);
		}

		/// <summary>
		/// The lookup and the insertion happen under one lock, so concurrent starts with the same
		/// name end up sharing one group.
		/// </summary>
		private DtmOperationExecutionGroup GetDtmOperationExecutionGroup(string groupName)
		{
			DtmOperationExecutionGroup operationGroup;
			lock (_ExecutionGroups)
			{
				if (!_ExecutionGroups.TryGetValue(groupName, out operationGroup))
				{
					// The group gets ExecutionGroupStatusChanged as its callback, which links it
					// to the deadlock detector.
					operationGroup = new DtmOperationExecutionGroup(groupName, _Logger, ExecutionGroupStatusChanged, IsUserInterfaceThreadSupported);
					// Set dispatcher for the new group
					if (IsUserInterfaceThreadSupported && _DtmOperationDispatcher != null)
					{
						operationGroup.SetUserInterfaceThreadDispather(_DtmOperationDispatcher);
					}
					_ExecutionGroups.Add(groupName, operationGroup);
				}
			}

			return operationGroup;
		}

		private bool HasRunningOperations()
		{
			lock (_ExecutionGroups)
			{
				return _ExecutionGroups.Any(executionGroup => executionGroup.Value.HasRunningOperations());
			}
		}

		private bool HasRunningOperations(Func<string, bool> executionGroupFilter)
		{
			lock (_ExecutionGroups)
			{
				// A group counts only if its name passes the filter and it has running operations.
				return _ExecutionGroups.Any(executionGroup => executionGroupFilter(executionGroup.Key) && executionGroup.Value.HasRunningOperations());
			}
		}

		private void ExecutionGroupStatusChanged()
		{
			// Passes the all-groups check as a method group rather than the state of the group
			// that changed, so the detector can evaluate the whole manager.
			_DeadlockDetector.RunningOperationsChanged(this, HasRunningOperations, true);
		}
	}
}
