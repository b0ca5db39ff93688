namespace Fdt.Dtm.CommonComponent.Infrastructure.Runtime
{
    /// <summary>
    /// Helper class that defines the range of the progress percentage values.
    /// </summary>
    static class ProgressPercent
    {
        public static int MinValue { get { return 0; } }
        public static int MaxValue { get { return 100; } }
        public static int IndeterminateValue { get { return -1; } }
    }
}
