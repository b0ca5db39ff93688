namespace Fdt.Dtm.CommonComponent.Contract
{
      /// <summary>
      /// Represents the method that will handle the DtmSystemGuiLabelChanged event. 
      /// </summary>
      /// <remarks>The members are executed in an arbitrary runtime call context. </remarks>
      public delegate void DtmSystemGuiLabelChangedEventHandler(string dtmSystemGuiLabel);
}
