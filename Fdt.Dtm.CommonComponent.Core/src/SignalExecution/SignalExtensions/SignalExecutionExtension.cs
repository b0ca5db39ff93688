using System;
using System.Collections.Generic;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;

namespace Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions
{
    /// <summary>
    /// This class encapsulates method for the emit and handling of a signal.
    /// </summary>
    internal static class SignalExecutionExtension
    {
        #region Execute

        /// <summary>
        /// Executes the specified signal synchronously.
        /// </summary>
        private static TResult Execute<TResult>(
            ISignal signal,
            Action throwIfCalledOnGuiThread,
            DtmLogger logger,
            IInteractionControllerSignalConnector signalConnector,
            Func<TResult> resultFunction,
            bool logCallScope = true)
        {
            // Passes the signal as its own group parent, so the log entry carries the signal's own
            // identifier rather than the identifier of a group.
            return Execute(signal, signal, throwIfCalledOnGuiThread, logger, signalConnector, resultFunction, logCallScope);
        }

        /// <summary>
        /// Executes the specified signal synchronously.
        /// </summary>
        private static TResult Execute<TResult>(
            ISignal signal,
            ISignal parentGroupSignal,
            Action throwIfCalledOnGuiThread,
            DtmLogger logger,
            IInteractionControllerSignalConnector signalConnector,
            Func<TResult> resultFunction,
            bool logCallScope = true)
        {
            // The scope logs under parentGroupSignal's identifier rather than the signal's own, so
            // a signal sent as part of a group is logged under its parent. parentGroupSignal must
            // therefore not be null, because its Identifier is read here before anything else
            // runs. With logCallScope false the scope records nothing and its Dispose does
            // nothing.
            using (var callScope = new ExecuteCallScope(logger, signal, parentGroupSignal.Identifier, signalConnector.SupportedSignalDirection, logCallScope))
            {

                // A null check action skips the thread check entirely. The public overloads that
                // have no such parameter pass null.
                if (throwIfCalledOnGuiThread != null)
                {
                    // Throw an exception if this is called on the GUI thread.
                    try
                    {
                        throwIfCalledOnGuiThread();
                    }
                    catch (Exception e)
                    {
                        // Storing the exception before rethrowing lets the scope's Dispose, run by
                        // the enclosing using block, log the exit with this exception. The
                        // operation has not been started yet, so there is nothing to dispose.
                        callScope.Exception = e;
                        throw;
                    }
                }

                // Execute the operation.
                SignalOperation operation = null;

                // operation stays null if StartOperation throws, which is why the finally block
                // tests it before disposing.
                try
                {
                    // The connector creates and starts the operation. This method owns it from
                    // here on and must dispose it.
                    operation = signalConnector.StartOperation(signal);
                    // The result is read only after Wait returns. An exception thrown by
                    // StartOperation, Wait or resultFunction reaches the catch block below.
                    operation.Wait();
                    return resultFunction();
                }
                catch (Exception e)
                {
                    // if the signal was send in an invalid state and the signal type defines an auto response,
                    // set the default result and return it.
                    if (e is FdtInvalidStateException && signal.Type.AutoResponseWhenInvalidState())
                    {
                        // The signal is given its default result, and that result is returned as a
                        // success. The exception is swallowed and never stored on the scope, so
                        // the exit is logged without an error. resultFunction is bound to this
                        // same signal, so it returns the default that was just set.
                        signal.SetDefaultExecutionResult();
                        return resultFunction();
                    }

                    // Every other exception, including one from StartOperation, is recorded on the
                    // scope and then rethrown unchanged with its original stack.
                    callScope.Exception = e;
                    throw;
                }
                finally
                {
                    if (operation != null)
                    {
                        // Once started, the operation is disposed on every exit path, including
                        // the auto-response return and a rethrow.
                        operation.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Executes the specified signal type synchronously.
        /// </summary>
        public static TResult Execute<TParentType, TResult>(this SignalType<TParentType, TResult> signalType, DtmLogger logger, IInteractionControllerSignalConnector signalConnector, bool logCallScope = true)
        {
            // A fresh signal instance is created on every call. Null for the thread check means no
            // GUI-thread check is made. signal.GetExecutionResult is passed as a method group
            // bound to this instance, so the core method reads the result from the same signal it
            // started.
            var signal = signalType.Create();
            return Execute(signal, null, logger, signalConnector, signal.GetExecutionResult, logCallScope);
        }

        /// <summary>
        /// Executes the specified signal type synchronously.
        /// </summary>
        public static TResult Execute<TParentType, TResult>(this SignalType<TParentType, TResult> signalType, ISignal parentSignalFromGroup, DtmLogger logger, IInteractionControllerSignalConnector signalConnector, bool logCallScope = true)
        {
            // parentSignalFromGroup becomes the source of the identifier used for logging. It must
            // not be null, because the core Execute reads its Identifier.
            var signal = signalType.Create();
            return Execute(signal, parentSignalFromGroup, null, logger, signalConnector, signal.GetExecutionResult, logCallScope);
        }

        /// <summary>
        /// Executes the specified signal type synchronously with specific parameters.
        /// </summary>
        public static TResult Execute<TParentType, TParameters, TResult>(this SignalType<TParentType, TParameters, TResult> signalType, TParameters signalParameters, DtmLogger logger, IInteractionControllerSignalConnector signalConnector, bool logCallScope = true)
        {
            // Same as the parameterless form, except that the parameters go into the new signal
            // when it is created.
            var signal = signalType.Create(signalParameters);
            return Execute(signal, null, logger, signalConnector, signal.GetExecutionResult, logCallScope);
        }

        /// <summary>
        /// Executes the specified signal type synchronously.
        /// </summary>
        public static TResult ExecuteWithWaitContext<TParentType, TResult>(this SignalType<TParentType, DtmOperationWaitContext, TResult> signalType, DtmLogger logger, IInteractionControllerSignalConnector signalConnector, bool logCallScope = true)
        {
            // The wait context has to exist before the signal, because it is the signal's
            // parameter object.
            var context = new DtmOperationWaitContext();
            var signal = signalType.Create(context);

            // This path has neither a GUI-thread check nor the auto-response handling for
            // invalid-state exceptions that the core Execute applies.
            using (var callScope = new ExecuteCallScope(logger, signal, signalConnector.SupportedSignalDirection, logCallScope))
            {
                // StartOperation is outside the try block. If it throws, the exception propagates
                // without being stored on the scope, and there is no operation to dispose.
                var operation = signalConnector.StartOperation(signal);
                // The context can be linked to the operation only after StartOperation has created
                // that operation, so this step cannot move earlier.
                context.SetDtmOperation(operation);
                try
                {
                    operation.Wait();
                    // The result is read only after Wait returns.
                    return signal.GetExecutionResult();
                }
                catch (Exception e)
                {
                    callScope.Exception = e;
                    throw;
                }
                finally
                {
                    // The operation is disposed whether Wait and GetExecutionResult succeed or
                    // throw.
                    operation.Dispose();
                }
            }
        }

        /// <summary>
        /// Executes the specified signal type synchronously.
        /// </summary>
        public static TResult Execute<TParentType, TResult>(this SignalType<TParentType, TResult> signalType, Action throwIfCalledOnGuiThread, DtmLogger logger, IInteractionControllerSignalConnector signalConnector, bool logCallScope = true)
        {
            // When the thread check action is non-null, it runs before the operation starts. An
            // exception from it is logged on the scope and rethrown, and no operation is started.
            var signal = signalType.Create();
            return Execute(signal, throwIfCalledOnGuiThread, logger, signalConnector, signal.GetExecutionResult, logCallScope);
        }

        /// <summary>
        /// Executes the specified signal type synchronously.
        /// </summary>
        public static TResult Execute<TParentType, TResult>(this SignalType<TParentType, TResult> signalType, ISignal parentSignalFromGroup, Action throwIfCalledOnGuiThread, DtmLogger logger, IInteractionControllerSignalConnector signalConnector, bool logCallScope = true)
        {
            // Combines logging under the group parent with the thread check. As with the other
            // group overload, parentSignalFromGroup must not be null.
            var signal = signalType.Create();
            return Execute(signal, parentSignalFromGroup, throwIfCalledOnGuiThread, logger, signalConnector, signal.GetExecutionResult, logCallScope);
        }

        /// <summary>
        /// Executes the specified signal type synchronously with specific parameters.
        /// </summary>
        public static TResult Execute<TParentType, TParameters, TResult>(this SignalType<TParentType, TParameters, TResult> signalType, TParameters signalParameters, Action throwIfCalledOnGuiThread, DtmLogger logger, IInteractionControllerSignalConnector signalConnector, bool logCallScope = true)
        {
            // Parameterised form of the thread-checked overload. It takes the signal's own
            // identifier for logging.
            var signal = signalType.Create(signalParameters);
            return Execute(signal, throwIfCalledOnGuiThread, logger, signalConnector, signal.GetExecutionResult, logCallScope);
        }

        #endregion Execute

        #region AsyncExecute

        /// <summary>
        /// Instantiates and executes asynchronously the specified signal.
        /// </summary>
        public static void AsyncExecute<TParentType, TResult>(this SignalType<TParentType, TResult> signalType, DtmLogger logger, IInteractionControllerSignalConnector signalConnector)
        {
            // Fire-and-forget: the method returns as soon as StartOperation returns. Neither a
            // result nor an exception from the signal ever reaches the caller.
            var signal = signalType.Create();

            // The direction is fixed to Incoming here instead of being taken from the connector.
            // The scope is not in a using block because it has to outlive this method; the
            // completion callback disposes it.
            var callScope = new ExecuteCallScope(logger, signal, SignalDirection.Incoming);

            // The null arguments fill the async-state and progress positions that StartExecution
            // fills with its own values. The callback is the only code that waits on and disposes
            // the operation.
            signalConnector.StartOperation(
                signal,
                null,
                asyncResult =>
                    {
                        // An asyncResult that is not a SignalOperation gives null here, and the
                        // first check reports it.
                        var operation = asyncResult as SignalOperation;

                        try
                        {
                            // The three checks below throw into the surrounding catch blocks, so
                            // each failure is only logged on the scope and never rethrown.
                            if (operation == null)
                            {
                                throw ExceptionFactory.FdtInvalidReferenceException(typeof(SignalExecutionExtension), logger,
                                    "The 'asyncResult' is invalid.");
                            }

                            if (operation.IsDisposed)
                            {
                                throw ExceptionFactory.FdtInvalidReferenceException(typeof(SignalExecutionExtension), logger,
                                    "The 'asyncResult' was already disposed.");
                            }

                            // SafeCast gives null when the operation's signal does not belong to
                            // this signal type. That case is reported as an invalid reference.
                            var genericInvokeSignal = signalType.SafeCast(operation.Signal);

                            if (genericInvokeSignal == null)
                            {
                                throw ExceptionFactory.FdtInvalidReferenceException(typeof(SignalExecutionExtension), logger,
                                    "Wrong signal type received.");
                            }

                            // The value from GetExecutionResult is discarded. The call is made so
                            // that an exception it throws is recorded on the scope.
                            operation.Wait();
                            genericInvokeSignal.GetExecutionResult();
                        }
                        catch (FdtInvalidReferenceException e)
                        {
                            callScope.Exception = e;
                        }
                        catch (Exception e)
                        {
                            callScope.Exception = e;
                        }
                        finally
                        {
                            // IsDisposed is checked again so that an operation already disposed is
                            // not disposed a second time. The scope is disposed last, so its exit
                            // log carries the exception stored above.
                            if (operation != null && !operation.IsDisposed)
                            {
                                operation.Dispose();
                            }

                            callScope.Dispose();
                        }
                    }, null);
        }

        /// <summary>
        /// Instantiates and executes asynchronously the specified signal with with specific parameters.
        /// </summary>
        public static void AsyncExecute<TParentType, TParameters, TResult>(this SignalType<TParentType, TParameters, TResult> signalType, TParameters signalParameters, DtmLogger logger, IInteractionControllerSignalConnector signalConnector)
        {
            // Parameterised twin of the method above. The parameters go into the signal, and the
            // completion callback is the same.
            var signal = signalType.Create(signalParameters);

            // Like the parameterless form, this logs with a fixed Incoming direction, and the
            // callback disposes the scope.
            var callScope = new ExecuteCallScope(logger, signal, SignalDirection.Incoming);

            signalConnector.StartOperation(
                signal,
                null,
                asyncResult =>
                    {
                        var operation = asyncResult as SignalOperation;

                        try
                        {
                            if (operation == null)
                            {
                                throw ExceptionFactory.FdtInvalidReferenceException(typeof(SignalExecutionExtension), logger,
                                    "The 'asyncResult' is invalid.");
                            }

                            if (operation.IsDisposed)
                            {
                                throw ExceptionFactory.FdtInvalidReferenceException(typeof(SignalExecutionExtension), logger,
                                    "The 'asyncResult' was already disposed.");
                            }

                            // The same type check as above: a signal of another type is reported
                            // as an invalid reference and logged only.
                            var genericInvokeSignal = signalType.SafeCast(operation.Signal);

                            if (genericInvokeSignal == null)
                            {
                                throw ExceptionFactory.FdtInvalidReferenceException(typeof(SignalExecutionExtension), logger,
                                    "Wrong signal type received.");
                            }

                            operation.Wait();
                            genericInvokeSignal.GetExecutionResult();
                        }
                        catch (FdtInvalidReferenceException e)
                        {
                            callScope.Exception = e;
                        }
                        catch (Exception e)
                        {
                            callScope.Exception = e;
                        }
                        finally
                        {
                            // The operation is disposed only if it is still undisposed. The scope
                            // is then closed with any exception recorded above.
                            if (operation != null && !operation.IsDisposed)
                            {
                                operation.Dispose();
                            }

                            callScope.Dispose();
                        }
                    }, null);
        }

        /// <summary>
        /// Starts executing asynchronously the specified signal.
        /// </summary>
        private static SignalOperation StartExecution(ISignal signal, DtmLogger logger, IInteractionControllerSignalConnector signalConnector, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // The start scope covers only the call to StartOperation. It logs the begin entry when
            // constructed and the begin exit when the using block ends. Its Exception is never set
            // here, so the begin exit is logged without an exception even when StartOperation
            // throws.
            using (new StartExecuteCallScope(logger, signal, signalConnector.SupportedSignalDirection))
            {
                // The caller owns the returned operation. Passing it to the matching EndExecution
                // as the IAsyncResult makes that method wait, read the result and dispose it.
                var operation = signalConnector.StartOperation(signal, asyncState, callback, progress);
                return operation;
            }
        }

        /// <summary>
        /// Starts executing asynchronously the specified signal.
        /// </summary>
        private static SignalOperation StartExecution<TResult>(ISignal signal, DtmLogger logger, IInteractionControllerSignalConnector signalConnector, ProgressCallback<TResult> progress, AsyncCallback callback, object asyncState)
        {
            // Differs from the overload above only in taking a typed progress callback, which is
            // forwarded to the matching StartOperation overload.
            using (new StartExecuteCallScope(logger, signal, signalConnector.SupportedSignalDirection))
            {
                var operation = signalConnector.StartOperation(signal, asyncState, callback, progress);
                return operation;
            }
        }

        /// <summary>
        /// Starts executing asynchronously the specified signal.
        /// </summary>
        public static SignalOperation StartExecution<TParentType, TResult>(this SignalType<TParentType, TResult> signalType, DtmLogger logger, IInteractionControllerSignalConnector signalConnector, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // A fresh signal is created and started. The caller gets the operation back and ends
            // it with EndExecution.
            var signal = signalType.Create();
            return StartExecution(signal, logger, signalConnector, progress, callback, asyncState);
        }

        /// <summary>
        /// Starts executing asynchronously the specified signal with specific parameters.
        /// </summary>
        public static SignalOperation StartExecution<TParentType, TParameters, TResult>(this SignalType<TParentType, TParameters, TResult> signalType, TParameters signalParameters, DtmLogger logger, IInteractionControllerSignalConnector signalConnector, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // The parameters go into the new signal before the start is logged and performed.
            var signal = signalType.Create(signalParameters);
            return StartExecution(signal, logger, signalConnector, progress, callback, asyncState);
        }

        /// <summary>
        /// Starts executing asynchronously the specified signal with specific parameters.
        /// </summary>
        public static SignalOperation StartExecution<TParentType, TParameters, TResult>(this SignalType<TParentType, TParameters, TResult> signalType, TParameters signalParameters, DtmLogger logger, IInteractionControllerSignalConnector signalConnector, ProgressCallback<TResult> progress, AsyncCallback callback, object asyncState)
        {
            // Same as the previous overload, except that the progress callback is typed with the
            // signal's result type.
            var signal = signalType.Create(signalParameters);
            return StartExecution(signal, logger, signalConnector, progress, callback, asyncState);
        }

        #endregion AsyncExecute

        #region EndExecute

        /// <summary>
        /// Ends the executing of an asynchronous signal.
        /// </summary>
        private static TResult EndExecution<TResult>(Action throwIfCalledOnGuiThread, DtmLogger logger, SignalOperation operation, Func<TResult> resultFunction, bool logCallScope = true)
        {
            // The end scope takes the signal and direction from the operation itself, so the end
            // is logged with the direction the operation recorded rather than one passed in.
            using (var callScope = new EndExecuteCallScope(logger, operation, logCallScope))
            {
                // Unlike the core Execute, this check runs after the end entry has been logged.
                // Its exception is stored on the scope before being rethrown, and the operation is
                // then left undisposed.
                if (throwIfCalledOnGuiThread != null)
                {
                    // Throw an exception if this is called on the GUI thread.
                    try
                    {
                        throwIfCalledOnGuiThread();
                    }
                    catch (Exception e)
                    {
                        callScope.Exception = e;
                        throw;
                    }
                }

                try
                {
                    // The result is read only after Wait returns. An exception from either call is
                    // recorded on the scope and rethrown.
                    operation.Wait();
                    return resultFunction();
                }
                catch (Exception e)
                {
                    callScope.Exception = e;
                    throw;
                }
                finally
                {
                    // The operation is disposed on success and on failure alike. A second
                    // EndExecution with the same IAsyncResult therefore fails the IsDisposed check
                    // in the public overloads, so each operation can be ended only once.
                    operation.Dispose();
                }
            }
        }

        /// <summary>
        /// Ends the executing of an asynchronous signal.
        /// </summary>
        public static TResult EndExecution<TParentType, TResult>(this SignalType<TParentType, TResult> signalType, DtmLogger logger, IAsyncResult asyncResult, bool logCallScope = true)
        {
            // Passes null as the thread check action, which selects the overload below that also
            // validates asyncResult.
            return signalType.EndExecution(null, logger, asyncResult, logCallScope);
        }

        /// <summary>
        /// Ends the executing of an asynchronous signal.
        /// </summary>
        public static TResult EndExecution<TParentType, TParameters, TResult>(this SignalType<TParentType, TParameters, TResult> signalType, DtmLogger logger, IAsyncResult asyncResult, bool logCallScope = true)
        {
            // Parameterised counterpart: null thread check, forwarded to the validating overload.
            return signalType.EndExecution(null, logger, asyncResult, logCallScope);
        }

        /// <summary>
        /// Ends the executing of an asynchronous signal.
        /// </summary>
        public static TResult EndExecution<TParentType, TResult>(this SignalType<TParentType, TResult> signalType, Action throwIfCalledOnGuiThread, DtmLogger logger, IAsyncResult asyncResult, bool logCallScope = true)
        {
            // The logger is checked first because the exception factory calls below use it.
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            // Validation happens before any scope exists, so these failures are thrown to the
            // caller without any end log being written.
            var operation = asyncResult as SignalOperation;
            if (operation == null)
            {
                throw ExceptionFactory.FdtInvalidReferenceException(typeof(SignalExecutionExtension), logger,
                    "The 'asyncResult' is invalid.");
            }

            // An operation already ended by a previous EndExecution is disposed and is rejected
            // here.
            if (operation.IsDisposed)
            {
                throw ExceptionFactory.FdtInvalidReferenceException(typeof(SignalExecutionExtension), logger,
                    "The 'asyncResult' was already disposed.");
            }

            // SafeCast gives null when the operation was started for a signal of another type, for
            // example when one signal type's StartExecution result is passed to a different signal
            // type's EndExecution.
            var genericInvokeSignal = signalType.SafeCast(operation.Signal);

            if (genericInvokeSignal == null)
            {
                throw ExceptionFactory.FdtInvalidReferenceException(typeof(SignalExecutionExtension), logger,
                    "Wrong signal type received.");
            }

            // The result function is bound to the cast signal taken from the operation, so the
            // typed result comes from the signal that was actually run, not from a newly created
            // one.
            return EndExecution(throwIfCalledOnGuiThread, logger, operation, genericInvokeSignal.GetExecutionResult, logCallScope);
        }

        /// <summary>
        /// Ends the executing of an asynchronous signal.
        /// </summary>
        public static TResult EndExecution<TParentType, TParameters, TResult>(this SignalType<TParentType, TParameters, TResult> signalType, Action throwIfCalledOnGuiThread, DtmLogger logger, IAsyncResult asyncResult, bool logCallScope = true)
        {
            // Same validation as the parameterless overload: first the logger, then the type of
            // asyncResult, whether it is disposed, and the signal type.
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            var operation = asyncResult as SignalOperation;
            if (operation == null)
            {
                throw ExceptionFactory.FdtInvalidReferenceException(typeof(SignalExecutionExtension), logger,
                    "The 'asyncResult' is invalid.");
            }

            if (operation.IsDisposed)
            {
                throw ExceptionFactory.FdtInvalidReferenceException(typeof(SignalExecutionExtension), logger,
                    "The 'asyncResult' was already disposed.");
            }

            // The cast signal is the one carried by the operation, so its parameters are those
            // given at StartExecution.
            var genericInvokeSignal = signalType.SafeCast(operation.Signal);

            if (genericInvokeSignal == null)
            {
                throw ExceptionFactory.FdtInvalidReferenceException(typeof(SignalExecutionExtension), logger,
                    "Wrong signal type received.");
            }

            // Hands over to the shared EndExecution, which performs the optional thread check,
            // waits, reads the result and disposes the operation.
            return EndExecution(throwIfCalledOnGuiThread, logger, operation, genericInvokeSignal.GetExecutionResult, logCallScope);
        }

        #endregion EndExecute

        #region Cancel

        /// <summary>
        /// Cancels a running signal.
        /// </summary>
        public static TResult Execute<TParentType, TResult>(this SignalType<TParentType, CancelSignalParameters, TResult> signalType, IAsyncResult asyncResult, DtmLogger logger, IInteractionControllerSignalConnector signalConnector)
        {
            // A fresh CancelSignalParameters is created on each call, and null means no thread
            // check is made.
            return signalType.Execute(new CancelSignalParameters(), asyncResult, null, logger, signalConnector);
        }

        /// <summary>
        /// Cancels all runnings signals of the specified device role.
        /// </summary>
        public static TResult Execute<TParentType, TResult>(this SignalType<TParentType, CancelWithRoleSignalParameters, TResult> signalType, IDeviceRoleContainer roleContainer, IAsyncResult asyncResult, DtmLogger logger, IInteractionControllerSignalConnector signalConnector)
        {
            // The role container is carried inside the cancel parameters, which are then forwarded
            // like any other cancel parameters.
            return signalType.Execute(new CancelWithRoleSignalParameters(roleContainer), asyncResult, null, logger, signalConnector);
        }

        /// <summary>
        /// Cancels all runnings signals of the specified type.
        /// </summary>
        public static TResult Execute<TParentType, TParameters, TResult>(this SignalType<TParentType, TParameters, TResult> signalType, TParameters parameters, IAsyncResult asyncResult, DtmLogger logger, IInteractionControllerSignalConnector signalConnector)
            where TParameters : CancelSignalParameters
        {
            // Forwards to the general cancel overload with no thread check. TParameters may be any
            // subtype of CancelSignalParameters, such as the role variant above.
            return signalType.Execute(parameters, asyncResult, null, logger, signalConnector);
        }

        /// <summary>
        /// Cancels a running signal.
        /// </summary>
        public static TResult Execute<TParentType, TResult>(this SignalType<TParentType, CancelSignalParameters, TResult> signalType, IAsyncResult asyncResult, Action throwIfCalledOnGuiThread, DtmLogger logger, IInteractionControllerSignalConnector signalConnector)
        {
            // Same as the first cancel overload, but it runs the thread check inside the logged
            // scope before the cancel starts.
            return signalType.Execute(new CancelSignalParameters(), asyncResult, throwIfCalledOnGuiThread, logger, signalConnector);
        }

        /// <summary>
        /// Cancels all runnings signals of the specified type.
        /// </summary>
        public static TResult Execute<TParentType, TParameters, TResult>(this SignalType<TParentType, TParameters, TResult> signalType, TParameters parameters, IAsyncResult asyncResult, Action throwIfCalledOnGuiThread, DtmLogger logger, IInteractionControllerSignalConnector signalConnector)
            where TParameters : CancelSignalParameters
        {
            // Both logger and parameters are required. The logger is needed by the exception
            // factory, and the parameters are modified below.
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            // Only an asyncResult that is not a SignalOperation counts as an invalid reference. A
            // disposed or completed target is reported as a failed cancel.
            var operation = asyncResult as SignalOperation;
            if (operation == null)
            {
                throw ExceptionFactory.FdtInvalidReferenceException(typeof(SignalExecutionExtension), logger,
                    "The 'asyncResult' is invalid.");
            }

            if (operation.IsDisposed)
            {
                throw ExceptionFactory.FdtCancelFailedException(typeof(SignalExecutionExtension), logger,
                    "The 'asyncResult' was already disposed.");
            }

            // IsCompleted is read once here. If the target finishes after this check, the cancel
            // signal is still sent.
            if (operation.IsCompleted)
            {
                throw ExceptionFactory.FdtCancelFailedException(typeof(SignalExecutionExtension), logger,
                    "The 'asyncResult' was already completed.");
            }

            // The parameters are told which signal to cancel before the cancel signal is created
            // from them. The caller's parameters object is modified in the process.
            parameters.SetCancellingSignal(operation.Signal);
            var signal = signalType.Create(parameters);

            // The cancel signal is logged under its own identifier, and it is always logged
            // because no logCallScope flag is passed.
            using (var callScope = new ExecuteCallScope(logger, signal, signalConnector.SupportedSignalDirection))
            {
                SignalOperation cancelOperation = null;

                try
                {
                    // The thread check runs inside the try here, so its exception is stored on the
                    // scope like any other before being rethrown.
                    if (throwIfCalledOnGuiThread != null)
                    {
                        throwIfCalledOnGuiThread();
                    }

                    // The cancel runs as a separate operation of its own. The target operation is
                    // neither waited on nor disposed here; it is still ended through EndExecution.
                    cancelOperation = signalConnector.StartOperation(signal);
                    cancelOperation.Wait();
                    return signal.GetExecutionResult();
                }
                catch (Exception e)
                {
                    callScope.Exception = e;
                    throw;
                }
                finally
                {
                    // cancelOperation is null only if the thread check or StartOperation threw
                    // before it was assigned.
                    if (cancelOperation != null)
                    {
                        cancelOperation.Dispose();
                    }
                }
            }
        }

        #endregion Cancel

        #region Function

        /// <summary>
        /// Executed the specified function.
        /// </summary>
        public static TResult Execute<TParentType, TResult>(this FunctionSignalType<TParentType, TResult> signalType, Func<TResult> signalAction, DtmLogger logger, IInteractionControllerSignalConnector signalConnector, IDeviceRoleContainer roleContainer = null, bool logCallScope = true)
        {
            // The connector is also checked here, because the core Execute reads
            // SupportedSignalDirection from it.
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (signalConnector == null)
            {
                throw new ArgumentNullException("signalConnector");
            }

            // The function is wrapped in a new signal. Its return value comes back through the
            // signal's execution result after the operation has completed.
            var signal = signalType.Create(signalAction);
            // With the default null container, no role is added to the log's dynamic properties.
            // The same happens when the container holds the default role id.
            signal.DeviceRoleContainer = roleContainer;

            return Execute(signal, null, logger, signalConnector, signal.GetExecutionResult, logCallScope);
        }

        /// <summary>
        /// Executed the specified action.
        /// </summary>
        public static void Execute<TParentType>(this ActionSignalType<TParentType> signalType, Action signalAction, DtmLogger logger, IInteractionControllerSignalConnector signalConnector, IDeviceRoleContainer roleContainer = null, bool logCallScope = true)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (signalConnector == null)
            {
                throw new ArgumentNullException("signalConnector");
            }

            // The action is wrapped in a signal in the same way as a function.
            var signal = signalType.Create(signalAction);
            signal.DeviceRoleContainer = roleContainer;

            // The action's signal still yields an execution result, and it is discarded here.
            Execute(signal, null, logger, signalConnector, signal.GetExecutionResult, logCallScope);
        }

        /// <summary>
        /// Executed the specified function.
        /// </summary>
        public static TResult Execute<TParentType, TResult>(this FunctionSignalType<TParentType, TResult> signalType, Func<TResult> signalAction, Action throwIfCalledOnGuiThread, DtmLogger logger, IInteractionControllerSignalConnector signalConnector, bool logCallScope = true)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (signalConnector == null)
            {
                throw new ArgumentNullException("signalConnector");
            }

            // This thread-checked overload does not set a device role container, so the role is
            // never logged.
            var signal = signalType.Create(signalAction);

            return Execute(signal, throwIfCalledOnGuiThread, logger, signalConnector, signal.GetExecutionResult, logCallScope);
        }

        /// <summary>
        /// Executed the specified action.
        /// </summary>
        public static void Execute<TParentType>(this ActionSignalType<TParentType> signalType, Action signalAction, Action throwIfCalledOnGuiThread, DtmLogger logger, IInteractionControllerSignalConnector signalConnector, bool logCallScope = true)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (signalConnector == null)
            {
                throw new ArgumentNullException("signalConnector");
            }

            var signal = signalType.Create(signalAction);

            // The result of the action signal is discarded, so only exceptions from the thread
            // check or the operation reach the caller.
            Execute(signal, throwIfCalledOnGuiThread, logger, signalConnector, signal.GetExecutionResult, logCallScope);
        }

        #endregion Function

        #region ActionSignal

        /// <summary>
        /// Executes asynchronously the specified action.
        /// </summary>
        public static void AsyncExecute<TParentType>(this ActionSignalType<TParentType> signalType, Action<ISignal> signalAction, DtmLogger logger, IInteractionControllerSignalConnector signalConnector, IDeviceRoleContainer roleContainer = null)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (signalConnector == null)
            {
                throw new ArgumentNullException("signalConnector");
            }

            // The lambda captures runningSignal as a variable, not as a value. It is still null
            // while Create runs but holds the created signal by the time the action executes, so
            // signalAction receives its own signal.
            ISignal runningSignal = null;
            var invokeSignal = signalType.Create(() => signalAction(runningSignal));
            runningSignal = invokeSignal;
            // The role container is set before the scope is built, so the scope can add the role
            // id to the log properties.
            invokeSignal.DeviceRoleContainer = roleContainer;

            CallScope callScope;

            // An asynchronous signal type is logged as a begin call, and any other type as a plain
            // synchronous call.
            if (invokeSignal.Type.IsAsynchronous())
            {
                callScope = new StartExecuteCallScope(logger, invokeSignal, signalConnector.SupportedSignalDirection);
            }
            else
            {
                callScope = new ExecuteCallScope(logger, invokeSignal, signalConnector.SupportedSignalDirection);
            }

            // In this overload the callback is the only place where the scope is disposed, for
            // both kinds. For an asynchronous type the begin exit is therefore logged only when
            // the operation completes, and no separate end entry is written.
            signalConnector.StartOperation(
                invokeSignal,
                null,
                asyncResult =>
                    {
                        // An asyncResult that is not a SignalOperation gives null and is reported
                        // by the first check.
                        var operation = asyncResult as SignalOperation;

                        try
                        {
                            if (operation == null)
                            {
                                throw ExceptionFactory.FdtInvalidReferenceException(typeof(SignalExecutionExtension), logger,
                                    "The 'asyncResult' is invalid.");
                            }

                            if (operation.IsDisposed)
                            {
                                throw ExceptionFactory.FdtInvalidReferenceException(typeof(SignalExecutionExtension), logger,
                                    "The 'asyncResult' was already disposed.");
                            }

                            // SafeCast gives null when the operation carries a signal of another
                            // type, and that is reported as an invalid reference.
                            var genericInvokeSignal = signalType.SafeCast(operation.Signal);

                            if (genericInvokeSignal == null)
                            {
                                throw ExceptionFactory.FdtInvalidReferenceException(typeof(SignalExecutionExtension), logger,
                                    "Wrong signal type received.");
                            }

                            operation.Wait();
                            genericInvokeSignal.GetExecutionResult();
                        }
                        catch (Exception e)
                        {
                            // Failures are only stored on the scope. The caller of AsyncExecute
                            // never sees them.
                            callScope.Exception = e;
                        }
                        finally
                        {
                            // The scope is disposed through IDisposable because the variable has
                            // the abstract type CallScope, which does not implement IDisposable
                            // itself; every concrete scope does.
                            if (operation != null)
                            {
                                operation.Dispose();
                            }

                            ((IDisposable)callScope).Dispose();
                        }
                    }, null);
        }

