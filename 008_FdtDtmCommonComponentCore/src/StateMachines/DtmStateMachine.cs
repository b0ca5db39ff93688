using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.StateMachines;

namespace Fdt.Dtm.CommonComponent.Core.StateMachines
{
    internal sealed partial class DtmStateMachine : FdtStateMachine<DtmState, ISignalType>
    {
        public DtmStateMachine(DtmLogger logger = null)
        {
            Logger = logger;
            Configure();
        }

        public bool BeginConfigurationSucceed { get; set; }

        public bool CustomConfigurationAllowed { get; set; }
    }
}
