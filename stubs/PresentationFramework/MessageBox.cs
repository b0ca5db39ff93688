// Stand-in for the WPF types System.Windows.MessageBoxResult, MessageBoxButton and MessageBoxImage (assembly
// PresentationFramework), written from their callers in this repository: IFrameUi.ShowMessageBox (stubs/Fdt) and
// its implementations name the three types; no caller names a member, so none is declared.

namespace System.Windows
{
    public enum MessageBoxResult
    {
    }

    public enum MessageBoxButton
    {
    }

    public enum MessageBoxImage
    {
    }
}
