using System;
using System.Collections;
using System.Collections.Generic;

namespace Fdt.Dtm.CommonComponent.Contract
{
	/// <summary>
	/// Provides methods for verifying the equality of two <see cref="BusCategory"/>s using a standard equaliy comparison.
	/// </summary>
	public sealed class BusCategoryComparer :
		IEqualityComparer,
		IEqualityComparer<BusCategory>
	{
		/// <summary>
		/// Gets a static instance of <see cref="BusCategoryComparer"/> type.
		/// </summary>
		public static readonly BusCategoryComparer Default = new BusCategoryComparer();

		#region IEqualityComparer Members

		/// <summary>
		/// Determines whether the specified objects are equal.
		/// </summary>
		/// <param name="left">The first object to compare.</param>
		/// <param name="right">The second object to compare.</param>
		/// <returns>
		///   <c>true</c>, when the specified objects are equal; <c>false</c> otherwise.
		/// </returns>
		bool IEqualityComparer.Equals(object left, object right)
		{
			if (left == null && right == null)
			{
				return true;
			}

			if (left == null || right == null)
			{
				return false;
			}

			BusCategory leftCategory = left as BusCategory;
			BusCategory rightCategory = right as BusCategory;

			if ((object)leftCategory == null || (object)rightCategory == null)
			{
				return false;
			}

			return Equals(leftCategory, rightCategory);
		}

		/// <summary>
		/// Returns a hash code for the specified object.
		/// </summary>
		/// <param name="obj">The <see  cref="BusCategory"/> for which a hash code is to be returned.</param>
		/// <returns>A hash code for the specified objects.</returns>
		/// <exception cref="System.ArgumentNullException">Thrown when <paramref name="obj"/> is equal <c>null</c>.</exception>
		/// <exception cref="System.ArgumentException">Thrown when the specified object cannot be casted on <see cref="BusCategory "/> type.</exception>
		int IEqualityComparer.GetHashCode(object obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			BusCategory category = obj as BusCategory;

			if ((object)category == null)
			{
				var message = string.Format("Specified object cannot be casted to {0} type.", typeof(BusCategory).Name);
				throw new ArgumentException(message, "obj");
			}

			return this.GetHashCode(category);
		}

		#endregion

		/// <summary>
		/// Returns a value determining whether the specified <see cref="BusCategory"/> objects are equal.
		/// </summary>
		/// <param name="left">The first <see cref="BusCategory"/> to compare.</param>
		/// <param name="right">The second <see cref="BusCategory"/> to compare.</param>
		/// <returns>
		///   <c>true</c>, when the specified objects are equal; <c>false</c> otherwise.
		/// </returns>
		public bool Equals(BusCategory left, BusCategory right)
		{
			if ((object)left == null && (object)right == null)
			{
				return true;
			}

			if ((object)left == null || (object)right == null)
			{
				return false;
			}

			if (left.ProtocolId != right.ProtocolId)
			{
				return false;
			}

			if (left.CommunicationType != right.CommunicationType)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns a hash code for the specified <see cref="BusCategory"/> object.
		/// </summary>
		/// <param name="busCategory">The <see cref="BusCategory"/> for which a hash code is to be returned.</param>
		/// <returns>A hash code for the specified <see cref="BusCategory"/> object.</returns>
		/// <exception cref="System.ArgumentNullException">Thrown when <paramref name="busCategory"/> is equal <c>null</c>.</exception>
		public int GetHashCode(BusCategory busCategory)
		{
			if ((object)busCategory == null)
			{
				throw new ArgumentNullException("busCategory");
			}

			return (busCategory.ProtocolId.GetHashCode() * 397) ^ busCategory.CommunicationType.GetHashCode();
		}
	}
}
