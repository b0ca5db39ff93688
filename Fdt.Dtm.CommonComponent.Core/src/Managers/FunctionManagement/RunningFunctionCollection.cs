/*
 * Stores running functions keyed by their InvokeId, so each invocation can be found or removed by
 * that Guid.
 */
using System;
using System.Collections.ObjectModel;

namespace Fdt.Dtm.CommonComponent.Core.Managers.FunctionManagement
{
  internal sealed class RunningFunctionCollection : KeyedCollection<Guid, RunningFunction>
  {
    protected override Guid GetKeyForItem(RunningFunction item)
    {
      return item.InvokeId;
    }
  }
}
