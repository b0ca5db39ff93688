/*
 * Checks three infrastructure pieces: an FdtStateMachine configured with superstates, guarded and
 * parallel transitions, and an entry action; CustomCodeLoader creating the classes a
 * DtmConfiguration.manifest names; and DtmLogger writing a formatted error that log4net delivers.
 * The state machine test drives LinkStateMachine with signals and compares its recorded state
 * trace. The loader test writes the manifest with DataContractSerializer next to a copy of this
 * test assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Fdt.Deployment;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
using Fdt.Dtm.CommonComponent.Infrastructure.StateMachines;
using Fdt.Exceptions;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using Xunit;

namespace Fdt.Dtm.CommonComponent.Tests
{
    public enum LinkState { CommunicationNotAllowed, CommunicationAllowed, NotConnected, Standby, Disturbed, Connecting, Connected, CheckingDevice, Online }

    /// <summary>Configured the way Core's OnlineStateMachine configures itself.</summary>
    internal sealed class LinkStateMachine : FdtStateMachine<LinkState, string>
    {
        /// <summary>
        /// Read by the guards of Connect.Begin and Connect.End, and set by the test between
        /// signals.
        /// </summary>
        public bool ConnectionEstablished;
        /// <summary>
        /// Gets each new current state's name and the text of Connected's entry action, in order.
        /// </summary>
        public readonly List<string> Trace = new List<string>();

        public LinkStateMachine()
        {
            Name = "Link StateMachine";
            CurrentStateChanged = state => Trace.Add(state.ToString());

            Configure(LinkState.CommunicationNotAllowed)
                .Allow("StartCommunication", LinkState.NotConnected);
            // Signals allowed here also apply in its substates, e.g. DisableCommunication from
            // Connecting.
            Configure(LinkState.CommunicationAllowed)
                .SuperstateOf(LinkState.NotConnected, LinkState.Connecting, LinkState.Connected)
                .AllowParallel("SendProgressCallback")
                .Allow("DisableCommunication", LinkState.CommunicationNotAllowed);
            Configure(LinkState.NotConnected)
                .SuperstateOf(LinkState.Standby, LinkState.Disturbed)
                .Allow("Connect.Begin", LinkState.Connecting, (state, signal) => !ConnectionEstablished);
            // The guard picks the target: Connected when established, otherwise Disturbed.
            Configure(LinkState.Connecting)
                .Allow("Connect.End", LinkState.Connected, (state, signal) => ConnectionEstablished)
                .Allow("Connect.End", LinkState.Disturbed, (state, signal) => !ConnectionEstablished);
            // Entering a superstate lands in its first listed substate. As the trace shows,
            // Connected leads to CheckingDevice, and NotConnected to Standby.
            Configure(LinkState.Connected)
                .SuperstateOf(LinkState.CheckingDevice, LinkState.Online)
                .Allow("Disconnect.Begin", LinkState.NotConnected)
                .OnEntry((state, signal) => Trace.Add("entered Connected by " + signal));
            Configure(LinkState.CheckingDevice)
                .Allow("SetDeviceTypeCheckResult", LinkState.Online);
            Configure(LinkState.Online)
                .AllowParallel("ReadDataFromDevice");

            Start(LinkState.CommunicationNotAllowed);
        }
    }

    /// <summary>
    /// The loader test checks only the type of the instance it creates. Every member throws if
    /// called.
    /// </summary>
    public class ManifestDtmConfiguration : IDtmConfiguration
    {
        public IdentityInfo DtmIdentity { get { throw new NotImplementedException(); } }
        public void Initialize(string dtmRootPath, IDtmCustomSettings customSettings, IDtmLogger dtmLogger) { throw new NotImplementedException(); }
        public IEnumerable<TypeConfiguration> GetDeviceTypes(ProgressCallback progressCallback) { throw new NotImplementedException(); }
        public TypeConfiguration GetDeviceType(Guid identifier) { throw new NotImplementedException(); }
        public IEnumerable<CompatibleDatasetFormat> CompatibleDatasetFormats { get { throw new NotImplementedException(); } }
    }

    public class ManifestUserInterfaceFunction : IUserInterfaceFunction
    {
        public IAsyncResult BeginInitialize(IUserInterfaceFunctionComponent userInterfaceFunctionComponent, ProgressCallback progress, AsyncCallback callback, object asyncState) { throw new NotImplementedException(); }
        public void EndInitialize(IAsyncResult asyncResult) { throw new NotImplementedException(); }
        public object CreateControl() { throw new NotImplementedException(); }
        public void ControlLoaded() { throw new NotImplementedException(); }
        public IAsyncResult BeginClose(ProgressCallback progress, AsyncCallback callback, object asyncState) { throw new NotImplementedException(); }
        public void EndClose(IAsyncResult asyncResult) { throw new NotImplementedException(); }
        public void InvokeStandardAction(Fdt.Dtm.Functions.StandardActionId action) { throw new NotImplementedException(); }
        public void InvokeCustomAction(int actionId) { throw new NotImplementedException(); }
        public void PossibleDeadlockDetected(DtmDiagnosticInformation diagnosticInformation) { throw new NotImplementedException(); }
        public string DtmSystemGuiLabel { get; set; }
        public Fdt.Dtm.Ui.UiOperationMode OperationMode { get { throw new NotImplementedException(); } }
    }

    /// <summary>
    /// The test class serves as the ITrace that DtmLogger.Initialize receives, and it discards
    /// every event.
    /// </summary>
    public class InfrastructureTests : Fdt.Frame.ITrace
    {
        void Fdt.Frame.ITrace.TraceEvent(Fdt.Frame.TraceEventType level, string classification, string message)
        {
        }

        private static string NewTempFolder(params string[] subfolders)
        {
            // A new Guid folder under the temp path keeps each call's folder apart.
            var path = Path.Combine(new[] { Path.GetTempPath(), Guid.NewGuid().ToString("N") }.Concat(subfolders).ToArray());
            Directory.CreateDirectory(path);
            return path;
        }

        [Fact]
        public void StateMachineMovesThroughSignalsAndRefusesASignalItsStateDoesNotAllow()
        {
            var machine = new LinkStateMachine();

            // The first Connect.End runs with the flag still false, so it lands in Disturbed, and
            // Connect.Begin from there leads back to Connecting.
            machine.DoTransition("StartCommunication");
            machine.DoTransition("Connect.Begin");
            machine.DoTransition("Connect.End");
            machine.DoTransition("Connect.Begin");
            machine.ConnectionEstablished = true;
            machine.DoTransition("Connect.End");
            machine.DoTransition("SetDeviceTypeCheckResult");
            // A parallel signal is allowed without changing the state and has to be finished.
            var read = machine.BeginTransition("ReadDataFromDevice");
            Assert.True(read.Allowed && read.IsParallel);
            read.Finish();

            // Online does not allow Connect.Begin, and the refused signal leaves the state
            // unchanged.
            Assert.Throws<FdtInvalidStateException>(() => machine.DoTransition("Connect.Begin"));
            Assert.Equal(LinkState.Online, machine.CurrentState);

            // Allowed in Online through its superstate Connected. It leads to NotConnected, which
            // is traced as Standby.
            machine.DoTransition("Disconnect.Begin");
            Assert.Equal(new[] { "Standby", "Connecting", "Disturbed", "Connecting", "entered Connected by Connect.End", "CheckingDevice", "Online", "Standby" }, machine.Trace);
            machine.Release();
        }

        [Fact]
        public void CustomCodeLoaderCreatesTheClassesItsManifestNames()
        {
            var assemblyName = typeof(InfrastructureTests).Assembly.GetName();
            var dtmRootPath = NewTempFolder();
            // The loader finds the assembly by the name given in the manifest, inside the DTM root
            // folder.
            File.Copy(typeof(InfrastructureTests).Assembly.Location, Path.Combine(dtmRootPath, assemblyName.Name + ".dll"));
            var manifest = new DtmConfigurationManifest
            {
                DtmConfiguration = new DtmClassReference { ClassName = typeof(ManifestDtmConfiguration).FullName, AssemblyName = assemblyName.Name },
                DtmFunctions = new List<DtmFunctionReference> { new DtmFunctionReference { ClassName = typeof(ManifestUserInterfaceFunction).FullName, AssemblyName = assemblyName.Name, Identifiers = new List<int> { 101 } } },
                DtmAssemblies = new Dictionary<string, AssemblyInfo> { { assemblyName.Name, new AssemblyInfo { Name = assemblyName.Name, Version = assemblyName.Version, PublicKeyToken = "" } } }
            };
            using (var file = File.Create(Path.Combine(dtmRootPath, "DtmConfiguration.manifest")))
            {
                new DataContractSerializer(typeof(DtmConfigurationManifest)).WriteObject(file, manifest);
            }

            var loader = new CustomCodeLoader(new DtmLogger(), dtmRootPath);

            Assert.Equal(typeof(ManifestDtmConfiguration).FullName, loader.CreateDtmConfiguration().GetType().FullName);
            // Function id 101 matches the identifier listed for the function reference.
            Assert.Equal(typeof(ManifestUserInterfaceFunction).FullName, loader.CreateGuiFunction(101).GetType().FullName);
        }

        [Fact]
        public void DtmLoggerWritesAMessageThatLog4NetDelivers()
        {
            var logger = new DtmLogger();
            logger.Initialize(DtmLoggerInstanceType.DTM, Guid.NewGuid(), NewTempFolder("FDT", "DTMs", "Test"), this);
            var received = new MemoryAppender();
            ((Hierarchy)LogManager.GetRepository(logger.Properties.InstanceId)).Root.AddAppender(received);

            logger.LogError(this, "Device answered {0}", 42);
            // Closing before reading lets the test check what was written.
            logger.Close();

            var loggingEvent = Assert.Single(received.GetEvents());
            Assert.Equal(log4net.Core.Level.Error, loggingEvent.Level);
            // The logger name is the full type name of the object passed as the first argument.
            Assert.Equal(typeof(InfrastructureTests).FullName, loggingEvent.LoggerName);
            // The format argument 42 is filled into the message.
            Assert.Equal("Device answered 42", loggingEvent.RenderedMessage);
        }
    }
}
