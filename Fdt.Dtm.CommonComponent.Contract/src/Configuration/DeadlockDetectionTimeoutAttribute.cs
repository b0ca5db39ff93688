using System;

namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
	/// <summary>
	/// Marks the specific DTM as the one requiring the deadlock detection attribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DeadlockDetectionTimeoutAttribute : Attribute
	{
		private int _Timeout;

		/// <summary>
		/// Initializes a new instance of the <see cref="DeadlockDetectionTimeoutAttribute"/> class.
		/// </summary>
		/// <param name="timeout">The timeout in milliseconds.</param>
		public DeadlockDetectionTimeoutAttribute(int timeout)
		{
			this.Timeout = DeadlockDetectionTimeout.NormalizeTimeout(timeout);
		}

		/// <summary>
		/// Gets and sets the timeout in milliseconds.
		/// </summary>
		public int Timeout
		{
			get
			{
				return this._Timeout;
			}

			set
			{
				this._Timeout = DeadlockDetectionTimeout.NormalizeTimeout(value);
			}
		}
	}
}
