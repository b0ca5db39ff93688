using Fdt.Deployment;
using System;

namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
      /// <summary>
      /// This attribute is used to declare an user interface function.
      /// </summary>
      [AttributeUsage(AttributeTargets.Class, Inherited = false)]
      public sealed class DtmUserInterfaceFunctionControlAttribute : Attribute
      {
            /// <summary>
            /// Constructor of the user interface function assigmnent.
            /// </summary>
            /// <param name="controlType">The type of the UI representation.</param>
            /// <remarks>IsModal is set to false, use the member to change this.</remarks>
            public DtmUserInterfaceFunctionControlAttribute(UiControlType controlType)
            {
                  ControlType = controlType;
                  IsModal = false;
            }

            /// <summary>
            /// Determines if the function can be created while another function is open.
            /// </summary>
            public bool IsModal { get; set; }

            /// <summary>
            /// The Type of the UI representation.
            /// </summary>
            public UiControlType ControlType { get; set; }
      }
}
