using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Fdt.Dtm.CommonComponent.Contract
{
    /// <summary>
    /// Exposes the current records of the scheduler, e.g. pending and running operations.
    /// </summary>
    [DebuggerDisplay("PendingSignals = {PendingSignalOperationsCount}, PendingTasks = {PendingTaskOperationsCount}, ActiveSignal = {ActiveSignalOperation}, ActiveTask = {ActiveTaskOperation}")]
    public sealed class SchedulerInfo
    {
        /// <summary>
        /// Gets the state operations of the signal type, which are pending on the scheduler.
        /// </summary>
        public IEnumerable<string> PendingSignalOperations { get; private set; }

        /// <summary>
        /// Gets the count of pending signal operations.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int PendingSignalOperationsCount
        {
            get
            {
                return PendingSignalOperations.Count();
            }
        }

        /// <summary>
        /// Gets the state operations of the task type, which are pending on the scheduler.
        /// </summary>
        public IEnumerable<string> PendingTaskOperations { get; private set; }

        /// <summary>
        /// Gets the count of pending task operations.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int PendingTaskOperationsCount
        {
            get
            {
                return PendingTaskOperations.Count();
            }
        }

        /// <summary>
        /// Gets the state operation of the task type, which is active and blocks the scheduler.
        /// </summary>
        public string ActiveTaskOperation { get; private set; }

        /// <summary>
        /// Gets the state operation of the signal type, which is active and blocks the scheduler.
        /// </summary>
        public string ActiveSignalOperation { get; private set; }

        /// <summary>
        /// Gets the name of the scheduler.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents the current <see cref="SchedulerInfo" />.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents the current <see cref="SchedulerInfo" />.</returns>
        public override string ToString()
        {
            bool hasActiveSignal = !string.IsNullOrEmpty(this.ActiveSignalOperation);
            bool hasActiveTask = !string.IsNullOrEmpty(this.ActiveTaskOperation);
            string balBuffer = string.Empty;
            string batBuffer = string.Empty;
            if (hasActiveSignal)
            {
                StringBuilder tmp = new StringBuilder("      SignalOperation");
                tmp.AppendFormat(" ({0})", ActiveSignalOperation);

                if (PendingSignalOperationsCount > 0)
                {
                    tmp.AppendFormat(" {0} pending:", PendingSignalOperationsCount);
                    foreach (string pendingOperation in PendingSignalOperations)
                    {
                        tmp.AppendFormat(" {0},", pendingOperation);
                    }

                    tmp.Remove(tmp.Length - 1, 1);
                }

                balBuffer = tmp.ToString();
            }

            if (hasActiveTask)
            {
                StringBuilder tmp = new StringBuilder("      TaskOperation");
                tmp.AppendFormat(" ({0})", ActiveTaskOperation);

                if (PendingTaskOperationsCount > 0)
                {
                    tmp.AppendFormat(" {0} pending:", PendingTaskOperationsCount);
                    foreach (string pendingOperation in PendingTaskOperations)
                    {
                        tmp.AppendFormat(" {0},", pendingOperation);
                    }

                    tmp.Remove(tmp.Length - 1, 1);
                }

                batBuffer = tmp.ToString();
            }

            StringBuilder result = new StringBuilder();
            result.AppendFormat("({0})", Name);
            if (hasActiveSignal || hasActiveTask)
            {
                result.Append(":");
            }

            if (hasActiveSignal)
            {
                result.AppendLine();
                result.Append(balBuffer);
            }

            if (hasActiveTask)
            {
                result.AppendLine();
                result.Append(batBuffer);
            }

            return result.ToString();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SchedulerInfo" /> class.
        /// </summary>
        internal SchedulerInfo()
        {
            this.Name = "Not avaliable";
            this.ActiveSignalOperation = "Not avaliable";
            this.ActiveTaskOperation = "Not avaliable";
            this.PendingSignalOperations = new List<string>();
            this.PendingTaskOperations = new List<string>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SchedulerInfo"/> class.
        /// </summary>
        /// <param name="name">Is the name of the scheduler.</param>
        /// <param name="activeSignalOperation">Is the state operation of the signal type, which is active and blocks the scheduler.</param>
        /// <param name="activeTaskOperation">Is the state operation of the task type, which is active and blocks the scheduler.</param>
        /// <param name="signalOperations">The signal operations.</param>
        /// <param name="taksOperations">The taks operations.</param>
        /// <exception cref="System.ArgumentNullException">If one of parameter is null.</exception>
        internal SchedulerInfo(string name, string activeSignalOperation, string activeTaskOperation, IEnumerable<string> signalOperations, IEnumerable<string> taksOperations)
        {
            if (activeSignalOperation == null)
            {
                throw new ArgumentNullException("activeSignalOperation");
            }

            if (activeTaskOperation == null)
            {
                throw new ArgumentNullException("activeTaskOperation");
            }

            if (signalOperations == null)
            {
                throw new ArgumentNullException("signalOperations");
            }

            if (taksOperations == null)
            {
                throw new ArgumentNullException("taksOperations");
            }

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("The value cannot be null or empty.", "name");
            }

            this.Name = name;
            this.ActiveSignalOperation = activeSignalOperation;
            this.ActiveTaskOperation = activeTaskOperation;
            this.PendingSignalOperations = signalOperations;
            this.PendingTaskOperations = taksOperations;
        }
    }
}
