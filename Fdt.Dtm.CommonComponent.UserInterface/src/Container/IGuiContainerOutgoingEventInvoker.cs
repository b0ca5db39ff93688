/*
 * Declares the change notifications a GUI container sends outward, each carrying the new value:
 * data source, parameter summary state, service mode with a descriptor, and the
 * application-specific and standard action item sets.
 */
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.Functions;
using Fdt.Dtm.Ui;

namespace Fdt.Dtm.CommonComponent.UserInterface.Container
{
    internal interface IGuiContainerOutgoingEventInvoker
    {
        void RaiseDataSourceChangedEvent(DataSource newDataSource);

        void RaiseParametersSummaryStateChangedEvent(ParametersSummaryState newSummaryState);

        void RaiseServiceModeActiveChangedEvent(bool serviceModeIsActive, string descriptor);

        void RaiseApplicationSpecificActionItemSetChangedEvent(FdtList<ApplicationSpecificActionItem> newActionItemSet);

        void RaiseStandardActionItemSetChangedEvent(FdtList<StandardActionItem> newActionItemSet);
    }
}
