using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.Functions;
using Fdt.Dtm.Ui;
using Fdt.Frame.Ui;
using Fdt.UserManagement;

namespace Fdt.Dtm.CommonComponent.Contract.UserInterface
{
      /// <summary>
      /// Interface between DTM user interface and DTM.
      /// </summary>
      public interface IUserInterfaceFunctionComponent
      {
            /// <summary>
            /// Gets the DTM logger interface.
            /// </summary>
            IDtmLogger Logger { get; }

            /// <summary>
            /// Gets the DTM function control interface.
            /// </summary>
            IUserInterfaceFunctionController Function { get; }

            /// <summary>
            /// Gets the DTM operation controller.
            /// </summary>
            IDtmOperationController DtmOperation { get; }

            IDtmUiMessaging DtmUiMessaging { get; }

            /// <summary>
            /// Gets the Frame UI interface.
            /// </summary>
            IFrameUi FrameUi { get; }

            /// <summary>
            /// Gets the DTM root path.
            /// </summary>
            string DtmRootPath { get; }

            /// <summary>
            /// Gets the UserInfo for the user who is logged on (optional).
            /// </summary>
            /// <remarks>
            /// If the Frame does not provide user specific data the method returns null.
            /// </remarks>
            UserInfo GetUserInfo();

            /// <summary>
            /// Gets the DtmTypeInfo (DisplayName, UID, Description).
            /// </summary>
            TypeInfo GetDtmTypeInfo();
      }
}
