using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Core.Signals;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.UserInterface;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.Functions;
using Fdt.Dtm.Ui;
using System;
using Fdt.Dtm.CommonComponent.Core.Managers;

namespace Fdt.Dtm.CommonComponent.UserInterface.Container
{
    /// <summary>
    /// Adapter class.
    /// </summary>
    internal class UserInterfaceFunctionControllerSignalAdapter : Contract.UserInterface.IUserInterfaceFunctionController
    {
        /// <summary>
        /// The DTM logger
        /// </summary>
        private readonly DtmLogger _Logger;
        /// <summary>
        /// The interaction controller
        /// </summary>
        private readonly InteractionController<InteractionControllerState> _InteractionController;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserInterfaceFunctionControllerSignalAdapter"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="interactionController">The interaction controller.</param>
        /// <exception cref="System.ArgumentNullException">
        /// logger
        /// or
        /// interactionController
        /// </exception>
        public UserInterfaceFunctionControllerSignalAdapter(DtmLogger logger, InteractionController<InteractionControllerState> interactionController)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (interactionController == null)
            {
                throw new ArgumentNullException("interactionController");
            }

            _Logger = logger;
            _InteractionController = interactionController;
        }

        /// <summary>
        /// Gets the function id.
        /// </summary>
        /// <value>The function id.</value>
        public int FunctionId
        {
            get { return IUserInterfaceFunctionController.FunctionId.Get.Execute(_Logger, _InteractionController.IncomingSignalConnector, true); }
        }

        /// <summary>
        /// Gets the invoke id.
        /// </summary>
        /// <value>The invoke id.</value>
        public Guid InvokeId
        {
            get { return IUserInterfaceFunctionController.InvokeId.Get.Execute(_Logger, _InteractionController.IncomingSignalConnector, true); }
        }

        /// <summary>
        /// Gets the initialize data.
        /// </summary>
        /// <value>The initialize data.</value>
        public string InitData
        {
            get { return IUserInterfaceFunctionController.InitData.Get.Execute(_Logger, _InteractionController.IncomingSignalConnector, true); }
        }

        /// <summary>
        /// Gets a value indicating whether [show identification area].
        /// </summary>
        /// <value><c>true</c> if [show identification area]; otherwise, <c>false</c>.</value>
        public bool ShowIdentificationArea
        {
            get { return IUserInterfaceFunctionController.ShowIdentificationArea.Get.Execute(_Logger, _InteractionController.IncomingSignalConnector, true); }
        }

        /// <summary>
        /// Sends the close request.
        /// </summary>
        public void SendCloseRequest()
        {
            IUserInterfaceFunctionController.SendCloseRequest.Execute(_Logger, _InteractionController.IncomingSignalConnector, true);
        }

        /// <summary>
        /// Sets the modal result.
        /// </summary>
        /// <param name="functionResult">The function result.</param>
        public void SetModalResult(FunctionResult functionResult)
        {
            var s = new IUserInterfaceFunctionController.SetModalResultParameters(functionResult);
            IUserInterfaceFunctionController.SetModalResult.Execute(s, _Logger, _InteractionController.IncomingSignalConnector, true);
        }

        /// <summary>
        /// Sets the standard actions.
        /// </summary>
        /// <param name="standardActionItems">The standard action items.</param>
        public void SetStandardActions(FdtList<StandardActionItem> standardActionItems)
        {
            var s = new IUserInterfaceFunctionController.SetStandardActionsParameters(standardActionItems);
            IUserInterfaceFunctionController.SetStandardActions.Execute(s, _Logger, _InteractionController.IncomingSignalConnector, true);
        }

        /// <summary>
        /// Sets the custom actions.
        /// </summary>
        /// <param name="customActionItems">The custom action items.</param>
        public void SetCustomActions(FdtList<ApplicationSpecificActionItem> customActionItems)
        {
            var s = new IUserInterfaceFunctionController.SetCustomActionsParameters(customActionItems);
            IUserInterfaceFunctionController.SetCustomActions.Execute(s, _Logger, _InteractionController.IncomingSignalConnector, true);
        }

        /// <summary>
        /// Sets the data source.
        /// </summary>
        /// <param name="currentDataSource">The current data source.</param>
        public void SetDataSource(DataSource currentDataSource)
        {
            var s = new IUserInterfaceFunctionController.SetDataSourceParameters(currentDataSource);
            IUserInterfaceFunctionController.SetDataSource.Execute(s, _Logger, _InteractionController.IncomingSignalConnector, true);
        }

        /// <summary>
        /// Sets the state of the parameters summary.
        /// </summary>
        /// <param name="currentParameterSummaryState">State of the current parameter summary.</param>
        public void SetParametersSummaryState(ParametersSummaryState currentParameterSummaryState)
        {
            var s = new IUserInterfaceFunctionController.SetParametersSummaryStateParameters(currentParameterSummaryState);
            IUserInterfaceFunctionController.SetParametersSummaryState.Execute(s, _Logger, _InteractionController.IncomingSignalConnector, true);
        }

        /// <summary>
        /// Sets the service mode active.
        /// </summary>
        /// <param name="serviceModeIsActive">if set to <c>true</c> [service mode is active].</param>
        /// <param name="description">The description.</param>
        public void SetServiceModeActive(bool serviceModeIsActive, string description)
        {
            var s = new IUserInterfaceFunctionController.SetServiceModeActiveParameters(serviceModeIsActive, description);
            IUserInterfaceFunctionController.SetServiceModeActive.Execute(s, _Logger, _InteractionController.IncomingSignalConnector, true);
        }
    }
}
