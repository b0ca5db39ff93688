/*
 * Hosts a DTM's UI function the way a frame does and checks what crosses between screen and DTM.
 * Each test gets a fresh DtmMain whose manifest maps function 101 to UiTestWinFormsFunction and
 * whose device model is UiTestDeviceModel. UserInterfaceFunction opens that screen, and the two
 * sides log registrations and requests or collect events in fields the assertions read. The static
 * Created and ControlToCreate fields pass objects between the framework-built instances and the
 * test. The UiThread fixture gives all tests of the class one STA thread with a running message
 * loop and the control the screen hands out.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Contract.Topology;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.CommonComponent.Core;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
using Fdt.Dtm.CommonComponent.UserInterface;
using Fdt.Dtm.Functions;
using Fdt.Dtm.Ui;
using Fdt.Frame;
using Fdt.Frame.Topology;
using Fdt.Frame.Ui;
using Xunit;

namespace Fdt.Dtm.CommonComponent.Tests
{
    /// <summary>A request a DTM screen sends to its DTM: the DTM answers with the text in upper case.</summary>
    public class UiEchoRequestMessage : DtmRequestMessage
    {
        public string Text { get; set; }
    }

    public class UiEchoResponseMessage : DtmResponseMessage
    {
        public string Text { get; set; }
    }

    /// <summary>An event the DTM sends to its open screens.</summary>
    public class UiTickEventMessage : DtmEventMessage
    {
        /// <summary>
        /// UiTickEventMessage's payload; the event test sends 7 and expects the same number on the
        /// screen side.
        /// </summary>
        public int Count { get; set; }
    }

    /// <summary>
    /// The device model of the DTM under test (the passive device type of CoreTestDtmConfiguration): it declares UI
    /// function 101 and answers the screens' requests. The interfaces the framework requires of it (instance data,
    /// reporting, ports) are those of CoreTestDeviceModel, which offers their shape only.
    /// </summary>
    public class UiTestDeviceModel : IDeviceModel, IUserInterfaceConnector
    {
        /// <summary>
        /// Serves as the InstanceData, Reporting and Ports of this model; all other interface
        /// properties below return null.
        /// </summary>
        private readonly CoreTestDeviceModel _RequiredInterfaces = new CoreTestDeviceModel();

        /// <summary>The device model the framework created last (the tests of a class run one after the other).</summary>
        internal static UiTestDeviceModel Created;

        /// <summary>
        /// Set in Initialize and null before it; BeginProcessMessages starts its operations through
        /// it, and tests reach the DTM's Functions and FrameApplication through it.
        /// </summary>
        internal IDtmComponent Component;
        /// <summary>
        /// Ordered log of "register &lt;id&gt; &lt;invokeId&gt;", "unregister &lt;invokeId&gt;" and
        /// "request &lt;text&gt;" entries that the tests compare whole. It is locked on every write
        /// because requests run as parallel operations, and DtmCalls copies it under the same lock.
        /// </summary>
        internal readonly List<string> Calls = new List<string>();

        public UiTestDeviceModel()
        {
            // Replaced by each construction, so after a test's constructor it points at that
            // test's DTM model; tests run one after another, so no two overlap.
            Created = this;
        }

        public void Initialize(IDtmComponent dtmComponent, DatasetState datasetState, FdtList<ChangedTopologyNodes> newChildTopology, ProgressCallback progressCallback)
        {
            Component = dtmComponent;
            // Declares only UI function 101, so a request to open 999 is refused by the DTM's
            // function manager, as OpeningAFunctionTheDtmDidNotDeclareFails checks.
            dtmComponent.Functions.SetFunctions(new FunctionInfo { FunctionItems = new FdtList<FunctionItem> { new UiFunction { FunctionId = 101 } } });
        }

        public IAsyncResult BeginRelease(bool deleteInstance, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // Release has nothing to free, so it completes at once and only queues the callback.
            return UiTestCompletedResult.Complete(callback, asyncState);
        }

        public void EndRelease(IAsyncResult asyncResult)
        {
        }

        public IUserInterfaceConnector UserInterfaceConnector { get { return this; } }

        public IAsyncResult BeginProcessMessages(IEnumerable<DtmRequestMessage> requestMessages, ProgressCallback<FdtList<DtmResponseMessage>> progressCallback, AsyncCallback callback, object asyncState)
        {
            // Each request is logged and answered with its text in invariant upper case. For
            // example, "flow 12.5" adds "request flow 12.5" to Calls and returns "FLOW 12.5". Cast
            // throws InvalidCastException if a message of another type is in the batch.
            var operation = new DtmOperation<IEnumerable<DtmResponseMessage>>("UiTestDeviceModel.BeginProcessMessages", context =>
            {
                var requests = requestMessages.Cast<UiEchoRequestMessage>().ToList();
                lock (Calls)
                {
                    Calls.AddRange(requests.Select(request => "request " + request.Text));
                }
                return requests.Select(request => (DtmResponseMessage)new UiEchoResponseMessage { Text = request.Text.ToUpperInvariant() }).ToList();
            }, callback, asyncState);
            // Runs in parallel with other operations of the DTM; the returned operation is the
            // IAsyncResult that EndProcessMessages hands to DtmOperation.End for the responses.
            Component.DtmOperation.Start(operation, DtmOperationExecutionType.Parallel);
            return operation;
        }

        public void CancelProcessMessages(IAsyncResult asyncResult)
        {
        }

        public IEnumerable<DtmResponseMessage> EndProcessMessages(IAsyncResult asyncResult)
        {
            return DtmOperation<IEnumerable<DtmResponseMessage>>.End(asyncResult);
        }

        public void RegisterUserInterface(int functionId, Guid invokeId)
        {
            lock (Calls)
            {
                Calls.Add("register " + functionId + " " + invokeId);
            }
        }

        public void UnregisterUserInterface(Guid invokeId)
        {
            lock (Calls)
            {
                Calls.Add("unregister " + invokeId);
            }
        }

        public IEnumerable<Type> KnownMessageTypes
        {
            // The three message classes declared at the top of this file.
            get { return new[] { typeof(UiEchoRequestMessage), typeof(UiEchoResponseMessage), typeof(UiTickEventMessage) }; }
        }

        public ICommandFunction CommandFunction { get { return null; } }
        public IOnlineOperation OnlineOperations { get { return null; } }
        public IDtmMessageConnector DtmMessageConnector { get { return null; } }
        public Network.INetworkData NetworkData { get { return null; } }
        public DataAccess.IInstanceData InstanceData { get { return _RequiredInterfaces; } }
        public IO.IProcessData ProcessData { get { return null; } }
        public ProcessImage.IProcessImage ProcessImage { get { return null; } }
        public INetworkInfoValidation NetworkInfoValidation { get { return null; } }
        public AccessControl.IDeviceCustomConfiguration DeviceCustomConfiguration { get { return null; } }
        public AccessControl.IInstanceCustomConfiguration InstanceCustomConfiguration { get { return null; } }
        public IReporting Reporting { get { return _RequiredInterfaces; } }
        public IHardwareInformation HardwareInformation { get { return null; } }
        public DataAccess.IDeviceData DeviceData { get { return null; } }
        public IComparison Comparison { get { return null; } }
        public Network.IPorts Ports { get { return _RequiredInterfaces; } }
        public ChildCommunicationChannel ChildCommunicationChannel { get { return null; } }
        public IChildDtmEvents ChildDtmEvents { get { return null; } }
        public ICommunicationController CommunicationController { get { return null; } }
        /// <summary>
        /// Role access is not offered: these three members throw NotSupportedException.
        /// </summary>
        public IDeviceModelRoleAccess CreateDeviceModelRoleAccess(Guid roleId) { throw new NotSupportedException(); }
        public IAsyncResult BeginCloseDeviceModelRoleAccess(Guid roleId, AsyncCallback callback, object asyncState) { throw new NotSupportedException(); }
        public void EndCloseDeviceModelRoleAccess(IAsyncResult asyncResult) { throw new NotSupportedException(); }
        public void PossibleDeadlockDetected(DtmDiagnosticInformation diagnosticInformation) { }
    }

    /// <summary>The result of a call that the custom code completes at once; the callback follows on a thread pool thread.</summary>
    internal sealed class UiTestCompletedResult : IAsyncResult
    {
        private UiTestCompletedResult(object asyncState)
        {
            AsyncState = asyncState;
        }

        public object AsyncState { get; private set; }
        /// <summary>
        /// Every read makes a new event that is already set, so a wait on it returns at once.
        /// </summary>
        public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
        /// <summary>
        /// Reports false even though the work is done, matching the callback that runs later on a
        /// pool thread rather than inside the Begin call.
        /// </summary>
        public bool CompletedSynchronously { get { return false; } }
        public bool IsCompleted { get { return true; } }

        internal static IAsyncResult Complete(AsyncCallback callback, object asyncState)
        {
            var result = new UiTestCompletedResult(asyncState);
            if (callback != null)
            {
                // Queued rather than called directly, so the callback never runs on the thread
                // that called Begin; with no callback only the completed result is returned.
                ThreadPool.QueueUserWorkItem(state => callback(result));
            }
            return result;
        }
    }

    /// <summary>
    /// The DTM's screen (UI function 101): its control is the WinForms control the test hands in, created on the
    /// test's UI thread (a WPF control cannot run here).
    /// </summary>
    public class UiTestWinFormsFunction : IUserInterfaceFunction
    {
        /// <summary>
        /// Set by the test constructor to the UI thread's control; CreateControl returns it as is.
        /// </summary>
        internal static Control ControlToCreate;
        /// <summary>
        /// Reset to null by the test constructor, so a null here after an open means the framework
        /// never constructed the screen class.
        /// </summary>
        internal static UiTestWinFormsFunction Created;

        internal IUserInterfaceFunctionComponent Component;
        /// <summary>
        /// Filled from the messaging event handler; tests take from it with a timeout because
        /// events arrive on another thread.
        /// </summary>
        internal readonly BlockingCollection<DtmEventMessage> Events = new BlockingCollection<DtmEventMessage>();
        /// <summary>
        /// Set by BeginClose; the close test reads it to see that closing reached the screen.
        /// </summary>
        internal bool Closed;

        public UiTestWinFormsFunction()
        {
            Created = this;
        }

        public IAsyncResult BeginInitialize(IUserInterfaceFunctionComponent userInterfaceFunctionComponent, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            Component = userInterfaceFunctionComponent;
            // Subscribed before the initialize operation starts, so events the DTM sends once the
            // screen is open are captured.
            Component.DtmUiMessaging.DtmSpecificEventOccured += events =>
            {
                foreach (var dtmEvent in events)
                {
                    Events.Add(dtmEvent);
                }
            };
            // Initialization has no work of its own: an empty operation runs sequentially and
            // EndInitialize ends it.
            var operation = new DtmOperation("UiTestWinFormsFunction.BeginInitialize", context => { }, callback, asyncState);
            Component.DtmOperation.Start(operation, DtmOperationExecutionType.Sequentially);
            return operation;
        }

        public void EndInitialize(IAsyncResult asyncResult)
        {
            DtmOperation.End(asyncResult);
        }

        public object CreateControl()
        {
            return ControlToCreate;
        }

        public void ControlLoaded()
        {
        }

        public IAsyncResult BeginClose(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            Closed = true;
            return UiTestCompletedResult.Complete(callback, asyncState);
        }

        public void EndClose(IAsyncResult asyncResult)
        {
        }

        public void InvokeStandardAction(StandardActionId action)
        {
        }

        public void InvokeCustomAction(int actionId)
        {
        }

        public void PossibleDeadlockDetected(DtmDiagnosticInformation diagnosticInformation)
        {
        }

        public string DtmSystemGuiLabel { get; set; }

        public UiOperationMode OperationMode { get { return default(UiOperationMode); } }

        /// <summary>What the screen does on a button: send a request to its DTM and wait for the answer (off the GUI thread).</summary>
        internal string Echo(string text)
        {
            // Begin is passed no callback or state and End blocks until the DTM answers, so this
            // must not run on the GUI thread.
            var messaging = Component.DtmUiMessaging;
            var responses = messaging.EndSendMessages(messaging.BeginSendMessages(
                new FdtList<DtmRequestMessage> { new UiEchoRequestMessage { Text = text } }, null, null, null));
            // Assert.Single fails unless exactly one response came back for the one request.
            return ((UiEchoResponseMessage)Assert.Single(responses)).Text;
        }
    }

    /// <summary>
    /// A frame opens and closes a DTM's UI function: UserInterfaceFunction (UserInterface) hosts the function class that the DTM's
    /// manifest names, registers it with the DTM (DtmMain, Core) and carries its messages and the DTM's events.
    /// </summary>
    public class UserInterfaceTests : IClassFixture<UserInterfaceTests.UiThread>, IDisposable
    {
        private readonly string _DtmRootPath;
        private readonly TestFrame _Frame = new TestFrame();
        private readonly DtmMain _Dtm;
        private readonly UiThread _UiThread;

        public UserInterfaceTests(UiThread uiThread)
        {
            _UiThread = uiThread;
            // Writes a DTM root path whose manifest names UiTestWinFormsFunction in this assembly
            // for function id 101 only.
            _DtmRootPath = CoreTests.WriteDtmRootPath("UiTestDtm", typeof(UiTestDeviceModel),
                new List<DtmFunctionReference> { new DtmFunctionReference { ClassName = typeof(UiTestWinFormsFunction).FullName, AssemblyName = typeof(UiTestWinFormsFunction).Assembly.GetName().Name, Identifiers = new List<int> { 101 } } });
            // Both statics are set before DtmMain starts, so the screen created by this test gets
            // the fixture's control and Created cannot hold a screen from an earlier test.
            UiTestWinFormsFunction.ControlToCreate = _UiThread.Control;
            UiTestWinFormsFunction.Created = null;

            // Init, InitData, configuration and Run in this order bring the DTM to running, where
            // UI functions can be opened; xUnit builds a new class instance, and so a new DTM, for
            // each test.
            _Dtm = new DtmMain();
            _Dtm.Init(_DtmRootPath, null, Guid.NewGuid(), new UserInfo { Level = UserInfo.UserLevel.EngineeringExpert }, _Frame);
            _Dtm.InitData(CoreTestDtmConfiguration.TypeId, new global::Frame.Dataset());
            _Dtm.EndConfiguration(_Dtm.BeginConfiguration(null, null, null));
            _Dtm.Run();
        }

        public void Dispose()
        {
            // Releases without deleting the instance; blocks until release finishes.
            _Dtm.EndRelease(_Dtm.BeginRelease(false, null, null, null));
        }

        /// <summary>What a frame does to open a function of the DTM: it creates UserInterfaceFunction and initializes it with the DTM's messaging.</summary>
        private UserInterfaceFunction Open(int functionId, Guid invokeId)
        {
            var function = new UserInterfaceFunction();
            // Set before init; the screen reports this same label, as the first test checks.
            function.DtmSystemGuiLabel = "UI test DTM";
            // Opens with the DTM's active type and its UI messaging; invokeId is the key the DTM
            // registers and later unregisters the function under.
            function.EndInit(function.BeginInit(_DtmRootPath, functionId, null, _Dtm.ActiveType, _Dtm.DtmUiMessaging,
                new UserInfo { Level = UserInfo.UserLevel.EngineeringExpert }, _Frame, () => { }, invokeId, true, null, null, null));
            return function;
        }

        private string[] DtmCalls()
        {
            // Reads the log of the device model constructed last, which is this test's DTM model.
            var calls = UiTestDeviceModel.Created.Calls;
            lock (calls)
            {
                return calls.ToArray();
            }
        }

        [Fact]
        public void OpeningAFunctionRegistersItWithTheDtmAndHostsTheManifestsClassWithItsControl()
        {
            var invokeId = Guid.NewGuid();

            var function = Open(101, invokeId);

            // Opening alone produces exactly one registration, with the function id and the
            // invokeId passed to Open.
            Assert.Equal(new[] { "register 101 " + invokeId }, DtmCalls());
            var screen = UiTestWinFormsFunction.Created;
            Assert.NotNull(screen);
            Assert.Equal("UI test DTM", screen.DtmSystemGuiLabel);
            Assert.Same(_UiThread.Control, function.CreateControl());
            function.ControlLoaded();

            // An operation the screen starts on the user interface thread runs on the thread of its control.
            Thread ranOn = null;
            var operation = new DtmOperation("UiThreadOperation", context => { ranOn = Thread.CurrentThread; });
            // The operation asks for the user interface thread; it can only run there because the
            // fixture's thread runs a message loop and owns the control.
            screen.Component.DtmOperation.Start(operation, DtmOperationExecutionType.Sequentially, DtmOperationThreadType.UserInterfaceThread);
            // Blocks the test thread until the UI thread has run the lambda, so ranOn is set
            // before the assertion.
            operation.Wait();
            Assert.Same(_UiThread.Thread, ranOn);

            // Closing takes the registration back; each test closes what it opened so the DTM can
            // be released in Dispose.
            function.EndClose(function.BeginClose(null, null, null));
        }

        [Fact]
        public void ARequestOfTheScreenReachesTheDtmsConnectorAndItsResponseComesBack()
        {
            var function = Open(101, Guid.NewGuid());
            function.CreateControl();
            function.ControlLoaded();

            // Screen to DTM and back: "flow 12.5" reaches the model's connector and returns
            // upper-cased.
            Assert.Equal("FLOW 12.5", UiTestWinFormsFunction.Created.Echo("flow 12.5"));
            Assert.Equal("request flow 12.5", DtmCalls().Last());

            function.EndClose(function.BeginClose(null, null, null));
        }

        [Fact]
        public void AnEventOfTheDtmReachesTheOpenScreen()
        {
            var function = Open(101, Guid.NewGuid());
            function.CreateControl();
            function.ControlLoaded();

            // Sent from the DTM's side through its function component, not through the screen's
            // messaging.
            UiTestDeviceModel.Created.Component.Functions.SendUiFunctionEvent(new UiTickEventMessage { Count = 7 });

            DtmEventMessage received;
            // Waits up to 10 seconds because the event reaches the screen asynchronously.
            Assert.True(UiTestWinFormsFunction.Created.Events.TryTake(out received, 10000));
            Assert.Equal(7, Assert.IsType<UiTickEventMessage>(received).Count);

            function.EndClose(function.BeginClose(null, null, null));
        }

        [Fact]
        public void ClosingTheFunctionClosesTheScreenAndUnregistersItFromTheDtm()
        {
            var invokeId = Guid.NewGuid();
            var function = Open(101, invokeId);
            function.CreateControl();
            function.ControlLoaded();

            function.EndClose(function.BeginClose(null, null, null));

            Assert.True(UiTestWinFormsFunction.Created.Closed);
            // Close unregisters under the same invokeId that open registered, and nothing else
            // reaches the DTM.
            Assert.Equal(new[] { "register 101 " + invokeId, "unregister " + invokeId }, DtmCalls());
        }

        [Fact]
        public void OpeningAFunctionTheDtmDidNotDeclareFails()
        {
            // The DTM asks its frame to open a function it did not declare: its FunctionManager refuses.
            var frameUi = UiTestDeviceModel.Created.Component.FrameApplication.FrameUi;
            // TestFrame.BeginOpenDtmUi records the id before throwing, so an empty OpenedFunctions
            // below shows the refusal came before the frame was called.
            var refused = Assert.Throws<FdtOperationFailedException>(() =>
                frameUi.EndOpenDtmUi(frameUi.BeginOpenDtmUi(new UiFunction { FunctionId = 999 }, null, null)));
            Assert.Contains("FunctionId=999 not configured", refused.Message);
            Assert.Empty(_Frame.OpenedFunctions);

            // A frame opens a function id that the DTM's manifest does not name: the DTM registers it, but its class
            // cannot be created and the initialization fails; closing the function takes the registration back.
            var invokeId = Guid.NewGuid();
            var function = new UserInterfaceFunction();
            // Same call as Open, but for an id the manifest lacks: registration with the DTM
            // happens, then creating the screen class fails.
            var failed = Assert.Throws<FdtOperationFailedException>(() => function.EndInit(function.BeginInit(_DtmRootPath, 999, null, _Dtm.ActiveType,
                _Dtm.DtmUiMessaging, new UserInfo { Level = UserInfo.UserLevel.EngineeringExpert }, _Frame, () => { }, invokeId, true, null, null, null)));
            Assert.Contains("FunctionId=999", failed.Message);
            // No screen was constructed, since the constructor reset this field to null.
            Assert.Null(UiTestWinFormsFunction.Created);
            Assert.Equal(new[] { "register 999 " + invokeId }, DtmCalls());

            // Closing still works after the failed initialization and removes the registration
            // made by it.
            function.EndClose(function.BeginClose(null, null, null));
            Assert.Equal(new[] { "register 999 " + invokeId, "unregister " + invokeId }, DtmCalls());
        }

        /// <summary>
        /// The frame's user interface thread, one for the tests of this class: it runs a message loop and owns the
        /// control the test hands in.
        /// </summary>
        public sealed class UiThread : IDisposable
        {
            public readonly Thread Thread;
            public Control Control;

            public UiThread()
            {
                var ready = new ManualResetEventSlim();
                // The control is created on this thread so that this thread owns it and its Invoke
                // calls run here.
                Thread = new Thread(() =>
                {
                    Control = new Control();
                    // Reading Handle makes the window handle now, on this thread; Control.Invoke
                    // needs a created handle to reach the loop.
                    IntPtr handle = Control.Handle;
                    // The constructor waits on this, so Control is set before any test reads it.
                    ready.Set();
                    System.Windows.Forms.Application.Run();
                });
                // A background thread does not keep the process alive if the loop is never exited.
                Thread.IsBackground = true;
                // Must be set before Start, and WinForms controls need a single-threaded
                // apartment.
                Thread.SetApartmentState(ApartmentState.STA);
                Thread.Start();
                ready.Wait();
            }

            public void Dispose()
            {
                // Marshaled onto the loop thread because the control may only be disposed by its
                // owner, and ExitThread ends that thread's message loop.
                Control.Invoke(new MethodInvoker(() =>
                {
                    Control.Dispose();
                    System.Windows.Forms.Application.ExitThread();
                }));
            }
        }

        /// <summary>The frame as far as the DTM and its UI functions use it: its trace and its user interface.</summary>
        private sealed class TestFrame : IFrame, IFrameUi, ITrace
        {
            /// <summary>
            /// Function ids the DTM asked the frame to open, recorded even though opening then
            /// throws.
            /// </summary>
            public readonly List<int> OpenedFunctions = new List<int>();

            public IAuditTrail AuditTrail { get { return null; } }
            public IFrameUi FrameUi { get { return this; } }
            public IPhysicalTopology PhysicalTopology { get { return null; } }
            public IProcessImageValidation ProcessImageValidation { get { return null; } }
            public ITopology Topology { get { return null; } }
            public ITrace Trace { get { return this; } }

            /// <summary>
            /// Trace output is dropped.
            /// </summary>
            public void TraceEvent(TraceEventType level, string classification, string message)
            {
            }

            /// <summary>
            /// Message boxes and progress are not supported here: any such call throws.
            /// </summary>
            public MessageBoxResult ShowMessageBox(string messageBoxText) { throw new NotSupportedException(); }
            public MessageBoxResult ShowMessageBox(string messageBoxText, string caption) { throw new NotSupportedException(); }
            public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button) { throw new NotSupportedException(); }
            public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) { throw new NotSupportedException(); }
            public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult) { throw new NotSupportedException(); }
            public IProgressUi ShowProgress(string message, CancelEventHandler cancelCallback) { throw new NotSupportedException(); }

            public IAsyncResult BeginOpenDtmUi(UiFunction function, AsyncCallback callback, object asyncState)
            {
                // Records the id before throwing, so a test can tell whether the request got this
                // far.
                OpenedFunctions.Add(function.FunctionId);
                throw new NotSupportedException();
            }

            public void EndOpenDtmUi(IAsyncResult asyncResult) { throw new NotSupportedException(); }
            public IAsyncResult BeginOpenDtmUiModal(UiFunction function, AsyncCallback callback, object asyncState) { throw new NotSupportedException(); }
            public FunctionResult EndOpenDtmUiModal(IAsyncResult asyncResult) { throw new NotSupportedException(); }
            public IAsyncResult BeginCloseDtmUi(InvokeId invokeId, AsyncCallback callback, object asyncState) { throw new NotSupportedException(); }
            public void EndCloseDtmUi(IAsyncResult asyncResult) { throw new NotSupportedException(); }
        }
    }
}
