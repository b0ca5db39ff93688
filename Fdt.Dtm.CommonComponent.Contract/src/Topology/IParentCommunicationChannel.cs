using Fdt.BusOffered;
using System.Collections.Generic;

namespace Fdt.Dtm.CommonComponent.Contract.Topology
{
      /// <summary>
      /// This interface allows the communication with the parent DTM's communication channel
      /// </summary>
      /// <remarks>FDT2 specific type.</remarks>
      public interface IParentCommunicationChannel
      {
            IParentCommunication Communication { get; }

            /// <summary>
            /// Holds the bus specific scanning methods.
            /// </summary>
            Fdt.Communication.IScanning Scanning { get; }

            /// <summary>
            /// Holds the subscription methods
            /// </summary>
            Fdt.Communication.ISubscription Subscription { get; }

            /// <summary>
            /// List of Busses supported and handled by the Frame (determined from Service ID and SP ID DD section)
            /// </summary>
            IEnumerable<BusCategory> SupportedProtocols { get; }

            /// <summary>
            /// This member allows to set and get the setting, whether parallel or sequential device communication is performed. Sequential process device access produces less bus load, but will require more time for execution of operations like transaction request or browsing the device.
            /// </summary>
            bool UseSequentialCommunication { get; set; }
      }
}