        /// <summary>
        /// Executes asynchronously the specified action.
        /// </summary>
        public static void AsyncExecute<TParentType, TResult>(this ActionSignalType<TParentType, TResult> signalType, Action<ISignal> signalAction, DtmLogger logger, IInteractionControllerSignalConnector signalConnector)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (signalConnector == null)
            {
                throw new ArgumentNullException("signalConnector");
            }

            // The same closure technique lets signalAction receive the signal that runs it.
            ISignal runningSignal = null;
            var invokeSignal = signalType.Create(() => signalAction(runningSignal));
            runningSignal = invokeSignal;

            // The flag is computed once, so the callback and the code after StartOperation agree
            // on which logging scheme applies.
            bool isAsynchronous = invokeSignal.Type.IsAsynchronous();

            CallScope callScope;

            if (isAsynchronous)
            {
                callScope = new StartExecuteCallScope(logger, invokeSignal, signalConnector.SupportedSignalDirection);
            }
            else
            {
                callScope = new ExecuteCallScope(logger, invokeSignal, signalConnector.SupportedSignalDirection);
            }

            signalConnector.StartOperation(
                invokeSignal,
                null,
                asyncResult =>
                    {
                        var operation = asyncResult as SignalOperation;
                        // For synchronous types the callback reuses the call scope. For
                        // asynchronous ones it opens a separate end scope, so the begin and the
                        // end are logged as two entry/exit pairs.
                        CallScope exceptionScope = callScope;

                        if (isAsynchronous)
                        {
                            // The end scope is created when the callback starts, so its entry
                            // marks the completion of the operation rather than the call to this
                            // method.
                            exceptionScope = new EndExecuteCallScope(logger, invokeSignal, signalConnector.SupportedSignalDirection);
                        }

                        try
                        {
                            if (operation == null)
                            {
                                throw ExceptionFactory.FdtInvalidReferenceException(typeof(SignalExecutionExtension), logger,
                                    "The 'asyncResult' is invalid.");
                            }

                            if (operation.IsDisposed)
                            {
                                throw ExceptionFactory.FdtInvalidReferenceException(typeof(SignalExecutionExtension), logger,
                                    "The 'asyncResult' was already disposed.");
                            }

                            // A signal of another type in the operation is treated as an invalid
                            // reference and only logged.
                            var genericInvokeSignal = signalType.SafeCast(operation.Signal);

                            if (genericInvokeSignal == null)
                            {
                                throw ExceptionFactory.FdtInvalidReferenceException(typeof(SignalExecutionExtension), logger,
                                    "Wrong signal type received.");
                            }

                            operation.Wait();
                            genericInvokeSignal.GetExecutionResult();
                        }
                        catch (Exception e)
                        {
                            // The exception goes to whichever scope is active in the callback: the
                            // end scope for asynchronous types, the call scope otherwise.
                            exceptionScope.Exception = e;
                        }
                        finally
                        {
                            // The operation is disposed before the scope, so the exit log is
                            // written after the operation has been released.
                            if (operation != null)
                            {
                                operation.Dispose();
                            }

                            ((IDisposable)exceptionScope).Dispose();
                        }
                    }, null);

