/*
 * Registers a WPF user-interface function under identifier 205, whose CreateControl gives the
 * framework a new WpfOutputControl each time it is called.
 */
using Altatec.Comm.Dtm.UserInterface;
using Fdt.Dtm.CommonComponent.Contract.Configuration;

namespace Altatec.Device.Dtm.UserInterface.Forms
{
    [DtmUserInterfaceFunction((int)Functions.Output)]
    [DtmUserInterfaceFunctionControl(Fdt.Deployment.UiControlType.Wpf)]
    public class WpfOutputFunction : GuiFunction
    {
        protected override IDtmFunctionControl CreateControl()
        {
            return new WpfOutputControl();
        }
    }
}
