using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using static Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.CommonComponent.UserInterface;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Frame.Ui;
using System;
using Fdt.Dtm.CommonComponent.Core.Managers;

namespace Fdt.Dtm.CommonComponent.UserInterface.Container
{
    /// <summary>
    /// Adapter class.
    /// </summary>
    internal class UserInterfaceFunctionComponentSignalAdapter : IUserInterfaceFunctionComponent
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
        /// Initializes a new instance of the <see cref="UserInterfaceFunctionComponentSignalAdapter"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="interactionController">The interaction controller.</param>
        /// <exception cref="System.ArgumentNullException">
        /// logger
        /// or
        /// interactionController
        /// </exception>
        public UserInterfaceFunctionComponentSignalAdapter(DtmLogger logger, InteractionController<InteractionControllerState> interactionController)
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
        /// Gets the logger.
        /// </summary>
        /// <value>The logger.</value>
        public IDtmLogger Logger
        {
            get { return IUserInterfaceComponent.Logger.Get.Execute(_Logger, _InteractionController.IncomingSignalConnector, true); }
        }

        /// <summary>
        /// Gets the function.
        /// </summary>
        /// <value>The function.</value>
        public Contract.UserInterface.IUserInterfaceFunctionController Function
        {
            get { return IUserInterfaceComponent.Function.Get.Execute(_Logger, _InteractionController.IncomingSignalConnector, true); }
        }

        /// <summary>
        /// Gets the DTM operation.
        /// </summary>
        /// <value>The DTM operation.</value>
        public IDtmOperationController DtmOperation
        {
            get { return IUserInterfaceComponent.DtmOperation.Get.Execute(_Logger, _InteractionController.IncomingSignalConnector, true); }
        }

        /// <summary>
        /// Gets the DTM ui messaging.
        /// </summary>
        /// <value>The DTM ui messaging.</value>
        public IDtmUiMessaging DtmUiMessaging
        {
            get { return IUserInterfaceComponent.DtmUiMessaging.Get.Execute(_Logger, _InteractionController.IncomingSignalConnector, true); }
        }

        /// <summary>
        /// Gets the frame ui.
        /// </summary>
        /// <value>The frame ui.</value>
        public IFrameUi FrameUi
        {
            get { return IUserInterfaceComponent.FrameUi.Get.Execute(_Logger, _InteractionController.IncomingSignalConnector, true); }
        }

        /// <summary>
        /// Gets the DTM root path.
        /// </summary>
        /// <value>The DTM root path.</value>
        public string DtmRootPath
        {
            get { return IUserInterfaceComponent.DtmRootPath.Get.Execute(_Logger, _InteractionController.IncomingSignalConnector, true); }
        }

        /// <summary>
        /// Gets the user info.
        /// </summary>
        /// <returns></returns>
        public global::Fdt.UserInfo GetUserInfo()
        {
            return IUserInterfaceComponent.GetUserInfo.Execute(_Logger, _InteractionController.IncomingSignalConnector, true);
        }

        /// <summary>
        /// Gets the type of the DTM.
        /// </summary>
        /// <returns></returns>
        public global::Fdt.TypeInfo GetDtmTypeInfo()
        {
            return IUserInterfaceComponent.GetDtmTypeInfo.Execute(_Logger, _InteractionController.IncomingSignalConnector, true);
        }
    }
}
