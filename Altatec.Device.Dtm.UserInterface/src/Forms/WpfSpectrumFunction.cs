/*
 * Registers a WPF user-interface function under identifier 203, whose CreateControl gives the
 * framework a new WpfSpectrumControl each time it is called.
 */
using Altatec.Comm.Dtm.UserInterface;
using Fdt.Dtm.CommonComponent.Contract.Configuration;

namespace Altatec.Device.Dtm.UserInterface.Forms
{
    [DtmUserInterfaceFunction((int)Functions.HarmonicsSpectrumObserver)]
    [DtmUserInterfaceFunctionControl(Fdt.Deployment.UiControlType.Wpf)]
    public class WpfSpectrumFunction : GuiFunction
    {
        protected override IDtmFunctionControl CreateControl()
        {
            return new WpfSpectrumControl();
        }
    }
}
