/*
 * Defines the Get Variables exchange. The request carries a list of variable numbers as bytes, the
 * same type as DeviceVariables.Number, and the response carries a list of DeviceVariables objects.
 * Each list is stored by reference in the constructor and exposed through a read-only property.
 */
using System;
using System.Collections.Generic;
using Fdt.Dtm;

namespace Altatec.Device.Dtm.UserInterface.Messages
{
    /// <summary>
    /// "Get Variables" request.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public sealed class GetVariablesRequestMessage : DtmRequestMessage
    {
        public GetVariablesRequestMessage(List<Byte> lst)
            : base()
        {
            Lst = lst;
        }


        [System.Runtime.Serialization.DataMember]
        public List<byte> Lst { get; private set; }
    }

    /// <summary>
    /// "Get Variables" response.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public sealed class GetVariablesResponseMessage : DtmResponseMessage
    {
        public GetVariablesResponseMessage(List<Device.Dtm.Other.DeviceVariables> lst)
            : base()
        {
            Lst = lst;
        }

        [System.Runtime.Serialization.DataMember]
        public List<Device.Dtm.Other.DeviceVariables> Lst { get; private set; }
		
    }
}
