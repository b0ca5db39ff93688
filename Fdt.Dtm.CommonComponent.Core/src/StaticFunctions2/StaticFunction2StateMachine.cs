/*
 * Defines the lifecycle of a static function as a state machine with the states Idle, Running,
 * Releasing and Released. Each state lists the signals it accepts, either as a transition to
 * another state or as a parallel signal. Init from either static function interface starts the
 * work, and Release.Begin followed by Release.End carries it through releasing to Released. All
 * four states are configured before Start puts the machine in Idle.
 */
using Fdt.Dtm.CommonComponent.Infrastructure.StateMachines;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Core.Signals;
using FdtSignal = Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm;

namespace Fdt.Dtm.CommonComponent.Core.StaticFunctions2
{
    internal sealed class StaticFunction2StateMachine : FdtStateMachine<StaticFunction2State, ISignalType>
    {
        // Constructors

        public StaticFunction2StateMachine(DtmLogger logger = null)
        {
            // Logger is assigned before Configure runs and stays null when no logger is passed.
            Logger = logger;
            Configure();
        }

        // Methods

        private void Configure()
        {
            Name = "StaticFunction2 StateMachine";

            // The base machine formats signals through this delegate, here by their full name.
            FormatSignal = delegate(ISignalType signal) { return signal.FullName; };

            // In Idle, only the Init signals of the two static function interfaces lead to
            // Running, and protocol queries are accepted in parallel before Init.
            Configure(StaticFunction2State.Idle)
                .Allow(FdtSignal.IStaticFunction2.Init, StaticFunction2State.Running)
                .Allow(FdtSignal.IStaticFunction.Init, StaticFunction2State.Running)
                .AllowParallel(FdtSignal.ICommunicationChannel.ParentChannel.SupportedProtocols.Get);

            // Running accepts execute, cancel, release, progress and async callback signals and
            // all parent-channel communication, scanning and subscription requests in parallel.
            // Internal signals are cast to ISignalType to match the machine's signal type
            // parameter. Release.Begin is also registered as the transition to Releasing.
            Configure(StaticFunction2State.Running)
                .AllowParallel(FdtSignal.IStaticFunction2.BeginExecute)
                .AllowParallel(FdtSignal.IStaticFunction2.CancelExecute)
                .AllowParallel(FdtSignal.IStaticFunction.BeginExecute)
                .AllowParallel(FdtSignal.IStaticFunction.CancelExecute)
                .AllowParallel(FdtSignal.IStaticFunction2.Release.Begin)
                .AllowParallel(FdtSignal.IStaticFunction2.Release.End)
                .AllowParallel(FdtSignal.IDtm.CommunicationInProgressChanged)
                .AllowParallel((ISignalType)InternalSignal.Core.AsyncCallbackFromCommonComponent)
                .AllowParallel((ISignalType)InternalSignal.Core.AsyncCallbackToCommonComponent)
                .AllowParallel((ISignalType)InternalSignal.Core.SendProgressCallback)

                .Allow(FdtSignal.IStaticFunction2.Release.Begin, StaticFunction2State.Releasing)
                .AllowParallel(FdtSignal.ICommunicationChannel.ParentChannel.SupportedProtocols.Get)
                .AllowParallel(FdtSignal.ICommunicationChannel.ParentChannel.ICommunication.BeginConnect)
                .AllowParallel(FdtSignal.ICommunicationChannel.ParentChannel.ICommunication.CancelConnect)
                .AllowParallel(FdtSignal.ICommunicationChannel.ParentChannel.ICommunication.BeginDisconnect)
                .AllowParallel(FdtSignal.ICommunicationChannel.ParentChannel.ICommunication.AbortCallback)
                .AllowParallel(FdtSignal.ICommunicationChannel.ParentChannel.ICommunication.BeginCommunicationRequest)
                .AllowParallel(FdtSignal.ICommunicationChannel.ParentChannel.ICommunication.CancelCommunicationRequest)
                .AllowParallel(FdtSignal.ICommunicationChannel.ParentChannel.IScanning.BeginScanRequest)
                .AllowParallel(FdtSignal.ICommunicationChannel.ParentChannel.IScanning.CancelScanRequest)
                .AllowParallel(FdtSignal.ICommunicationChannel.ParentChannel.ISubscription.BeginSubscriptionInitialization)
                .AllowParallel(FdtSignal.ICommunicationChannel.ParentChannel.ISubscription.BeginSubscriptionTermination)
                .AllowParallel(FdtSignal.ICommunicationChannel.ParentChannel.ISubscription.SubscriptionCallback)
                ;

            // Releasing accepts only Release.End, which completes the release into Released.
            Configure(StaticFunction2State.Releasing)
                .Allow(FdtSignal.IStaticFunction2.Release.End, StaticFunction2State.Released);

            // Released is configured with no signals, so no transition leads out of it.
            Configure(StaticFunction2State.Released);

            // Start is called last, after every state has been configured.
            Start(StaticFunction2State.Idle);
        }
    }
}
