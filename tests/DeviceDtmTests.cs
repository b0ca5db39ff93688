using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Altatec.Device.Dtm.UserInterface.Messages;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Contract.UserInterface.Messages;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
using Fdt.Dtm.Functions;
using Frame;
using Xunit;
using DeviceFunctions = Altatec.Device.Dtm.UserInterface.Functions;

namespace Fdt.Dtm.CommonComponent.Tests
{
      /// <summary>
      /// The EV-200 device DTM (004-006) as the frame stand-in (stubs/Frame) hosts it: DtmMain creates it from the manifest
      /// in its DTM root path; for the online jobs it is a child of the comm DTM's TELRALOR channel, whose serial line (a
      /// pty pair) ends at the EV-200 stand-in. The WPF screens are not created (no WPF under Mono): a test opens and
      /// closes a function the way GuiFunctionManager does, by its registration and unregistration messages, and sends
      /// the screens' messages.
      /// </summary>
      public class DeviceDtmTests
      {
            [Fact]
            public void CreatedFromItsManifestItDeclaresAFunctionForEachIdTheManifestNames()
            {
                  var rootPath = Repository.DtmRootPath("Altatec", "DeviceDtm");
                  var loader = new CustomCodeLoader(new DtmLogger(), rootPath);
                  var manifestIds = loader.Manifest.DtmFunctions.SelectMany(function => function.Identifiers).OrderBy(id => id).ToList();

                  var dtm = new HostedDtm("device DTM", new FrameApplication(), rootPath, FrameTopology.SupportedType(rootPath));
                  var declaredIds = dtm.Main.Functions.FunctionInfo.FunctionItems.OfType<UiFunction>().Select(function => function.FunctionId).ToList();
                  dtm.Release();

                  Assert.Equal(Enumerable.Range(201, 11), manifestIds);
                  Assert.Equal(manifestIds, declaredIds.OrderBy(id => id));

                  // Each id names a function class that carries the same id.
                  foreach (var id in manifestIds)
                  {
                        var function = loader.CreateGuiFunction(id);
                        var attribute = (DtmUserInterfaceFunctionAttribute)Attribute.GetCustomAttribute(function.GetType(), typeof(DtmUserInterfaceFunctionAttribute));
                        Assert.Equal(id, attribute.FunctionId);
                  }
            }

            [Theory]
            [InlineData(DeviceFunctions.DynamicObserver, typeof(DynamicEventMessage))]
            [InlineData(DeviceFunctions.HarmonicsSpectrumObserver, typeof(SpectrumEventMessage))]
            [InlineData(DeviceFunctions.DeviceObserver, typeof(DiagnosticsEventMessage))]
            [InlineData(DeviceFunctions.VariablesObserver, typeof(GetVariablesEventMessage))]
            public void OpeningAnObserverFunctionStartsItsObservationAndClosingItStopsIt(DeviceFunctions function, Type eventType)
            {
                  using (var dtm = new OnlineDeviceDtm())
                  {
                        var invokeId = Guid.NewGuid();

                        dtm.Send(new GuiFunctionRegistrationRequestMessage((int)function, invokeId));
                        Assert.True(dtm.WaitForEvents(2), "No events of the observation: " + dtm.Device.Output);
                        dtm.Send(new GuiFunctionUnregistrationRequestMessage((int)function, invokeId));

                        Assert.All(dtm.Events, e => Assert.IsType(eventType, e));
                        // Closed: the device is polled no more, no event follows.
                        var polls = dtm.Device.Output;
                        var events = dtm.Events.Count;
                        Thread.Sleep(1000);
                        Assert.Equal(polls, dtm.Device.Output);
                        Assert.Equal(events, dtm.Events.Count);
                        Assert.Empty(dtm.Frame.MessageBoxes);
                  }
            }

            [Fact]
            public void StartObserverRequestGetsItsResponseAndTheObservationGoesOn()
            {
                  using (var dtm = new OnlineDeviceDtm())
                  {
                        var invokeId = Guid.NewGuid();
                        dtm.Send(new GuiFunctionRegistrationRequestMessage((int)DeviceFunctions.DynamicObserver, invokeId));

                        var responses = dtm.Send(new GuiFunctionIdentificationRequestMessage((int)DeviceFunctions.DynamicObserver, invokeId),
                              new StartObserverRequestMessage((int)DeviceFunctions.DynamicObserver));
                        var events = dtm.Events.Count;

                        Assert.IsType<StartObserverResponseMessage>(responses.Skip(1).Single());
                        Assert.True(dtm.WaitForEvents(events + 2), "No events after the restart: " + dtm.Device.Output);
                        dtm.Send(new GuiFunctionUnregistrationRequestMessage((int)DeviceFunctions.DynamicObserver, invokeId));
                        Assert.All(dtm.Events, e => Assert.IsType<DynamicEventMessage>(e));
                  }
            }

