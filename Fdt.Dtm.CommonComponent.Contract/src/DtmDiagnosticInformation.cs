using System;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Fdt.Dtm.CommonComponent.Contract.Configuration;

namespace Fdt.Dtm.CommonComponent.Contract
{
	/// <summary>
	/// Entry point for all aspects regarding the diagnostic information.
	/// Returns a snapshot of the current diagnostic information (state and running operations) and the ones
	/// belonging to the past.
	/// </summary>
	[DebuggerDisplay("DeviceTypeName = {DeviceTypeName}, DtmSystemTag = \"{DtmSystemTag}\"")]
	public sealed class DtmDiagnosticInformation
	{
		/// <summary>
		/// Gets the execution history in chronological order.
		/// </summary>
		[DebuggerDisplay("Count = {DebugDisplayExecutionHistory}")]
        public IEnumerable<CommonComponentState> ExecutionHistory { get; private set; }

		/// <summary>
		/// Gets the count of the exection history records.
		/// Used internally to simplify the debugger display attribut.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int DebugDisplayExecutionHistory
		{
			get
			{
				return this.ExecutionHistory.Count();
			}
		}

		/// <summary>
		/// Gets the current state.
		/// </summary>
		public CommonComponentState CurrentState { get; private set; }

		/// <summary>
		/// A unique identifier of a single running DTM system (ex. CC Runtime).
		/// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Guid DtmSystemTag { get; private set; }

		/// <summary>
		/// Gets the type configuration for the current device type (DTM Device Type) on which the DTM Instance is executed.
		/// </summary>
		[DebuggerDisplay("DeviceTypeName = {DeviceTypeName}")]
		public ITypeConfiguration ActiveDeviceType { get; private set; }

		/// <summary>
		/// Gets a human readable label, which is used to identify a single DTM system by a human. It is available only for online DTMs.
		/// </summary>
		public string DtmSystemGuiLabel { get; private set; }

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="DtmDiagnosticInformation"/>.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current <see cref="DtmDiagnosticInformation"/>.</returns>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder("DtmDiagnosticInformation");
			builder.AppendFormat("(DtmSystemTag={0}, ActiveDeviceType={1}, DtmSystemGuiLabel={2})", this.DtmSystemTag, this.ActiveDeviceType, this.DtmSystemGuiLabel);
			builder.AppendLine();
			builder.AppendFormat("CurrentState {0}", this.CurrentState);
			int executionHistoryCounter = 1;
			foreach (CommonComponentState state in this.ExecutionHistory)
			{
				builder.AppendFormat("ExecutionHistory[{0}] {1}", executionHistoryCounter++, state);
			}

			return builder.ToString();
		}

		/// <summary>
		/// Gets the string representation of the active device type.
		/// This property is used to simplify the debugger display attribut.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string DeviceTypeName
		{
			get
			{
				string deviceTypeName = null;
				if (this.ActiveDeviceType != null)
				{
					deviceTypeName = this.ActiveDeviceType.Identity.Name;
				}

				return deviceTypeName;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DtmDiagnosticInformation" /> class.
		/// </summary>
		/// <param name="dtmSystemTag">A dtm system tag.</param>
		/// <param name="activeDeviceType">Type of the active device.</param>
		/// <param name="dtmSystemGuiLabel">The DTM system GUI lable.</param>
		/// <param name="currentState">State of the current.</param>
		/// <param name="executionHistory">The execution history.</param>
		/// <exception cref="System.ArgumentNullException">
		/// currentState
		/// or
		/// executionHistory
		/// </exception>
		internal DtmDiagnosticInformation(Guid dtmSystemTag, ITypeConfiguration activeDeviceType, string dtmSystemGuiLabel, CommonComponentState currentState, IEnumerable<CommonComponentState> executionHistory)
		{
			if (currentState == null)
			{
				throw new ArgumentNullException("currentState");
			}

			if (executionHistory == null)
			{
				throw new ArgumentNullException("executionHistory");
			}

			this.DtmSystemTag = dtmSystemTag;
			this.ActiveDeviceType = activeDeviceType;
			this.DtmSystemGuiLabel = dtmSystemGuiLabel;
			this.CurrentState = currentState;
			this.ExecutionHistory = executionHistory;
		}
	}
}
