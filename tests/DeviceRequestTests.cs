using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Altatec.Device.Dtm.Other;
using Altatec.Device.Dtm.UserInterface.Messages;
using Fdt.Dtm.CommonComponent.Contract.UserInterface.Messages;
using Frame;
using Xunit;
using DeviceFunctions = Altatec.Device.Dtm.UserInterface.Functions;
using OnlineDeviceDtm = Fdt.Dtm.CommonComponent.Tests.DeviceDtmTests.OnlineDeviceDtm;

namespace Fdt.Dtm.CommonComponent.Tests
{
      /// <summary>
      /// The EV-200 device DTM's request jobs, each sent as its screen sends it (a batch of the screen's function, through
      /// DtmMain's DtmUiMessaging to the device DTM's UserInterfaceConnector, through the comm DTM to the EV-200 stand-in).
      /// Values are checked against the stand-in's table by reading them back through the DTM, or against the request
      /// frames that the stand-in printed.
      /// </summary>
      public class DeviceRequestTests
      {
            [Fact]
            public void ReviewShowsTheDevicesIdentificationCrcsAndDate()
            {
                  using (var dtm = new OnlineDeviceDtm())
                  {
                        var review = (TelralorReviewResponseMessage)Send(dtm, DeviceFunctions.TelralorReview, new TelralorReviewRequestMessage()).Single();
                        var crcs = Read(dtm, 107, 108);

                        // The stand-in's identification (cmd 0): manufacturer, device type, device id, software revision,
                        // hardware revision (bits 7-3 of 0x4A), its 135 variables; its date (cmd 13) 15.03.(1900+)121.
                        Assert.Equal(new[] { 0x24, 0x2429, 0x123456, 10, 9, 135, 15, 3, 121 },
                              new[] { review.Manufacturer, review.Type, review.LongAddress, review.SoftwareRev, review.HardwareRev, review.NumVars, review.Day, review.Month, review.Year });
                        Assert.Equal(crcs.Select(v => v.GetValueInt()), new[] { review.CRC1, review.CRC2 });
                        Assert.Empty(dtm.Frame.MessageBoxes);
                  }
            }

            [Fact]
            public void WrittenVariablesAreReadBackInChunksOfEightAndARefusedWriteShowsTheDevicesStatusText()
            {
                  using (var dtm = new OnlineDeviceDtm())
                  {
                        var written = Enumerable.Range(18, 16).Select(n => new DeviceVariables((byte)n, n + 0.25f))
                              .Concat(new byte[] { 102, 105, 121 }.Select(n => new DeviceVariables(n, n * 3))).ToList();

                        var accepted = ((SetVariablesResponseMessage)Send(dtm, DeviceFunctions.Configuration, new SetVariablesRequestMessage(written)).Single()).Lst;
                        var read = Read(dtm, written.Select(v => v.Number).ToArray());

                        Assert.Equal(Values(written), Values(accepted));
                        Assert.Equal(Values(written), Values(read));
                        // 19 numbers: cmd 9 requests of 8, 8 and 3 numbers (the byte count of each request frame).
                        Assert.Equal(new[] { 8, 8, 3 }, Requests(dtm.Device, 9, 3).Select(data => data.Length));

                        // Write protection on (var 128), then a write the device refuses (status 7): its text is shown,
                        // the variable is left out of the response and the device keeps its value.
                        Send(dtm, DeviceFunctions.Additional, new SetVariablesRequestMessage(new List<DeviceVariables> { new DeviceVariables(128, 1) }));
                        var refused = ((SetVariablesResponseMessage)Send(dtm, DeviceFunctions.Configuration,
                              new SetVariablesRequestMessage(new List<DeviceVariables> { new DeviceVariables(22, 7.5f) })).Single()).Lst;

                        Assert.Empty(refused);
                        Assert.Equal(new[] { "В режиме защиты от записи" }, dtm.Frame.MessageBoxes);
                        Assert.Equal(22.25f, Read(dtm, 22).Single().GetValueFloat());
                  }
            }

