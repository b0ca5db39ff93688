/*
 * Builds a DtmMain around a device model and a configuration made of RealProxy parts, brings it to
 * the running state, and calls each FDT sub-interface as a frame would. Each test checks that the
 * call reaches the matching part of the device model with the same arguments, and that the part's
 * answer comes back as the same object. Part records the name and the last arguments of every
 * call, so a test can read them by method name afterwards. Run builds on Create, and every test
 * that creates a DtmMain ends it through Release. The static-function providers are checked the
 * same way against IDtmStaticFunction parts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Threading.Tasks;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Contract.Topology;
using Fdt.Dtm.CommonComponent.Core;
using Fdt.Dtm.DataAccess;
using Fdt.Frame;
using Fdt.Frame.Storage;
using Xunit;

namespace Fdt.Dtm.CommonComponent.Tests
{
    /// <summary>
    /// A part the test hands in for a DTM's (or the frame's) own, of any interface: it keeps the arguments of each call and
    /// answers from its table; a Begin... call not in the table completes on a pool thread; any other call goes to the
    /// target if one is given, else answers the default value.
    /// </summary>
    internal sealed class Part : RealProxy, IEnumerable
    {
        /// <summary>
        /// Method names in the order they were called. The list also serves as the lock that guards
        /// _Args.
        /// </summary>
        public readonly List<string> Calls = new List<string>();
        /// <summary>
        /// Keeps only the latest arguments for each method name, so a repeated call overwrites the
        /// earlier one.
        /// </summary>
        private readonly Dictionary<string, object[]> _Args = new Dictionary<string, object[]>();
        /// <summary>
        /// Answers are keyed by method name alone, so all overloads of a name share one answer.
        /// </summary>
        private readonly Dictionary<string, Func<object[], object>> _Answers = new Dictionary<string, Func<object[], object>>();
        private readonly object _Target;

        public Part(Type type, object target = null) : base(type) { _Target = target; }
        public void Add(string method, Func<object[], object> answer) { _Answers[method] = answer; }
        /// <summary>
        /// The same result object is returned on every call, which is what lets the tests use
        /// Assert.Same.
        /// </summary>
        public void Add(string method, object result) { _Answers[method] = args => result; }
        public object Proxy { get { return GetTransparentProxy(); } }
        public T As<T>() { return (T)Proxy; }
        public static T Of<T>() { return new Part(typeof(T)).As<T>(); }
        /// <summary>
        /// Throws KeyNotFoundException when the method has not been called yet.
        /// </summary>
        public object[] this[string method] { get { lock (Calls) return _Args[method]; } }
        /// <summary>
        /// Implementing IEnumerable lets a Part be filled with collection-initializer syntax, { {
        /// "name", answer } }, which calls Add for each pair.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() { return Calls.GetEnumerator(); }

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            var method = (MethodInfo)call.MethodBase;
            Func<object[], object> answer;
            object result = null;
            // Calls declared on object are answered here and are not recorded: GetHashCode gives
            // this Part's identity hash, Equals compares the argument with the proxy by reference,
            // and the others give the class name.
            if (method.DeclaringType == typeof(object))
                result = method.Name == "GetHashCode" ? RuntimeHelpers.GetHashCode(this) : method.Name == "Equals" ? (object)ReferenceEquals(call.Args[0], Proxy) : GetType().Name;
            else
            {
                // The name and the arguments are stored together under the same lock the indexer
                // takes, because calls and Begin callbacks can run on different threads.
                lock (Calls)
                {
                    Calls.Add(method.Name);
                    _Args[method.Name] = call.Args;
                }
                // A table answer wins over both the Begin default and the target.
                if (_Answers.TryGetValue(method.Name, out answer))
                    result = answer(call.Args);
                else if (method.Name.StartsWith("Begin") && method.ReturnType == typeof(IAsyncResult))
                {
                    // A finished Task serves as the IAsyncResult. The callback, if one was passed,
                    // gets it on a pool thread, and the matching End... call then answers from the
                    // table, from the target, or with a default.
                    var done = Task.FromResult<object>(null);
                    var callback = call.Args.OfType<AsyncCallback>().FirstOrDefault();
                    if (callback != null)
                        ThreadPool.QueueUserWorkItem(state => callback(done));
                    result = done;
                }
                else if (_Target != null)
                    result = method.Invoke(_Target, call.Args);
                else if (method.ReturnType.IsValueType && method.ReturnType != typeof(void))
                    result = Activator.CreateInstance(method.ReturnType);
            }
            // Void methods return null. No out arguments are passed back.
            return new ReturnMessage(method.ReturnType == typeof(void) ? null : result, null, 0, call.LogicalCallContext, call);
        }
    }

    /// <summary>
    /// The FDT sub-interfaces that DtmMain (Core) and the static-function providers offer a frame, called as a frame calls
    /// them; the parts a DTM hands in are the test's.
    /// </summary>
    public class FdtInterfacesTests
    {
        /// <summary>
        /// Ask and Answer are the message types the message-connector part declares as known.
        /// </summary>
        public class Ask : DtmRequestMessage { }
        public class Answer : DtmResponseMessage { }

        private static readonly Guid TypeId = new Guid("{5C0E7E57-0000-4000-8000-000000000011}");
        private static readonly Guid Protocol = Fdt.Telralor.TelralorFskInfo.ProtocolId;
        private static readonly Guid Second = new Guid("{5C0E7E57-0000-4000-8000-0000000000AA}");
        /// <summary>
        /// The device model gives parts only for Role. RoleWithoutParts is answered with null,
        /// which makes the role access fail.
        /// </summary>
        private static readonly Guid Role = Guid.NewGuid(), RoleWithoutParts = Guid.NewGuid();
        /// <summary>
        /// Built once and shared by every test. The configuration part returns it from
        /// GetDeviceType whatever identifier is asked for.
        /// </summary>
        private static readonly TypeConfiguration DeviceType = CreateDeviceType();

        private static BusCategory Bus(BusCategory.CategoryType type)
        {
            return Fdt.Telralor.TelralorFskInfo.CreateBusCategory(type);
        }

        /// <summary>An active device that uses the protocol in each way a sub-interface asks for, with two roles.</summary>
        private static TypeConfiguration CreateDeviceType()
        {
            var type = new DeviceTypeConfiguration(DeviceTypeCategory.Device, new IdentityInfo(TypeId.ToString("B"), "Interfaces test device", "Test"),
                new DatasetFormatId("{5C0E7E57-0000-4000-8000-000000000012}"), Bus(BusCategory.CategoryType.Required),
                CommunicationCapability.ActiveDevice, new DeviceClassification(DeviceClassification.ClassificationId.Sensor));
            // Besides the required category, the type also uses the protocol for electronic bus
            // communication, as a parent, and as supported.
            foreach (var category in new[] { BusCategory.CategoryType.ElectronicBusCommunication, BusCategory.CategoryType.Parent, BusCategory.CategoryType.Supported })
                type.AddBusCategory(Bus(category));
            // A second supported protocol, which lets a channel configuration try to swap
            // protocols.
            type.AddBusCategory(new BusCategory(Second, BusCategory.CategoryType.Supported, "SECOND"));
            type.AddDeviceRole(new Role { RoleId = Role });
            type.AddDeviceRole(new Role { RoleId = RoleWithoutParts });
            return type;
        }

        /// <summary>A device model with the parts an active device must offer, and the given parts (name, part) besides.</summary>
        private static Part Model(params object[] parts)
        {
            var model = new Part(typeof(IDeviceModel));
            foreach (var type in new[] { typeof(IInstanceData), typeof(IReporting), typeof(Network.IPorts), typeof(IHardwareInformation) })
                model.Add("get_" + type.Name.Substring(1), new Part(type).Proxy);
            for (int i = 0; i < parts.Length; i += 2)
                model.Add("get_" + parts[i], parts[i + 1] is Part ? ((Part)parts[i + 1]).Proxy : parts[i + 1]);
            return model;
        }

        private static string RootPath
        {
            // The folder is created, if missing, on every read of the property.
            get { return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "FDT", "DTMs", "Test")).FullName; }
        }

        /// <summary>Creates DtmMain with the device model, a configuration of the device type and no resources; initializes it.</summary>
        private static DtmMain Create(Part model)
        {
            // The configuration answers by method name only, so GetDeviceTypes and GetDeviceType
            // always return the shared DeviceType.
            var configuration = new Part(typeof(IDtmConfiguration))
            {
                { "get_DtmIdentity", new IdentityInfo("{5C0E7E57-0000-4000-8000-000000000010}", "Interfaces test DTM", "Test") },
                { "get_CompatibleDatasetFormats", new List<CompatibleDatasetFormat>() },
                { "GetDeviceTypes", new List<TypeConfiguration> { DeviceType } },
                { "GetDeviceType", DeviceType },
            };
            var dtm = new DtmMain(null, null, model.As<IDeviceModel>(), configuration.As<IDtmConfiguration>(), new Version(1, 0),
                Part.Of<InfoBuilder.ResourceLoader.IDtmResourceLoader>());
            // Initializes the DTM with the test root folder, a new Guid, and a new frame
            // application.
            dtm.Init(RootPath, null, Guid.NewGuid(), new UserInfo(), new global::Frame.FrameApplication());
            return dtm;
        }

        /// <summary>Creates DtmMain and brings it with a new dataset to the running state.</summary>
        private static DtmMain Run(Part model, IDataset dataset = null)
        {
            var dtm = Create(model);
            // Without a dataset, a new frame dataset is used. With one, such as a Part forwarding
            // to a frame dataset, the DTM works on it.
            dtm.InitData(TypeId, dataset ?? new global::Frame.Dataset());
            // The configuration step runs Begin and End back to back with null arguments before
            // Run.
            dtm.EndConfiguration(dtm.BeginConfiguration(null, null, null));
            dtm.Run();
            return dtm;
        }

        private static void Release(DtmMain dtm)
        {
            // Releases synchronously by ending the Begin call at once.
            dtm.EndRelease(dtm.BeginRelease(false, null, null, null));
        }

        [Fact]
        public void InstanceAndDeviceDataReadAndWriteReachTheDeviceModelsParts()
        {
            // One list serves as the answer to both EndRead and EndWrite, so Assert.Same shows the
            // DTM passes the part's result through unchanged.
            var read = new FdtList<ResponseInfo>();
            var instanceData = new Part(typeof(IInstanceData)) { { "EndRead", read } };
            var deviceData = new Part(typeof(IDeviceData)) { { "EndWrite", read } };
            var dtm = Run(Model("InstanceData", instanceData, "DeviceData", deviceData));
            var readRequests = new FdtList<ReadRequest> { new ReadRequest() };
            var writeRequests = new FdtList<WriteRequest> { new WriteRequest() };
            Assert.Same(read, dtm.InstanceData.EndRead(dtm.InstanceData.BeginRead(readRequests, null, null, null)));
            // The first argument the part received is the request list the frame passed, not a
            // copy.
            Assert.Same(readRequests, instanceData["BeginRead"][0]);
            Assert.Same(read, dtm.DeviceData.EndWrite(dtm.DeviceData.BeginWrite(writeRequests, null, null, null)));
            Assert.Same(writeRequests, deviceData["BeginWrite"][0]);
            Release(dtm);
        }

        /// <summary>
        /// The DTM changes the frame's dataset only inside a transaction; the frame gets the data (with the framework's
        /// persistent data) when it is committed, a transaction closed without commit is dropped from the DTM's view too,
        /// and a DTM loaded from the committed dataset reads the data back.
        /// </summary>
        [Fact]
        public void DataChangedInATransactionReachesTheFrameOnlyWhenCommittedAndIsLoadedBack()
        {
            // A real frame dataset sits behind the Part. Every call without a table answer is
            // forwarded to it.
            var frame = new global::Frame.Dataset();
            List<string> started = null, committed = new List<string>();
            var dataset = new Part(typeof(IDataset), frame)
            {
                { "StartTransaction", args => { started = frame.InstanceData.Select(p => p.Key).ToList(); return new LockResult(true); } },
                { "CommitTransaction", args => committed = frame.InstanceData.Select(p => p.Key).ToList() },
                { "CloseTransaction", args => (bool)args[0] || frame.InstanceData.Select(p => p.Key).Except(started).ToList().All(frame.InstanceData.Remove) },
            };
            var model = Model();
            var dtm = Run(model, dataset.As<IDataset>());
            // The component the DTM handed to the device model's Initialize (first argument)
            // exposes the dataset the DTM works on.
            var data = ((IDtmComponent)model["Initialize"][0]).Dataset;

            // Writing instance data outside a transaction is refused.
            Assert.Throws<FdtInvalidStateException>(() => data.InstanceData.Add("Settings", new byte[] { 1 }));
            Assert.True(data.StartTransaction().IsLocked);
            data.FormatId = TypeId;
            data.InstanceData.Add("Settings", new byte[] { 1, 2 });
            // Before the commit, nothing has reached the frame.
            Assert.Empty(committed);
            data.CommitTransaction();
            data.CloseTransaction(true);
            Assert.Contains("Settings", committed);
            Assert.True(committed.Count > 1, "the framework's persistent data is committed with the DTM's data");

            data.StartTransaction();
            data.InstanceData.Add("Scratch", new byte[] { 3 });
            // Closing without commit removes Scratch from the DTM's view, and no second
            // CommitTransaction is sent.
            data.CloseTransaction(false);
            Assert.False(data.InstanceData.ContainsKey("Scratch"));
            Assert.Single(dataset.Calls, "CommitTransaction");
            Release(dtm);

            model = Model();
            dtm = Create(model);
            // A new DTM loads from the same dataset, which now holds the committed keys.
            dtm.LoadData(dataset.As<IDataset>(), false, null);
            // The second argument of Initialize tells the device model that the dataset was
            // loaded.
            Assert.Equal(DatasetState.Loaded, model["Initialize"][1]);
            Assert.Equal(new byte[] { 1, 2 }, ((IDtmComponent)model["Initialize"][0]).Dataset.InstanceData["Settings"].ReadData());
            // The active type matches the FormatId written during the first transaction.
            Assert.Equal(TypeId, dtm.ActiveType.Id);
            Release(dtm);
        }

        [Fact]
        public void NetworkDataAndAddressInfoReachTheDeviceModelsPart()
        {
            // The address info carries the test protocol, and the same object is expected back.
            var address = new Network.AddressInfo { ProtocolId = Protocol };
            var info = new Network.NetworkDataInfo();
            var part = new Part(typeof(Network.INetworkData)) { { "GetAddressInfo", address }, { "GetNetworkDataInfo", info } };
            var dtm = Run(Model("NetworkData", part));
            Assert.Same(address, dtm.NetworkData.GetAddressInfo(Protocol));
            Assert.Equal(Protocol, part["GetAddressInfo"][0]);
            Assert.Same(info, dtm.NetworkData.GetNetworkDataInfo(Protocol));
            // SetAddressInfo returns nothing. The part's recorded argument shows it arrived.
            dtm.NetworkData.SetAddressInfo(address);
            Assert.Same(address, part["SetAddressInfo"][0]);
            Release(dtm);
        }

        [Fact]
        public void ProcessDataAndProcessImageReachTheDeviceModelsParts()
        {
            var data = new IO.ProcessDataInfo();
            var processData = new Part(typeof(IO.IProcessData)) { { "EndGetProcessData", data } };
            var masters = new FdtList<ProcessImage.BusMasterInfo> { new ProcessImage.BusMasterInfo { Id = "Master" } };
            var image = new ProcessImage.ProcessImageInfo { BusMasterId = "Master" };
            var processImage = new Part(typeof(ProcessImage.IProcessImage)) { { "get_BusMasterInfo", masters }, { "EndGetProcessImageInfo", image } };
            var dtm = Run(Model("ProcessData", processData, "ProcessImage", processImage));
            // BeginGetProcessData passes the protocol id as its first argument, and the part's
            // process data info comes back.
            Assert.Same(data, dtm.ProcessData.EndGetProcessData(dtm.ProcessData.BeginGetProcessData(Protocol, null, null)));
            Assert.Equal(Protocol, processData["BeginGetProcessData"][0]);
            Assert.Same(masters, dtm.ProcessImage.BusMasterInfo);
            // The bus master id is passed through to the part.
            Assert.Same(image, dtm.ProcessImage.EndGetProcessImageInfo(dtm.ProcessImage.BeginGetProcessImageInfo("Master", null, null, null)));
            Assert.Equal("Master", processImage["BeginGetProcessImageInfo"][0]);
            Release(dtm);
        }

        /// <summary>A report the part does not list is refused before the part is asked.</summary>
        [Fact]
        public void ReportingReachesTheDeviceModelsPart()
        {
            // Only report 7 is listed as available.
            var reports = new Reporting.ReportInfo { AvailableReports = new FdtList<object> { new Reporting.ExecutableReport { ReportId = 7 } } };
            var part = new Part(typeof(IReporting)) { { "get_Reports", reports }, { "EndGenerateReport", "report.html" } };
            var dtm = Run(Model("Reporting", part));
            var directory = new Uri(RootPath);
            Assert.Same(reports, dtm.Reporting.Reports);
            Assert.Equal("report.html", dtm.Reporting.EndGenerateReport(dtm.Reporting.BeginGenerateReport(7, directory, null, null, null)));
            // Only the report id and the directory are compared. The remaining arguments are
            // progress, callback and state.
            Assert.Equal(new object[] { 7, directory }, part["BeginGenerateReport"].Take(2));
            // Report 8 is not listed, so the call fails.
            Assert.Throws<FdtOperationFailedException>(() => dtm.Reporting.EndGenerateReport(dtm.Reporting.BeginGenerateReport(8, directory, null, null, null)));
            Release(dtm);
        }

        [Fact]
        public void ComparisonReachesTheDeviceModelsPart()
        {
            var result = new Comparison.ComparisonResult();
            var part = new Part(typeof(IComparison)) { { "EndDeviceDataCompare", result }, { "EndInstanceDataCompare", result } };
            var dtm = Run(Model("Comparison", part));
            var other = new global::Frame.Dataset();
            // The dataset to compare against reaches the part as the first argument.
            Assert.Same(result, dtm.Comparison.EndInstanceDataCompare(dtm.Comparison.BeginInstanceDataCompare(other, null, null, null)));
            Assert.Same(other, part["BeginInstanceDataCompare"][0]);
            Assert.Same(result, dtm.Comparison.EndDeviceDataCompare(dtm.Comparison.BeginDeviceDataCompare(null, null, null)));
            Release(dtm);
        }

        [Fact]
        public void PortsReachTheDeviceModelsPart()
        {
            var info = new Network.PortInfo();
            var part = new Part(typeof(Network.IPorts)) { { "EndGetPortInfo", info } };
            var dtm = Run(Model("Ports", part));
            // The port request goes through the default ports part being replaced by this one.
            Assert.Same(info, dtm.Ports.EndGetPortInfo(dtm.Ports.BeginGetPortInfo(null, null)));
            Release(dtm);
        }

        /// <summary>Offline the DTM refuses a hardware scan (the online state machine); with communication enabled it reaches the part.</summary>
        [Fact]
        public void HardwareScanReachesTheDeviceModelsPartWhenCommunicationIsEnabled()
        {
            var scan = new DeviceScanInfo();
            var part = new Part(typeof(IHardwareInformation)) { { "EndHardwareScan", scan } };
            var controller = new Part(typeof(ICommunicationController));
            var dtm = Run(Model("HardwareInformation", part, "CommunicationController", controller));
            // Before communication is enabled, the scan is refused by the online state.
            Assert.Throws<FdtInvalidStateException>(() => dtm.HardwareInformation.EndHardwareScan(dtm.HardwareInformation.BeginHardwareScan(Protocol, null, null, null)));

            // The parent channel offers the supported protocol and an empty communication part.
            var parentChannel = new Part(typeof(ICommunicationChannelProxy))
            {
                { "get_SupportedProtocols", new FdtList<BusCategory> { Bus(BusCategory.CategoryType.Supported) } },
                { "get_Communication", new Part(typeof(Communication.ICommunication)).Proxy },
            };
            // Enabling communication online makes the DTM call StartCommunication on the
            // controller part.
            dtm.EnableCommunication(parentChannel.As<ICommunicationChannelProxy>(), ConnectMode.Online);
            Assert.Contains("StartCommunication", controller.Calls);
            Assert.Same(scan, dtm.HardwareInformation.EndHardwareScan(dtm.HardwareInformation.BeginHardwareScan(Protocol, null, null, null)));
            Assert.Equal(Protocol, part["BeginHardwareScan"][0]);
            // Communication is stopped before it is disabled, and both happen before Release.
            dtm.EndStopCommunication(dtm.BeginStopCommunication(null, null, null));
            dtm.DisableCommunication();
            Release(dtm);
        }

        [Fact]
        public void DtmMessagesReachTheDeviceModelsMessageConnector()
        {
            // The connector declares the two message types and answers with a single Answer.
            var part = new Part(typeof(IDtmMessageConnector))
            {
                { "get_KnownMessageTypes", new[] { typeof(Ask), typeof(Answer) } },
                { "EndProcessMessages", new DtmResponseMessage[] { new Answer() } },
            };
            var dtm = Run(Model("DtmMessageConnector", part));
            var requests = new FdtList<DtmRequestMessage> { new Ask() };
            // Single checks that exactly one response comes back, and IsType checks that it is the
            // connector's Answer.
            Assert.IsType<Answer>(dtm.DtmMessaging.EndSendMessages(dtm.DtmMessaging.BeginSendMessages(requests, null, null, null)).Single());
            Assert.Same(requests, part["BeginProcessMessages"][0]);
            Release(dtm);
        }

        /// <summary>The channels the DTM sets are the frame's; sub-topology calls on a channel and child DTM events reach the parts.</summary>
        [Fact]
        public void ChannelsSubTopologyAndChildDtmEventsReachTheDeviceModelsParts()
        {
            var subTopology = new Part(typeof(IChildSubTopology)) { { "EndValidateAddChild", true } };
            var events = new Part(typeof(IChildDtmEvents));
            var model = Model("ChildCommunicationChannel", new ChildCommunicationChannel(Part.Of<IChildCommunication>(),
                subTopology.As<IChildSubTopology>()), "ChildDtmEvents", events);
            // The channels are set through the component's Channels, the way a device model would
            // set them.
            var dtm = Run(model);
            ((IDtmComponent)model["Initialize"][0]).Channels.SetCommunicationChannels(new[]
                { new CommunicationChannelConfiguration("Channel", "Channel 1", new[] { Bus(BusCategory.CategoryType.Supported) }) });

            Assert.Equal("Channel", dtm.Channels.CommunicationChannelInfos.ChannelItems.OfType<Channels.CommunicationChannelItem>().Single().Id);
            var child = new TypeInfo();
            var childTag = Guid.NewGuid();
            // The sub-topology of the only channel configured.
            var channel = dtm.Channels.CommunicationChannels.Single().Value.SubTopology;
            Assert.True(channel.EndValidateAddChild(channel.BeginValidateAddChild(child, childTag, Guid.Empty, null, null)));
            // The part receives the channel id ahead of the frame's child type info and tag.
            Assert.Equal(new object[] { "Channel", child, childTag }, subTopology["BeginValidateAddChild"].Take(3));
            dtm.ChildDtmEvents.AddressInfoChanged(childTag, Protocol);
            // The child's tag and the protocol reach the events part in the order the frame passed
            // them.
            Assert.Equal(new object[] { childTag, Protocol }, events["AddressInfoChanged"]);
            Release(dtm);
        }

        /// <summary>A channel configuration that is refused leaves every channel as it was, the protocols of the kept ones too.</summary>
        [Fact]
        public void ARefusedChannelConfigurationLeavesTheChannelsAsTheyWere()
        {
            var model = Model("ChildCommunicationChannel", new ChildCommunicationChannel(Part.Of<IChildCommunication>(), Part.Of<IChildSubTopology>()),
                "ChildDtmEvents", new Part(typeof(IChildDtmEvents)));
            var dtm = Run(model);
            var channels = ((IDtmComponent)model["Initialize"][0]).Channels;
            BusCategory first = Bus(BusCategory.CategoryType.Supported), second = new BusCategory(Second, BusCategory.CategoryType.Supported, "SECOND");
            // Both channels start with the one protocol, first.
            channels.SetCommunicationChannels(new[] { new CommunicationChannelConfiguration("A", "A", new[] { first }), new CommunicationChannelConfiguration("B", "B", new[] { first }) });
            // A gains a protocol, but B may not lose its one, so the whole configuration is refused.
            Assert.ThrowsAny<FdtException>(() => channels.SetCommunicationChannels(new[]
                { new CommunicationChannelConfiguration("A", "A", new[] { first, second }), new CommunicationChannelConfiguration("B", "B", new[] { second }) }));
            // Channel A still has exactly one protocol, so it did not gain second from the refused
            // configuration.
            Assert.Single(dtm.Channels.CommunicationChannels.Single(channel => channel.Key == "A").Value.SupportedProtocols);
            Release(dtm);
        }

        /// <summary>A role access works on the parts the device model creates for the role, and fails for a role it has none for.</summary>
        [Fact]
        public void ARoleAccessReachesTheDeviceModelsRoleAccessParts()
        {
            var read = new FdtList<ResponseInfo>();
            var instanceData = new Part(typeof(IInstanceData)) { { "EndRead", read } };
            var roleAccess = new Part(typeof(IDeviceModelRoleAccess))
            {
                { "get_InstanceData", instanceData.Proxy },
                { "get_Reporting", new Part(typeof(IReporting)).Proxy },
            };
            var model = Model();
            // The device model creates parts only for Role and answers null for any other role.
            model.Add("CreateDeviceModelRoleAccess", args => (Guid)args[0] == Role ? roleAccess.Proxy : null);
            var dtm = Run(model);
            // Disposing the role access makes the DTM close it on the device model, which records
            // the role as the first argument.
            using (var access = dtm.GetDtmRoleAccess(Role))
                Assert.Same(read, access.InstanceData.EndRead(access.InstanceData.BeginRead(new FdtList<ReadRequest>(), null, null, null)));
            Assert.Equal(Role, model["BeginCloseDeviceModelRoleAccess"][0]);
            // Without parts for the role, the access fails.
            Assert.Throws<FdtOperationFailedException>(() => dtm.GetDtmRoleAccess(RoleWithoutParts));
            Release(dtm);
        }

        /// <summary>An interface the device model has no part for answers null; a device without ports is not initialized.</summary>
        [Fact]
        public void WithoutTheirPartsTheOptionalInterfacesAreNull()
        {
            // Model() supplies only the four default parts, so every other getter answers null.
            var dtm = Run(Model());
            Assert.Null(dtm.DeviceData);
            Assert.Null(dtm.ProcessData);
            Assert.Null(dtm.ProcessImage);
            Assert.Null(dtm.Comparison);
            Assert.Null(dtm.DtmMessaging);
            Assert.Null(dtm.Channels);
            Assert.Null(dtm.ChildDtmEvents);
            Release(dtm);

            // Overriding Ports with null leaves the device without ports, and the configuration
            // step fails.
            dtm = Create(Model("Ports", null));
            dtm.InitData(TypeId, new global::Frame.Dataset());
            Assert.Throws<FdtOperationFailedException>(() => dtm.EndConfiguration(dtm.BeginConfiguration(null, null, null)));
            Release(dtm);
        }

        [Fact]
        public void StaticFunctionProvidersPassTheFramesCallsToTheDtmsStaticFunction()
        {
            var result = new Functions.FunctionResult();
            var arguments = new FdtList<Functions.FunctionArgument> { new Functions.FunctionArgument() };
            var part = new Part(typeof(IDtmStaticFunction)) { { "EndExecute", result } };
            // The provider is built around the static-function part, with null as its second
            // argument.
            var provider = new Core.StaticFunctions.StaticFunctionProvider(part.As<IDtmStaticFunction>(), null);
            provider.Init(Guid.NewGuid(), RootPath, new global::Frame.FrameApplication(), TraceEventType.Error);
            // The root path reaches the part's Initialize as its second argument.
            Assert.Equal(RootPath, part["Initialize"][1]);
            Assert.Same(result, provider.EndExecute(provider.BeginExecute(5, arguments, null, null, null)));
            Assert.Equal(new object[] { 5, arguments }, part["BeginExecute"].Take(2));
            // Releasing the provider reaches the part's EndRelease.
            provider.EndRelease(provider.BeginRelease(null, null, null));
            Assert.Contains("EndRelease", part.Calls);

            part = new Part(typeof(IDtmStaticFunction2)) { { "EndExecute", result } };
            // The second provider's Init also takes a channel proxy and an address info.
            IStaticFunction2 provider2 = new Core.StaticFunctions2.StaticFunction2Provider(part.As<IDtmStaticFunction2>(), null);
            var address = new Network.AddressInfo();
            provider2.Init(Guid.NewGuid(), RootPath, new global::Frame.FrameApplication(), TraceEventType.Error, Part.Of<ICommunicationChannelProxy>(), address, null);
            // The address info is the sixth argument of the part's Initialize.
            Assert.Same(address, part["Initialize"][5]);
            Assert.Same(result, provider2.EndExecute(provider2.BeginExecute(5, arguments, null, null, null)));
            Assert.Equal(new object[] { 5, arguments }, part["BeginExecute"].Take(2));
            provider2.EndRelease(provider2.BeginRelease(null, null, null));
            Assert.Contains("EndRelease", part.Calls);
        }

        /// <summary>The interfaces of a DTM that does not run yet, and a static function not initialized, refuse calls.</summary>
        [Fact]
        public void ACallInAStateThatDoesNotAllowItFailsWithFdtInvalidStateException()
        {
            var dtm = Create(Model());
            dtm.InitData(TypeId, new global::Frame.Dataset());
            // Reading InstanceData before Run throws.
            Assert.Throws<FdtInvalidStateException>(() => dtm.InstanceData);
            Assert.Throws<FdtInvalidStateException>(() => dtm.GetDtmRoleAccess(Role));
            Release(dtm);

            var provider = new Core.StaticFunctions.StaticFunctionProvider(Part.Of<IDtmStaticFunction>(), null);
            // A provider that was never initialized refuses to execute.
            Assert.Throws<FdtInvalidStateException>(() => provider.EndExecute(provider.BeginExecute(5, null, null, null, null)));
        }
    }
}
