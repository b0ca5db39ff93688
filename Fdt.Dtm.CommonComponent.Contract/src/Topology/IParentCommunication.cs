using Fdt.Communication;

namespace Fdt.Dtm.CommonComponent.Contract.Topology
{
      /// <summary>
      /// Provides a common set of methods for physical connection handling.
      /// </summary>
      public interface IParentCommunication : ICommunication
      {
            /// <summary>
            /// Gets the registered device type check result for this scan
            /// </summary>
            void SetDeviceTypeCheckResult(DeviceTypeCheckResult checkResult);
      }
}
