using Fdt.Dtm.Functions;
using Fdt.Dtm.Ui;

namespace Fdt.Dtm.CommonComponent.Contract.UserInterface
{
      /// <summary>
      /// Is implemented by the DTM to provide a user interface function.
      /// </summary>
      public interface IUserInterfaceFunction
      {
            /// <summary>
            /// This operation initializes the user interface.
            /// </summary>
            /// <param name="userInterfaceFunctionComponent">The user interface function component.</param>
            /// <param name="progress">The progress callback.</param>
            /// <param name="callback">The async callback.</param>
            /// <remarks>The parent object provides a reference to the Frame application, so that the DTM is able to query information,
            /// to instantiate new DTMs dynamically if necessary and to communicate with them.</remarks>
            System.IAsyncResult BeginInitialize(IUserInterfaceFunctionComponent userInterfaceFunctionComponent, ProgressCallback progress, System.AsyncCallback callback, object asyncState);

            void EndInitialize(System.IAsyncResult asyncResult);

            /// <summary>
            /// Creates a control for the function.
            /// </summary>
            /// <returns>The object to create the user interface for.</returns>
            object CreateControl();

            /// <summary>
            /// Method is executed after the user interface has been loaded.
            /// </summary>
            /// <remarks>
            /// Method can be used to perform An actions after the UI is fully loaded, e.g. running a wizard.
            /// This method will be called after the CreateControl method.
            /// </remarks>
            void ControlLoaded();

            /// <summary>
            /// Closes the user interface.
            /// </summary>
            System.IAsyncResult BeginClose(ProgressCallback progress, System.AsyncCallback callback, object asyncState);

            void EndClose(System.IAsyncResult asyncResult);

            void InvokeStandardAction(StandardActionId action);

            void InvokeCustomAction(int actionId);

            /// <summary>
            /// Method to receive possible deadlock events.
            /// </summary>
            /// <param name="diagnosticInformation">The diagnostic information.</param>
            /// <remarks>
            /// The members are executed in an arbitrary runtime call context. 
            /// The event is typically raised when the DTM invokes a nested Frame member. Frames can therefore require the DTM to commit all changes 
            /// and free all resources that could cause a deadlock.
            /// </remarks>
            void PossibleDeadlockDetected(DtmDiagnosticInformation diagnosticInformation);

            string DtmSystemGuiLabel { get; set; }

            UiOperationMode OperationMode { get; }
      }
}
