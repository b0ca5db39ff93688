/*
 * Declares the core contracts of the signal model. A signal instance has an identifier, a type,
 * progress, a result and an exception, and its typed form adds parameters and a typed result. The
 * signal type describes how a signal may be executed, and connectors execute signal containers.
 * ISignalType exposes its behaviour only through its Is... methods, not through the SignalFeatures
 * flags themselves. IActionSignal adds a parameterless action to a signal.
 */
using System;
using Fdt.Dtm.CommonComponent.Core.Managers;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
using Fdt.Exceptions;
using Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Utilities;
using Fdt.Frame;
using Fdt.DeviceType.Interfaces;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
    internal interface IActionSignal : ISignal
    {
        #region Methods

        void ExecuteAction();

        #endregion
    }

    internal interface ISignal
    {
        #region Properties

        RuntimeIdentifier Identifier { get; }
        ISignalType Type { get; }

        OperationProgress Progress { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// A signal can be completed either with an unhandled exception or with a default result;
        /// HasExecutionResult and HasException tell callers which of these has happened.
        /// </summary>
        void SetExecutionResult(Exception unhandledException);
        void SetDefaultExecutionResult();
        bool HasExecutionResult();
        bool HasException();
        Exception GetException();
        #endregion

        /// <summary>
        /// Both the DTM proxy and the role container are settable on any signal, not only on
        /// signals bound to a role.
        /// </summary>
        IDtmProxy DtmProxy { get; set; }
        IDeviceRoleContainer DeviceRoleContainer { get; set; }
        string FullName { get; }
    }

    internal interface ISignalConnector
    {
        #region Methods

        void Execute(SignalExecutionContainer signalExecutionContainer);

        #endregion
    }

    internal interface ISignalType
    {
        #region Properties
        string FullName { get; }

        Type ParentInterface { get; }
        bool IsInternal();
        bool AutoResponseWhenInvalidState();
        bool IsCustomCode();
        bool IsFdt();
        bool IsWaitOnShutdownNeeded();
        bool IsSignalGroup();
        bool IsSignalGroupBeginCall();
        bool IsSignalGroupEndCall();
        bool IsAsynchronous();
        bool IsSynchronousExecutionRequired();
        bool IsTask();
        bool IsConcurrent();
        /// <summary>
        /// Takes a second signal type, so concurrency can be decided for each pair of signal types
        /// and not only for one type.
        /// </summary>
        bool IsConcurrentTo(ISignalType signalType);
        #endregion

        System.Collections.Generic.IEnumerable<Type> ExpectedExceptions { get; set; }
        /// <summary>
        /// Receives the processing signal and the original exception and returns the exception to
        /// report; the IDtm catalogue sets it for StopCommunication.Begin.
        /// </summary>
        Func<ISignal, Exception, Exception> CreateDefaultException { get; set; }

        bool IsMemberOf<TParentInterface>();
    }

    /// <summary>
    /// TSignalParameters is covariant, so a signal with LoadDataWithNewTypeIdParameters can be used
    /// where ISignal&lt;LoadDataParameters, VoidSignalResult&gt; is expected. The result type stays
    /// invariant because it is both read and written.
    /// </summary>
    internal interface ISignal<out TSignalParameters, TSignalExecutionResult> : ISignal
    {
        TSignalExecutionResult GetExecutionResult();
        void SetExecutionResult(TSignalExecutionResult result);
        TSignalParameters Parameters { get; }
    }

    /// <summary>
    /// Each member is a separate bit, so features combine with |; for example Task | WaitOnShutdown
    /// is 16 | 512 = 528.
    /// </summary>
    [Flags]
    internal enum SignalFeatures
    {
        Default = 0,
        TriggeredInSeparateThread = 1 << 0,
        ProcessAsynchronously = 1 << 1,
        Internal = 1 << 2,
        CustomCode = 1 << 3,
        Task = 1 << 4,
        SynchronousExecutionRequired = 1 << 5,
        SignalGroup = 1 << 6,
        SignalGroupBeginCall = 1 << 7,
        SignalGroupEndCall = 1 << 8,
        WaitOnShutdown = 1 << 9,
        /// <summary>
        /// Has the same value as WaitOnShutdown (512), so setting one flag sets the other, and the
        /// two cannot be told apart in a combined value.
        /// </summary>
        AutoResponseWhenInvalidState = WaitOnShutdown
    }
}
