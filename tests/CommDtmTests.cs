using System;
using System.Collections.Generic;
using System.Linq;
using Altatec.Comm.Dtm.UserInterface.Messages;
using Fdt.Communication;
using Fdt.Communication.Telralor;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Contract.Topology;
using Fdt.Dtm.CommonComponent.Contract.UserInterface.Messages;
using Fdt.Dtm.CommonComponent.Core;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
using Fdt.Dtm.Functions;
using Fdt.Frame;
using Fdt.Frame.Ui;
using Fdt.Telralor;
using Xunit;

namespace Fdt.Dtm.CommonComponent.Tests
{
      /// <summary>
      /// The TELRALOR communication DTM (001-003) on a serial line (a pty pair) with the EV-200 stand-in at the other end.
      /// DtmMain creates the DTM from its manifest in its DTM root path; a frame stand-in initializes it, chooses the port
      /// with the settings screen's message (SetComPortRequestMessage after the screen's registration), enables
      /// communication and connects through the DTM's TELRALOR channel. Transactions are sent to the device model that
      /// the framework's CustomCodeLoader creates from the same manifest, initialized by the small host below (the device
      /// DTM's transactions through DtmMain and the channel: OnlineTests).
      /// </summary>
      public class CommDtmTests
      {
            private const string ChannelId = "TELRALOR";

            [Fact]
            public void CreatedFromItsManifestItDeclaresItsTelralorChannelAndSettingsFunction()
            {
                  using (var dtm = new CommDtm())
                  {
                        var channel = dtm.Main.Channels.CommunicationChannels.Single();
                        Assert.Equal(ChannelId, channel.Key);
                        var protocol = channel.Value.SupportedProtocols.Single();
                        Assert.Equal(TelralorFskInfo.ProtocolId, protocol.ProtocolId);
                        Assert.Equal(BusCategory.CategoryType.Supported, protocol.CommunicationType);
                        Assert.Equal(101, dtm.Main.Functions.FunctionInfo.FunctionItems.OfType<UiFunction>().Single().FunctionId);
                  }
            }

            [Fact]
            public void ConnectIdentifiesTheDeviceAndReturnsItsLongAddress()
            {
                  Repository.RequirePtyShim();
                  using (var line = new PtyPair())
                  using (var device = new DeviceStandIn(line.DevicePort))
                  using (var dtm = new CommDtm())
                  {
                        dtm.SetComPort(line.HostPort);

                        var response = (TelralorConnectResponse)dtm.Connect();
                        dtm.Disconnect(response.CommunicationReference);

                        var longAddress = response.Address.LongAddress;
                        Assert.Equal(new byte[] { 0xA4, 0x29, 0x12, 0x34, 0x56 },
                              new[] { longAddress.Address1, longAddress.Address2, longAddress.Address3, longAddress.Address4, longAddress.Address5 });
                        Assert.Equal(5, response.PreambleCount);
                        Assert.NotEqual(Guid.Empty, response.CommunicationReference);
                        Assert.Empty(dtm.MessageBoxes);
                  }
            }

