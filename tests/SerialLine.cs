using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Fdt.Dtm.CommonComponent.Tests
{
      /// <summary>
      /// Paths of the repository that the serial-line tests use: the built DTMs, the EV-200 stand-in and the pty shim.
      /// </summary>
      internal static class Repository
      {
            /// <summary>
            /// Gets the top folder of the repository (the one with the solution).
            /// </summary>
            public static string Root
            {
                  get
                  {
                        var folder = AppDomain.CurrentDomain.BaseDirectory;
                        while (!File.Exists(Path.Combine(folder, "DtmCommonComponents.slnx")))
                        {
                              folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
                        }
                        return folder;
                  }
            }

            /// <summary>
            /// Gets the configuration (Debug/Release) the tests are built in: the name of their output folder.
            /// </summary>
            public static string Configuration
            {
                  get { return Path.GetFileName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)); }
            }

            /// <summary>
            /// Gets the DTM root path of a DTM below FDT/DTMs, where its projects are built to.
            /// </summary>
            public static string DtmRootPath(string vendor, string dtm)
            {
                  return Path.Combine(Root, "bin", Configuration, "FDT", "DTMs", vendor, dtm);
            }

            /// <summary>
            /// Gets the LD_PRELOAD shim that lets Mono's SerialPort open a pty (built by test.sh).
            /// </summary>
            public static string PtyShim
            {
                  get { return Path.Combine(Root, "stubs", "PtyShim", "bin", "libptyshim.so"); }
            }

            /// <summary>
            /// Fails unless this process runs with the pty shim preloaded (test.sh builds it and sets LD_PRELOAD).
            /// </summary>
            public static void RequirePtyShim()
            {
                  var preload = Environment.GetEnvironmentVariable("LD_PRELOAD") ?? "";
                  if (!File.Exists(PtyShim) || !preload.Contains("libptyshim.so"))
                  {
                        throw new InvalidOperationException(
                              "The serial-line tests need the pty shim preloaded: run them with test.sh, which builds " + PtyShim + " and sets LD_PRELOAD.");
                  }
            }
      }

      /// <summary>
      /// A serial line made of a pseudo-terminal pair (socat): whatever is written to one end is read at the other.
      /// </summary>
      internal sealed class PtyPair : IDisposable
      {
            private static int _Count;
            private readonly Process _Socat;
            private readonly string _Folder;

            public PtyPair()
            {
                  _Folder = Path.Combine(Path.GetTempPath(), "dtm-serial-" + Process.GetCurrentProcess().Id + "-" + Interlocked.Increment(ref _Count));
                  Directory.CreateDirectory(_Folder);
                  HostPort = Path.Combine(_Folder, "host");
                  DevicePort = Path.Combine(_Folder, "device");

                  var startInfo = new ProcessStartInfo("socat",
                        string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", HostPort, DevicePort));
                  startInfo.UseShellExecute = false;
                  _Socat = Process.Start(startInfo);

                  var stopwatch = Stopwatch.StartNew();
                  while (!(File.Exists(HostPort) && File.Exists(DevicePort)))
                  {
                        if (stopwatch.ElapsedMilliseconds > 10000 || _Socat.HasExited)
                        {
                              Dispose();
                              throw new InvalidOperationException("socat made no pty pair.");
                        }
                        Thread.Sleep(20);
                  }
            }

            /// <summary>
            /// Gets the end that the comm DTM opens.
            /// </summary>
            public string HostPort { get; private set; }

            /// <summary>
            /// Gets the end that the device stand-in opens.
            /// </summary>
            public string DevicePort { get; private set; }

            public void Dispose()
            {
                  if (!_Socat.HasExited)
                  {
                        _Socat.Kill();
                        _Socat.WaitForExit();
                  }
                  _Socat.Dispose();
                  Directory.Delete(_Folder, true);
            }
      }

      /// <summary>
      /// The EV-200 stand-in (stubs/Device) running on one end of a serial line, with the pty shim preloaded.
      /// </summary>
      internal sealed class DeviceStandIn : IDisposable
      {
            private readonly Process _Device;
            private readonly List<string> _Output = new List<string>();
            private readonly ManualResetEventSlim _Ready = new ManualResetEventSlim(false);

            /// <param name="port">The device end of the serial line.</param>
            /// <param name="options">Further options of the stand-in (see stubs/Device/Program.cs).</param>
            public DeviceStandIn(string port, string options = "")
            {
                  var exe = Path.Combine(Repository.Root, "stubs", "Device", "bin", Repository.Configuration, "Device.exe");
                  var startInfo = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\" {2}", exe, port, options));
                  startInfo.UseShellExecute = false;
                  startInfo.RedirectStandardOutput = true;
                  startInfo.RedirectStandardError = true;
                  startInfo.EnvironmentVariables["LD_PRELOAD"] = Repository.PtyShim;
                  _Device = new Process { StartInfo = startInfo };
                  _Device.OutputDataReceived += OnOutput;
                  _Device.ErrorDataReceived += OnOutput;
                  _Device.Start();
                  _Device.BeginOutputReadLine();
                  _Device.BeginErrorReadLine();

                  var stopwatch = Stopwatch.StartNew();
                  while (!_Ready.Wait(100))
                  {
                        if (_Device.HasExited || stopwatch.ElapsedMilliseconds > 30000)
                        {
                              Dispose();
                              throw new InvalidOperationException("The device stand-in did not open its port: " + Output);
                        }
                  }
            }

            /// <summary>
            /// Gets what the stand-in printed so far (its port, then one line per answered frame).
            /// </summary>
            public string Output
            {
                  get
                  {
                        lock (_Output)
                        {
                              return string.Join(Environment.NewLine, _Output);
                        }
                  }
            }

            public void Dispose()
            {
                  if (!_Device.HasExited)
                  {
                        _Device.Kill();
                        _Device.WaitForExit();
                  }
                  _Device.Dispose();
            }

            private void OnOutput(object sender, DataReceivedEventArgs e)
            {
                  if (e.Data == null)
                  {
                        return;
                  }
                  lock (_Output)
                  {
                        _Output.Add(e.Data);
                  }
                  if (e.Data.StartsWith("EV-200 stand-in on"))
                  {
                        _Ready.Set();
                  }
            }
      }
}
