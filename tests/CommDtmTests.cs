/*
 * Runs the TELRALOR communication DTM end to end over a pty pair. DeviceStandIn answers on the
 * pair's device end, and SetComPort gives the pair's host end to the DTM. CommDtm owns the DtmMain
 * and its frame application. It performs the fixed start-up order in its constructor and the
 * reverse in Dispose. Connect, Send and Disconnect each call a Begin/End pair on the DTM's single
 * channel. The tests check the returned responses and also the message-box texts that the frame
 * application recorded, which is where errors reach the user.
 */
using System;
using System.Linq;
using Altatec.Comm.Dtm.UserInterface.Messages;
using Fdt.Communication;
using Fdt.Communication.Telralor;
using Fdt.Dtm.CommonComponent.Contract.UserInterface.Messages;
using Fdt.Dtm.CommonComponent.Core;
using Fdt.Dtm.Functions;
using Fdt.Telralor;
using Xunit;

namespace Fdt.Dtm.CommonComponent.Tests
{
      /// <summary>
      /// The TELRALOR communication DTM (Altatec.Comm.Dtm.*) on a serial line (a pty pair) with the EV-200 stand-in at the other end.
      /// DtmMain creates the DTM from its manifest in its DTM root path; a frame stand-in initializes it, chooses the port
      /// with the settings screen's message (SetComPortRequestMessage after the screen's registration), enables
      /// communication, connects and sends its transactions through the DTM's TELRALOR channel.
      /// </summary>
      public class CommDtmTests
      {
            /// <summary>
            /// The key under which the DTM lists its one communication channel.
            /// </summary>
            private const string ChannelId = "TELRALOR";

            [Fact]
            public void CreatedFromItsManifestItDeclaresItsTelralorChannelAndSettingsFunction()
            {
                  // Needs no serial line: only the channel and functions declared by the manifest
                  // are read.
                  using (var dtm = new CommDtm())
                  {
                        var channel = dtm.Main.Channels.CommunicationChannels.Single();
                        Assert.Equal(ChannelId, channel.Key);
                        var protocol = channel.Value.SupportedProtocols.Single();
                        Assert.Equal(TelralorFskInfo.ProtocolId, protocol.ProtocolId);
                        Assert.Equal(BusCategory.CategoryType.Supported, protocol.CommunicationType);
                        // The settings screen's function id is the same 101 that CommDtm registers
                        // and identifies with, so the two must change together.
                        Assert.Equal(101, dtm.Main.Functions.FunctionInfo.FunctionItems.OfType<UiFunction>().Single().FunctionId);
                  }
            }

            [Fact]
            public void ConnectIdentifiesTheDeviceAndReturnsItsLongAddress()
            {
                  Repository.RequirePtyShim();
                  // Using blocks dispose in reverse order: the DTM first, then the device, then
                  // the line, so the DTM lets go of the port while the line still exists.
                  using (var line = new PtyPair())
                  using (var device = new DeviceStandIn(line.DevicePort))
                  using (var dtm = new CommDtm())
                  {
                        // The port is chosen before Connect, which talks over it.
                        dtm.SetComPort(line.HostPort);

                        // The cast holds for a TELRALOR connect; any other response type would
                        // throw InvalidCastException.
                        var response = (TelralorConnectResponse)dtm.Connect();
                        // Disconnecting at once leaves only the returned values to check and no
                        // open connection during disposal.
                        dtm.Disconnect(response.CommunicationReference);

                        var longAddress = response.Address.LongAddress;
                        // All five long-address bytes are compared as one array, so both their
                        // values and their order must match what DeviceStandIn reports.
                        Assert.Equal(new byte[] { 0xA4, 0x29, 0x12, 0x34, 0x56 },
                              new[] { longAddress.Address1, longAddress.Address2, longAddress.Address3, longAddress.Address4, longAddress.Address5 });
                        Assert.Equal(5, response.PreambleCount);
                        // A non-empty reference is what Send and Disconnect must later be given.
                        Assert.NotEqual(Guid.Empty, response.CommunicationReference);
                        // A successful connect shows no message box at all.
                        Assert.Empty(dtm.MessageBoxes);
                  }
            }