            [Fact]
            public void DynamicVariableAssignmentIsReadAndSet()
            {
                  using (var dtm = new OnlineDeviceDtm())
                  {
                        var before = (GetDynamicResponseMessage)Send(dtm, DeviceFunctions.Output, new GetDynamicRequestMessage()).Single();
                        var set = (SetDynamicResponseMessage)Send(dtm, DeviceFunctions.Output, new SetDynamicRequestMessage(2, 0, 111, 250)).Single();
                        var after = (GetDynamicResponseMessage)Send(dtm, DeviceFunctions.Output, new GetDynamicRequestMessage()).Single();

                        Assert.Equal(new byte[] { 0, 1, 2, 3 }, new[] { before.PV, before.SV, before.TV, before.QV });
                        Assert.Equal(new byte[] { 2, 0, 111, 250 }, new[] { set.PV, set.SV, set.TV, set.QV });
                        Assert.Equal(new byte[] { 2, 0, 111, 250 }, new[] { after.PV, after.SV, after.TV, after.QV });
                        Assert.Equal(new byte[] { 2, 0, 111, 250 }, Requests(dtm.Device, 51, 1).Single());
                  }
            }

            [Fact]
            public void LoopCurrentZeroAndGainTrimAreSentAsTheCalibrationScreenSendsThem()
            {
                  using (var dtm = new OnlineDeviceDtm())
                  {
                        var fixedCurrent = (SetCurrentResponseMessage)Send(dtm, DeviceFunctions.Calibration, new SetCurrentRequestMessage(4f)).Single();
                        var zero = (SetZeroResponseMessage)Send(dtm, DeviceFunctions.Calibration, new SetZeroRequestMessage(4.02f)).Single();
                        var gain = (SetGainResponseMessage)Send(dtm, DeviceFunctions.Calibration, new SetGainRequestMessage(19.97f)).Single();

                        // The responses carry what the device echoed for cmd 40: 4, then 20 after the zero trim, 0 after the gain trim.
                        Assert.Equal(new[] { 4f, 20f, 0f }, new[] { fixedCurrent.Current, zero.Current, gain.Current });
                        Assert.Equal(new[] { 4f, 20f, 0f }, Requests(dtm.Device, 40, 3).Select(Float));
                        Assert.Equal(4.02f, Float(Requests(dtm.Device, 45, 1).Single()));
                        Assert.Equal(19.97f, Float(Requests(dtm.Device, 46, 1).Single()));
                        Assert.Empty(dtm.Frame.MessageBoxes);
                  }
            }

            [Fact]
            public void DeviceResetSendsCmd42AndShowsTheFramesProgressUntilItIsCancelled()
            {
                  using (var dtm = new OnlineDeviceDtm())
                  {
                        var invokeId = Guid.NewGuid();
                        dtm.Send(new GuiFunctionRegistrationRequestMessage((int)DeviceFunctions.Additional, invokeId));
                        var responses = dtm.Send(new GuiFunctionIdentificationRequestMessage((int)DeviceFunctions.Additional, invokeId), new PerformDeviceResetRequestMessage());

                        Assert.IsType<PerformDeviceResetResponseMessage>(responses.Skip(1).Single());
                        Assert.Empty(Requests(dtm.Device, 42, 1).Single());
                        for (int wait = 0; wait < 300 && dtm.Frame.Progress.Length == 0; wait++)
                        {
                              Thread.Sleep(100);
                        }
                        Assert.Equal(new[] { "Сброс устройства" }, dtm.Frame.Progress);
                        // The close button of the progress window; closing the function then waits for the progress to end.
                        Assert.True(dtm.Frame.ProgressCancel());
                        dtm.Send(new GuiFunctionUnregistrationRequestMessage((int)DeviceFunctions.Additional, invokeId));
                  }
            }

            [Fact]
            public void ABatchGetsOneResponsePerRequestAndASentStringIsShownByTheFrame()
            {
                  using (var dtm = new OnlineDeviceDtm())
                  {
                        var responses = Send(dtm, DeviceFunctions.Additional, new SendStringRequestMessage("Пароли не совпадают"),
                              new GetVariablesRequestMessage(new List<byte> { 22 }), new GetDynamicRequestMessage());

                        Assert.Equal(new[] { typeof(SendStringResponseMessage), typeof(GetVariablesResponseMessage), typeof(GetDynamicResponseMessage) },
                              responses.Select(response => response.GetType()));
                        Assert.Equal(Values(Read(dtm, 22)), Values(((GetVariablesResponseMessage)responses[1]).Lst));
                        Assert.Equal(new[] { "Пароли не совпадают" }, dtm.Frame.MessageBoxes);
                  }
            }

