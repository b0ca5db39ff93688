// The frame stand-in's project topology: the comm DTM with the EV-200 device DTM on its TELRALOR channel, and what
// the frame does with it: chooses the COM port as the comm DTM's settings screen does, takes both DTMs online (the
// device DTM with its device type check), offline, and releases them.

using System;
using System.Linq;
using Altatec.Comm.Dtm.UserInterface.Messages;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.InfoBuilder;

namespace Frame
{
    public sealed class FrameTopology
    {
        // The settings screen of the comm DTM (UI function 101), which chooses the COM port.
        private const int ComPortSettingsFunction = 101;

        private readonly CommunicationChannelProxy _Channel;

        /// <summary>
        /// Creates both DTMs and adds the device DTM to the comm DTM's channel.
        /// </summary>
        public FrameTopology(FrameApplication frame, string commDtmRootPath, TypeInfo commDtmType, string deviceDtmRootPath, TypeInfo deviceDtmType)
        {
            CommDtm = new HostedDtm("comm DTM", frame, commDtmRootPath, commDtmType);
            DeviceDtm = new HostedDtm("device DTM", frame, deviceDtmRootPath, deviceDtmType);
            Console.WriteLine("Both DTMs run: {0}, {1}", commDtmType.ProductName, deviceDtmType.ProductName);
            _Channel = CommDtm.AddChild(DeviceDtm);
            Console.WriteLine("device DTM added to the comm DTM's channel");
        }

        public HostedDtm CommDtm { get; private set; }
        public HostedDtm DeviceDtm { get; private set; }

        /// <summary>
        /// Gets the device type that a DTM supports (the one of its catalog).
        /// </summary>
        public static TypeInfo SupportedType(string dtmRootPath)
        {
            var infoBuilder = new DtmInfoBuilder();
            infoBuilder.Init(dtmRootPath, null, new FrameApplication());
            using (infoBuilder)
            {
                return infoBuilder.EndGetSupportedTypes(infoBuilder.BeginGetSupportedTypes((progress, state) => { }, null, null)).Single();
            }
        }

        /// <summary>
        /// Gives the comm DTM its serial port as the settings screen does: SetComPortRequestMessage.
        /// </summary>
        public void SetComPort(string port)
        {
            CommDtm.SendUiMessages(ComPortSettingsFunction, new SetComPortRequestMessage(port));
            Console.WriteLine("comm DTM: COM port {0}", port);
        }

        /// <summary>
        /// Enables communication on the comm DTM, then on the device DTM with the proxy of the comm DTM's channel;
        /// waits until the device DTM is online or its device type check rejected the device. True when online.
        /// </summary>
        public bool GoOnline()
        {
            CommDtm.Main.EnableCommunication(null, ConnectMode.Online);
            if (!CommDtm.WaitUntil(dtm => dtm.OnlineStates.Contains(OnlineState.Online)))
            {
                throw new TimeoutException("The comm DTM did not go online.");
            }

            DeviceDtm.Main.EnableCommunication2(_Channel, ConnectMode.Online, DeviceTypeCheckMode.PerformCheck);
            DeviceDtm.WaitUntil(dtm => dtm.OnlineStates.Contains(OnlineState.Online)
                || (dtm.DeviceTypeCheck == DeviceTypeCheckResult.DeviceTypeCheckRejected && dtm.OnlineStates.Contains(OnlineState.Disconnecting)));
            bool online = DeviceDtm.OnlineStates.Contains(OnlineState.Online);
            Console.WriteLine("device DTM: {0}, device type check {1}", online ? "online" : "not online",
                DeviceDtm.DeviceTypeCheck.HasValue ? DeviceDtm.DeviceTypeCheck.ToString() : "not reported");
            return online;
        }

        /// <summary>
        /// Goes offline: the device DTM first (it disconnects from the comm DTM's channel), then the comm DTM.
        /// </summary>
        public void GoOffline()
        {
            DeviceDtm.StopCommunication();
            Console.WriteLine("device DTM: offline");
            CommDtm.StopCommunication();
            Console.WriteLine("comm DTM: offline");
        }

        public void Release()
        {
            DeviceDtm.Release();
            CommDtm.Release();
        }
    }
}
