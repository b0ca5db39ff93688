namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
	/// <summary>
	/// Exposes literals associated with deadlock detection mechanism.
	/// </summary>
	public static class DeadlockDetectionTimeout
	{
		/// <summary>
		/// Specifies no timeout.
		/// </summary>
		public const int Infinite = 0;

		/// <summary>
		/// Specified default timeout in milliseconds.
		/// </summary>
		public const int Default = 10000;

		internal static int NormalizeTimeout(int timeout)
		{
			if (timeout == Infinite || timeout >= Default)
			{
				return timeout;
			}

			return Default;
		}
	}
}
