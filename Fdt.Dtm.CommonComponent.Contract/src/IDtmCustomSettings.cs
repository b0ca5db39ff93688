namespace Fdt.Dtm.CommonComponent.Contract
{
      /// <summary>
      /// Represents a custom settings object which is provided by FDT DTM devices.
      /// </summary>
      /// <remarks>
      /// Use this interface to exchange custom settings data between two FDT DTM devices.
      /// </remarks>
      public interface IDtmCustomSettings
      {
            /// <summary>
            /// Gets the Init-Data in XML format.
            /// </summary>
            string DtmInitData { get; }
      }
}
