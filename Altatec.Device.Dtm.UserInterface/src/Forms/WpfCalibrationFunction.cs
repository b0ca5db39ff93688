/*
 * Registers user-interface function 209 as a modal WPF GuiFunction that hosts the calibration
 * wizard. The framework calls CreateControl to get the wizard control, and GuiFunction is the type
 * that control casts its stored function to when it sends messages, sets its modal result and asks
 * to close.
 */
using Altatec.Comm.Dtm.UserInterface;
namespace Altatec.Device.Dtm.UserInterface.Forms
{
    using Fdt.Dtm;
    using Fdt.Dtm.CommonComponent.Contract.Configuration;
    using Fdt.Dtm.CommonComponent.Infrastructure;
    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
    using Fdt.Dtm.Functions;
    using Fdt.Dtm.UserInterfaceServices.DtmOperations;
    using Fdt.Exceptions;
    using Fdt.Interfaces;

    /// <summary>
    /// A simple GUI function usable as single function or as sub-function of the common DTM parameter function.
    /// It is created in accordance to the method reference <see cref="DtmUserInterfaceFunctionAttribute"/>.  
    /// </summary>
    /// <example>
    /// DECLARATION:<br/>
    /// <code language="C#" title="User interface function declaration">
    /// [DtmUserInterfaceFunction(209)]
    /// [DtmUserInterfaceFunctionControl(UiControlType.Wpf, IsModal = true)]
    /// public partial class WpfCalibrationFunction : GuiFunction
    /// {
    ///    [...]
    /// }
    /// </code>
    /// </example>
    [DtmUserInterfaceFunctionAttribute(209)]
    [DtmUserInterfaceFunctionControl(Fdt.Deployment.UiControlType.Wpf, IsModal = true)]
    public class WpfCalibrationFunction : GuiFunction
    {
        /// <summary>
        /// Creates the required UI control.
        /// </summary>
        /// <returns>The control, never null.</returns>
        protected override IDtmFunctionControl CreateControl()
        {
            // A new control is returned on every call; its sends reach the device only after
            // SetFunction has stored a GuiFunction in it.
            return new WpfCalibrationControl();
        }

    }
}
