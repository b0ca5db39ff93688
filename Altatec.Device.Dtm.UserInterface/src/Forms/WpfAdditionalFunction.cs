/*
 * Registers user-interface function 211 as a WPF GuiFunction whose only work is to build a
 * WpfAdditionalControl when the framework asks for its control. Unlike function 209, it does not
 * set IsModal on its control attribute.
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
    /// [DtmUserInterfaceFunction(211)]
    /// [DtmUserInterfaceFunctionControl(UiControlType.Wpf)]
    /// public partial class WpfAdditionalFunction : GuiFunction
    /// {
    ///    [...]
    /// }
    /// </code>
    /// </example>
    [DtmUserInterfaceFunctionAttribute(211)]
    [DtmUserInterfaceFunctionControl(Fdt.Deployment.UiControlType.Wpf)]
    public class WpfAdditionalFunction : GuiFunction
    {
        /// <summary>
        /// Creates the required UI control.
        /// </summary>
        /// <returns>The control, never null.</returns>
        protected override IDtmFunctionControl CreateControl()
        {
            // A new control is built on every call and nothing is cached here, so each call hands
            // the framework a separate WpfAdditionalControl instance.
            return new WpfAdditionalControl();
        }

    }
}