            [Fact]
            public void BatchOfTransactionsComesBackInOrderWithEachResponsesOwnStatus()
            {
                  Repository.RequirePtyShim();
                  using (var line = new PtyPair())
                  using (var device = new DeviceStandIn(line.DevicePort))
                  using (var dtm = new CommDtm())
                  {
                        dtm.SetComPort(line.HostPort);
                        // The same reference serves every request in the batch and the final
                        // Disconnect.
                        var communicationReference = dtm.Connect().CommunicationReference;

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
                        // The whole batch is sent in one call; each response is cast to the
                        // TELRALOR type to reach its command number and status.
                        var responses = dtm.Send(requests, communicationReference).Cast<TelralorTransactionResponse>().ToList();

                        // Responses keep request order: the command numbers match the requests
                        // position by position.
                        Assert.Equal(new byte[] { 40, 2, 99, 40, 40, 2 }, responses.Select(r => r.CommandNumber));
                        // Each response carries its own request's Id, which Request generates
                        // fresh, so a mix-up between positions would show here.
                        Assert.Equal(requests.Select(r => r.Id), responses.Select(r => r.Id));
                        Assert.All(responses, r => Assert.Equal(communicationReference, r.CommunicationReference));
                        // The accepted commands report 0, while the unknown command and the fixed
                        // current without its value report nonzero command statuses, yet neither
                        // makes the batch fail.
                        Assert.Equal(new int?[] { 0, 0, 64, 5, 0, 0 }, responses.Select(r => r.Status.CommandStatus));
                        // No response carries a communication status: the device reports these
                        // problems in command status, not the link.
                        Assert.All(responses, r => Assert.Null(r.Status.CommunicationStatus));
                        // Device status bit 3: loop current fixed, from the first reply until the fixed current is left.
                        Assert.Equal(new[] { 8, 8, 8, 8, 0, 0 }, responses.Select(r => r.Status.DeviceStatus));
                        // Only the read commands carry data; index 1 is the read after fixing the
                        // current and index 5 the read after leaving it.
                        Assert.Equal(new byte[] { 0x41, 0x40, 0, 0, 0x42, 0x48, 0, 0 }, responses[1].CommunicationData);
                        Assert.Equal(new byte[] { 0x41, 0, 0, 0, 0x41, 0xC8, 0, 0 }, responses[5].CommunicationData);
                        // The unknown command's reply carries no data, so CommunicationData is
                        // null rather than an empty array.
                        Assert.Null(responses[2].CommunicationData);
                        Assert.Empty(dtm.MessageBoxes);
                        // Disconnected inside the block so Dispose stops communication with no
                        // open connection.
                        dtm.Disconnect(communicationReference);
                  }
            }

            [Fact]
            public void ReplyWithBadChecksumIsReportedAsTheParserReportsIt()
            {
                  Repository.RequirePtyShim();
                  using (var line = new PtyPair())
                  using (var device = new DeviceStandIn(line.DevicePort, "--bad-checksum 2"))
                  using (var dtm = new CommDtm())
                  {
                        dtm.SetComPort(line.HostPort);
                        var communicationReference = dtm.Connect().CommunicationReference;

                        // One bad reply makes the whole Send throw FdtCommunicationErrorException
                        // instead of returning responses.
                        Assert.Throws<FdtCommunicationErrorException>(() => dtm.Send(new FdtList<TransactionRequest> { Request(2) }, communicationReference));
                        // Equal checks both the count and the text: exactly one message box,
                        // showing the parser's error text.
                        Assert.Equal(new[] { "Ошибка CRC" }, dtm.MessageBoxes);
                        // The connection stays usable after the failed request, so it is closed
                        // the normal way.
                        dtm.Disconnect(communicationReference);
                  }
            }

            [Fact]
            public void SetComPortRequestMessageMovesThePort()
            {
                  Repository.RequirePtyShim();
                  // Two lines: nothing answers on silentLine's other end, while DeviceStandIn
                  // answers on line.
                  using (var silentLine = new PtyPair())
                  using (var line = new PtyPair())
                  using (var device = new DeviceStandIn(line.DevicePort))
                  using (var dtm = new CommDtm())
                  {
                        dtm.SetComPort(silentLine.HostPort);
                        // ThrowsAny accepts any FdtException subclass, since only the failure
                        // matters here, not its exact type.
                        Assert.ThrowsAny<FdtException>(() => dtm.Connect());
                        // The failed identification reaches the user as a single message box.
                        Assert.Equal(new[] { "Устройство не идентифицировано" }, dtm.MessageBoxes);

                        // Moving the port needs no new DTM: the same instance connects over the
                        // second line after the first failed.
                        dtm.SetComPort(line.HostPort);
                        var response = (TelralorConnectResponse)dtm.Connect();
                        dtm.Disconnect(response.CommunicationReference);
                        // The last address byte shows that the device on the second line is the
                        // one that answered.
                        Assert.Equal(0x56, response.Address.LongAddress.Address5);
                  }
            }

