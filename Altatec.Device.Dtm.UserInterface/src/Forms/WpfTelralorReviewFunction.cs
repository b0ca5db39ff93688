/*
 * Registers the TELRALOR review function as a modal WPF screen and creates its control on request.
 */
using Altatec.Comm.Dtm.UserInterface;
using Fdt.Deployment;
using Fdt.Dtm.CommonComponent.Contract.Configuration;

namespace Altatec.Device.Dtm.UserInterface.Forms
{
    /// <summary>
    /// Of the three screens, only this one sets IsModal.
    /// </summary>
    [DtmUserInterfaceFunctionControl(UiControlType.Wpf, IsModal = true)]
    [DtmUserInterfaceFunction((int)Functions.TelralorReview)]
    public class WpfTelralorReviewFunction : GuiFunction
    {
        protected override IDtmFunctionControl CreateControl()
        {
            return new WpfTelralorReviewControl();
        }
    }
}
