/*
 * Declares the two process-image validation signals. BeginValidateProcessImage is processed
 * asynchronously and CancelValidateProcessImage carries no flags. Both are bound to
 * IProcessImageValidation through their generic argument.
 */
using Fdt.Dtm.DataAccess;
using Fdt.Frame;
using Fdt.Frame.Storage;
using Fdt.Frame.TopologyManagement;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
    /// <summary> 
    /// <para>Signals for the IProcessImageValidation interface.</para>
    /// </summary>
    internal static partial class FdtSignal
    {

        internal static partial class Frame
        {
            /// <summary>
            /// The Begin/Cancel pair follows the same pattern as the DTM proxy services: only the
            /// Begin form is flagged ProcessAsynchronously.
            /// </summary>
            internal class IProcessImageValidation
            {
                /// <summary>
                /// <para>Signal for the IProcessImageValidation.BeginValidateProcessImage method.</para> 
                /// </summary>
                public static readonly ActionSignalType<FdtSignal.Frame.IProcessImageValidation> BeginValidateProcessImage =
                    new ActionSignalType<FdtSignal.Frame.IProcessImageValidation>("BeginValidateProcessImage", SignalFeatures.ProcessAsynchronously);
                /// <summary>
                /// <para>Signal for the IProcessImageValidation.CancelValidateProcessImage method.</para> 
                /// </summary>
                public static readonly ActionSignalType<FdtSignal.Frame.IProcessImageValidation> CancelValidateProcessImage =
                    new ActionSignalType<FdtSignal.Frame.IProcessImageValidation>("CancelValidateProcessImage");
            }
        }
    }
}
