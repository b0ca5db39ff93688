using System;

namespace Fdt.Dtm.CommonComponent.UserInterface.Container
{
    internal sealed partial class GuiFunctionManager
    {
        /// <summary>
        /// Starts the initialization of the custom code function: hands it the label of the DTM system GUI if the frame
        /// has already set one, takes its deadlock handler and calls IUserInterfaceFunction.BeginInitialize with the
        /// user interface function component of this container.
        /// </summary>
        /// <param name="progressCallback">Call back for progress indication.</param>
        /// <param name="asyncCallback">Callback for asynchronous operation termination.</param>
        /// <returns>Async call result of the custom code.</returns>
        private IAsyncResult BeginInitializeCustomCode(ProgressCallback progressCallback, AsyncCallback asyncCallback)
        {
            // Reading Value loads the custom code function named in the manifest.
            var customCodeFunction = CustomCodeFunction;
            m_DeadlockDetectedAction = customCodeFunction.PossibleDeadlockDetected;

            if (m_DtmSystemGuiLabel != null)
            { SetCustomCodeDtmSystemGuiLabel(); }

            return customCodeFunction.BeginInitialize(m_UserInterfaceFunctionComponentSignalAdapter, progressCallback, asyncCallback, null);
        }
    }
}
