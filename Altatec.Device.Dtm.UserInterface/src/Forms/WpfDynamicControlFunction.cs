/*
 * Registers a WPF user-interface function under identifier 202, whose CreateControl gives the
 * framework a new WpfDynamicControl each time it is called.
 */
using Altatec.Device.Dtm.UserInterface.Forms;
using Fdt.Dtm.CommonComponent.Contract.Configuration;

namespace Altatec.Device.Dtm.UserInterface.Forms
{
    [DtmUserInterfaceFunction((int)Functions.DynamicObserver)]
    [DtmUserInterfaceFunctionControl(Fdt.Deployment.UiControlType.Wpf)]
    public class WpfDynamicControlFunction : GuiFunction
    {
        protected override Altatec.Comm.Dtm.UserInterface.IDtmFunctionControl CreateControl()
        {
            return new WpfDynamicControl();
        }
    }
}
