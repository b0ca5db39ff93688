/*
 * Implements IFunctionController by turning each call into a FunctionController signal and running
 * it through the interaction controller's incoming signal connector, logging through the given
 * logger. Both dependencies are checked for null and stored once in the constructor, so every call
 * on an instance goes through the same connector and logger. Neither method returns a value to its
 * caller.
 */
using System;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.Functions;
using FunctionControllerSignals = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.IFunctionController;

namespace Fdt.Dtm.CommonComponent.Core.Managers.FunctionManagement
{
  internal sealed class FunctionControllerSignalAdapter : IFunctionController
  {
    private readonly  DtmLogger _Logger;
    private readonly InteractionController<InteractionControllerState> _InteractionController;

    #region construction 

    public FunctionControllerSignalAdapter(DtmLogger logger,  InteractionController<InteractionControllerState> interactionController)
    {
      // Rejecting null here means the signal methods below can use both fields without checking
      // them again.
      if (logger == null) throw new ArgumentNullException("logger");
      if (interactionController == null) throw new ArgumentNullException("interactionController");

      _Logger = logger;
      _InteractionController = interactionController;
    }

    #endregion


    public void SetFunctions(FunctionInfo functionInfo)
    {
      // The overload without a role forwards to the role-aware one with
      // DeviceRoleContainer.DefaultRoleId, so both overloads send the same SetFunctions signal.
      SetFunctions(functionInfo, DeviceRoleContainer.DefaultRoleId);
    }

    public void SetFunctions(FunctionInfo functionInfo, Guid roleId)
    {
      // The function info and role travel together as one parameter object, so the receiver gets
      // both in a single signal.
      var parameters =
        new FunctionControllerSignals.SetFunctionsParameters(functionInfo, roleId);
      // VoidSignalResult as the result type means nothing comes back from the signal to the
      // caller.
      SignalExecutionExtension.Execute<FunctionControllerSignals, FunctionControllerSignals.SetFunctionsParameters, VoidSignalResult>(
        FunctionControllerSignals.SetFunctions, parameters, _Logger, _InteractionController.IncomingSignalConnector, true);
    }

    public void SendUiFunctionEvent(DtmEventMessage eventMessage)
    {
      // Only the event message is packed; no role is attached to this signal.
      var parameters = new FunctionControllerSignals.SendUiFunctionEventParameters(eventMessage);
      SignalExecutionExtension.Execute<FunctionControllerSignals, FunctionControllerSignals.SendUiFunctionEventParameters, VoidSignalResult>(
        FunctionControllerSignals.SendUiFunctionEvent, parameters, _Logger, _InteractionController.IncomingSignalConnector, true);
    }
  }
}
