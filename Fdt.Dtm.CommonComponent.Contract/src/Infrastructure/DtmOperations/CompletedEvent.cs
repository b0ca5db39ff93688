using System.Threading;

namespace Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations
{
      /// <summary>
      /// An event that is set once, when something is completed, and that threads can wait for.
      /// </summary>
      public sealed class CompletedEvent
      {
            private readonly ManualResetEventSlim _Event;

            /// <summary>
            /// Initializes a new instance of the <see cref="CompletedEvent"/> class.
            /// </summary>
            /// <param name="initiallyCompleted">Whether the event is completed from the start.</param>
            public CompletedEvent(bool initiallyCompleted)
            {
                  _Event = new ManualResetEventSlim(initiallyCompleted);
            }

            /// <summary>
            /// Gets a value indicating whether the event is completed.
            /// </summary>
            public bool IsCompleted
            {
                  get { return _Event.IsSet; }
            }

            /// <summary>
            /// Completes the event and releases all threads waiting for it.
            /// </summary>
            public void SetCompleted()
            {
                  _Event.Set();
            }

            /// <summary>
            /// Blocks until the event is completed.
            /// </summary>
            public void Wait()
            {
                  _Event.Wait();
            }

            /// <summary>
            /// Blocks until the event is completed or the timeout has passed.
            /// </summary>
            /// <param name="millisecondsTimeout">The timeout in milliseconds, or <see cref="Timeout.Infinite"/>.</param>
            /// <returns>True if the event is completed.</returns>
            public bool Wait(int millisecondsTimeout)
            {
                  return _Event.Wait(millisecondsTimeout);
            }
      }
}
