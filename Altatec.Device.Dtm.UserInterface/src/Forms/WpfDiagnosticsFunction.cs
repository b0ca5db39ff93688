/*
 * Registers a WPF user-interface function under identifier 208, whose CreateControl gives the
 * framework a new WpfDiagnosticsControl each time it is called.
 */
using Altatec.Device.Dtm.UserInterface.Forms;
using Fdt.Dtm.CommonComponent.Contract.Configuration;

namespace Altatec.Device.Dtm.UserInterface.Forms
{
    [DtmUserInterfaceFunction((int)Functions.DeviceObserver)]
    [DtmUserInterfaceFunctionControl(Fdt.Deployment.UiControlType.Wpf)]
    public class WpfDiagnosticsFunction : GuiFunction
    {
        protected override Altatec.Comm.Dtm.UserInterface.IDtmFunctionControl CreateControl()
        {
            return new WpfDiagnosticsControl();
        }
    }
}
