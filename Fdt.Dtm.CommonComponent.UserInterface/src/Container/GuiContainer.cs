/*
 * Wires a GUI function manager to the UI function signal adapter and exposes the manager's
 * execution engine and logger through the signal-adapter interface. The constructor creates the
 * adapter first, because the manager needs it. The adapter gets a release callback that calls back
 * into the manager once that manager exists. The members under the testing region only pass values
 * through to the manager so tests can inspect or adjust it.
 */
using System.Diagnostics.CodeAnalysis;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters;
using static Fdt.Dtm.CommonComponent.Core.Signals.InternalSignal.CommonComponent;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.UserInterface;
using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm.Ui;
using Fdt.Dtm.CommonComponent.Core.Signals;

namespace Fdt.Dtm.CommonComponent.UserInterface.Container
{
    internal sealed class GuiContainer : ISignalAdapter
    {
        private readonly GuiFunctionManager _GuiFunctionManager;
        private readonly DtmUiFunctionSignalAdapter _SignalAdapter;

        /// <summary>
        /// The production path: all test hooks are null.
        /// </summary>
        public GuiContainer(bool isModal)
            : this(isModal, null, null, null)
        {
        }

        internal GuiContainer(bool isModal, string testManifestFileName, IUserInterfaceFunction testFunction, ILogMessageWriter testLogMessageWriter)
        {
            // The lambda reads _GuiFunctionManager only when it is called, so the adapter can be
            // built before the manager it releases; the bool is passed straight through to
            // Release.
            _SignalAdapter = new DtmUiFunctionSignalAdapter(this, switchExecutionEngineToReleasedState => _GuiFunctionManager.Release(switchExecutionEngineToReleasedState));
            // The test manifest, function and log writer go unchanged to the manager, which owns
            // them and returns them through the Test* properties.
            _GuiFunctionManager = new GuiFunctionManager(isModal, _SignalAdapter, testManifestFileName, testFunction, testLogMessageWriter);
            _GuiFunctionManager.DtmLogger.LogVerbose(this, "GuiContainer instance created.");
        }

        #region public members

        public DtmUiFunctionSignalAdapter SignalAdapter
        {
            get { return _SignalAdapter; }
        }

        #endregion

        #region ISignalAdapter interface

        /// <summary>
        /// Both incoming and outgoing connectors return the same execution-engine incoming
        /// connector.
        /// </summary>
        IInteractionControllerSignalConnector ISignalAdapter.IncomingSignalConnector
        {
            get { return _GuiFunctionManager.ExecutionEngine.IncomingSignalConnector; }
        }

        IInteractionControllerSignalConnector ISignalAdapter.OutgoingSignalConnector
        {
            get { return _GuiFunctionManager.ExecutionEngine.IncomingSignalConnector; }
        }


        DtmLogger ISignalAdapter.Logger
        {
            get { return _GuiFunctionManager.DtmLogger; }
        }

        #endregion

        #region Members for testing only

        internal string TestManifestFileName
        {
            get
            {
                return _GuiFunctionManager.TestManifestFileName;
            }
        }

        internal IUserInterfaceFunction TestFunction
        {
            get
            {
                return _GuiFunctionManager.TestFunction;
            }
        }

        internal ILogMessageWriter TestLogMessageWriter
        {
            get
            {
                return _GuiFunctionManager.TestLogMessageWriter;
            }
        }

        /// <summary>
        /// Writes straight through to the manager's deadlock detector, so a test can shorten or
        /// lengthen the interval on a live container.
        /// </summary>
        internal int TestDeadlockDetectionInterval
        {
            get
            {
                return _GuiFunctionManager.DeadlockDetector.DeadlockDetectionInterval;
            }
            set
            {
                _GuiFunctionManager.DeadlockDetector.DeadlockDetectionInterval = value;
            }
        }

        internal DtmDiagnosticInformation TestDtmDiagnosticInformation
        {
            get
            {
                return _GuiFunctionManager.GetDtmDiagnosticInformation();
            }
        }

        /// <summary>
        /// Reports the manager's current state machine state rather than a copy kept here.
        /// </summary>
        internal GuiFunctionState CurrentState
        {
            get
            {
                return _GuiFunctionManager.CurrentState;
            }
        }

        #endregion
    }
}
