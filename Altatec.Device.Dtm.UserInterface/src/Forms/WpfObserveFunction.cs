/*
 * Registers the observe function as a non-modal WPF screen and creates its control on request.
 */
using Altatec.Comm.Dtm.UserInterface;
using Fdt.Deployment;
using Fdt.Dtm.CommonComponent.Contract.Configuration;

namespace Altatec.Device.Dtm.UserInterface.Forms
{
    [DtmUserInterfaceFunctionControl(UiControlType.Wpf)]
    [DtmUserInterfaceFunction((int)Functions.VariablesObserver)]
    public class WpfObserveFunction : GuiFunction
    {
        protected override IDtmFunctionControl CreateControl()
        {
            // Each call returns a new control instance.
            return new WpfObserveControl();
        }
    }
}
