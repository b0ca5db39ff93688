/*
 * Defines the data-contract messages exchanged between the user interface and the device side.
 * They cover a Get Dynamic request with no payload and its response, a Set Dynamic request and
 * response, Set Zero and Set Gain pairs that each carry a single float Current, and a diagnostics
 * event with two ints. Every payload is set once in the constructor through private setters and is
 * read-only afterwards, and the DataMember attributes mark the properties a DataContractSerializer
 * includes. Requests derive from DtmRequestMessage, responses from DtmResponseMessage, and the
 * event from DtmEventMessage.
 */
using Fdt.Dtm;

namespace Altatec.Device.Dtm.UserInterface.Messages
{
    /// <summary>
    /// "Get Dynamic" request.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public sealed class GetDynamicRequestMessage : DtmRequestMessage
    {
        /// <summary>
        /// Carries no data; the four bytes come back in GetDynamicResponseMessage.
        /// </summary>
        public GetDynamicRequestMessage() : base()
        {
        }
    }

    /// <summary>
    /// "Get Dynamic" response.
    /// </summary>

    [System.Runtime.Serialization.DataContract]
    public sealed class GetDynamicResponseMessage : DtmResponseMessage
    {
        /// <summary>
        /// Stores the four bytes PV, SV, TV and QV in that order. The Set Dynamic request and
        /// response use the same shape, so values read here can be sent back unchanged.
        /// </summary>
        public GetDynamicResponseMessage(byte pv, byte sv, byte tv, byte qv)
            : base()
        {
            PV = pv;
            SV = sv;
            TV = tv;
            QV = qv;
        }

        [System.Runtime.Serialization.DataMember]
        public byte PV { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public byte SV { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public byte TV { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public byte QV { get; private set; }
    }

    /// <summary>
    /// "Set Dynamic" request.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public sealed class SetDynamicRequestMessage : DtmRequestMessage
    {
        /// <summary>
        /// Sends the same four-byte layout that the Get Dynamic response returned.
        /// </summary>
        public SetDynamicRequestMessage(byte pv, byte sv, byte tv, byte qv)
            : base()
        {
            PV = pv;
            SV = sv;
            TV = tv;
            QV = qv;
        }

        [System.Runtime.Serialization.DataMember]
        public byte PV { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public byte SV { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public byte TV { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public byte QV { get; private set; }
    }

    /// <summary>
    /// "Set Dynamic" response.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public sealed class SetDynamicResponseMessage : DtmResponseMessage
    {
        /// <summary>
        /// The response repeats the request's four-byte layout.
        /// </summary>
        public SetDynamicResponseMessage(byte pv, byte sv, byte tv, byte qv)
            : base()
        {
            PV = pv;
            SV = sv;
            TV = tv;
            QV = qv;
        }

        [System.Runtime.Serialization.DataMember]
        public byte PV { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public byte SV { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public byte TV { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public byte QV { get; private set; }
    }




    /// <summary>
    /// "Set Zero" request.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public sealed class SetZeroRequestMessage : DtmRequestMessage
    {
        /// <summary>
        /// Current is the only payload, and SetZeroResponseMessage carries the same single float.
        /// </summary>
        public SetZeroRequestMessage(float current)
            : base()
        {
            Current = current;
        }


        [System.Runtime.Serialization.DataMember]
        public float Current { get; private set; }
    }

    /// <summary>
    /// "Set Zero" responsе.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public sealed class SetZeroResponseMessage : DtmResponseMessage
    {
        public SetZeroResponseMessage(float current)
            : base()
        {
            Current = current;
        }


        [System.Runtime.Serialization.DataMember]
        public float Current { get; private set; }
    }

    /// <summary>
    /// "Set Gain" request.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public sealed class SetGainRequestMessage : DtmRequestMessage
    {
        /// <summary>
        /// Mirrors the Set Zero pair with its own types, so a handler tells zero from gain by the
        /// message class, not by the value.
        /// </summary>
        public SetGainRequestMessage(float current)
            : base()
        {
            Current = current;
        }


        [System.Runtime.Serialization.DataMember]
        public float Current { get; private set; }
    }

    /// <summary>
    /// "Set Gain" response.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public sealed class SetGainResponseMessage : DtmResponseMessage
    {
        public SetGainResponseMessage(float current)
            : base()
        {
            Current = current;
        }


        [System.Runtime.Serialization.DataMember]
        public float Current { get; private set; }
    }
	
	
	
	    /// <summary>
    /// Device specific event about diagnostic information.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public sealed class DiagnosticsEventMessage : DtmEventMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DiagnosticsEventMessage"/> class.
        /// </summary>
        /// <param name="errors">Errors of device.</param>
        /// <param name="diag">Diagnostics of device.</param>
        public DiagnosticsEventMessage(int errors, int diag)
        {
            // Both values are stored as given and can be read only through their properties.
            Errors = errors;
            Diag = diag;
        }

        /// <summary>
        /// Device diagnostic information.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int Errors { get; private set; }
        [System.Runtime.Serialization.DataMember]
        public int Diag { get; private set; }
    }
}
