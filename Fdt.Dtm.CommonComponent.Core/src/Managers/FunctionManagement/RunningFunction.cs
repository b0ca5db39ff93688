using System;

namespace Fdt.Dtm.CommonComponent.Core.Managers.FunctionManagement
{
  /// <summary>
  /// A user interface function that is registered with the DTM.
  /// </summary>
  internal sealed class RunningFunction
  {
    public RunningFunction(int functionId, Guid invokeId)
    {
      FunctionId = functionId;
      InvokeId = invokeId;
    }

    public int FunctionId { get; }

    public Guid InvokeId { get; }
  }
}
