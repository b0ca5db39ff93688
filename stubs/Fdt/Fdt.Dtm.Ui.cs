// Stand-in for the FDT standard types of the namespace Fdt.Dtm.Ui, written from their callers in this repository.
using System;
using Fdt.Dtm.Functions;
using Fdt.Frame;

namespace Fdt.Dtm.Ui
{
    public interface IDtmUiFunction
    {
        IAsyncResult BeginInit(string dtmRootPath, int functionId, string initData, TypeInfo dtmTypeInfo, IDtmUiMessaging dtmUiMessaging, UserInfo userInfo,
            IFrame frame, CloseMeRequestHandler closeMeRequestCallback, Guid invokeId, bool showIdentificationArea, ProgressCallback progress,
            AsyncCallback callback, object asyncState);

        void EndInit(IAsyncResult asyncResult);

        IAsyncResult BeginClose(ProgressCallback progress, AsyncCallback callback, object asyncState);

        FunctionResult EndClose(IAsyncResult asyncResult);

        string DtmSystemGuiLabel { get; set; }

        TraceEventType TraceLevel { get; set; }
    }

    public interface IDtmUiControlFunction
    {
        object CreateControl();

        void ControlLoaded();
    }

    public interface IDtmUiFunctionModal : IDtmUiFunction, IDtmUiControlFunction
    {
    }

    public interface IDtmUiFunctionNonModal : IDtmUiFunction, IDtmUiControlFunction
    {
        UiOperationMode OperationMode { get; }

        DataSource CurrentDataSource { get; }

        ParametersSummaryState CurrentParameterSummaryState { get; }

        IStandardActions StandardActions { get; }

        IApplicationSpecificActions CustomActions { get; }

        event DataSourceChangedHandler DataSourceChanged;

        event ParametersSummaryStateChangedHandler ParametersSummaryStateChanged;

        event ServiceModeActiveChangedHandler ServiceModeActiveChanged;
    }

    public interface IStandardActions
    {
        FdtList<StandardActionItem> ActionItemSet { get; }

        void InvokeStandardAction(StandardActionId action);

        event StandardActionItemSetChangedHandler StandardActionItemSetChanged;
    }

    public interface IApplicationSpecificActions
    {
        FdtList<ApplicationSpecificActionItem> ApplicationSpecificActionItemSet { get; }

        void InvokeApplicationSpecificAction(int actionId);

        event ApplicationSpecificActionHandler ApplicationSpecificActionItemSetChanged;
    }

    public enum UiOperationMode
    {
        FreeEditable,
        Standalone,
    }

    /// <summary>
    /// Declares no members here, unlike the FDT enum, so only the default 0 exists.
    /// </summary>
    public enum DataSource
    {
    }

    /// <summary>
    /// Declares no members here, unlike the FDT enum, so only the default 0 exists.
    /// </summary>
    public enum ParametersSummaryState
    {
    }

    public delegate void CloseMeRequestHandler();

    public delegate void DataSourceChangedHandler(DataSource dataSource);

    public delegate void ParametersSummaryStateChangedHandler(ParametersSummaryState parametersSummaryState);

    public delegate void ServiceModeActiveChangedHandler(bool serviceModeIsActive, string descriptor);

    public delegate void StandardActionItemSetChangedHandler(FdtList<StandardActionItem> actionItemSet);

    public delegate void ApplicationSpecificActionHandler(FdtList<ApplicationSpecificActionItem> actionItemSet);
}