            [Fact]
            public void ReadingVariablesReadsThemAllAsTheDeviceHasThem()
            {
                  using (var dtm = new OnlineDeviceDtm())
                  {
                        var invokeId = Guid.NewGuid();
                        dtm.Send(new GuiFunctionRegistrationRequestMessage((int)DeviceFunctions.Configuration, invokeId));

                        // Numbers above the device's preamble count (5), below its number of variables (135).
                        var numbers = new List<byte> { 22, 105, 134 };
                        var responses = dtm.Send(new GuiFunctionIdentificationRequestMessage((int)DeviceFunctions.Configuration, invokeId),
                              new GetVariablesRequestMessage(numbers));
                        dtm.Send(new GuiFunctionUnregistrationRequestMessage((int)DeviceFunctions.Configuration, invokeId));

                        var variables = Assert.IsType<GetVariablesResponseMessage>(responses.Skip(1).Single()).Lst;
                        Assert.Equal(numbers, variables.Select(variable => variable.Number));
                        Assert.Empty(dtm.Frame.MessageBoxes);
                  }
            }

            /// <summary>
            /// The EV-200 stand-in on a serial line and both DTMs online in the frame stand-in's topology (the device DTM
            /// on the comm DTM's channel), with the device DTM's UI events kept. Disposing goes offline and releases them.
            /// </summary>
            private sealed class OnlineDeviceDtm : IDisposable
            {
                  private readonly PtyPair _Line;
                  private readonly List<DtmEventMessage> _Events = new List<DtmEventMessage>();

                  public OnlineDeviceDtm()
                  {
                        Repository.RequirePtyShim();
                        _Line = new PtyPair();
                        Device = new DeviceStandIn(_Line.DevicePort);
                        Frame = new FrameApplication();
                        string commDtm = Repository.DtmRootPath("Altatec", "CommDtm"), deviceDtm = Repository.DtmRootPath("Altatec", "DeviceDtm");
                        Topology = new FrameTopology(Frame, commDtm, FrameTopology.SupportedType(commDtm), deviceDtm, FrameTopology.SupportedType(deviceDtm));
                        Topology.SetComPort(_Line.HostPort);
                        Assert.True(Topology.GoOnline(), "The device DTM did not go online.");
                        Topology.DeviceDtm.Main.DtmUiMessaging.DtmSpecificEventOccured += OnEvents;
                  }

                  public DeviceStandIn Device { get; private set; }
                  public FrameApplication Frame { get; private set; }
                  public FrameTopology Topology { get; private set; }

                  public List<DtmEventMessage> Events
                  {
                        get { lock (_Events) { return _Events.ToList(); } }
                  }

                  /// <summary>
                  /// Sends messages to the device DTM as its UI function does (GuiFunctionManager): one batch, its responses.
                  /// </summary>
                  public List<DtmResponseMessage> Send(params DtmRequestMessage[] requests)
                  {
                        var messaging = Topology.DeviceDtm.Main.DtmUiMessaging;
                        return messaging.EndSendMessages(messaging.BeginSendMessages(new FdtList<DtmRequestMessage>(requests), null, null, null)).ToList();
                  }

                  /// <summary>
                  /// Waits until the device DTM has raised as many UI events in all; false after 30 s.
                  /// </summary>
                  public bool WaitForEvents(int count)
                  {
                        lock (_Events)
                        {
                              var deadline = DateTime.UtcNow.AddSeconds(30);
                              while (_Events.Count < count)
                              {
                                    var left = deadline - DateTime.UtcNow;
                                    if (left <= TimeSpan.Zero || !Monitor.Wait(_Events, left))
                                    {
                                          return false;
                                    }
                              }
                              return true;
                        }
                  }

                  public void Dispose()
                  {
                        try
                        {
                              Topology.GoOffline();
                              Topology.Release();
                        }
                        finally
                        {
                              Device.Dispose();
                              _Line.Dispose();
                        }
                  }

                  private void OnEvents(FdtList<DtmEventMessage> eventMessages)
                  {
                        lock (_Events)
                        {
                              _Events.AddRange(eventMessages);
                              Monitor.PulseAll(_Events);
                        }
                  }
            }
      }
}
