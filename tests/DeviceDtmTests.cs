using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Altatec.Device.Dtm.Other;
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
      /// The EV-200 device DTM (Altatec.Device.Dtm*) as the frame stand-in (stubs/Frame) hosts it: DtmMain creates it from the manifest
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
                        // Values of their own written into the device's table first (var 117 is an int): the events must carry them.
                        var written = new byte[] { 28, 29, 96, 97, 111, 112, 113, 114, 115 }.Concat(Enumerable.Range(0, 18).Select(n => (byte)n))
                              .Select(n => new DeviceVariables(n, Value(n))).Concat(new[] { new DeviceVariables(117, 1117) }).ToList();
                        var accepted = dtm.Topology.DeviceDtm.SendUiMessages((int)DeviceFunctions.Configuration, new SetVariablesRequestMessage(written));
                        Assert.Equal(written.Count, Assert.IsType<SetVariablesResponseMessage>(accepted.Single()).Lst.Count);
                        var invokeId = Guid.NewGuid();

                        dtm.Send(new GuiFunctionRegistrationRequestMessage((int)function, invokeId));
                        Assert.True(dtm.WaitForEvents(2), "No events of the observation: " + dtm.Device.Output);
                        dtm.Send(new GuiFunctionUnregistrationRequestMessage((int)function, invokeId));

                        Assert.All(dtm.Events, e => Assert.IsType(eventType, e));
                        Assert.All(dtm.Events, e => Assert.Equal(Expected(e, dtm.Device), Carried(e)));
                        // Closed: the device is polled no more, no event follows.
                        var polls = dtm.Device.Output;
                        var events = dtm.Events.Count;
                        Thread.Sleep(1000);
                        Assert.Equal(polls, dtm.Device.Output);
                        Assert.Equal(events, dtm.Events.Count);
                        Assert.Empty(dtm.Frame.MessageBoxes);
                  }
            }

            private static float Value(int number)
            {
                  return 1000.5f + number;
            }

            /// <summary>
            /// The values an observation event must carry: those written into the device's table (Value), the loop
            /// current and percent of range that the device computes from them (PV = var 0, range vars 28/29), and the
            /// diagnostic word of the device's last cmd-48 reply (data bytes 14-17, little-endian).
            /// </summary>
            private static float[] Expected(DtmEventMessage e, DeviceStandIn device)
            {
                  float percent = (Value(0) - Value(28)) / (Value(29) - Value(28)) * 100, current = 4 + 16 * percent / 100;
                  if (e is DynamicEventMessage) return new[] { current, percent, Value(0), Value(1), Value(2), Value(3) };
                  if (e is SpectrumEventMessage) return Enumerable.Range(10, 8).Select(Value).ToArray();
                  if (e is DiagnosticsEventMessage)
                  {
                        var reply = device.Output.Split('\n').Last(line => line.StartsWith("cmd 48:")).Split('>')[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        return new float[] { 1117, BitConverter.ToInt32(reply.Skip(15 + 14).Take(4).Select(b => Convert.ToByte(b, 16)).ToArray(), 0) };
                  }
                  return new[] { current, percent }.Concat(new[] { 0, 1, 2, 3, 4, 96, 97, 7, 8, 6, 5, 9, 111, 112, 113, 114, 115 }.Select(Value)).ToArray();
            }

            private static float[] Carried(DtmEventMessage e)
            {
                  var d = e as DynamicEventMessage;
                  if (d != null) return new[] { d.LoopCurrent, d.PercentOfRange, d.PV, d.SV, d.TV, d.QV };
                  var s = e as SpectrumEventMessage;
                  if (s != null) return new[] { s.Frequency1, s.Frequency2, s.Frequency3, s.Frequency4, s.Amplify1, s.Amplify2, s.Amplify3, s.Amplify4 };
                  var g = e as DiagnosticsEventMessage;
                  if (g != null) return new float[] { g.Errors, g.Diag };
                  var v = (GetVariablesEventMessage)e;
                  return new[] { v.Current, v.Percent, v.Flow, v.FlowNoCorrT, v.FlowNoCorr, v.ZeroVolume, v.FullVolume, v.ZeroVolumeNoCorr, v.FullVolumeNoCorr,
                        v.Frequency, v.FreqOut, v.Amplify, v.Temperature, v.Dispersion, v.VolumeFlowDown, v.FullVolumeDown, v.ZeroVolumeDown, v.MaxFreqOutDown, v.PulseWeightDown };
            }

            [Fact]
            public void StartObserverRequestGivesThePollingBackToTheFunctionThatSendsIt()
            {
                  using (var dtm = new OnlineDeviceDtm())
                  {
                        Guid dynamicId = Guid.NewGuid(), observeId = Guid.NewGuid();
                        dtm.Send(new GuiFunctionRegistrationRequestMessage((int)DeviceFunctions.DynamicObserver, dynamicId));
                        Assert.True(dtm.WaitForEvents(1), "No events of the dynamic observer: " + dtm.Device.Output);
                        // Another observer function opened takes the polling over.
                        dtm.Send(new GuiFunctionRegistrationRequestMessage((int)DeviceFunctions.VariablesObserver, observeId));
                        Assert.True(dtm.WaitForEvents(dtm.Events.Count + 3), "No events of the observe-all function: " + dtm.Device.Output);
                        Assert.IsType<GetVariablesEventMessage>(dtm.Events.Last());

                        // The dynamic screen gets the focus back and asks for its observation.
                        var responses = dtm.Send(new GuiFunctionIdentificationRequestMessage((int)DeviceFunctions.DynamicObserver, dynamicId),
                              new StartObserverRequestMessage((int)DeviceFunctions.DynamicObserver));
                        Assert.IsType<StartObserverResponseMessage>(responses.Skip(1).Single());
                        Assert.True(dtm.WaitForEvents(dtm.Events.Count + 3), "No events after the request: " + dtm.Device.Output);
                        var last = dtm.Events.Last();

                        dtm.Send(new GuiFunctionUnregistrationRequestMessage((int)DeviceFunctions.VariablesObserver, observeId));
                        dtm.Send(new GuiFunctionUnregistrationRequestMessage((int)DeviceFunctions.DynamicObserver, dynamicId));
                        Assert.IsType<DynamicEventMessage>(last);
                  }
            }

            /// <summary>
            /// The EV-200 stand-in on a serial line and both DTMs online in the frame stand-in's topology (the device DTM
            /// on the comm DTM's channel), with the device DTM's UI events kept. Disposing goes offline and releases them.
            /// </summary>
            internal sealed class OnlineDeviceDtm : IDisposable
            {
                  private readonly PtyPair _Line;
                  private readonly List<DtmEventMessage> _Events = new List<DtmEventMessage>();

                  /// <param name="deviceOptions">Further options of the device stand-in (see stubs/Device/Program.cs).</param>
                  public OnlineDeviceDtm(string deviceOptions = "")
                  {
                        Repository.RequirePtyShim();
                        _Line = new PtyPair();
                        Device = new DeviceStandIn(_Line.DevicePort, deviceOptions);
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
