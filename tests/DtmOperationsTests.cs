/*
 * Starts DtmOperation instances on a thread-pool or a sequential scheduler and checks what the
 * static End gives back afterwards: the delegate's result, the exception the delegate threw, or
 * the outcome of a delegate that watched its cancellation token. End is only called after Start,
 * and Cancel is only called once the delegate is known to be running.
 */
using System;
using System.Threading;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Xunit;

namespace Fdt.Dtm.CommonComponent.Tests
{
      /// <summary>
      /// Runs DtmOperations on a scheduler and ends them through End.
      /// </summary>
      public class DtmOperationsTests
      {
            [Fact]
            public void StartedOperationDeliversItsResultThroughEnd()
            {
                  var scheduler = new DtmOperationThreadPoolScheduler();
                  var operation = new DtmOperation<int>("Add", context => 20 + 22, null, null);

                  operation.Start(scheduler);

                  // End returns the value the delegate computed, 20 + 22 = 42, and the operation
                  // reports itself completed afterwards.
                  Assert.Equal(42, DtmOperation<int>.End(operation));
                  Assert.True(operation.IsCompleted);
                  scheduler.WaitAll();
            }

            [Fact]
            public void FailingOperationRethrowsThroughEnd()
            {
                  var scheduler = new DtmOperationSequentialScheduler(null);
                  var operation = new DtmOperation("Fail", context => { throw new InvalidOperationException("failed"); });

                  operation.Start(scheduler);

                  // The exception thrown inside the delegate comes out of End with its own type
                  // and message.
                  var exception = Assert.Throws<InvalidOperationException>(() => DtmOperation.End(operation));
                  Assert.Equal("failed", exception.Message);
            }

            [Fact]
            public void CancelledOperationSeesItsTokenCancelled()
            {
                  var scheduler = new DtmOperationThreadPoolScheduler();
                  var running = new ManualResetEventSlim(false);
                  var operation = new DtmOperation<bool>("Observe", (context, cancellationToken) =>
                  {
                        running.Set();
                        // SpinUntil returns true only if the token is cancelled within 10 seconds
                        // and false on timeout, so End returning true shows that Cancel reached
                        // this token.
                        return SpinWait.SpinUntil(() => cancellationToken.IsCancellationRequested, 10000);
                  }, null, null);

                  operation.Start(scheduler);
                  // Waiting for the delegate to signal makes sure Cancel is called while it is
                  // spinning, not before it has started.
                  Assert.True(running.Wait(10000));
                  DtmOperation.Cancel(operation);

                  Assert.True(DtmOperation<bool>.End(operation));
            }
      }
}
