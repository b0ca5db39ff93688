/*
 * Contract through which GuiFunction drives its control. GuiFunction calls SetFunction right after
 * creating the control and OnDtmSystemGuiLabelChanged whenever the label is set.
 */
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.Functions;
using Fdt.Dtm.Ui;
using Fdt;
using System;

namespace Altatec.Comm.Dtm.UserInterface
{
    //
    // Summary:
    //     The DtmFunctionControl interface specifies the core methods to be supported
    //     by a UI function control.
    public interface IDtmFunctionControl
    {
        /// <summary>
        /// Called with no argument; implementations read the new label from the function passed to
        /// SetFunction.
        /// </summary>
        void OnDtmSystemGuiLabelChanged();
        void OnDtmFunctionInit();
        void OnDtmFunctionClose(ProgressCallback progress, object asyncState);
        void OnDtmSpecificEventOccurred(DtmEventMessage eventMessage);
        void InvokeStandardAction(StandardActionId action);
        void InvokeCustomAction(int actionId);
        void DispatchCall(Action action, bool synchronously = false);
        /// <summary>
        /// Receives the owning function; WpfSettings expects it to be a WpfSettingsFunction.
        /// </summary>
        void SetFunction(IUserInterfaceFunction function);
        void OnUseOfOnlineFunctionAllowedChanged(bool allowed, string errorMessage);
    }
}
