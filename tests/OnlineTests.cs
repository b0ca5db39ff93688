using System;
using System.Linq;
using Fdt.Dtm;
using Frame;
using Xunit;

namespace Fdt.Dtm.CommonComponent.Tests
{
      /// <summary>
      /// Online and offline of the EV-200 device DTM below the comm DTM, as the frame stand-in (stubs/Frame) hosts them:
      /// DtmMain for each DTM from its DTM root path, the device DTM on the comm DTM's channel, the port chosen with the
      /// settings screen's message, the EV-200 stand-in at the other end of the serial line.
      /// </summary>
      public class OnlineTests
      {
            [Fact]
            public void GoingOnlinePassesTheDeviceTypeCheckAndReportsOnline()
            {
                  using (var host = new Host())
                  {
                        Assert.True(host.Topology.GoOnline());
                        Assert.Equal(DeviceTypeCheckResult.OkWithCurrentCommunication, host.Topology.DeviceDtm.DeviceTypeCheck);
                        Assert.Equal(OnlineState.Online, host.Topology.DeviceDtm.OnlineStates.Last());
                        Assert.Empty(host.Frame.MessageBoxes);
                  }
            }

            [Fact]
            public void ADeviceWithOtherTypeBytesIsRejectedAndTheDtmDoesNotGoOnline()
            {
                  using (var host = new Host("--type 2430"))
                  {
                        Assert.False(host.Topology.GoOnline());
                        Assert.Equal(DeviceTypeCheckResult.DeviceTypeCheckRejected, host.Topology.DeviceDtm.DeviceTypeCheck);
                        Assert.DoesNotContain(OnlineState.Online, host.Topology.DeviceDtm.OnlineStates);
                  }
            }

            [Fact]
            public void GoingOfflineDisconnectsFromTheCommDtmsChannel()
            {
                  using (var host = new Host())
                  {
                        Assert.True(host.Topology.GoOnline());
                        // While connected the child DTM is in use on the comm DTM's channel and cannot be removed.
                        Assert.ThrowsAny<FdtException>(() => host.Topology.CommDtm.RemoveChild(host.Topology.DeviceDtm));

                        host.Topology.GoOffline();
                        Assert.True(host.Topology.DeviceDtm.WaitUntil(dtm => dtm.OnlineStates.Last() == OnlineState.Undefined));
                        Assert.Equal(new[] { OnlineState.Online, OnlineState.Disconnecting, OnlineState.Undefined }, host.Topology.DeviceDtm.OnlineStates.Skip(3).ToArray());
                        host.Topology.CommDtm.RemoveChild(host.Topology.DeviceDtm);
                  }
            }

            /// <summary>
            /// The EV-200 stand-in on a serial line and both DTMs in the frame stand-in's topology, the comm DTM on the
            /// line's other end. Disposing goes offline (when online) and releases the DTMs.
            /// </summary>
            private sealed class Host : IDisposable
            {
                  private readonly PtyPair _Line;
                  private readonly DeviceStandIn _Device;

                  public Host(string deviceOptions = "")
                  {
                        Repository.RequirePtyShim();
                        _Line = new PtyPair();
                        _Device = new DeviceStandIn(_Line.DevicePort, deviceOptions);
                        Frame = new FrameApplication();
                        string commDtm = Repository.DtmRootPath("Altatec", "CommDtm"), deviceDtm = Repository.DtmRootPath("Altatec", "DeviceDtm");
                        Topology = new FrameTopology(Frame, commDtm, FrameTopology.SupportedType(commDtm), deviceDtm, FrameTopology.SupportedType(deviceDtm));
                        Topology.SetComPort(_Line.HostPort);
                  }

                  public FrameApplication Frame { get; private set; }
                  public FrameTopology Topology { get; private set; }

                  public void Dispose()
                  {
                        try
                        {
                              if (Topology.CommDtm.OnlineStates.LastOrDefault() == OnlineState.Online)
                              {
                                    Topology.GoOffline();
                              }
                              Topology.Release();
                        }
                        finally
                        {
                              _Device.Dispose();
                              _Line.Dispose();
                        }
                  }
            }
      }
}
