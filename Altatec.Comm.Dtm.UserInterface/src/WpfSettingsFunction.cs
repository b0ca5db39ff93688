/*
 * Registers UI function 101 with a WPF control type, and creates a new WpfSettings control on each
 * CreateControl call.
 */
using Altatec.Comm.Dtm.UserInterface.Forms;
using Fdt.Dtm.CommonComponent.Contract.Configuration;

namespace Altatec.Comm.Dtm.UserInterface
{
    [DtmUserInterfaceFunction(101)]
    [DtmUserInterfaceFunctionControl(Fdt.Deployment.UiControlType.Wpf)]
    public class WpfSettingsFunction : GuiFunction
    {
        protected override IDtmFunctionControl CreateControl()
	    {
            return new WpfSettings();
	    }
    }
}
