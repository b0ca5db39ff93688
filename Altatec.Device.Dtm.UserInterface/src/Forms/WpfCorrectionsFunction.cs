/*
 * Registers a WPF user-interface function under identifier 206, whose CreateControl gives the
 * framework a new WpfCorrectionsControl each time it is called.
 */
using Altatec.Device.Dtm.UserInterface.Forms;
using Fdt.Dtm.CommonComponent.Contract.Configuration;

namespace Altatec.Device.Dtm.UserInterface.Forms
{
    [DtmUserInterfaceFunction((int)Functions.Corrections)]
    [DtmUserInterfaceFunctionControl(Fdt.Deployment.UiControlType.Wpf)]
    public class WpfCorrectionsFunction :GuiFunction
    {
        protected override Altatec.Comm.Dtm.UserInterface.IDtmFunctionControl CreateControl()
        {
            return new WpfCorrectionsControl();
        }
    }
}