            [Fact]
            public void ARequestTheDeviceDoesNotAnswerFailsWithTheCommDtmsMessage()
            {
                  using (var dtm = new OnlineDeviceDtm("--no-reply 50"))
                  {
                        // The comm DTM's parser shows why; the request fails (the screen's callback drops the failure).
                        Assert.Throws<FdtOperationFailedException>(() => Send(dtm, DeviceFunctions.Output, new GetDynamicRequestMessage()));
                        Assert.Equal(new[] { "Устройство не идентифицировано" }, dtm.Frame.MessageBoxes);
                        // The line is usable again for the next request.
                        Assert.Equal(22, Read(dtm, 22).Single().Number);
                  }
            }

            [Fact]
            public void ARequestWhileOfflineIsAnsweredWithTheNoConnectionMessage()
            {
                  var frame = new FrameApplication();
                  string commDtm = Repository.DtmRootPath("Altatec", "CommDtm"), deviceDtm = Repository.DtmRootPath("Altatec", "DeviceDtm");
                  var topology = new FrameTopology(frame, commDtm, FrameTopology.SupportedType(commDtm), deviceDtm, FrameTopology.SupportedType(deviceDtm));
                  try
                  {
                        // The device DTM shows the box and gives no responses, which the framework reports as a failure.
                        var failure = Assert.Throws<FdtOperationFailedException>(() => topology.DeviceDtm.SendUiMessages((int)DeviceFunctions.Output, new GetDynamicRequestMessage()));
                        Assert.Contains("No response messages are received", failure.GetBaseException().Message);
                        Assert.Equal(new[] { "Нет подключения к устройству" }, frame.MessageBoxes);
                  }
                  finally
                  {
                        topology.Release();
                  }
            }

            /// <summary>
            /// Sends requests as the screen of a function does: registered, one batch, unregistered; the batch's responses.
            /// </summary>
            private static DtmResponseMessage[] Send(OnlineDeviceDtm dtm, DeviceFunctions function, params DtmRequestMessage[] requests)
            {
                  return dtm.Topology.DeviceDtm.SendUiMessages((int)function, requests);
            }

            private static List<DeviceVariables> Read(OnlineDeviceDtm dtm, params byte[] numbers)
            {
                  return ((GetVariablesResponseMessage)Send(dtm, DeviceFunctions.Configuration, new GetVariablesRequestMessage(numbers.ToList())).Single()).Lst;
            }

            private static IEnumerable<string> Values(IEnumerable<DeviceVariables> variables)
            {
                  return variables.Select(v => v.Number + ":" + BitConverter.ToString(v.GetValueBytes()));
            }

            /// <summary>
            /// The data of each request frame of a command that the device stand-in printed ("cmd N: 82 addr(5) N count data
            /// checksum -> reply"), in order, once it has printed as many (its output comes in with a delay) or after 10 s.
            /// </summary>
            private static List<byte[]> Requests(DeviceStandIn device, int command, int count)
            {
                  for (int wait = 0; ; wait++)
                  {
                        var requests = device.Output.Split('\n').Where(line => line.StartsWith("cmd " + command + ":")).Select(line =>
                        {
                              var bytes = line.Split('>')[0].Split(new[] { ' ', '-' }, StringSplitOptions.RemoveEmptyEntries).Skip(2).Select(b => Convert.ToByte(b, 16)).ToArray();
                              return bytes.Skip(8).Take(bytes[7]).ToArray();
                        }).ToList();
                        if (requests.Count >= count || wait == 100)
                        {
                              return requests;
                        }
                        Thread.Sleep(100);
                  }
            }

            private static float Float(byte[] bigEndian)
            {
                  return BitConverter.ToSingle(bigEndian.Reverse().ToArray(), 0);
            }
      }
}
