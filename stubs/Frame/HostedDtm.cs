// A DTM instance as the frame stand-in hosts it: DtmMain created on the DTM's root path and brought to its running
// state with a new dataset of the frame's storage stand-in; the frame keeps the online states and the device type
// check result that the DTM reports (IDtm2 events) and prints them.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Fdt;
using Fdt.Communication;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract.UserInterface.Messages;
using Fdt.Dtm.CommonComponent.Core;

namespace Frame
{
    public sealed class HostedDtm
    {
        private readonly List<OnlineState> _OnlineStates = new List<OnlineState>();

        /// <summary>
        /// Creates DtmMain for the DTM in its root path and initializes it with the device type of the catalog:
        /// Init, InitData with a new dataset, BeginConfiguration/EndConfiguration and Run.
        /// </summary>
        public HostedDtm(string name, FrameApplication frame, string dtmRootPath, TypeInfo type)
        {
            Name = name;
            Type = type;
            SystemTag = Guid.NewGuid();
            Main = new DtmMain();
            Main.OnlineStateChanged += OnOnlineStateChanged;
            Main.DeviceTypeCheckFinished += OnDeviceTypeCheckFinished;
            Main.Init(dtmRootPath, null, SystemTag, new UserInfo(), frame);
            Main.InitData(type.Id, new Dataset());
            Main.EndConfiguration(Main.BeginConfiguration(null, null, null));
            Main.Run();
        }

        public string Name { get; private set; }
        public TypeInfo Type { get; private set; }
        public Guid SystemTag { get; private set; }
        public DtmMain Main { get; private set; }

        /// <summary>
        /// Gets the online states that the DTM reported, in order.
        /// </summary>
        public OnlineState[] OnlineStates
        {
            get
            {
                lock (_OnlineStates)
                {
                    return _OnlineStates.ToArray();
                }
            }
        }

        /// <summary>
        /// Gets the device type check result that the DTM reported (null while none).
        /// </summary>
        public DeviceTypeCheckResult? DeviceTypeCheck { get; private set; }

        /// <summary>
        /// Sends messages to the DTM as its UI function does: the function is registered, each batch starts with the
        /// function's identification (whose response is dropped), then the function is unregistered.
        /// </summary>
        public DtmResponseMessage[] SendUiMessages(int functionId, params DtmRequestMessage[] requests)
        {
            var invokeId = Guid.NewGuid();
            Send(new GuiFunctionRegistrationRequestMessage(functionId, invokeId));
            try
            {
                return Send(new[] { new GuiFunctionIdentificationRequestMessage(functionId, invokeId) }.Concat(requests).ToArray()).Skip(1).ToArray();
            }
            finally
            {
                Send(new GuiFunctionUnregistrationRequestMessage(functionId, invokeId));
            }
        }

        /// <summary>
        /// Adds a child DTM to the (one) communication channel of this DTM, as a frame does when it builds its
        /// topology, and returns the proxy of the channel that the frame hands to the child.
        /// </summary>
        public CommunicationChannelProxy AddChild(HostedDtm child)
        {
            ISubTopology subTopology = Channel.SubTopology;
            if (!subTopology.EndValidateAddChild(subTopology.BeginValidateAddChild(child.Type, child.SystemTag, Guid.Empty, null, null)))
            {
                throw new InvalidOperationException(Name + " refuses the child " + child.Name + ".");
            }
            subTopology.EndChildAdded(subTopology.BeginChildAdded(child.Type, child.SystemTag, Guid.Empty, null, null));
            return new CommunicationChannelProxy(Channel);
        }

        /// <summary>
        /// Removes a child DTM from the communication channel of this DTM.
        /// </summary>
        public void RemoveChild(HostedDtm child)
        {
            ISubTopology subTopology = Channel.SubTopology;
            if (!subTopology.EndValidateRemoveChild(subTopology.BeginValidateRemoveChild(child.SystemTag, null, null)))
            {
                throw new InvalidOperationException(Name + " refuses to remove the child " + child.Name + ".");
            }
            subTopology.EndChildRemoved(subTopology.BeginChildRemoved(child.SystemTag, null, null));
        }

        /// <summary>
        /// Waits until the DTM has reported what the condition asks for; false after the timeout.
        /// </summary>
        public bool WaitUntil(Func<HostedDtm, bool> condition, int timeoutMilliseconds = 30000)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            lock (_OnlineStates)
            {
                while (!condition(this))
                {
                    var left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                    {
                        return false;
                    }
                    Monitor.Wait(_OnlineStates, left);
                }
                return true;
            }
        }

        /// <summary>
        /// Goes offline: BeginStopCommunication/EndStopCommunication, then DisableCommunication.
        /// </summary>
        public void StopCommunication()
        {
            Main.EndStopCommunication(Main.BeginStopCommunication(null, null, null));
            Main.DisableCommunication();
        }

        public void Release()
        {
            Main.EndRelease(Main.BeginRelease(false, null, null, null));
            Console.WriteLine("{0}: released", Name);
        }

        private ICommunicationChannel Channel
        {
            get { return Main.Channels.CommunicationChannels.Single().Value; }
        }

        private FdtList<DtmResponseMessage> Send(params DtmRequestMessage[] requests)
        {
            var messaging = Main.DtmUiMessaging;
            return messaging.EndSendMessages(messaging.BeginSendMessages(new FdtList<DtmRequestMessage>(requests), null, null, null));
        }

        private void OnOnlineStateChanged(Guid dtmSystemTag, OnlineState onlineState, CommunicationError error)
        {
            Console.WriteLine("{0}: online state {1}", Name, onlineState);
            lock (_OnlineStates)
            {
                _OnlineStates.Add(onlineState);
                Monitor.PulseAll(_OnlineStates);
            }
        }

        private void OnDeviceTypeCheckFinished(Guid dtmSystemTag, DeviceTypeCheckResult result)
        {
            Console.WriteLine("{0}: device type check {1}", Name, result);
            lock (_OnlineStates)
            {
                DeviceTypeCheck = result;
                Monitor.PulseAll(_OnlineStates);
            }
        }
    }
}