            [Fact]
            public void BatchOfTransactionsComesBackInOrderWithEachResponsesOwnStatus()
            {
                  Repository.RequirePtyShim();
                  using (var line = new PtyPair())
                  using (var device = new DeviceStandIn(line.DevicePort))
                  {
                        var host = new Host();
                        var deviceModel = CreateCommDtm(host);
                        SetComPort(deviceModel, line.HostPort);
                        var communicationReference = Connect(deviceModel).CommunicationReference;

                        // Fix the loop current at 12 mA, read it, an unknown command, a fixed current without its value,
                        // leave the fixed current, read the current computed from the flow (12.5 of 0..50 -> 8 mA).
                        var requests = new FdtList<TransactionRequest>
                        {
                              Request(40, 0x41, 0x40, 0x00, 0x00),
                              Request(2),
                              Request(99),
                              Request(40),
                              Request(40, 0, 0, 0, 0),
                              Request(2),
                        };
                        var communication = deviceModel.ChildCommunicationChannel.Communication;
                        var responses = communication.EndCommunicationRequest(
                              communication.BeginCommunicationRequest(ChannelId, requests, communicationReference, null, null, null))
                              .Cast<TelralorTransactionResponse>().ToList();

                        Assert.Equal(new byte[] { 40, 2, 99, 40, 40, 2 }, responses.Select(r => r.CommandNumber));
                        Assert.Equal(requests.Select(r => r.Id), responses.Select(r => r.Id));
                        Assert.All(responses, r => Assert.Equal(communicationReference, r.CommunicationReference));
                        Assert.Equal(new int?[] { 0, 0, 64, 5, 0, 0 }, responses.Select(r => r.Status.CommandStatus));
                        Assert.All(responses, r => Assert.Null(r.Status.CommunicationStatus));
                        // Device status bit 3: loop current fixed, from the first reply until the fixed current is left.
                        Assert.Equal(new[] { 8, 8, 8, 8, 0, 0 }, responses.Select(r => r.Status.DeviceStatus));
                        Assert.Equal(new byte[] { 0x41, 0x40, 0, 0, 0x42, 0x48, 0, 0 }, responses[1].CommunicationData);
                        Assert.Equal(new byte[] { 0x41, 0, 0, 0, 0x41, 0xC8, 0, 0 }, responses[5].CommunicationData);
                        Assert.Null(responses[2].CommunicationData);
                        Assert.Empty(host.MessageBoxes);
                        Release(deviceModel);
                  }
            }

            [Fact]
            public void ReplyWithBadChecksumIsReportedAsTheParserReportsIt()
            {
                  Repository.RequirePtyShim();
                  using (var line = new PtyPair())
                  using (var device = new DeviceStandIn(line.DevicePort, "--bad-checksum 2"))
                  {
                        var host = new Host();
                        var deviceModel = CreateCommDtm(host);
                        SetComPort(deviceModel, line.HostPort);
                        var communicationReference = Connect(deviceModel).CommunicationReference;

                        var communication = deviceModel.ChildCommunicationChannel.Communication;
                        var asyncResult = communication.BeginCommunicationRequest(ChannelId, new FdtList<TransactionRequest> { Request(2) }, communicationReference, null, null, null);

                        Assert.Throws<FdtCommunicationErrorException>(() => communication.EndCommunicationRequest(asyncResult));
                        Assert.Equal(new[] { "Ошибка CRC" }, host.MessageBoxes);
                        Release(deviceModel);
                  }
            }

            [Fact]
            public void SetComPortRequestMessageMovesThePort()
            {
                  Repository.RequirePtyShim();
                  using (var silentLine = new PtyPair())
                  using (var line = new PtyPair())
                  using (var device = new DeviceStandIn(line.DevicePort))
                  using (var dtm = new CommDtm())
                  {
                        dtm.SetComPort(silentLine.HostPort);
                        Assert.ThrowsAny<FdtException>(() => dtm.Connect());
                        Assert.Equal(new[] { "Устройство не идентифицировано" }, dtm.MessageBoxes);

                        dtm.SetComPort(line.HostPort);
                        var response = (TelralorConnectResponse)dtm.Connect();
                        dtm.Disconnect(response.CommunicationReference);
                        Assert.Equal(0x56, response.Address.LongAddress.Address5);
                  }
            }

            /// <summary>
            /// Creates the comm DTM's device model from the manifest in its DTM root path and initializes it.
            /// </summary>
            private static IDeviceModel CreateCommDtm(Host host)
            {
                  var loader = new CustomCodeLoader(new DtmLogger(), Repository.DtmRootPath("Altatec", "CommDtm"));
                  var deviceModel = loader.CreateDeviceModel();
                  deviceModel.Initialize(host, DatasetState.Initialized, new FdtList<Fdt.Frame.ChangedTopologyNodes>(), null);
                  return deviceModel;
            }

            /// <summary>
            /// Sends the settings screen's message through the UI connector: one request, one response.
            /// </summary>
            private static void SetComPort(IDeviceModel deviceModel, string port)
            {
                  var connector = deviceModel.UserInterfaceConnector;
                  var responses = connector.EndProcessMessages(connector.BeginProcessMessages(
                        new DtmRequestMessage[] { new SetComPortRequestMessage(port) }, null, null, null));
                  Assert.IsType<SetComPortResponseMessage>(responses.Single());
            }

