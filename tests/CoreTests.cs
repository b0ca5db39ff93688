/*
 * Drives DtmMain through its lifecycle with a device model and a configuration defined in this
 * file. WriteDtmRootPath copies the test assembly into a fresh temporary DTM root path and writes
 * a manifest naming those classes, and DtmMain loads that root path on Init. CoreTestDeviceModel
 * appends its lifecycle calls to a static list that the tests clear and compare under a lock.
 * Other tests check that a call the DTM state forbids throws FdtInvalidStateException. One test
 * shows that a parent connection's pending disconnect waits until an aborted child's last request
 * ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Fdt.Deployment;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Contract.Topology;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.CommonComponent.Core;
using Fdt.Dtm.CommonComponent.Core.Managers.CommunicationManagement;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
using Fdt.Frame;
using Fdt.Frame.Storage;
using Xunit;

namespace Fdt.Dtm.CommonComponent.Tests
{
    /// <summary>
    /// The device model that the tests hand to the framework: a class in the test assembly named in the
    /// DtmConfiguration.manifest that the test writes. It is a passive device that offers only the interfaces the
    /// framework requires of it (instance data, reporting, ports; none of them is called here) and records its calls.
    /// </summary>
    public sealed class CoreTestDeviceModel : IDeviceModel, Fdt.Dtm.DataAccess.IInstanceData, IReporting, Fdt.Dtm.Network.IPorts
    {
        /// <summary>The calls made on the device models of this assembly, in order (a DTM loads its own instance).</summary>
        public static readonly List<string> Calls = new List<string>();

        /// <summary>
        /// Records the dataset state it was given, so a new dataset yields "Initialize
        /// Initialized".
        /// </summary>
        public void Initialize(IDtmComponent dtmComponent, DatasetState datasetState, FdtList<ChangedTopologyNodes> newChildTopology, ProgressCallback progressCallback)
        {
            // The list is static and shared by every instance, so every read and write takes its
            // lock.
            lock (Calls)
                Calls.Add("Initialize " + datasetState);
        }

        /// <summary>
        /// Begin and End each record their own entry, so a test sees the release pair and its
        /// order.
        /// </summary>
        public IAsyncResult BeginRelease(bool deleteInstance, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            lock (Calls)
                Calls.Add("BeginRelease");
            // Returns the result UiTestCompletedResult.Complete builds from the callback and
            // state, so End can be called straight away.
            return UiTestCompletedResult.Complete(callback, asyncState);
        }

        public void EndRelease(IAsyncResult asyncResult)
        {
            lock (Calls)
                Calls.Add("EndRelease");
        }

        /// <summary>
        /// Only InstanceData, Reporting and Ports return this object; every other capability is
        /// null.
        /// </summary>
        public IUserInterfaceConnector UserInterfaceConnector { get { return null; } }
        public Fdt.Dtm.Functions.ICommandFunction CommandFunction { get { return null; } }
        public IOnlineOperation OnlineOperations { get { return null; } }
        public IDtmMessageConnector DtmMessageConnector { get { return null; } }
        public Fdt.Dtm.Network.INetworkData NetworkData { get { return null; } }
        public Fdt.Dtm.DataAccess.IInstanceData InstanceData { get { return this; } }
        public Fdt.Dtm.IO.IProcessData ProcessData { get { return null; } }
        public Fdt.Dtm.ProcessImage.IProcessImage ProcessImage { get { return null; } }
        public INetworkInfoValidation NetworkInfoValidation { get { return null; } }
        public Fdt.Dtm.AccessControl.IDeviceCustomConfiguration DeviceCustomConfiguration { get { return null; } }
        public Fdt.Dtm.AccessControl.IInstanceCustomConfiguration InstanceCustomConfiguration { get { return null; } }
        public IReporting Reporting { get { return this; } }
        public IHardwareInformation HardwareInformation { get { return null; } }
        public Fdt.Dtm.DataAccess.IDeviceData DeviceData { get { return null; } }
        public IComparison Comparison { get { return null; } }
        public Fdt.Dtm.Network.IPorts Ports { get { return this; } }
        public ChildCommunicationChannel ChildCommunicationChannel { get { return null; } }
        public IChildDtmEvents ChildDtmEvents { get { return null; } }
        public ICommunicationController CommunicationController { get { return null; } }

        /// <summary>
        /// Role access is refused with NotSupportedException, and deadlock notices are ignored.
        /// </summary>
        public IDeviceModelRoleAccess CreateDeviceModelRoleAccess(Guid roleId) { throw new NotSupportedException(); }
        public IAsyncResult BeginCloseDeviceModelRoleAccess(Guid roleId, AsyncCallback callback, object asyncState) { throw new NotSupportedException(); }
        public void EndCloseDeviceModelRoleAccess(IAsyncResult asyncResult) { throw new NotSupportedException(); }
        public void PossibleDeadlockDetected(DtmDiagnosticInformation diagnosticInformation) { }

        /// <summary>
        /// The explicit interface members below exist only to satisfy the interfaces: each method
        /// or property throws NotSupportedException, and the events drop their handlers.
        /// </summary>
        IAsyncResult Fdt.Dtm.DataAccess.IData.BeginGetDataInfo(ProgressCallback progress, AsyncCallback callback, object asyncState) { throw new NotSupportedException(); }
        void Fdt.Dtm.DataAccess.IData.CancelGetDataInfo(IAsyncResult asyncResult) { throw new NotSupportedException(); }
        Fdt.Dtm.DataAccess.DataInfo Fdt.Dtm.DataAccess.IData.EndGetDataInfo(IAsyncResult asyncResult) { throw new NotSupportedException(); }
        IAsyncResult Fdt.Dtm.DataAccess.IInstanceData.BeginRead(FdtList<Fdt.Dtm.DataAccess.ReadRequest> readRequests, ProgressCallback<FdtList<Fdt.Dtm.DataAccess.ResponseInfo>> progress, AsyncCallback callback, object asyncState) { throw new NotSupportedException(); }
        void Fdt.Dtm.DataAccess.IInstanceData.CancelRead(IAsyncResult asyncResult) { throw new NotSupportedException(); }
        FdtList<Fdt.Dtm.DataAccess.ResponseInfo> Fdt.Dtm.DataAccess.IInstanceData.EndRead(IAsyncResult asyncResult) { throw new NotSupportedException(); }
        IAsyncResult Fdt.Dtm.DataAccess.IInstanceData.BeginWrite(FdtList<Fdt.Dtm.DataAccess.WriteRequest> writeRequests, ProgressCallback<FdtList<Fdt.Dtm.DataAccess.ResponseInfo>> progress, AsyncCallback callback, object asyncState) { throw new NotSupportedException(); }
        void Fdt.Dtm.DataAccess.IInstanceData.CancelWrite(IAsyncResult asyncResult) { throw new NotSupportedException(); }
        FdtList<Fdt.Dtm.DataAccess.ResponseInfo> Fdt.Dtm.DataAccess.IInstanceData.EndWrite(IAsyncResult asyncResult) { throw new NotSupportedException(); }
        Fdt.Dtm.DataAccess.ModificationInDtm Fdt.Dtm.DataAccess.IInstanceData.ModifiedInDtm { get { throw new NotSupportedException(); } }
        event Fdt.Dtm.DataAccess.DataInfoChangedEventHandler Fdt.Dtm.DataAccess.IInstanceData.DataInfoChanged { add { } remove { } }
        event Fdt.Dtm.DataAccess.DataInfoChangedEventHandler Fdt.Dtm.DataAccess.IInstanceData.DataValueChanged { add { } remove { } }
        event Fdt.Dtm.DataAccess.ModifiedInDtmChangedEventHandler Fdt.Dtm.DataAccess.IInstanceData.ModifiedInDtmChanged { add { } remove { } }
        IAsyncResult IReporting.BeginGenerateReport(int reportId, Uri directoryPath, ProgressCallback progress, AsyncCallback callback, object asyncState) { throw new NotSupportedException(); }
        void IReporting.CancelGenerateReport(IAsyncResult asyncResult) { throw new NotSupportedException(); }
        string IReporting.EndGenerateReport(IAsyncResult asyncResult) { throw new NotSupportedException(); }
        Fdt.Dtm.Reporting.ReportInfo IReporting.Reports { get { throw new NotSupportedException(); } }
        IAsyncResult Fdt.Dtm.Network.IPorts.BeginGetPortInfo(AsyncCallback callback, object asyncState) { throw new NotSupportedException(); }
        Fdt.Dtm.Network.PortInfo Fdt.Dtm.Network.IPorts.EndGetPortInfo(IAsyncResult asyncResult) { throw new NotSupportedException(); }
    }

    /// <summary>The DTM configuration that the manifest names next to the device model: one device type.</summary>
    public sealed class CoreTestDtmConfiguration : IDtmConfiguration
    {
        /// <summary>
        /// The one device type's id: InitData is given it, and ActiveType must report it back.
        /// </summary>
        public static readonly Guid TypeId = new Guid("{5C0E7E57-0000-4000-8000-000000000001}");

        public IdentityInfo DtmIdentity
        {
            get { return new IdentityInfo("{5C0E7E57-0000-4000-8000-000000000000}", "Core test DTM", "Test"); }
        }

        public IEnumerable<CompatibleDatasetFormat> CompatibleDatasetFormats
        {
            get { return new List<CompatibleDatasetFormat>(); }
        }

        public TypeConfiguration GetDeviceType(Guid identifier)
        {
            // Single with a predicate: an identifier matching no type throws
            // InvalidOperationException.
            return GetDeviceTypes(null).Single(type => type.Identity.Id == identifier);
        }

        public IEnumerable<TypeConfiguration> GetDeviceTypes(ProgressCallback progressCallback)
        {
            // A device type with a Required TELRALOR bus and passive capability; ToString("B")
            // gives the braced form that the other identity strings use.
            return new List<TypeConfiguration>
            {
                new DeviceTypeConfiguration(
                    DeviceTypeCategory.Device,
                    new IdentityInfo(TypeId.ToString("B"), "Core test device", "Test"),
                    new DatasetFormatId("{5C0E7E57-0000-4000-8000-000000000002}"),
                    Fdt.Telralor.TelralorFskInfo.CreateBusCategory(BusCategory.CategoryType.Required),
                    CommunicationCapability.PassiveDevice,
                    new DeviceClassification(DeviceClassification.ClassificationId.PLC)),
            };
        }

        /// <summary>
        /// Nothing to set up: this configuration uses neither root path, settings nor logger.
        /// </summary>
        public void Initialize(string dtmRootPath, IDtmCustomSettings customSettings, IDtmLogger dtmLogger)
        {
        }
    }

    /// <summary>The DTM lifecycle of DtmMain (Core) with a device model that the test supplies.</summary>
    public class CoreTests
    {
        /// <summary>Writes a DTM root path: the test assembly and a DtmConfiguration.manifest naming the test's device model, configuration and UI functions.</summary>
        internal static string WriteDtmRootPath(string dtmName, Type deviceModel, List<DtmFunctionReference> functions = null)
        {
            var assemblyName = typeof(CoreTests).Assembly.GetName();
            // A new GUID folder per call keeps every root path separate, for example <temp>/<32
            // hex digits>/FDT/DTMs/Test/CoreTestDtm.
            var dtmRootPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "FDT", "DTMs", "Test", dtmName);
            Directory.CreateDirectory(dtmRootPath);
            // The copy is named after the assembly's simple name, the same name the manifest's
            // class references and assembly entry use.
            File.Copy(typeof(CoreTests).Assembly.Location, Path.Combine(dtmRootPath, assemblyName.Name + ".dll"));
            // Both class references point into the copied assembly; DtmFunctions stays null when
            // the caller passes no functions.
            var manifest = new DtmConfigurationManifest
            {
                DtmDeviceModel = new DtmClassReference { ClassName = deviceModel.FullName, AssemblyName = assemblyName.Name },
                DtmConfiguration = new DtmClassReference { ClassName = typeof(CoreTestDtmConfiguration).FullName, AssemblyName = assemblyName.Name },
                DtmFunctions = functions,
                DtmAssemblies = new Dictionary<string, AssemblyInfo> { { assemblyName.Name, new AssemblyInfo { Name = assemblyName.Name, Version = assemblyName.Version, PublicKeyToken = "" } } }
            };
            // The file is closed when the using block ends, so the manifest is complete on disk
            // before DtmMain reads it.
            using (var file = File.Create(Path.Combine(dtmRootPath, "DtmConfiguration.manifest")))
            {
                new DataContractSerializer(typeof(DtmConfigurationManifest)).WriteObject(file, manifest);
            }
            return dtmRootPath;
        }

        /// <summary>Creates DtmMain and initializes it with the frame stand-in and a new dataset up to the running state.</summary>
        private static DtmMain CreateRunningDtm()
        {
            // Each state is asserted on the way: Created, then Initialized after Init, Configuring
            // after InitData, and Running after configuration ends and Run.
            var dtm = new DtmMain();
            Assert.Equal(DtmState.Created, dtm.CurrentDtmState);

            dtm.Init(WriteDtmRootPath("CoreTestDtm", typeof(CoreTestDeviceModel)), null, Guid.NewGuid(), new UserInfo(), new global::Frame.FrameApplication());
            Assert.Equal(DtmState.Initialized, dtm.CurrentDtmState);

            dtm.InitData(CoreTestDtmConfiguration.TypeId, new global::Frame.Dataset());
            Assert.Equal(DtmState.Configuring, dtm.CurrentDtmState);

            dtm.EndConfiguration(dtm.BeginConfiguration(null, null, null));
            dtm.Run();
            Assert.Equal(DtmState.Running, dtm.CurrentDtmState);
            return dtm;
        }

        /// <summary>
        /// Begin and End are called back to back, so the DTM has finished releasing when this
        /// returns.
        /// </summary>
        private static void Release(DtmMain dtm)
        {
            dtm.EndRelease(dtm.BeginRelease(false, null, null, null));
        }

        [Fact]
        public void ADtmInitializedWithANewDatasetRunsAndIsReleased()
        {
            // Calls is static and outlives tests, so it is emptied before this DTM records its
            // calls.
            lock (CoreTestDeviceModel.Calls)
                CoreTestDeviceModel.Calls.Clear();

            var dtm = CreateRunningDtm();
            Assert.Equal(CoreTestDtmConfiguration.TypeId, dtm.ActiveType.Id);

            Release(dtm);
            Assert.Equal(DtmState.Released, dtm.CurrentDtmState);

            // Exactly three calls in this order: one Initialize with the Initialized dataset
            // state, then the release pair.
            lock (CoreTestDeviceModel.Calls)
                Assert.Equal(new[] { "Initialize " + DatasetState.Initialized, "BeginRelease", "EndRelease" }, CoreTestDeviceModel.Calls);
            // A released DTM refuses to run again.
            Assert.Throws<FdtInvalidStateException>(() => dtm.Run());
        }

        [Fact]
        public void ACallTheDtmStateDoesNotAllowFailsWithTheFdtExceptionItsSignalDeclares()
        {
            var dtm = new DtmMain();
            // A DTM that was only created refuses Run and stays Created, and can still be
            // released.
            Assert.Throws<FdtInvalidStateException>(() => dtm.Run());
            Assert.Equal(DtmState.Created, dtm.CurrentDtmState);
            Release(dtm);

            dtm = CreateRunningDtm();
            // IDtm.StopCommunication.Begin declares FdtInvalidStateException; a DTM that runs offline refuses it.
            var stop = dtm.BeginStopCommunication(null, null, null);
            // Begin returned without throwing; the refusal surfaces only from End.
            Assert.Throws<FdtInvalidStateException>(() => dtm.EndStopCommunication(stop));
            // The refused stop leaves the DTM running.
            Assert.Equal(DtmState.Running, dtm.CurrentDtmState);

            Release(dtm);
        }

        /// <summary>
        /// A parent connection's disconnect waits for the request an aborted child connection still runs; when that
        /// request ends, the pending disconnect runs and, as the communication manager's does, removes the finished
        /// parent connection.
        /// </summary>
        [Fact]
        public void ThePendingParentDisconnectRunsWhenTheAbortedChildsLastRequestEnds()
        {
            // Declared before it is assigned so the unregister callback can reach the same
            // instance it is passed to.
            ParentDtmConnection parents = null;
            parents = new ParentDtmConnection(connection => parents.UnregisterChildConnection(connection), inProgress => { }, new DtmLogger());
            // The parent's disconnect is gated by the parent set's CanDisconnectParentConnection
            // check.
            var parent = new DtmConnection(Guid.NewGuid(), true, parents.CanDisconnectParentConnection);
            parents.AddNewParentConnection(parent);
            parent.BeginConnect();
            parent.EndConnectSuccess(Guid.NewGuid());
            // The child on channel "Channel" is of type ChildDtm; it unregisters itself from the
            // parent set and shares the same disconnect check.
            var child = new DtmConnection("Channel", Guid.NewGuid(), abort => { }, true, ConnectionType.ChildDtm, parents.AutoUnregisterFromParentConnection, parents.CanDisconnectParentConnection);
            parents.RegisterChildConnection(child);
            child.BeginConnect();
            child.EndConnectSuccess(Guid.NewGuid());
            // One request is queued and started, so the child still has a request running when it
            // is aborted.
            var request = new SignalType<CoreTests, VoidSignalResult>("Request").Create();
            child.EnqueueCommunicationRequest(request);
            child.StartNextCommunicationRequest();
            child.AbortConnection();

            // The parent's disconnect cannot finish yet; it is stored as pending with a handler
            // that completes it and then cleans up finished parent connections.
            parent.BeginDisconnect(false);
            parent.SetPendingDisconnect(new SignalType<CoreTests, VoidSignalResult>("Disconnect").Create(), (connection, signal) =>
            {
                connection.EndDisconnectSuccess();
                parents.CleanupFinishedParentConnections();
            });
            // The parent is still listed, which shows the pending disconnect has not run.
            Assert.Equal(1, parents.Count());

            // Finishing the child's last request runs the pending disconnect, and its cleanup
            // leaves no parent connection.
            child.InternalFinishCommunicationRequest(request.Identifier);
            Assert.Equal(0, parents.Count());
        }
    }
}
