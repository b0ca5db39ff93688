/*
 * Creates a reference-type value the first time Value is read and keeps it. Both Value and
 * IsValueCreated take the same lock, so concurrent first reads run the factory only once. Without
 * a factory, the value comes from Activator.CreateInstance<T>.
 */
using System;

namespace Fdt.Dtm.CommonComponent.Infrastructure.Runtime
{
  public class LazyReference<T>
    where T : class
  {
    private T _Value;
    private readonly Func<T> _ValueFactory;
    private readonly object _SyncObject;

    public LazyReference()
    {
      _Value = null;

      _ValueFactory = () =>
      {
        return Activator.CreateInstance<T>();
      };

      _SyncObject = new object();
    }

    /// <summary>
    /// Chaining to this() sets up the lock object and the default factory first; the default
    /// factory is then replaced.
    /// </summary>
    public LazyReference(Func<T> valueFactory) : this()
    {
      if (valueFactory == null)
      {
        throw new ArgumentNullException("valueFactory");
      }

      _ValueFactory = valueFactory;
    }

    public T Value
    {
      get
      {
        lock (_SyncObject)
        {
          var local = _Value;

          // A null result from the factory is not cached, so the next read calls the factory again
          // and IsValueCreated stays false.
          if (local == null)
          {
            _Value = local = _ValueFactory();
          }

          return local;
        }
      }
    }

    public bool IsValueCreated
    {
      get
      {
        lock (_SyncObject)
        {
          return _Value != null;
        }
      }
    }
  }
}
