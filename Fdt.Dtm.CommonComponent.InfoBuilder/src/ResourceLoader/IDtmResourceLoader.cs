/*
 * Internal disposable contract for checking DTM resources against device type infos, then handing
 * out bitmaps and icons by identifier, and icon and bitmap info lists for one device type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;


namespace Fdt.Dtm.CommonComponent.InfoBuilder.ResourceLoader
{
	internal interface IDtmResourceLoader : IDisposable
	{
		void ValidateDtmResources(IEnumerable<TypeInfo> typeInfos);
		Bitmap GetBitmap(string bitmapIdentifier);
		Icon GetIcon(string iconIdentifier);
		IEnumerable<FdtIconInfo> GetFdtIconInfos(Guid deviceTypeId);
		IEnumerable<FdtBitmapInfo> GetFdtBitmapInfos(Guid deviceTypeId);
	}
}
