using System.Collections.Generic;
using System.Drawing;

namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
      /// <summary>
      /// The interface provides access to the resources provided by a DTM.
      /// </summary>
      public interface IDtmResources
      {
            /// <summary>
            /// Gets the bitmaps.
            /// </summary>
            IEnumerable<FdtBitmapInfo> GetFdtBitmaps(global::System.Guid deviceTypeId);

            /// <summary>
            /// Gets the icons for the specified device type.
            /// </summary>
            IEnumerable<FdtIconInfo> GetFdtIcons(global::System.Guid deviceTypeId);

            /// <summary>
            /// Gets an icon from the resources of the DTM.
            /// </summary>
            /// <param name="iconId">The string identification of the icon.</param>
            Icon GetIcon(string iconId);

            /// <summary>
            /// Gets a bitmap from the resources of the DTM.
            /// </summary>
            /// <param name="bitmapId">The string identification of the bitmap.</param>
            Bitmap GetBitmap(string bitmapId);
      }
}
