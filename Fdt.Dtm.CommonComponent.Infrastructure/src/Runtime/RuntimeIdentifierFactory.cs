/*
 * Hands out increasing integer identifiers from two separate process-wide counters, one for
 * signals and one general. Interlocked.Increment gives concurrent callers different values,
 * starting at 1.
 */
using System.Threading;

namespace Fdt.Dtm.CommonComponent.Infrastructure.Runtime
{
  public static class RuntimeIdentifierFactory
  {
    private static int _IdentifierCounter;
    private static int _SignalIdentifierCounter;

    internal static RuntimeIdentifier CreateSignalIdentifier()
    {
      var result = Interlocked.Increment(ref _SignalIdentifierCounter);

      // Once the counter reaches int.MaxValue, the next increment wraps to int.MinValue. The
      // counter is then set to 0 and 0 is returned, so the following call returns 1.
      if (result < 0)
      {
        _SignalIdentifierCounter = 0;
        result = 0;
      }

      return new RuntimeIdentifier(result);
    }

    public static RuntimeIdentifier CreateIdentifier()
    {
      var result = Interlocked.Increment(ref _IdentifierCounter);

      if (result < 0)
      {
        _IdentifierCounter = 0;
        result = 0;
      }

      return new RuntimeIdentifier(result);
    }

    /// <summary>
    /// Reads or overwrites the counter directly. Setting it to int.MaxValue makes the next
    /// CreateSignalIdentifier return 0.
    /// </summary>
    internal static int TestAccessorForSignalIdentifierCounter
    {
      set { _SignalIdentifierCounter = value; }
      get { return _SignalIdentifierCounter; }
    }

    internal static int TestAccessorForIdentifierCounter
    {
      set { _IdentifierCounter = value; }
      get { return _IdentifierCounter; }
    }
  }
}