            private static ConnectResponse Connect(IDeviceModel deviceModel)
            {
                  var communication = deviceModel.ChildCommunicationChannel.Communication;
                  var request = new TelralorConnectRequest(TelralorFskInfo.ProtocolId, Guid.NewGuid(), new TelralorDeviceAddress(0));
                  return communication.EndConnect(communication.BeginConnect(ChannelId, request, null, null, null, null));
            }

            /// <summary>
            /// Releases the device model, which closes its COM port.
            /// </summary>
            private static void Release(IDeviceModel deviceModel)
            {
                  deviceModel.EndRelease(deviceModel.BeginRelease(false, null, null, null));
            }

            private static TelralorTransactionRequest Request(byte command, params byte[] data)
            {
                  return new TelralorTransactionRequest(command) { Id = Guid.NewGuid(), CommunicationData = data.Length > 0 ? data : null };
            }

            /// <summary>
            /// The comm DTM as a frame runs it: DtmMain created on its DTM root path, initialized with a new dataset, its
            /// settings screen (function 101) registered, communication enabled; disposing closes it all in turn.
            /// </summary>
            private sealed class CommDtm : IDisposable
            {
                  private static readonly Guid DeviceTypeId = new Guid("{7B7087B6-387D-4E77-9600-5D2D5D38C5C3}");
                  private readonly Guid _SettingsInvokeId = Guid.NewGuid();
                  private readonly global::Frame.FrameApplication _Frame = new global::Frame.FrameApplication();

                  public CommDtm()
                  {
                        Main = new DtmMain();
                        Main.Init(Repository.DtmRootPath("Altatec", "CommDtm"), null, Guid.NewGuid(), new UserInfo(), _Frame);
                        Main.InitData(DeviceTypeId, new global::Frame.Dataset());
                        Main.EndConfiguration(Main.BeginConfiguration(null, null, null));
                        Main.Run();
                        SendMessages(new GuiFunctionRegistrationRequestMessage(101, _SettingsInvokeId));
                        Main.EnableCommunication(null, ConnectMode.Online);
                  }

                  public DtmMain Main { get; private set; }

                  /// <summary>
                  /// Gets the texts of the message boxes that the DTM showed.
                  /// </summary>
                  public string[] MessageBoxes => _Frame.MessageBoxes;

                  /// <summary>
                  /// Sends the settings screen's message as the screen does (its identification first): one response.
                  /// </summary>
                  public void SetComPort(string port)
                  {
                        var responses = SendMessages(new GuiFunctionIdentificationRequestMessage(101, _SettingsInvokeId), new SetComPortRequestMessage(port));
                        Assert.IsType<GuiFunctionIdentificationResponseMessage>(responses[0]);
                        Assert.IsType<SetComPortResponseMessage>(responses.Skip(1).Single());
                  }

                  /// <summary>
                  /// Connects through the DTM's TELRALOR channel. The request names no child DTM: none is in the channel's
                  /// topology here.
                  /// </summary>
                  public ConnectResponse Connect()
                  {
                        var communication = Main.Channels.CommunicationChannels.Single().Value.Communication;
                        var request = new TelralorConnectRequest(TelralorFskInfo.ProtocolId, Guid.Empty, new TelralorDeviceAddress(0));
                        return communication.EndConnect(communication.BeginConnect(request, abortMessage => { }, null, null, null));
                  }

                  public void Disconnect(Guid communicationReference)
                  {
                        var communication = Main.Channels.CommunicationChannels.Single().Value.Communication;
                        communication.EndDisconnect(communication.BeginDisconnect(new TelralorDisconnectRequest(communicationReference), null, null, null));
                  }

                  public void Dispose()
                  {
                        SendMessages(new GuiFunctionUnregistrationRequestMessage(101, _SettingsInvokeId));
                        Main.EndStopCommunication(Main.BeginStopCommunication(null, null, null));
                        Main.DisableCommunication();
                        Main.EndRelease(Main.BeginRelease(false, null, null, null));
                  }

