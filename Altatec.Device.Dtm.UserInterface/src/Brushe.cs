/*
 * The brushes the device screens paint their boxes and labels with: BrushBack for a value that is as the device has
 * it, BrushSet for a value that was edited or differs from the device, BrushTrans for a label without highlight.
 * One instance for all screens; the brushes are frozen ones, so they can be used from any dispatcher callback.
 */
using System.Windows.Media;

namespace Altatec.Device.Dtm.UserInterface
{
    public sealed class Brushe
    {
        private static readonly Brushe _Instance = new Brushe();

        private Brushe()
        {
            BrushBack = Brushes.White;
            BrushSet = Brushes.Yellow;
            BrushTrans = Brushes.Transparent;
        }

        public static Brushe getInstance()
        {
            return _Instance;
        }

        public Brush BrushBack { get; private set; }

        public Brush BrushSet { get; private set; }

        public Brush BrushTrans { get; private set; }
    }
}
