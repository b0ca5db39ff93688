/*
 * Declares the single audit-trail signal, Notification. It is an action signal flagged both to be
 * processed asynchronously and to wait on shutdown.
 */
using Fdt.Dtm.DataAccess;
using Fdt.Frame;
using Fdt.Frame.Storage;
using Fdt.Frame.TopologyManagement;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
    /// <summary> 
    /// <para>Signals for the IAuditTrail interface.</para>
    /// </summary>
    internal static partial class FdtSignal
    {

        internal static partial class Frame
        {
            /// <summary>
            /// The two SignalFeatures values are joined with a bitwise OR, so Notification carries
            /// both ProcessAsynchronously and WaitOnShutdown. It is the only signal in these
            /// declarations with WaitOnShutdown.
            /// </summary>
            internal class IAuditTrail
            {
                /// <summary>
                /// <para>Signal for the IAuditTrail.Notification method.</para>  
                /// </summary>
                public static readonly ActionSignalType<FdtSignal.Frame.IAuditTrail> Notification =
                    new ActionSignalType<FdtSignal.Frame.IAuditTrail>("Notification", SignalFeatures.ProcessAsynchronously|SignalFeatures.WaitOnShutdown);
            }
        }
    }
}
