/*
 * Tracks one channel connection through connect, disconnect and abort, using a state machine that
 * decides which calls each state accepts and guards that read this object's fields. Communication
 * requests wait in a FIFO queue and move to a running set when started; a sequential connection
 * runs at most one at a time. A disconnect request can be parked until the running and queued
 * requests are gone, and it then runs through either a plain delegate or an async-style callback.
 * Fields changed from several callers are guarded by one lock object, and callbacks are invoked
 * after that lock is released. One subscription per communication reference can be registered, and
 * it blocks BeginDisconnect while present.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Fdt.Communication;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
using Fdt.Dtm.CommonComponent.Infrastructure.StateMachines;

namespace Fdt.Dtm.CommonComponent.Core.Managers.CommunicationManagement
{
   /// <summary>
   /// Implements DtmConnection.
   /// </summary>
   internal sealed class DtmConnection
   {
      #region Fields

      /// <summary>
      /// Decides which signals each state accepts; the lambdas passed to DoTransition hold the work
      /// done for each signal, and the guards below read this object's fields.
      /// </summary>
      private readonly FdtStateMachine<DtmConnectionState, DtmConnectionSignal> _StateMachine;

      // For every successfully connected device channel exist exactly one DtmConnection object that holds following informations.
      private readonly SignalCollection _RunningCommunicationRequests;
      /// <summary>
      /// FIFO of requests not yet started, moved into _RunningCommunicationRequests by
      /// StartNextCommunicationRequest. Like the running set, it stays null for a connection built
      /// with the CommDTM parent constructor.
      /// </summary>
      private readonly Queue<ISignal> _PendingCommunicationRequests;

      /// <summary>
      /// Set only by the public channel constructor; PerformAbortCallback forwards abort messages
      /// to it.
      /// </summary>
      private readonly AbortCallback _AbortCallback;
      /// <summary>
      /// Set in BeginDisconnect; read by IsDisconnectingWithAbortPendingTransactions, which lets a
      /// ChildDtm connection keep queuing requests while Disconnecting.
      /// </summary>
      private bool _AbortPendingRequestsOnDisconnect;
      /// <summary>
      /// True between SetPendingDisconnectCallback and CleanupPendingDisconnect; while true,
      /// NoPendingDisconnectCallbackGuard turns down AbortConnection in the Disconnecting state.
      /// </summary>
      private bool _SetPendingDisconnectCallbackWasCalled;
      /// <summary>
      /// Shared by both pending-disconnect paths, so only one of them can be parked at a time, and
      /// NoPendingDisconnectGuard blocks SetPendingDisconnect and EndDisconnectSuccess while it is
      /// set.
      /// </summary>
      private ISignal _PendingDisconnectRequest;
      private Action<DtmConnection, ISignal> _ExecutePendingDisconnectRequest;
      private IAsyncResult _PendingDisconnectRequestHandle;
      private Action<DtmConnection,  ISignal, IAsyncResult> _ExecutePendingDisconnectRequestCallback;
      /// <summary>
      /// Keyed by CommunicationReference, so a connection holds at most one subscription.
      /// </summary>
      private readonly Dictionary<Guid, Subscription> _Subscriptions = new Dictionary<Guid, Subscription>();

      private readonly ConnectionType _ConnectionType;

      /// <summary>
      /// The single lock guarding the queues, the subscriptions and the pending-disconnect
      /// handover.
      /// </summary>
      private Object _SyncObject;
      // Callback for unregistering from parent connection (used only with real GatewayDtm for child connection manangement)
      private Action<DtmConnection> _AutoUnregisterFromParentConnection;

      /// <summary>
      /// Asked, under the lock, whether this connection may drop its children. A false result makes
      /// BeginDisconnect throw and keeps a parked disconnect waiting.
      /// </summary>
      Func<DtmConnection, bool> _CanDisconnectParentConnection;

      #endregion // Fields

      #region C'tors & D'tor

      /// <summary>
      /// Builds the CommDTM parent connection with a fixed channel id and no abort callback.
      /// Neither request collection is created, so the communication and abort methods reject this
      /// connection type.
      /// </summary>
      public DtmConnection(Guid dtmSystemTag, bool useSequentialCommunication, Func<DtmConnection, bool> canDisconnectParentConnection)
      :
      this("CommDTM parent connection", dtmSystemTag, useSequentialCommunication, ConnectionType.ParentVirtualCommDtm, null, canDisconnectParentConnection)
      {
      }

      /// <summary>
      /// Used for every other connection type. It requires an abort callback and creates both
      /// request collections, which the CommDTM parent connection lacks.
      /// </summary>
      public DtmConnection(string channelId, Guid dtmSystemTag, AbortCallback abortCallback, bool useSequentialCommunication, ConnectionType connectionType, Action<DtmConnection> autoUnregisterFromParentConnection, Func<DtmConnection, bool> canDisconnectParentConnection)
      :
      this(channelId, dtmSystemTag, useSequentialCommunication, connectionType, autoUnregisterFromParentConnection, canDisconnectParentConnection)
      {
         if (abortCallback == null)
         {
            throw new ArgumentNullException("abortCallback");
         }

         if (connectionType == ConnectionType.ParentVirtualCommDtm)
         {
            throw new ArgumentException("Cannot initialize DtmConnection for ParentVirtualCommDtm connection type. Use special DtmConnection constructor for CommDTM instead.", "connectionType");
         }

         _AbortCallback = abortCallback;
         _RunningCommunicationRequests = new SignalCollection();
         _PendingCommunicationRequests = new Queue<ISignal>();
      }

      /// <summary>
      /// Shared setup: it rejects a null or empty channel id, then builds the state machine, which
      /// starts in Disconnected, and the lock object.
      /// </summary>
      private DtmConnection(string channelId, Guid dtmSystemTag, bool useSequentialCommunication, ConnectionType connectionType, Action<DtmConnection> autoUnregisterFromParentConnection, Func<DtmConnection, bool> canDisconnectParentConnection)
      {
         if (String.IsNullOrEmpty(channelId))
         {
            throw new ArgumentNullException("channelId");
         }

         _ConnectionType = connectionType;

         ChannelId = channelId;
         DtmSystemTag = dtmSystemTag;
         UseSequentialCommunication = useSequentialCommunication;

         _StateMachine = CreateStateMachine(channelId, dtmSystemTag);
         _SyncObject = new Object();
         _AutoUnregisterFromParentConnection = autoUnregisterFromParentConnection;
         _CanDisconnectParentConnection = canDisconnectParentConnection;
      }

      /// <summary>
      /// Hands release to the state machine; this object keeps no other resources to free.
      /// </summary>
      public void Release()
      {
         _StateMachine.Release();
      }

      #endregion // C'tors & D'tor

      #region Properties

      public ConnectionType ConnectionType
      {
         get { return _ConnectionType; }
      }

      public Boolean UseSequentialCommunication { get; private set; }
      public String ChannelId { get; private set; }
      public Guid CommunicationReference { get; private set; }
      public Guid DtmSystemTag { get; private set; }

      #region Diagnostic Properties

      /// <summary>
      /// Used as the trailing detail in several exception messages.
      /// </summary>
      public String GetConnectionDescription()
      {
         return String.Format(CultureInfo.InvariantCulture, "DtmConnection: ChannelId={0}, DtmSystemTag={1}, CommunicationReference={2}.", ChannelId, DtmSystemTag, CommunicationReference);
      }

      public DtmConnectionState State
      {
         get
         {
            return _StateMachine.CurrentState;
         }
      }

      public Boolean IsAborted
      {
         get
         {
            return State == DtmConnectionState.Aborted;
         }
      }

      public Boolean IsDisconnectingWithAbortPendingTransactions
      {
         get
         {
            return State == DtmConnectionState.Disconnecting && AbortPendingRequestsOnDisconnect;
         }
      }

      /// <summary>
      /// The null checks let the CommDTM parent connection answer false. The lock is reentrant, so
      /// callers already holding SyncObject can read this.
      /// </summary>
      public Boolean HasPendingCommunicationRequests
      {
         get
         {
            lock (SyncObject)
            {
               return (_RunningCommunicationRequests != null && _RunningCommunicationRequests.Count > 0)
                   || (_PendingCommunicationRequests != null && _PendingCommunicationRequests.Count > 0);
            }
         }
      }

      public Boolean HasRunningCommunicationRequests
      {
         get
         {
            lock (SyncObject)
            {
               return (_RunningCommunicationRequests != null && _RunningCommunicationRequests.Count > 0);
            }
         }
      }

      public Boolean AbortPendingRequestsOnDisconnect
      {
         get { return _AbortPendingRequestsOnDisconnect; }
      }

      #endregion Diagnostic Properties
      #endregion // Properties

      #region Public Methods

      #region Communication

      /// <summary>
      /// Allows to add further communication operation to queue.
      /// </summary>
      /// <param name="signal"></param>
      /// <param name="enqueueGuard"></param>
      public void EnqueueCommunicationRequest(ISignal signal, Func<Boolean> enqueueGuard = null)
      {
         if (_ConnectionType == ConnectionType.ParentVirtualCommDtm)
         {
            throw new InvalidOperationException("The EnqueueCommunicationRequest call is not allowed for CommDTM parent connection.");
         }

         _StateMachine.DoTransition(DtmConnectionSignal.EnqueueCommunicationRequest, () =>
      {
         lock (SyncObject)
         {
            if (enqueueGuard == null || enqueueGuard())
            {
               _PendingCommunicationRequests.Enqueue(signal);
            }
         }
      });
      }

      /// <summary>
      /// Begins a new operation (executed get the first operation in the queque that is not running)
      /// </summary>
      /// <returns></returns>
      public ISignal StartNextCommunicationRequest()
      {
         if (_ConnectionType == ConnectionType.ParentVirtualCommDtm)
         {
            throw new InvalidOperationException("The StartNextCommunicationRequest call is not allowed for CommDTM parent connection.");
         }

         ISignal signal = null;

         if (CanStartNextCommunicationRequest)
         {
            _StateMachine.DoTransition(DtmConnectionSignal.ProcessCommunicationRequest, () =>
            {
               lock (SyncObject)
               {
                  if (CanStartNextCommunicationRequest)
                  {
                     signal = _PendingCommunicationRequests.Dequeue();
                     _RunningCommunicationRequests.Add(signal);
                  }
               }
            });
         }

         return signal;
      }

      /// <summary>
      /// Finishes current connection request (identified by 'signal') and begins a new one.
      /// Returns a next connection request that can be processed (if any).
      /// </summary>
      /// <param name="signalIdentifier"></param>
      /// <returns></returns>
      public ISignal FinishAndStartNextCommunicationRequest(RuntimeIdentifier signalIdentifier)
      {
         if (_ConnectionType == ConnectionType.ParentVirtualCommDtm)
         {
            throw new InvalidOperationException("The FinishAndStartNextCommunicationRequest call is not allowed for CommDTM parent connection.");
         }

         InternalFinishCommunicationRequest(signalIdentifier);

         if (UseSequentialCommunication)
         {
            return StartNextCommunicationRequest();
         }

         // Allow parallel communication, no further requests may be now performed
         return null;
      }

      /// <summary>
      /// An unknown identifier throws before anything changes. Once no request is running or
      /// queued, a parked disconnect is given its chance to run, after the lock is released,
      /// because it invokes outside callbacks.
      /// </summary>
      internal void InternalFinishCommunicationRequest(RuntimeIdentifier signalIdentifier)
      {
         if (_ConnectionType == ConnectionType.ParentVirtualCommDtm)
         {
            throw new InvalidOperationException("The InternalFinishCommunicationRequest call is not allowed for CommDTM parent connection.");
         }

         Boolean pendingOperationsWereProcessed = false;

         lock (SyncObject)
         {
            if (!_RunningCommunicationRequests.Remove(signalIdentifier))
            {
               throw ExceptionFactory.InvalidOperationException("The specified 'signalIdentifier' is invalid.");
            }

            // If there are no communication requests running and no more pending executed the pending communication stop requests (if any).
            // But running and pending ConnectedDtm communication requests (if any) will be not released.
            if (!HasPendingCommunicationRequests)
            {
               pendingOperationsWereProcessed = true;
            }
         }

         if (pendingOperationsWereProcessed)
         {
            TryExecutePendingDisconnects();

            // When disconnect was aborted, CommLayer may unregister from Parent connection:
            if (State == DtmConnectionState.Aborted)
            {
               TryUnregisterFromParentConnection();
            }
         }
      }

      #endregion // Communication

      #region Connect and Disconnect

      /// <summary>
      /// Reconnecting while leftover requests from an aborted connection are still queued or
      /// running is refused. The reference is cleared so that EndConnectSuccess can assign a new
      /// one.
      /// </summary>
      public void BeginConnect()
      {
         if (HasPendingCommunicationRequests)
         {
            throw ExceptionFactory.InvalidOperationException("Some communication requests are still not responded after previous abort of connection. {0}", GetConnectionDescription());
         }

         _StateMachine.DoTransition(DtmConnectionSignal.BeginConnect, () => CommunicationReference = Guid.Empty);
      }

      /// <summary>
      /// Guid.Empty is refused because BeginConnect uses it to mean "not yet assigned", and a
      /// second success without a new BeginConnect throws.
      /// </summary>
      public void EndConnectSuccess(Guid communicationReference)
      {
         // Do this check here because DtmConnection does not know about Transaction type.
         if (communicationReference == Guid.Empty)
         {
            throw new ArgumentNullException("communicationReference");
         }
         if (CommunicationReference != Guid.Empty)
         {
            throw ExceptionFactory.InvalidOperationException("The communication reference is already assigned. {0}", GetConnectionDescription());
         }

         _StateMachine.DoTransition(DtmConnectionSignal.EndConnectSuccess, () => CommunicationReference = communicationReference);
      }

      public void EndConnectFailure()
      {
         _StateMachine.DoTransition(DtmConnectionSignal.EndConnectFailure);
      }

      /// <summary>
      /// An active subscription, or for parent types a refusal from _CanDisconnectParentConnection,
      /// throws inside the transition lambda. Any earlier parked disconnect is cleared here.
      /// </summary>
      public void BeginDisconnect(Boolean abortPendingCommunicationRequests)
      {
         _StateMachine.DoTransition(DtmConnectionSignal.BeginDisconnect, () =>
         {
            if (HasSubscription())
            {
               throw new FdtOperationFailedException("Cannot disconnect due to active subscriptions.");
            }

            if(IsChildManagementSupported(_ConnectionType))
            {
               lock(SyncObject)
               {
                  if(!_CanDisconnectParentConnection(this))
                  {
                     throw new FdtOperationFailedException("Cannot disconnect due to active child connections.");
                  }
               }
            }

            _AbortPendingRequestsOnDisconnect = abortPendingCommunicationRequests;
            // Cleanup pending disconnect, to disallow pending requests for EndDisconnect after performed CloseChannel call.
            CleanupPendingDisconnect();
         });
      }

      /// <summary>
      /// This method sets the pending disconnect request.
      /// Indeed, the disconnect request must be postponed till all running communication requests will be finished (if any).
      /// </summary>
      /// <param name="disconnectRequest"></param>
      /// <param name="executeDisconnectRequest"></param>
      public void SetPendingDisconnect(ISignal disconnectRequest, Action<DtmConnection, ISignal> executeDisconnectRequest)
      {
         if (disconnectRequest == null)
         {
            throw new ArgumentNullException("disconnectRequest");
         }

         if (executeDisconnectRequest == null)
         {
            throw new ArgumentNullException("executeDisconnectRequest");
         }

         _StateMachine.DoTransition(DtmConnectionSignal.SetPendingDisconnect, () =>
         {
            _PendingDisconnectRequest = disconnectRequest;
            _ExecutePendingDisconnectRequest = executeDisconnectRequest;
         });

         // If no more communication requests still running  executes the pending stop-communication request too.
         PerformPendingDisconnectRequest();
      }

      /// <summary>
      /// This method sets the pending disconnect request callback.
      /// Indeed, the disconnect request must be postponed till all running communication requests will be finished (if any).
      /// Sets the callback and handle to call once the connection is to be ended.
      /// </summary>
      /// <param name="disconnectRequest"></param>
      /// <param name="executeDisconnectRequestCallback"></param>
      public void SetPendingDisconnectCallback(IAsyncResult disconnectRequestHandle, ISignal disconnectRequest, Action<DtmConnection, ISignal, IAsyncResult> executeDisconnectRequestCallback)
      {
         if (_ConnectionType == ConnectionType.ParentVirtualCommDtm)
         {
            throw new InvalidOperationException("The SetPendingDisconnectCallback call is not allowed for CommDTM parent connection.");
         }

         if (disconnectRequestHandle == null)
         {
            throw new ArgumentNullException("disconnectRequestHandle");
         }

         if (disconnectRequest == null)
         {
            throw new ArgumentNullException("disconnectRequest");
         }

         if (executeDisconnectRequestCallback == null)
         {
            throw new ArgumentNullException("executeDisconnectRequestCallback");
         }

         _StateMachine.DoTransition(DtmConnectionSignal.SetPendingDisconnect, () =>
         {
            _PendingDisconnectRequest = disconnectRequest;
            _PendingDisconnectRequestHandle = disconnectRequestHandle;
            _ExecutePendingDisconnectRequestCallback = executeDisconnectRequestCallback;

            _SetPendingDisconnectCallbackWasCalled = true;
         });

         // If no more communication requests still running  executes the pending stop-communication request too.
         PerformPendingDisconnectRequestCallback();
      }

      /// <summary>
      /// NoPendingDisconnectGuard accepts this only once the parked request has run and been
      /// cleared. The cleanup afterwards resets the remaining pending fields and the callback flag.
      /// </summary>
      public void EndDisconnectSuccess()
      {
         _StateMachine.DoTransition(DtmConnectionSignal.EndDisconnectSuccess, ClearParentForPendingConnectionsAndCleanupPendingDisconnect);
      }

      /// <summary>
      /// Moves back to Connected and drops any parked disconnect, so a later disconnect must park a
      /// new one.
      /// </summary>
      public void EndDisconnectFailure()
      {
         _StateMachine.DoTransition(DtmConnectionSignal.EndDisconnectFailure, CleanupPendingDisconnect);
      }

      #endregion // Connect and Disconnect

      #region Abort

      /// <summary>
      /// Accepted from Connected, or from Disconnecting when no disconnect callback is parked.
      /// Afterwards the registered parent-unregister delegate, if any, is called.
      /// </summary>
      public void AbortConnection()
      {
         if (_ConnectionType == ConnectionType.ParentVirtualCommDtm)
         {
            throw new InvalidOperationException("The AbortConnection call is not allowed for CommDTM parent connection.");
         }

         _StateMachine.DoTransition(DtmConnectionSignal.AbortConnection);

         TryUnregisterFromParentConnection();
      }

      /// <summary>
      /// Forwards only when the message's reference equals the current CommunicationReference, so a
      /// message for an earlier connection throws.
      /// </summary>
      public void PerformAbortCallback(AbortMessage abortMessage)
      {
         if (_ConnectionType == ConnectionType.ParentVirtualCommDtm)
         {
            throw new InvalidOperationException("The PerformAbortCallback call is not allowed for CommDTM parent connection.");
         }

         if (abortMessage == null)
         {
            throw new ArgumentNullException("abortMessage");
         }

         if (abortMessage.CommunicationReference != CommunicationReference)
         {
            throw new InvalidOperationException("The 'abortMessage' has invalid CommunicationReference.");
         }

         _AbortCallback(abortMessage);
      }

      #endregion // Abort

      #endregion // Public Methods

      #region Private Methods

      #region Properties

      private Object SyncObject
      {
         get { return _SyncObject; }
      }

      /// <summary>
      /// Sequential example: one queued and one running gives false, and the same counts on a
      /// parallel connection give true; an empty queue always gives false. This reads the queues
      /// without null checks, so it is reached only after the CommDTM parent connection has been
      /// turned away.
      /// </summary>
      private Boolean CanStartNextCommunicationRequest
      {
         get
         {
            lock (SyncObject)
            {
               Boolean hasRequestsPending = _PendingCommunicationRequests.Count > 0;
               Boolean noRequestsRunning = _RunningCommunicationRequests.Count == 0;
               Boolean allowParallelCommunication = !UseSequentialCommunication;

               return hasRequestsPending && (noRequestsRunning || allowParallelCommunication);
            }
         }
      }

      #endregion // Properties

      #region Unregistering Related

      /// <summary>
      /// Try to unregister from parent connection, used for CommLayer authomatic deregistration when disconnect is aborted 
      /// NOTE: used only in case of GatewayDtm
      /// </summary>
      private void TryUnregisterFromParentConnection()
      {
         if (_AutoUnregisterFromParentConnection != null)
         {
            _AutoUnregisterFromParentConnection(this);
         }
      }

      #endregion // Unregistering Related

      #region EndCommunication Related

      /// <summary>
      /// Tries the delegate path and then the callback path; at most one can hold a request,
      /// because they share _PendingDisconnectRequest.
      /// </summary>
      public void TryExecutePendingDisconnects()
      {
         PerformPendingDisconnectRequest();
         PerformPendingDisconnectRequestCallback();
      }

      /// <summary>
      /// The fields are read once without the lock, then compared again under it. Only the caller
      /// whose snapshot still matches and finds no requests left clears the fields and runs the
      /// delegate, so two callers racing here run it at most once.
      /// </summary>
      private void PerformPendingDisconnectRequest()
      {
         ISignal disconnectRequest = _PendingDisconnectRequest;
         Action<DtmConnection, ISignal> executeDisconnectRequest = _ExecutePendingDisconnectRequest;

         if (disconnectRequest != null && executeDisconnectRequest != null)
         {
            lock (SyncObject)
            {
               if (_PendingDisconnectRequest == disconnectRequest && _ExecutePendingDisconnectRequest == executeDisconnectRequest
                   && !HasPendingCommunicationRequests && _CanDisconnectParentConnection(this))
               {
                  _PendingDisconnectRequest = null;
                  _ExecutePendingDisconnectRequest = null;
               }
               else
               {
                  // Conditions are not met or another caller already took the request; the parked
                  // request stays for a later try.
                  executeDisconnectRequest = null;
               }
            }

            if (executeDisconnectRequest != null)
            {
               // Runs outside the lock so the delegate can call back into this connection without
               // holding SyncObject.
               executeDisconnectRequest(this, disconnectRequest);
            }
         }
      }

      /// <summary>
      /// Uses the same snapshot, recheck, clear and run-outside-the-lock handover as
      /// PerformPendingDisconnectRequest, and it also matches the handle.
      /// </summary>
      private void PerformPendingDisconnectRequestCallback()
      {
         ISignal disconnectRequest = _PendingDisconnectRequest;
         Action<DtmConnection, ISignal, IAsyncResult> executeDisconnectRequestCallback = _ExecutePendingDisconnectRequestCallback;
         IAsyncResult disconnectRequestHandle = _PendingDisconnectRequestHandle;

         if (disconnectRequest != null && executeDisconnectRequestCallback != null && disconnectRequestHandle != null)
         {
            lock (SyncObject)
            {
               if (_PendingDisconnectRequest == disconnectRequest && _ExecutePendingDisconnectRequestCallback == executeDisconnectRequestCallback
                   && _PendingDisconnectRequestHandle == disconnectRequestHandle
                   && !HasPendingCommunicationRequests && _CanDisconnectParentConnection(this))
               {
                  _PendingDisconnectRequest = null;
                  _ExecutePendingDisconnectRequestCallback = null;
                  _PendingDisconnectRequestHandle = null;
               }
               else
               {
                  executeDisconnectRequestCallback = null;
               }
            }

            if (executeDisconnectRequestCallback != null)
            {
               executeDisconnectRequestCallback(this, disconnectRequest, disconnectRequestHandle);
               // After the callback path runs, the registered parent-unregister delegate is called
               // as well.
               TryUnregisterFromParentConnection();
            }
         }
      }

      #endregion // End Communication Related

      #region Connect and Disconnect Related

      /// <summary>
      /// Only delegates to CleanupPendingDisconnect; it is the action EndDisconnectSuccess passes
      /// to the state machine.
      /// </summary>
      private void ClearParentForPendingConnectionsAndCleanupPendingDisconnect()
      {
         CleanupPendingDisconnect();
      }

      /// <summary>
      /// Resets both pending-disconnect paths and the callback flag, which lets
      /// NoPendingDisconnectGuard and NoPendingDisconnectCallbackGuard pass again.
      /// </summary>
      private void CleanupPendingDisconnect()
      {
         _PendingDisconnectRequest = null;
         _PendingDisconnectRequestHandle = null;
         _ExecutePendingDisconnectRequest = null;
         _ExecutePendingDisconnectRequestCallback = null;

         _SetPendingDisconnectCallbackWasCalled = false;
      }

      #region Static Queries

      /// <summary>
      /// True for the two parent types, which may hold child connections and must ask
      /// _CanDisconnectParentConnection before disconnecting.
      /// </summary>
      public static Boolean IsChildManagementSupported(ConnectionType connectionType)
      {
         return (connectionType == ConnectionType.ParentVirtualCommDtm ||
                 connectionType == ConnectionType.ParentRealGatewayDtm);
      }

      #endregion // Static Queries

      #endregion // Connect and Disconnect Related

      #region Subscription Related

      /// <summary>
      /// Keyed by the current CommunicationReference; the ArgumentException a duplicate key raises
      /// is rethrown as InvalidOperationException. Accepted in Connected and Aborted for every type
      /// except the CommDTM parent connection.
      /// </summary>
      public void RegisterSubscription(SubscriptionCallback subscriptionCallback)
      {
         if (subscriptionCallback == null)
         {
            throw new ArgumentNullException("subscriptionCallback");
         }

         _StateMachine.DoTransition(DtmConnectionSignal.RegisterSubscription, () =>
         {
            lock(SyncObject)
            {
               try
               {
                  _Subscriptions.Add(CommunicationReference, new Subscription(CommunicationReference, subscriptionCallback));
               }
               catch (ArgumentException ex)
               {
                  throw ExceptionFactory.InvalidOperationException(ex, "There's already a Subscription for connection {0}.", CommunicationReference);
               }
            }
         });
      }

      /// <summary>
      /// Removes the entry for the current reference and throws when none exists. Once removed,
      /// BeginDisconnect is no longer blocked.
      /// </summary>
      public void UnregisterSubscription()
      {
         _StateMachine.DoTransition(DtmConnectionSignal.UnregisterSubscription, () =>
         {
            lock(SyncObject)
            {
               if (!_Subscriptions.Remove(CommunicationReference))
               {
                  throw ExceptionFactory.InvalidOperationException("The Subscription with for connection {0} could not be found.", CommunicationReference);
               }
            }
         });
      }

      public Boolean HasSubscriptionReference(Guid subscriptionReference)
      {
         lock (SyncObject)
         {
            return _Subscriptions.ContainsKey(subscriptionReference);
         }
      }

      public Boolean HasSubscription()
      {
         lock (SyncObject)
         {
            return _Subscriptions.Count > 0;
         }
      }

      /// <summary>
      /// Looks up by the response's reference rather than this connection's, and the callback runs
      /// after the lock is released.
      /// </summary>
      public void PerformSubscriptionCallback(TransactionResponse transactionInfo)
      {
         Guid communicationReference = transactionInfo.CommunicationReference;

         Subscription subscription;

         lock (SyncObject)
         {
            if (!_Subscriptions.TryGetValue(communicationReference, out subscription))
            {
               throw ExceptionFactory.InvalidOperationException("Could not find Subscription reference {0} for connection {1}.", communicationReference, CommunicationReference);
            }
         }

         subscription.Callback(transactionInfo);
      }

      /// <summary>
      /// Pairs a reference with the callback that PerformSubscriptionCallback invokes.
      /// </summary>
      internal class Subscription
      {
         public Guid Reference { get; private set; }
         public SubscriptionCallback Callback { get; private set; }

         public Subscription(Guid reference, SubscriptionCallback callback)
         {
            Reference = reference;
            Callback = callback;
         }
      }

      #endregion

      #region Factory of internal state machine

      /// <summary>
      /// Allow entries name a target state, while AllowParallel entries name none and let a signal
      /// be handled in the current state. Guard methods narrow each entry by connection type or by
      /// pending-disconnect fields.
      /// </summary>
      private FdtStateMachine<DtmConnectionState, DtmConnectionSignal> CreateStateMachine(string channelId, Guid dtmSystemTag)
      {
         var machine = new FdtStateMachine<DtmConnectionState, DtmConnectionSignal>();
         machine.Name = String.Format(CultureInfo.InvariantCulture, "Connection StateMachine {0}-{1}", channelId, dtmSystemTag);
         machine.Configure(DtmConnectionState.Disconnected)
            .Allow(DtmConnectionSignal.BeginConnect, DtmConnectionState.Connecting)

            .AllowParallel(DtmConnectionSignal.RegisterChildConnection, ChildManagementSupportedGuard)
            .AllowParallel(DtmConnectionSignal.UnregisterChildConnection, GatewayParentChannelConnectionGuard);

         machine.Configure(DtmConnectionState.Connecting)
            .Allow(DtmConnectionSignal.EndConnectSuccess, DtmConnectionState.Connected)
            .Allow(DtmConnectionSignal.EndConnectFailure, DtmConnectionState.Disconnected)

            .AllowParallel(DtmConnectionSignal.RegisterChildConnection, ChildManagementSupportedGuard)
            .AllowParallel(DtmConnectionSignal.UnregisterChildConnection, ChildManagementSupportedGuard);

         machine.Configure(DtmConnectionState.Connected)
            .Allow(DtmConnectionSignal.BeginDisconnect, DtmConnectionState.Disconnecting)
            .Allow(DtmConnectionSignal.AbortConnection, DtmConnectionState.Aborted, NotVirtualParentChannelConnectionGuard)

            .AllowParallel(DtmConnectionSignal.EnqueueCommunicationRequest, NotVirtualParentChannelConnectionGuard)
            .AllowParallel(DtmConnectionSignal.ProcessCommunicationRequest, NotVirtualParentChannelConnectionGuard)

            .AllowParallel(DtmConnectionSignal.RegisterChildConnection, ChildManagementSupportedGuard)
            .AllowParallel(DtmConnectionSignal.UnregisterChildConnection, ChildManagementSupportedGuard)

            .AllowParallel(DtmConnectionSignal.RegisterSubscription, NotVirtualParentChannelConnectionGuard)
            .AllowParallel(DtmConnectionSignal.UnregisterSubscription, NotVirtualParentChannelConnectionGuard);

         // EndDisconnectSuccess needs the parked request to have run already; EndDisconnectFailure
         // returns to Connected. During Disconnecting only a ChildDtm connection started with
         // abortPendingCommunicationRequests may still queue.
         machine.Configure(DtmConnectionState.Disconnecting)
            .Allow(DtmConnectionSignal.EndDisconnectSuccess, DtmConnectionState.Disconnected, NoPendingDisconnectGuard)
            .Allow(DtmConnectionSignal.EndDisconnectFailure, DtmConnectionState.Connected)
            .Allow(DtmConnectionSignal.AbortConnection, DtmConnectionState.Aborted, NoPendingDisconnectCallbackGuard)

            .AllowParallel(DtmConnectionSignal.SetPendingDisconnect, NoPendingDisconnectGuard)

            .AllowParallel(DtmConnectionSignal.EnqueueCommunicationRequest, ChildConnectionDisconnectingWithAbortGuard)
            .AllowParallel(DtmConnectionSignal.ProcessCommunicationRequest, NotVirtualParentChannelConnectionGuard)

            .AllowParallel(DtmConnectionSignal.RegisterChildConnection, ChildManagementSupportedGuard)
            .AllowParallel(DtmConnectionSignal.UnregisterChildConnection, ChildManagementSupportedGuard);

         // Aborted still accepts late disconnect completions and queued-request handling, so
         // outstanding work can drain. BeginConnect from here is refused only for the CommDTM
         // parent connection.
         machine.Configure(DtmConnectionState.Aborted)
            .Allow(DtmConnectionSignal.BeginConnect, DtmConnectionState.Connecting, NotVirtualParentChannelConnectionGuard)

            .AllowParallel(DtmConnectionSignal.SetPendingDisconnect, NoPendingDisconnectGuard)
            .AllowParallel(DtmConnectionSignal.EndDisconnectSuccess, NoPendingDisconnectGuard)
            .AllowParallel(DtmConnectionSignal.EndDisconnectFailure)

            .AllowParallel(DtmConnectionSignal.EnqueueCommunicationRequest, NotVirtualParentChannelConnectionGuard)
            .AllowParallel(DtmConnectionSignal.ProcessCommunicationRequest, NotVirtualParentChannelConnectionGuard)

            .AllowParallel(DtmConnectionSignal.UnregisterChildConnection, GatewayParentChannelConnectionGuard)

            .AllowParallel(DtmConnectionSignal.RegisterSubscription, NotVirtualParentChannelConnectionGuard)
            .AllowParallel(DtmConnectionSignal.UnregisterSubscription, NotVirtualParentChannelConnectionGuard);

         machine.Start(DtmConnectionState.Disconnected);
         return machine;
      }

      /// <summary>
      /// Each guard ignores its state and signal arguments and decides from this object's fields
      /// alone.
      /// </summary>
      private Boolean NoPendingDisconnectGuard(DtmConnectionState state, DtmConnectionSignal signal)
      {
         return _PendingDisconnectRequest == null;
      }

      private Boolean NoPendingDisconnectCallbackGuard(DtmConnectionState state, DtmConnectionSignal signal)
      {
         return _ConnectionType != ConnectionType.ParentVirtualCommDtm && !_SetPendingDisconnectCallbackWasCalled;
      }

      private Boolean ChildManagementSupportedGuard(DtmConnectionState state, DtmConnectionSignal signal)
      {
         return IsChildManagementSupported(_ConnectionType);
      }

      private Boolean NotVirtualParentChannelConnectionGuard(DtmConnectionState state, DtmConnectionSignal signal)
      {
         return _ConnectionType != ConnectionType.ParentVirtualCommDtm;
      }

      private Boolean ChildConnectionDisconnectingWithAbortGuard(DtmConnectionState state, DtmConnectionSignal signal)
      {
         // Only a ChildDtm connection that is Disconnecting with abortPendingCommunicationRequests
         // set passes, which is the only case where Disconnecting accepts new requests.
         return _ConnectionType == ConnectionType.ChildDtm && IsDisconnectingWithAbortPendingTransactions;
      }

      /// <summary>
      /// In Disconnected and Aborted, only a real gateway parent may unregister children; other
      /// states also allow the CommDTM parent connection.
      /// </summary>
      private Boolean GatewayParentChannelConnectionGuard(DtmConnectionState state, DtmConnectionSignal signal)
      {
         return _ConnectionType == ConnectionType.ParentRealGatewayDtm;
      }

      #endregion // Factory of internal state machine

      #endregion // Private Methods
   }
}
