// Stand-in for the FDT standard types of the namespace Fdt.Dtm.Functions, written from their callers in this repository.
using System;

namespace Fdt.Dtm.Functions
{
    public class FunctionInfo
    {
        public FdtList<FunctionItem> FunctionItems { get; set; }

        public FunctionInfo Clone()
        {
            var copy = (FunctionInfo)MemberwiseClone();
            if (FunctionItems != null)
            {
                copy.FunctionItems = FunctionItems.Clone();
            }
            return copy;
        }
    }

    public class FunctionItem
    {
    }

    public class FunctionGroup : FunctionItem
    {
        public FdtList<FunctionItem> FunctionItems { get; set; }
    }

    public class ModuleFunctionGroup : FunctionItem
    {
        public FdtList<FunctionItem> FunctionItems { get; set; }
    }

    public class CommandFunction : FunctionItem
    {
    }

    public class UiFunction : FunctionItem
    {
        public int FunctionId { get; set; }
    }

    public class ExecutableFunction : FunctionItem
    {
        public int FunctionId { get; set; }

        public bool Enabled { get; set; }

        public bool Hidden { get; set; }

        public string Label { get; set; }
    }

    public class FunctionResult
    {
        public FdtList<FunctionArgument> ResultParameters { get; set; }

        /// <summary>
        /// In the FDT types, Verify checks the content and throws when it breaks the standard's
        /// rules; this stub's Verify checks nothing and never throws.
        /// </summary>
        public void Verify()
        {
        }
    }

    public class FunctionArgument
    {
    }

    public class Document
    {
    }

    /// <summary>
    /// Declares no members here, unlike the FDT enum, so any action id is only the default 0 or a
    /// cast number.
    /// </summary>
    public enum StandardActionId
    {
    }

    public class StandardActionItem
    {
        public StandardActionId ActionId { get; set; }

        public bool Enabled { get; set; }
    }

    public class ApplicationSpecificActionItem
    {
        public int ActionId { get; set; }

        public bool Enabled { get; set; }
    }

    public interface ICommandFunction
    {
        IAsyncResult BeginExecute(int functionId, FdtList<FunctionArgument> parameters, ProgressCallback progress, AsyncCallback callback, object asyncState);

        void CancelExecute(IAsyncResult asyncResult);

        FunctionResult EndExecute(IAsyncResult asyncResult);
    }

    public interface IFunction
    {
        FunctionInfo FunctionInfo { get; }

        event FunctionsChangedEventHandler FunctionsChanged;
    }

    public delegate void FunctionsChangedEventHandler(Guid dtmSystemTag, FunctionInfo functionInfo);

    public interface IStaticFunctionInformation
    {
        StaticFunctionInfo GetStaticFunctions(TypeInfo type);
    }

    public class StaticFunctionInfo
    {
        /// <summary>
        /// Keeps neither argument and exposes no property for them, so nothing passed in can be
        /// read back, unlike the FDT class, which carries these values.
        /// </summary>
        public StaticFunctionInfo(FdtList<StaticFunctionDescription> descriptions, Fdt.Datatypes.DynamicClassReference classReference)
        {
        }
    }

    public class StaticFunctionDescription
    {
        public int FunctionId { get; set; }

        public FdtList<BusCategory> ProtocolIds { get; set; }
    }

    public enum ReferenceType
    {
        Type,
        Property,
        Method,
    }

    public enum Reentrance
    {
        NotReentrant,
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class FdtApiMethodAttribute : Attribute
    {
        public string IDSFD { get; set; }

        public ReferenceType ReferenceType { get; set; }

        public Reentrance Reentrance { get; set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class CallCanBeReentrantAttribute : Attribute
    {
        public bool EntryReentrancy { get; set; }

        public bool ExitReentrancy { get; set; }

        public bool ReentrantTrigger { get; set; }
    }
}
