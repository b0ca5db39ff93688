// Stand-in for the FDT standard types of the Telralor protocol namespaces (Fdt.Communication.Telralor, Fdt.Telralor,
// FDT.Datatypes.Telralor.Dtm and the Telralor namespaces that the code only imports), written from their callers in
// this repository (the comm DTM's TelralorParser, the DTM configurations of both DTMs and the device DTM's
// CommunicationController and UserInterfaceConnector). The data classes just hold the values callers set and read.

using System;
using Fdt.Communication;

namespace Fdt.Communication.Telralor
{
    public class TelralorConnectRequest : ConnectRequest
    {
        public TelralorConnectRequest(Guid protocolId, Guid dtmSystemTag, TelralorDeviceAddress address)
        {
            ProtocolId = protocolId;
            DtmSystemTag = dtmSystemTag;
            Address = address;
        }

        public TelralorDeviceAddress Address { get; private set; }
    }

    public class TelralorConnectResponse : ConnectResponse
    {
        public TelralorDeviceAddress Address { get; set; }

        public int PreambleCount { get; set; }
    }

    public class TelralorDisconnectRequest : DisconnectRequest
    {
        public TelralorDisconnectRequest(Guid communicationReference)
        {
            CommunicationReference = communicationReference;
        }
    }

    public class TelralorTransactionRequest : TransactionRequest
    {
        public TelralorTransactionRequest(byte commandNumber)
        {
            CommandNumber = commandNumber;
        }

        public byte CommandNumber { get; private set; }

        public byte[] CommunicationData { get; set; }
    }

    public class TelralorTransactionResponse : TransactionResponse
    {
        // The third argument is passed as false by the only caller (TelralorParser) and read by nobody.
        public TelralorTransactionResponse(Guid communicationReference, byte commandNumber, bool flag, byte[] communicationData)
        {
            CommunicationReference = communicationReference;
            CommandNumber = commandNumber;
            CommunicationData = communicationData;
        }

        public byte CommandNumber { get; set; }

        public byte[] CommunicationData { get; set; }

        public TelralorStatus Status { get; set; }
    }

    public class TelralorStatus
    {
        public int? CommandStatus { get; set; }

        public int? CommunicationStatus { get; set; }

        public int DeviceStatus { get; set; }
    }

    public class TelralorDeviceAddress
    {
        public enum AddressingModeSelection
        {
            ShortFrameAddress
        }

        // A polling address alone means short-frame addressing (the device DTM connects this way; the comm DTM
        // writes its identification frame only for ShortFrameAddress).
        public TelralorDeviceAddress(int pollingAddress)
        {
            AddressingMode = AddressingModeSelection.ShortFrameAddress;
        }

        // The two strings are passed empty by the only caller (TelralorParser) and read by nobody.
        public TelralorDeviceAddress(int pollingAddress, string text1, string text2, AddressingModeSelection addressingMode, TelralorLongAddress longAddress)
        {
            AddressingMode = addressingMode;
            LongAddress = longAddress;
        }

        public AddressingModeSelection AddressingMode { get; private set; }

        public TelralorLongAddress LongAddress { get; private set; }
    }

    public class TelralorLongAddress
    {
        public TelralorLongAddress(byte address1, byte address2, byte address3, byte address4, byte address5)
        {
            Address1 = address1;
            Address2 = address2;
            Address3 = address3;
            Address4 = address4;
            Address5 = address5;
        }

        public byte Address1 { get; private set; }

        public byte Address2 { get; private set; }

        public byte Address3 { get; private set; }

        public byte Address4 { get; private set; }

        public byte Address5 { get; private set; }
    }
}

namespace Fdt.Telralor
{
    public static class TelralorFskInfo
    {
        // Any fixed value will do: the connect request and the bus categories of both DTMs take it from here.
        public static Guid ProtocolId { get; } = new Guid("5d0f3c6e-8a41-4b7e-9c2d-3e1a6f0b7d24");

        public static BusCategory CreateBusCategory(BusCategory.CategoryType type)
        {
            return new BusCategory(ProtocolId, type, "TELRALOR");
        }
    }
}

namespace FDT.Datatypes.Telralor.Dtm
{
    public class DeviceIdentValue<T>
    {
        public DeviceIdentValue(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }

    public class TelralorDeviceIdentInfo
    {
        public DeviceIdentValue<int?> DeviceTypeCode { get; set; }

        public DeviceIdentValue<int?> TelralorMajorRevisionNumber { get; set; }

        public DeviceIdentValue<int?> DeviceRevisionLevel { get; set; }

        public DeviceIdentValue<int?> SoftwareRevision { get; set; }

        public DeviceIdentValue<int?> HardwareRevisionLevel { get; set; }

        public DeviceIdentValue<int?> PhysicalSignalingCode { get; set; }

        public DeviceIdentValue<int?> DeviceFlags { get; set; }

        public DeviceIdentValue<int?> ManufacturerIdentificationCode { get; set; }

        public DeviceIdentValue<int?> DeviceProfile { get; set; }
    }
}

// Namespaces that the code imports without using a type from them (the comm DTM's TelralorParser.cs, the device
// DTM's CommunicationController.cs and UserInterfaceConnector.cs); each needs one type to exist.
namespace Fdt.Dtm.Telralor
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Dtm.Network.Telralor
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Fdt.Communication.Telralor.TelralorFsk
{
    internal static class NamespacePlaceholder
    {
    }
}
