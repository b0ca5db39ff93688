/*
 * Registers the observe function as a non-modal WPF screen and creates its control on request.
 */
using Fdt.Deployment;
using Fdt.Dtm.CommonComponent.Contract.Configuration;

namespace Altatec.Device.Dtm.UserInterface.Forms
{
    [DtmUserInterfaceFunctionControl(UiControlType.WpfControl)]
    [DtmUserInterfaceFunction((int)FunctionType.Observe)]
    public class WpfObserveFunction : GuiFunction
    {
        protected override IDtmFunctionControl CreateControl()
        {
            // Each call returns a new control instance.
            return new WpfObserveControl();
        }
    }
}
