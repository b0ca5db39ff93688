using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Fdt.Dtm.CommonComponent.Contract
{
	/// <summary>
	/// This class contains state operations, which are executed concurrently.
	/// </summary>
	[DebuggerDisplay("Sequential = {SequentialDtmOperationsCount}, Parallel = {ParallelDtmOperationsCount}")]
	public sealed class DtmOperationInformation
	{
		/// <summary>
		/// Gets the parallel DTM operations.
		/// </summary>
		public IEnumerable<string> ParallelDtmOperations { get; private set; }

		/// <summary>
		/// Gets the count of running parallel DTM operations.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int ParallelDtmOperationsCount
		{
			get
			{
				return this.ParallelDtmOperations.Count();
			}
		}

		/// <summary>
		/// Gets the sequential DTM operations.
		/// </summary>
		public IEnumerable<string> SequentialDtmOperations { get; private set; }

		/// <summary>
		/// Gets the count of running sequential DTM oeprations.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int SequentialDtmOperationsCount
		{
			get
			{
				return this.SequentialDtmOperations.Count();
			}
		}

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents the current generic DTM operations.
		/// </summary>
		/// <returns>A <see cref="System.String" /> that represents the current generic DTM operations.</returns>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			if (this.ParallelDtmOperationsCount > 0)
			{
				builder.AppendLine();
				builder.AppendFormat("      {0} parallel:", this.ParallelDtmOperationsCount);
				foreach (string operation in this.ParallelDtmOperations)
				{
					builder.AppendFormat(" {0},", operation);
				}

				builder.Remove(builder.Length - 1, 1);
			}

			if (this.SequentialDtmOperationsCount > 0)
			{
				builder.AppendLine();
				builder.AppendFormat("      {0} sequential:", this.SequentialDtmOperationsCount);
				foreach (string operation in this.SequentialDtmOperations)
				{
					builder.AppendFormat(" {0},", operation);
				}

				builder.Remove(builder.Length - 1, 1);
			}

			return builder.ToString();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DtmOperationInformation" /> class.
		/// </summary>
		/// <param name="parallelOperations">The parallel operations.</param>
		/// <param name="sequentialOperations">The sequential operations.</param>
		/// <exception cref="System.ArgumentNullException">
		/// parallelOperations
		/// or
		/// sequentialOperations
		/// </exception>
		internal DtmOperationInformation(IEnumerable<string> parallelOperations, IEnumerable<string> sequentialOperations)
		{
			if (parallelOperations == null)
			{
				throw new ArgumentNullException("parallelOperations");
			}

			if (sequentialOperations == null)
			{
				throw new ArgumentNullException("sequentialOperations");
			}

			this.SequentialDtmOperations = sequentialOperations;
			this.ParallelDtmOperations = parallelOperations;
		}
	}
}
