/*
 * Walks the function tree of a FunctionInfo, recursing into ModuleFunctionGroup and FunctionGroup
 * items, to answer two questions: which kinds of function it holds, and whether a UiFunction with
 * a given id is present. Each public method loops over the top-level items and hands each item to
 * a private recursive overload of the same name. Both searches stop as soon as the answer is
 * settled. The FunctionInfo itself must not be null, but null item lists at any level are treated
 * as empty.
 */
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.Functions;

namespace Fdt.Dtm.CommonComponent.Core.Managers.FunctionManagement
{
  internal static class FunctionInfoValidator
  {
    /// <summary>
    /// Both flags start false and stay false when the top-level item list is null.
    /// </summary>
    public static void CollectFunctionTypes(FunctionInfo functionInfo, out bool hasUserInterfaceFunctions, out bool hasCommandFunctions)
    {
      hasUserInterfaceFunctions = false;
      hasCommandFunctions = false;

      if(functionInfo.FunctionItems == null) return;

      foreach (FunctionItem fi in functionInfo.FunctionItems)
      {
        // Both flags are passed by ref, so what nested groups find accumulates into the same two
        // results.
        CollectFunctionTypes(fi, ref hasUserInterfaceFunctions, ref hasCommandFunctions);

        if(hasUserInterfaceFunctions && hasCommandFunctions)
        {
          break;
        }
      }
    }


    /// <summary>
    /// Example: a top-level group holding a UiFunction and a nested group with a CommandFunction
    /// first sets the UI flag, then recursion into the nested group sets the command flag, and each
    /// loop level then breaks. Items that are neither a function nor a known group leave both flags
    /// untouched.
    /// </summary>
    private static void CollectFunctionTypes(FunctionItem functionItem, ref bool hasUserInterfaceFunctions, ref bool hasCommandFunctions)
    {
      // A CommandFunction or UiFunction is a leaf, so the method returns right after setting its
      // flag instead of testing the group branches.
      if(functionItem is CommandFunction)
      {
        hasCommandFunctions = true;
        return;
      }
      if(functionItem is UiFunction)
      {
        hasUserInterfaceFunctions = true;
        return;
      }

      // ModuleFunctionGroup is tested first, so only items that fail that test reach the
      // FunctionGroup branch.
      if (functionItem is ModuleFunctionGroup)
      {
        var group = functionItem as ModuleFunctionGroup;
        if (group.FunctionItems != null)
        {
          foreach (FunctionItem fi in group.FunctionItems)
          {
            CollectFunctionTypes(fi, ref hasUserInterfaceFunctions, ref hasCommandFunctions);

            if (hasUserInterfaceFunctions && hasCommandFunctions)
            {
              break;
            }
          }
        }
      }
      else if (functionItem is FunctionGroup)
      {
        var group = functionItem as FunctionGroup;
        if (group.FunctionItems != null)
        {
          foreach (FunctionItem fi in group.FunctionItems)
          {
            CollectFunctionTypes(fi, ref hasUserInterfaceFunctions, ref hasCommandFunctions);

            if (hasUserInterfaceFunctions && hasCommandFunctions)
            {
              break;
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns true on the first match found in depth-first order and false when the item list is
    /// null or empty.
    /// </summary>
    public static bool IsUiFunctionAvailable(int functionId, FunctionInfo functionInfo)
    {
      bool retVal = false;

      if (functionInfo.FunctionItems != null)
      {
        foreach (FunctionItem fi in functionInfo.FunctionItems)
        {
          // retVal is overwritten on every item, so the break right after a true result is what
          // keeps the match.
          retVal = IsUiFunctionAvailable(functionId, fi);
          if (retVal)
          {
            break;
          }
        }
      }
      return retVal;
    }

    private static bool IsUiFunctionAvailable(int functionId, FunctionItem functionItem)
    {
      bool retVal = false;
      if (functionItem is UiFunction)
      {
        // Only UiFunction ids are compared. A CommandFunction with the same id never counts as a
        // match.
        retVal = (functionItem as UiFunction).FunctionId == functionId;
      }
      else if (functionItem is ModuleFunctionGroup)
      {
        var group = functionItem as ModuleFunctionGroup;
        if(group.FunctionItems != null)
        {
          foreach (FunctionItem fi in group.FunctionItems)
          {
            retVal = IsUiFunctionAvailable(functionId, fi);
            if (retVal)
            {
              break;
            }
          }
        }
      }
      else if (functionItem is FunctionGroup)
      {
        var group = functionItem as FunctionGroup;
        if (group.FunctionItems != null)
        {
          foreach (FunctionItem fi in group.FunctionItems)
          {
            retVal = IsUiFunctionAvailable(functionId, fi);
            if (retVal)
            {
              break;
            }
          }
        }
      }

      return retVal;
    }
  }
}
