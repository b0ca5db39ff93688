using System;
using System.Diagnostics;
using System.Threading;

namespace Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations
{
      /// <summary>
      /// Lets threads wait until an owner has no running operations any more. The owner guards its
      /// records of running operations with <see cref="SyncObject"/> and calls <see cref="UpdateWaitStatus"/>
      /// when one of them ends.
      /// </summary>
      [DebuggerDisplay("{_Name}")]
      public sealed class ActiveDtmOperationsSynchronizer
      {
            private readonly string _Name;
            private readonly Func<bool> _HasRunningOperations;
            private readonly object _SyncObject = new object();

            /// <summary>
            /// Initializes a new instance of the <see cref="ActiveDtmOperationsSynchronizer"/> class.
            /// </summary>
            /// <param name="name">The name of the owner.</param>
            /// <param name="hasRunningOperations">Tells whether the owner still has running operations.</param>
            public ActiveDtmOperationsSynchronizer(string name, Func<bool> hasRunningOperations)
            {
                  if (hasRunningOperations == null)
                  {
                        throw new ArgumentNullException("hasRunningOperations");
                  }

                  _Name = name;
                  _HasRunningOperations = hasRunningOperations;
            }

            /// <summary>
            /// Gets the object that guards the owner's records of running operations.
            /// </summary>
            public object SyncObject
            {
                  get { return _SyncObject; }
            }

            /// <summary>
            /// Blocks until the owner has no running operations.
            /// </summary>
            public void WaitAll()
            {
                  lock (_SyncObject)
                  {
                        while (_HasRunningOperations())
                        {
                              Monitor.Wait(_SyncObject);
                        }
                  }
            }

            /// <summary>
            /// Wakes the threads waiting in <see cref="WaitAll"/> so that they check the running operations again.
            /// </summary>
            public void UpdateWaitStatus()
            {
                  lock (_SyncObject)
                  {
                        Monitor.PulseAll(_SyncObject);
                  }
            }
      }
}
