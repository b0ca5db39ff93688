/*
 * Declares the lifecycle states of a static function, grouped into operative, inhibited and
 * released phases.
 */
#region Using-Directives
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.StaticFunctions2;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
using Fdt.Utilities;
#endregion

namespace Fdt.Dtm.CommonComponent.Core.StaticFunctions2
{
    #region Enums

    /// <summary>
    /// Idle is the only operative state and Running the only inhibited one, while the released
    /// phase passes through Releasing before Released.
    /// </summary>
    internal enum StaticFunction2State
    {
        #region Operative

        Idle,

        #endregion

        #region Inhibited

        Running,

        #endregion

        #region Released

        Releasing,
        Released,

        #endregion
    }
    #endregion
}