            /// <summary>
            /// Builds a request with a fresh Id; with no data bytes CommunicationData is null, so
            /// Request(2) sends no data while Request(40, 0, 0, 0, 0) sends four zero bytes.
            /// </summary>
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
                  /// <summary>
                  /// Passed to InitData; it is the same type id the catalog test expects for the
                  /// communication DTM.
                  /// </summary>
                  private static readonly Guid DeviceTypeId = new Guid("{7B7087B6-387D-4E77-9600-5D2D5D38C5C3}");
                  /// <summary>
                  /// One invoke id ties the registration, identification and unregistration of
                  /// function 101 to a single screen, so all three must use this value.
                  /// </summary>
                  private readonly Guid _SettingsInvokeId = Guid.NewGuid();
                  /// <summary>
                  /// Handed to Init; it keeps the message-box texts that MessageBoxes exposes.
                  /// </summary>
                  private readonly global::Frame.FrameApplication _Frame = new global::Frame.FrameApplication();

                  /// <summary>
                  /// The order moves DtmMain through its states: Init, InitData, configuration and
                  /// then Run. The screen registers only once the DTM runs, and communication is
                  /// enabled last, online.
                  /// </summary>
                  public CommDtm()
                  {
                        Main = new DtmMain();
                        Main.Init(Repository.DtmRootPath("Altatec", "CommDtm"), null, Guid.NewGuid(), new UserInfo(), _Frame);
                        Main.InitData(DeviceTypeId, new global::Frame.Dataset());
                        // Begin and End are called back to back, so configuration has finished
                        // before Run.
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
                        // Identification goes first in the same batch as SetComPortRequestMessage;
                        // Skip(1).Single() makes the batch yield exactly two responses, checked by
                        // position and type.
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
                        // Looked up on every call; Single throws if the DTM declares any channel
                        // besides TELRALOR.
                        var communication = Main.Channels.CommunicationChannels.Single().Value.Communication;
                        // Guid.Empty names no child DTM, and the address is built from 0.
                        var request = new TelralorConnectRequest(TelralorFskInfo.ProtocolId, Guid.Empty, new TelralorDeviceAddress(0));
                        // The abort callback ignores abort messages; End returns the
                        // ConnectResponse for the request started by Begin.
                        return communication.EndConnect(communication.BeginConnect(request, abortMessage => { }, null, null, null));
                  }

                  public FdtList<TransactionResponse> Send(FdtList<TransactionRequest> requests, Guid communicationReference)
                  {
                        var communication = Main.Channels.CommunicationChannels.Single().Value.Communication;
                        return communication.EndCommunicationRequest(communication.BeginCommunicationRequest(requests, communicationReference, null, null, null));
                  }

                  public void Disconnect(Guid communicationReference)
                  {
                        var communication = Main.Channels.CommunicationChannels.Single().Value.Communication;
                        communication.EndDisconnect(communication.BeginDisconnect(new TelralorDisconnectRequest(communicationReference), null, null, null));
                  }

                  /// <summary>
                  /// Undoes the constructor in reverse: the screen unregisters, communication stops
                  /// and is disabled, and then the DTM is released.
                  /// </summary>
                  public void Dispose()
                  {
                        SendMessages(new GuiFunctionUnregistrationRequestMessage(101, _SettingsInvokeId));
                        // Stopping is allowed here because communication was enabled online;
                        // CoreTests shows that a DTM running offline refuses it.
                        Main.EndStopCommunication(Main.BeginStopCommunication(null, null, null));
                        Main.DisableCommunication();
                        Main.EndRelease(Main.BeginRelease(false, null, null, null));
                  }

                  /// <summary>
                  /// Sends one or more messages as a single batch through the DTM's UI messaging
                  /// and returns their responses in the order sent.
                  /// </summary>
                  private FdtList<DtmResponseMessage> SendMessages(params DtmRequestMessage[] requests)
                  {
                        var messaging = Main.DtmUiMessaging;
                        return messaging.EndSendMessages(messaging.BeginSendMessages(new FdtList<DtmRequestMessage>(requests), null, null, null));
                  }
            }
      }
}