                  private FdtList<DtmResponseMessage> SendMessages(params DtmRequestMessage[] requests)
                  {
                        var messaging = Main.DtmUiMessaging;
                        return messaging.EndSendMessages(messaging.BeginSendMessages(new FdtList<DtmRequestMessage>(requests), null, null, null));
                  }
            }

            /// <summary>
            /// The part of the DTM component (IDtmComponent) that the comm DTM uses, for the transaction tests: the
            /// frame's message boxes are recorded, operations run on the thread pool, channels and functions are kept.
            /// </summary>
            private sealed class Host : IDtmComponent, IFrameApplication, IFunctionController, IChannelController, IDtmOperationController
            {
                  private readonly DtmOperationThreadPoolScheduler _Scheduler = new DtmOperationThreadPoolScheduler();
                  private readonly global::Frame.FrameApplication _Frame = new global::Frame.FrameApplication();

                  public List<CommunicationChannelConfiguration> Channels { get; } = new List<CommunicationChannelConfiguration>();

                  public FunctionInfo FunctionInfo { get; private set; }

                  public string[] MessageBoxes => _Frame.MessageBoxes;

                  IDtmLogger IDtmComponent.Logger => null;
                  IDtmRuntimeInformation IDtmComponent.RuntimeInformation => null;
                  IFrameApplication IDtmComponent.FrameApplication => this;
                  Fdt.Frame.Storage.IDataset IDtmComponent.Dataset => null;
                  IFunctionController IDtmComponent.Functions => this;
                  IDtmOperationController IDtmComponent.DtmOperation => this;
                  IChannelController IDtmComponent.Channels => this;
                  IParentCommunicationChannel IDtmComponent.ParentCommunicationChannel => null;

                  IFrameUi IFrameApplication.FrameUi => _Frame;
                  ITopology IFrameApplication.Topology => null;
                  IAuditTrail IFrameApplication.AuditTrail => null;
                  IProcessImageValidation IFrameApplication.ProcessImageValidation => null;
                  IPhysicalTopology IFrameApplication.PhysicalTopology => null;

                  public void SetFunctions(FunctionInfo functionInfo) => FunctionInfo = functionInfo;
                  public void SetFunctions(FunctionInfo functionInfo, Guid roleId) => throw new NotSupportedException();
                  public void SendUiFunctionEvent(DtmEventMessage eventMessage) => throw new NotSupportedException();

                  public void SetCommunicationChannels(IEnumerable<CommunicationChannelConfiguration> channelConfigurations) => Channels.AddRange(channelConfigurations);
                  public void SetSupportedProtocols(string channelId, IEnumerable<BusCategory> supportedProtocols) => throw new NotSupportedException();

                  public string DefaultExecutionGroupName => "Default";
                  public void Start(DtmOperation operation, DtmOperationExecutionType schedulerType) => operation.Start(_Scheduler);
                  public void Start(IEnumerable<DtmOperation> operations, DtmOperationExecutionType schedulerType) => throw new NotSupportedException();
                  public void Start(DtmOperation operation, DtmOperationExecutionType schedulerType, DtmOperationThreadType threadType) => operation.Start(_Scheduler);
                  public void Start(string executionGroupName, DtmOperation operation, DtmOperationExecutionType schedulerType) => operation.Start(_Scheduler);
                  public void Start(string executionGroupName, IEnumerable<DtmOperation> operations, DtmOperationExecutionType schedulerType) => throw new NotSupportedException();
                  public void Start(string executionGroupName, DtmOperation operation, DtmOperationExecutionType schedulerType, DtmOperationThreadType threadType) => operation.Start(_Scheduler);
                  public void WaitAll() => _Scheduler.WaitAll();
                  public void WaitAll(string executionGroupName) => _Scheduler.WaitAll();
                  public void WaitAll(Func<string, bool> executionGroupFilter) => _Scheduler.WaitAll();
                  public void CancelAll() => throw new NotSupportedException();
                  public void CancelAll(string executionGroupName) => throw new NotSupportedException();
                  public void CancelAll(Func<string, bool> executionGroupFilter) => throw new NotSupportedException();
            }
      }
}
