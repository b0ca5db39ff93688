/*
 * Registers the TELRALOR review function as a modal WPF screen and creates its control on request.
 */
using Fdt.Deployment;
using Fdt.Dtm.CommonComponent.Contract.Configuration;

namespace Altatec.Device.Dtm.UserInterface.Forms
{
    /// <summary>
    /// Of the three screens, only this one sets IsModal.
    /// </summary>
    [DtmUserInterfaceFunctionControl(UiControlType.WpfControl, IsModal = true)]
    [DtmUserInterfaceFunction((int)FunctionType.TelralorReview)]
    public class WpfTelralorReviewFunction : GuiFunction
    {
        protected override IDtmFunctionControl CreateControl()
        {
            return new WpfTelralorReviewControl();
        }
    }
}
