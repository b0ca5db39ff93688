using Fdt.Dtm.Functions;
using System;

namespace Fdt.Dtm.CommonComponent.Contract
{
      /// <summary>
      /// Controls the function availability and executivbility.
      /// </summary>
      public interface IFunctionController
      {
            /// <summary>
            /// Set the function availability based on an mask
            /// </summary>
            /// <param name="functionInfo">SetFunctions controls the function availability and the execution availability. 
            /// The following flags can be combined using a logical OR operation for each function in the mask parameter.</param>
            /// <remarks>The frame is interested about all functions. If the user doesn?t want to set a specific flag the value is the default.
            /// If one flag isn?t set the corresponding function was removed by the DTM.
            /// User access right may change the <paramref name="functionInfo">function availability</paramref>..</remarks>
            void SetFunctions(FunctionInfo functionInfo);

            /// <summary>
            /// Set the function availability based on an mask and a particular role.
            /// </summary>
            /// <remarks>The frame is interested about all functions. If the user doesn?t want to set a specific flag the value is the default.
            /// If one flag isn?t set the corresponding function was removed by the DTM.
            /// User access right may change the function availability.</remarks>
            void SetFunctions(FunctionInfo functionInfo, Guid roleId);

            /// <summary>
            /// Adds an event to the event pool.
            /// </summary>
            /// <param name="eventMessage">The event message to send.</param>
            void SendUiFunctionEvent(DtmEventMessage eventMessage);
      }
}
