#region Imports

using Fdt.Dtm.Functions;
using Fdt.Dtm.Ui;
using Fdt.Exceptions;

#endregion

namespace Fdt.Dtm.CommonComponent.Contract.UserInterface
{
    /// <summary>
    /// IUserInterfaceFunctionController provides all necessary data for the correct initialization
    /// and setup of the user interface.
    /// Furthermore the interface allows updating the UI.
    /// 
    /// Please consider that the properties in this interface have to be implemented in a thread-save 
    /// manner. Since the interface is used by the Function Framework which runs functions in 
    /// a different thread than the UI messages are received in. The UI does call the methods in its
    /// thread which then might lead to conflicting situations where e.g. the Function Framework tries 
    /// to read out FunctionResult in the FunctionId property Getter method. The UI might currently try
    /// to set the result in the setter method and destroy the object in the meantime.
    /// This is how it was historically designed, where the interface was located in the Function framework.
    /// 
    /// </summary>
    public interface IUserInterfaceFunctionController
    {
        /// <summary>
        /// Gets the current function id
        /// </summary>
        int FunctionId { get; }

        /// <summary>
        /// Gets the unique id of the function instance
        /// </summary>
        System.Guid InvokeId { get; }

        /// <summary>
        /// Gets the transferred Data
        /// </summary>
        string InitData { get; }

        /// <summary>
        /// Gets whether the Function must show the Identification Area
        /// </summary>
        bool ShowIdentificationArea { get; }

        /// <summary>
        /// Requests the closing of the UserInterface, when all 
        /// values are applied / queued applied        
        /// </summary>
        void SendCloseRequest();

        /// <summary>
        /// Sets the Result of the UI
        /// </summary>
        /// <param name="functionResult">
        /// the transmitted result of the function
        /// This value is also a structured value which might contain a <see cref="MessageContainer"/>.
        /// Therefore this value must be available at <c>toolSession.Invoke</c> and can not be 
        /// removed before
        /// </param>
        void SetModalResult(FunctionResult functionResult);

        /// <summary>
        /// Registers standard actions of the function
        /// </summary>
        void SetStandardActions(FdtList<StandardActionItem> standardActionItems);

        /// <summary>
        /// Registers the application specific actions of the function
        /// </summary>
        void SetCustomActions(FdtList<ApplicationSpecificActionItem> customActionItems);

        void SetDataSource(DataSource currentDataSource);

        void SetParametersSummaryState(ParametersSummaryState currentParameterSummaryState);

        /// <summary>
        /// Tells the function, whether the device is in service mode
        /// If so, the function has to send a error message upon UI closing
        /// </summary>
        void SetServiceModeActive(bool serviceModeIsActive, string description); 
    }
}