            // For an asynchronous type the begin scope is closed here, right after StartOperation
            // returns. For a synchronous type it stays open until the callback disposes it.
            if (isAsynchronous)
            {
                ((IDisposable)callScope).Dispose();
            }
        }

        /// <summary>
        /// Executes asynchronously the specified action.
        /// </summary>
        public static void AsyncExecute<TParentType>(this ActionSignalType<TParentType> signalType, Action<ISignal> signalAction, Action<Exception> cannotExecuteAction, DtmLogger logger, IInteractionControllerSignalConnector signalConnector, IDeviceRoleContainer roleContainer = null)
        {
            // Both delegates are required: the signal invokes signalAction, and the callback
            // invokes cannotExecuteAction on failure.
            if (signalAction == null)
            {
                throw new ArgumentNullException("signalAction");
            }

            if (cannotExecuteAction == null)
            {
                throw new ArgumentNullException("cannotExecuteAction");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (signalConnector == null)
            {
                throw new ArgumentNullException("signalConnector");
            }

            ISignal runningSignal = null;
            // The captured variable receives the created signal before the operation starts, so
            // signalAction is passed that signal.
            var invokeSignal = signalType.Create(() => signalAction(runningSignal));
            runningSignal = invokeSignal;
            invokeSignal.DeviceRoleContainer = roleContainer;

            CallScope callScope;

            // As in the overload above, the flag picks begin/end logging for asynchronous types
            // and a single synchronous pair otherwise.
            bool isAsynchronous = invokeSignal.Type.IsAsynchronous();
            if (isAsynchronous)
            {
                callScope = new StartExecuteCallScope(logger, invokeSignal, signalConnector.SupportedSignalDirection);
            }
            else
            {
                callScope = new ExecuteCallScope(logger, invokeSignal, signalConnector.SupportedSignalDirection);
            }

            signalConnector.StartOperation(
                invokeSignal,
                null,
                asyncResult =>
                    {
                        var operation = asyncResult as SignalOperation;
                        CallScope exceptionScope = callScope;

                        if (isAsynchronous)
                        {
                            // A separate end scope is opened only for asynchronous types.
                            // Synchronous types log through the scope created before the start.
                            exceptionScope = new EndExecuteCallScope(logger, invokeSignal, signalConnector.SupportedSignalDirection);
                        }

                        try
                        {
                            if (operation == null)
                            {
                                throw ExceptionFactory.FdtInvalidReferenceException(typeof(SignalExecutionExtension), logger,
                                    "The 'asyncResult' is invalid.");
                            }

                            if (operation.IsDisposed)
                            {
                                throw ExceptionFactory.FdtInvalidReferenceException(typeof(SignalExecutionExtension), logger,
                                    "The 'asyncResult' was already disposed.");
                            }

                            var genericInvokeSignal = signalType.SafeCast(operation.Signal);

                            if (genericInvokeSignal == null)
                            {
                                throw ExceptionFactory.FdtInvalidReferenceException(typeof(SignalExecutionExtension), logger,
                                    "Wrong signal type received.");
                            }

                            operation.Wait();
                            genericInvokeSignal.GetExecutionResult();
                        }
                        catch (Exception e)
                        {
                            exceptionScope.Exception = e;
                            // After logging, the failure is handed to cannotExecuteAction inside
                            // the completion callback. If that delegate throws, the exception
                            // leaves the catch block, but the finally block still disposes the
                            // operation and the scope.
                            cannotExecuteAction(e);
                        }
                        finally
                        {
                            if (operation != null)
                            {
                                operation.Dispose();
                            }

                            ((IDisposable)exceptionScope).Dispose();
                        }
                    }, null);

            // The begin scope of an asynchronous type is closed once StartOperation has returned.
            if (isAsynchronous)
            {
                ((IDisposable)callScope).Dispose();
            }
        }

        /// <summary>
        /// Executes asynchronously the specified action.
        /// </summary>
        public static void AsyncExecute<TParentType, TIntermediateResult>(this ActionSignalType<TParentType, TIntermediateResult> signalType, Action<ISignal> signalAction, Action<Exception> cannotExecuteAction, DtmLogger logger, IInteractionControllerSignalConnector signalConnector, IDeviceRoleContainer roleContainer = null)
        {
            // Same flow as the overload above. TIntermediateResult only selects the signal type,
            // and its value is not used here.
            if (signalAction == null)
            {
                throw new ArgumentNullException("signalAction");
            }

            if (cannotExecuteAction == null)
            {
                throw new ArgumentNullException("cannotExecuteAction");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (signalConnector == null)
            {
                throw new ArgumentNullException("signalConnector");
            }

            ISignal runningSignal = null;
            // The captured variable gives signalAction the signal that is running it.
            var invokeSignal = signalType.Create(() => signalAction(runningSignal));
            runningSignal = invokeSignal;
            invokeSignal.DeviceRoleContainer = roleContainer;

            CallScope callScope;

            // The same choice between begin/end logging and a single synchronous pair.
            bool isAsynchronous = invokeSignal.Type.IsAsynchronous();
            if (isAsynchronous)
            {
                callScope = new StartExecuteCallScope(logger, invokeSignal, signalConnector.SupportedSignalDirection);
            }
            else
            {
                callScope = new ExecuteCallScope(logger, invokeSignal, signalConnector.SupportedSignalDirection);
            }

            signalConnector.StartOperation(
                invokeSignal,
                null,
                asyncResult =>
                    {
                        var operation = asyncResult as SignalOperation;
                        CallScope exceptionScope = callScope;

                        if (isAsynchronous)
                        {
                            // The end entry is logged when the completion callback starts.
                            exceptionScope = new EndExecuteCallScope(logger, invokeSignal, signalConnector.SupportedSignalDirection);
                        }

                        try
                        {
                            if (operation == null)
                            {
                                throw ExceptionFactory.FdtInvalidReferenceException(typeof(SignalExecutionExtension), logger,
                                    "The 'asyncResult' is invalid.");
                            }

                            if (operation.IsDisposed)
                            {
                                throw ExceptionFactory.FdtInvalidReferenceException(typeof(SignalExecutionExtension), logger,
                                    "The 'asyncResult' was already disposed.");
                            }

                            var genericInvokeSignal = signalType.SafeCast(operation.Signal);

                            if (genericInvokeSignal == null)
                            {
                                throw ExceptionFactory.FdtInvalidReferenceException(typeof(SignalExecutionExtension), logger,
                                    "Wrong signal type received.");
                            }

                            operation.Wait();
                            genericInvokeSignal.GetExecutionResult();
                        }
                        catch (Exception e)
                        {
                            exceptionScope.Exception = e;
                            // The failure is reported to cannotExecuteAction after it has been
                            // stored on the active scope.
                            cannotExecuteAction(e);
                        }
                        finally
                        {
                            if (operation != null)
                            {
                                operation.Dispose();
                            }

                            ((IDisposable)exceptionScope).Dispose();
                        }
                    }, null);

            // For synchronous types the callback closes the scope instead.
            if (isAsynchronous)
            {
                ((IDisposable)callScope).Dispose();
            }
        }

        #endregion ActionSignal

        #region Callback

        /// <summary>
        /// Executes asynchronously the specified action within a callback.
        /// </summary>
        public static void AsyncExecuteCallback<TParentType>(this ActionSignalType<TParentType> signalType, ISignal runningSignal, Action signalAction, DtmLogger logger, IInteractionControllerSignalConnector signalConnector)
        {
            // No null check covers runningSignal, but the scope reads its identifier, name and
            // type, so it must not be null.
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (signalConnector == null)
            {
                throw new ArgumentNullException("signalConnector");
            }

            // The callback gets a signal of its own, while logging uses the running signal's
            // identifier and name, so the callback entries appear under the signal they belong to.
            var callbackSignal = signalType.Create(signalAction);

            // Not in a using block: the completion callback disposes this scope after the
            // operation has ended.
            var callScope = new ExecuteCallbackScope(logger, runningSignal, callbackSignal, signalConnector.SupportedSignalDirection);

            signalConnector.StartOperation(
                callbackSignal,
                null,
                asyncResult =>
                    {
                        var operation = asyncResult as SignalOperation;

                        try
                        {
                            if (operation == null)
                            {
                                throw ExceptionFactory.FdtInvalidReferenceException(typeof(SignalExecutionExtension), logger,
                                    "The 'asyncResult' is invalid.");
                            }

                            if (operation.IsDisposed)
                            {
                                throw ExceptionFactory.FdtInvalidReferenceException(typeof(SignalExecutionExtension), logger,
                                    "The 'asyncResult' was already disposed.");
                            }

                            // A mismatch between the operation's signal and this signal type is
                            // logged as an invalid reference.
                            var genericInvokeSignal = signalType.SafeCast(operation.Signal);

                            if (genericInvokeSignal == null)
                            {
                                throw ExceptionFactory.FdtInvalidReferenceException(typeof(SignalExecutionExtension), logger,
                                    "Wrong signal type received.");
                            }

                            operation.Wait();
                            genericInvokeSignal.GetExecutionResult();
                        }
                        catch (Exception e)
                        {
                            // Exceptions are only logged; the caller of AsyncExecuteCallback has
                            // already returned.
                            callScope.Exception = e;
                        }
                        finally
                        {
                            if (operation != null)
                            {
                                operation.Dispose();
                            }

                            callScope.Dispose();
                        }
                    }, null);
        }

        /// <summary>
        /// Executes the specified action within a callback.
        /// </summary>
        public static void ExecuteCallback<TParentType>(this ActionSignalType<TParentType> signalType, ISignal runningSignal, Action signalAction, DtmLogger logger, IInteractionControllerSignalConnector signalConnector)
        {
            // Synchronous twin of the method above, without null checks. No result is read,
            // because only a failure is of interest.
            var callbackSignal = signalType.Create(signalAction);

            using (var callScope = new ExecuteCallbackScope(logger, runningSignal, callbackSignal, signalConnector.SupportedSignalDirection))
            {
                // StartOperation is outside the try, so an exception from it is not stored on the
                // scope, though the using block still logs the exit.
                SignalOperation operation = signalConnector.StartOperation(callbackSignal);
                try
                {
                    operation.Wait();
                }
                catch (Exception e)
                {
                    callScope.Exception = e;
                    throw;
                }
                finally
                {
                    // The callback operation is disposed after Wait, whether Wait succeeds or
                    // throws.
                    operation.Dispose();
                }
            }
        }

        #endregion Callback

        #region Helpers

        /// <summary>
        /// Returns the device role id of the signal, if it is not the default role.
        /// </summary>
        private static Guid? GetRoleId(this ISignal signal)
        {
            // A signal with no container, or whose container holds DefaultRoleId, gives null. Any
            // other role id is returned, so only non-default roles are logged.
            if (signal.DeviceRoleContainer != null && signal.DeviceRoleContainer.RoleId != DeviceRoleContainer.DefaultRoleId)
            {
                return signal.DeviceRoleContainer.RoleId;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a list of dynamic properties for dynamic logging.
        /// </summary>
        private static Dictionary<string, object> CreateDynamicProperties(this ISignal signal)
        {
            // Returns null rather than an empty dictionary when there is no non-default role. When
            // there is one, the dictionary holds the single key DeviceRoleId.
            var roleId = signal.GetRoleId();

            if (roleId.HasValue)
            {
                return new Dictionary<string, object>
                {
                    {"DeviceRoleId", roleId.Value},
                };
            }

            return null;
        }

        /// <summary>
        /// Converts a signal executation direction to the call direction for logging.
        /// </summary>
        private static CallDirection ToCallDirection(this SignalDirection direction)
        {
            // Any value other than Incoming or Outgoing throws, and that makes every scope
            // constructor throw for such a direction.
            switch (direction)
            {
                case SignalDirection.Incoming:
                    return CallDirection.Incoming;
                case SignalDirection.Outgoing:
                    return CallDirection.Outgoing;
                default:
                    throw new ArgumentOutOfRangeException("direction");
            }
        }

        #endregion Helpers

        #region Nested type: ExecuteCallbackScope

        /// <summary>
        /// Logs a callback made while a signal is running, either a progress report or an
        /// asynchronous callback, under that running signal's identifier, name and role.
        /// </summary>
        private sealed class ExecuteCallbackScope : CallScope, IDisposable
        {
            /// <summary>
            /// Stays null when the running signal is neither custom code nor FDT.
            /// </summary>
            private readonly CallLogger.AsynchronousCallbackCallLogger _CallScope;
            private readonly ISignal _Signal;

            public ExecuteCallbackScope(DtmLogger logger, ISignal runningSignal, ISignal callbackSignal, SignalDirection direction)
            {
                // The running signal, not the callback signal, decides in Dispose whether the exit
                // is logged.
                _Signal = runningSignal;

                var signalIdentifier = runningSignal.Identifier;
                var name = runningSignal.FullName;
                var callDirection = direction.ToCallDirection();
                var dynamicProperties = runningSignal.CreateDynamicProperties();

                // Custom-code signals use the custom-code logger and keep EnableNonFdtExceptions
                // at its default of true.
                if (runningSignal.Type.IsCustomCode())
                {
                    // The type of the callback signal decides between a progress entry and a
                    // general asynchronous callback entry.
                    if (callbackSignal.Type == InternalSignal.Core.SendProgressCallback)
                    {
                        _CallScope = logger.LogCustomCodeCall.ProgressCallback(callDirection, signalIdentifier, name,
                            dynamicProperties);
                    }
                    else
                    {
                        _CallScope = logger.LogCustomCodeCall.AsynchronousCallback(callDirection, signalIdentifier, name,
                            dynamicProperties);
                    }

                    _CallScope.Entry();
                    return;
                }

                if (runningSignal.Type.IsFdt())
                {
                    // For FDT signals, non-FDT exceptions are enabled only for incoming calls.
                    EnableNonFdtExceptions = (direction == SignalDirection.Incoming);

                    if (callbackSignal.Type == InternalSignal.Core.SendProgressCallback)
                    {
                        _CallScope = logger.LogFdtCall.ProgressCallback(callDirection, signalIdentifier, name,
                            dynamicProperties);
                    }
                    else
                    {
                        _CallScope = logger.LogFdtCall.AsynchronousCallback(callDirection, signalIdentifier, name,
                            dynamicProperties);
                    }

                    _CallScope.Entry();
                }
            }

            /// <summary>
            /// Skips logging for internal signal types. Otherwise the exception stored by the
            /// caller is passed to Exit.
            /// </summary>
            public void Dispose()
            {
                if (!_Signal.Type.IsInternal())
                {
                    _CallScope.Exit(Exception);
                }
            }
        }

        #endregion Nested type: ExecuteCallbackScope

        #region Nested type: ExecuteCallScope

        /// <summary>
        /// Create a call scope for logging the executation of a signal.
        /// </summary>
        private sealed class ExecuteCallScope : CallScope, IDisposable
        {
            /// <summary>
            /// Used for ordinary signals, which log an entry at construction and an exit on
            /// Dispose.
            /// </summary>
            private readonly CallLogger.SynchronousCallLogger _CallScope;
            /// <summary>
            /// Used instead of _CallScope for a signal that ends a signal group. No entry is logged
            /// for it, only the end exit on Dispose.
            /// </summary>
            private readonly CallLogger.AsynchronousCallLogger _SignalGroupEndCallScope;
            private readonly ISignal _Signal;
            /// <summary>
            /// Tells Dispose which of the two loggers to close.
            /// </summary>
            private readonly bool _IsSignalGroupEndCall;

            /// <summary>
            /// signalIdentifier can differ from signal.Identifier: the core Execute passes the
            /// group parent's identifier here.
            /// </summary>
            public ExecuteCallScope(DtmLogger logger, ISignal signal, RuntimeIdentifier signalIdentifier, SignalDirection direction, bool logCallScope = true)
            {
                LogCallScope = logCallScope;
                // Returning early leaves every field unset. Dispose checks LogCallScope first, so
                // it never touches them.
                if (!LogCallScope)
                {
                    return;
                }

                _Signal = signal;

                var name = signal.FullName;
                var callDirection = direction.ToCallDirection();
                var dynamicProperties = signal.CreateDynamicProperties();
                // Evaluated once, so that construction and Dispose use the same logger.
                _IsSignalGroupEndCall = signal.Type.IsSignalGroupEndCall();

                if (signal.Type.IsCustomCode())
                {
                    // A group end call logs only at exit, through ExitEnd, so no entry is written
                    // here.
                    if (_IsSignalGroupEndCall)
                    {
                        _SignalGroupEndCallScope = logger.LogCustomCodeCall.Asynchronous(callDirection, signalIdentifier, name,
                            dynamicProperties);
                    }
                    else
                    {
                        _CallScope = logger.LogCustomCodeCall.Synchronous(callDirection, signalIdentifier, name,
                            dynamicProperties);
                        _CallScope.Entry();
                    }

                    return;
                }

                if (signal.Type.IsFdt())
                {
                    // For FDT signals, non-FDT exceptions are enabled only for incoming calls.
                    EnableNonFdtExceptions = (direction == SignalDirection.Incoming);

                    if (_IsSignalGroupEndCall)
                    {
                        _SignalGroupEndCallScope = logger.LogFdtCall.Asynchronous(callDirection, signalIdentifier, name,
                            dynamicProperties);
                    }
                    else
                    {
                        _CallScope = logger.LogFdtCall.Synchronous(callDirection, signalIdentifier, name, dynamicProperties);
                        _CallScope.Entry();
                    }
                }
            }

            /// <summary>
            /// Logs under the signal's own identifier, for callers that have no group parent.
            /// </summary>
            public ExecuteCallScope(DtmLogger logger, ISignal signal, SignalDirection direction, bool logCallScope = true)
                : this(logger, signal, signal.Identifier, direction, logCallScope)
            {
            }

            public void Dispose()
            {
                if (!LogCallScope)
                {
                    return;
                }

                // Internal signal types are never logged on exit. A group end call closes with
                // ExitEnd, passing false for both flags, while every other signal closes with
                // Exit.
                if (!_Signal.Type.IsInternal())
                {
                    if (_IsSignalGroupEndCall)
                    {
                        _SignalGroupEndCallScope.ExitEnd(Exception, false, false);
                    }
                    else
                    {
                        _CallScope.Exit(Exception);
                    }
                }
            }
        }

        #endregion Nested type: ExecuteCallScope

        #region Nested type: StartExecuteCallScope

        /// <summary>
        /// Create a call scope for logging the start execution of an asynchronous signal.
        /// </summary>
        private sealed class StartExecuteCallScope : CallScope, IDisposable
        {
            /// <summary>
            /// Stays null when the signal is neither custom code nor FDT.
            /// </summary>
            private readonly CallLogger.AsynchronousCallLogger _CallScope;
            private readonly ISignal _Signal;

            public StartExecuteCallScope(DtmLogger logger, ISignal signal, SignalDirection direction)
            {
                _Signal = signal;

                // The start is always logged under the signal's own identifier. This scope has no
                // LogCallScope switch.
                var signalIdentifier = signal.Identifier;
                var name = signal.FullName;
                var callDirection = direction.ToCallDirection();
                var dynamicProperties = signal.CreateDynamicProperties();

                if (signal.Type.IsCustomCode())
                {
                    _CallScope = logger.LogCustomCodeCall.Asynchronous(callDirection, signalIdentifier, name,
                        dynamicProperties);
                    // EntryBegin pairs with ExitBegin in Dispose. The matching EntryEnd and
                    // ExitEnd come from EndExecuteCallScope.
                    _CallScope.EntryBegin();
                    return;
                }

                if (signal.Type.IsFdt())
                {
                    // For FDT signals, non-FDT exceptions are enabled only for incoming calls.
                    EnableNonFdtExceptions = (direction == SignalDirection.Incoming);

                    _CallScope = logger.LogFdtCall.Asynchronous(callDirection, signalIdentifier, name, dynamicProperties);

                    _CallScope.EntryBegin();
                }
            }

            public void Dispose()
            {
                if (!_Signal.Type.IsInternal())
                {
                    // The begin exit carries any exception stored by the caller, and it is skipped
                    // for internal signal types.
                    _CallScope.ExitBegin(Exception);
                }
            }
        }

        #endregion Nested type: StartExecuteCallScope

        #region Nested type: EndExecuteCallScope

        /// <summary>
        /// Create a call scope for logging the end execution of an asynchronous signal.
        /// </summary>
        private sealed class EndExecuteCallScope : CallScope, IDisposable
        {
            /// <summary>
            /// Stays null when logging is off or the signal is neither custom code nor FDT.
            /// </summary>
            private readonly CallLogger.AsynchronousCallLogger _CallScope;
            private readonly ISignal _Signal;

            public EndExecuteCallScope(DtmLogger logger, ISignal signal, SignalDirection direction, bool logCallScope = true)
            {
                // With logging off every field stays unset, and Dispose returns before using them.
                LogCallScope = logCallScope;
                if (!LogCallScope)
                {
                    return;
                }

                _Signal = signal;

                var signalIdentifier = signal.Identifier;
                // Replace changes every occurrence, so a full name "A.Begin" is logged as "A.End",
                // and "A.BeginB" as "A.EndB".
                var name = signal.FullName.Replace(".Begin", ".End");
                var callDirection = direction.ToCallDirection();
                var dynamicProperties = signal.CreateDynamicProperties();

                if (signal.Type.IsCustomCode())
                {
                    _CallScope = logger.LogCustomCodeCall.Asynchronous(callDirection, signalIdentifier, name,
                        dynamicProperties);
                    // EntryEnd pairs with ExitEnd in Dispose.
                    _CallScope.EntryEnd();
                    return;
                }

                if (signal.Type.IsFdt())
                {
                    _CallScope = logger.LogFdtCall.Asynchronous(callDirection, signalIdentifier, name, dynamicProperties);
                    _CallScope.EntryEnd();
                }
            }

            /// <summary>
            /// Takes the signal and the direction from the operation, so EndExecution logs with the
            /// direction the operation recorded.
            /// </summary>
            public EndExecuteCallScope(DtmLogger logger, SignalOperation operation, bool logCallScope = true)
                : this(logger, operation.Signal, operation.SignalDirection, logCallScope)
            {
            }

            public void Dispose()
            {
                if (!LogCallScope)
                {
                    return;
                }

                if (!_Signal.Type.IsInternal())
                {
                    // The second flag tells the logger whether this signal begins a signal group.
                    // The stored exception, or null, is passed as the first argument.
                    _CallScope.ExitEnd(Exception, _Signal.Type.IsSignalGroupBeginCall(), false);
                }
            }
        }

        #endregion Nested type: EndExecuteCallScope

        #region Nested type: CallScope

        /// <summary>
        /// Shared base of the scopes. Callers can only set Exception, and subclasses read it when
        /// they log the exit.
        /// </summary>
        private abstract class CallScope
        {
            /// <summary>
            /// Null until a caller records a failure. A null value makes the exit be logged as a
            /// success.
            /// </summary>
            private Exception _Exception;

            protected CallScope()
            {
                _Exception = null;
                // The defaults are non-FDT exceptions enabled and logging on. The FDT branches of
                // the subclasses overwrite the first, and the execute and end scopes can switch
                // the second off.
                EnableNonFdtExceptions = true;
                LogCallScope = true;
            }

            /// <summary>
            /// Only subclasses can set this, and only CallScope itself can read it.
            /// </summary>
            protected bool EnableNonFdtExceptions { private get; set; }

            /// <summary>
            /// Read by the execute and end scopes so that both their constructor and their Dispose
            /// return early when logging is off.
            /// </summary>
            protected bool LogCallScope { get; set; }

            public Exception Exception
            {
                // Subclasses read the stored exception when they log the exit. The public setter
                // is how callers record a failure before disposing.
                protected get { return _Exception; }
                set { _Exception = value; }
            }
        }
        #endregion Nested type: CallScope
    }
}
