namespace Fdt.Dtm.CommonComponent.Contract
{
      public enum DatasetState
      {
            /// <summary>
            /// New dataset which is intialized by the DTM.
            /// </summary>
            Initialized = 0, 

            /// <summary>
            /// Dataset contains valid data and is loaded according to the current 
            /// dataset format version.
            /// </summary>
            Loaded = 1,

            /// <summary>
            /// Dataset is loaded by a incompatible dataset format version. It is automatically updated
            /// to the current version by Load.
            /// </summary>
            Upgraded = 2,

            /// <summary>
            /// Dataset is created by a copy of another new dataset
            /// </summary>
            Cloned = 3,
      }
}
