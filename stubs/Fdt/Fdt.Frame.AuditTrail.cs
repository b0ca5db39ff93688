// Stand-in for the FDT standard types of the namespace Fdt.Frame.AuditTrail, written from their callers in this
// repository (Core Managers/LifetimeManager.cs, which checks the notifications before it passes them to the frame).

namespace Fdt.Frame.AuditTrail
{
    public class AuditTrailNotification
    {
        public void Verify()
        {
        }
    }

    public class ParameterChangeNotification : AuditTrailNotification
    {
        public AuditTrailParameter BeforeChange { get; set; }

        public AuditTrailParameter AfterChange { get; set; }
    }

    // The caller reads only the name of the parameter before and after the change.
    public class AuditTrailParameter
    {
        public string Name { get; set; }
    }
}
