namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
      /// <summary>
      /// Contains SemanticInfos for the basic TypeConcepts ConceptualImage and PhotoRealisticImage. 
      /// </summary>
      public static class PredefinedSemanticInfo
      {
            /// <summary>
            /// A SemanticInfo for the a conceptual image type concept.
            /// </summary>
            public static readonly Fdt.SemanticInfo ConceptualImage = new SemanticInfo("FDT", "conceptualImage");

            /// <summary>
            /// A SemanticInfo for the a photo realistic image type concept.
            /// </summary>
            public static readonly Fdt.SemanticInfo PhotoRealisticImage = new SemanticInfo("FDT", "photoRealisticImage");
      }
}
