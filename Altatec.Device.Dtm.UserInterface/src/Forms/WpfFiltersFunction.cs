/*
 * Registers the filters function as a non-modal WPF screen and creates its control on request.
 */
using Altatec.Comm.Dtm.UserInterface;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Deployment;

namespace Altatec.Device.Dtm.UserInterface.Forms
{
    [DtmUserInterfaceFunctionControl(UiControlType.Wpf)]
    [DtmUserInterfaceFunction((int)Functions.Filters)]    
    public class WpfFiltersFunction: GuiFunction
    {
        protected override IDtmFunctionControl CreateControl()
        {
            // Each call builds a new control; nothing is cached.
            return new WpfFiltersControl();
        }
    }
}
