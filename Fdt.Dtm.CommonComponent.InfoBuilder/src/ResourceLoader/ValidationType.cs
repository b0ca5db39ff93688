/*
 * Chooses the embedded image dictionary to search; also printed in error messages.
 */
namespace Fdt.Dtm.CommonComponent.InfoBuilder.ResourceLoader
{
	internal enum ValidationType
	{
		Icon,
		Bitmap
	}
}
