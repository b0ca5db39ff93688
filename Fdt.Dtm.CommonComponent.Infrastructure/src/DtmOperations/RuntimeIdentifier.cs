using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;

using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Fdt.Dtm.CommonComponent.Infrastructure.Runtime
{
    /// <summary>
    ///     Uniquely identifies an object in the DTM application.
    /// </summary>
    [Serializable]
    public sealed class RuntimeIdentifier : ISerializable, IEquatable<RuntimeIdentifier>
    {
        private const string UnknownIdentifierText = "Unknown ID";
        private const string IndexKey = "index";
        private const string DirtyIdKey = "id";
        private const string TimestampKey = "timestamp";

        private readonly int _Index;
        private readonly int _DirtyId;
        private readonly int _Timestamp;

        /// <summary>
        /// The empty ID.
        /// </summary>
        private RuntimeIdentifier()
        {
            _Index = Int32.MinValue;
            _DirtyId = 0;
            _Timestamp = 0;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="RuntimeIdentifier" /> class.
        /// </summary>
        internal RuntimeIdentifier(int index)
        {
            _Index = index;
            _DirtyId = base.GetHashCode();
            _Timestamp = Environment.TickCount;
        }

        private RuntimeIdentifier(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            _Index = (int)info.GetValue(IndexKey, typeof(int));
            _DirtyId = (int)info.GetValue(DirtyIdKey, typeof(int));
            _Timestamp = (int)info.GetValue(TimestampKey, typeof(int));
        }

        /// <summary>
        ///     Gets the empty identifier.
        /// </summary>
        /// <value>
        /// The representation of the Empty ID.
        /// </value>
        public static RuntimeIdentifier Empty
        {
            get { return _Empty; }
        }

        /// <summary>
        ///     Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        ///     true if the current object is equal to the <paramref name="other" /> parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(RuntimeIdentifier other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return (other._Timestamp == _Timestamp) && (other._DirtyId == _DirtyId);
        }

        /// <summary>
        ///     Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <returns>
        ///     true if the specified object is  equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != typeof(RuntimeIdentifier))
            {
                return false;
            }

            return Equals((RuntimeIdentifier)obj);
        }

        /// <summary>
        ///     Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>A hash code for the current <see cref="T:System.Object" />.</returns>
        public override int GetHashCode()
        {
            var code = (_Timestamp * 397) ^ _DirtyId;
            return code;
        }

        /// <summary>
        ///     Returns a <see cref="T:System.String" /> that represents the current <see cref="T:System.Object" />.
        /// </summary>
        /// <returns>
        ///     A <see cref="T:System.String" /> that represents the current <see cref="T:System.Object" />.
        /// </returns>
        public override string ToString()
        {
            return FormatIdentifier();
        }

        /// <summary>
        ///     Returns the index of the identifier.
        /// </summary>
        public int ToShortId()
        {
            return _Index;
        }

        /// <summary>
        ///     Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo" /> with the data needed
        ///     to serialize the target object.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo" /> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext" />) for this serialization.</param>
        /// <exception cref="T:System.Security.SecurityException">
        ///     The caller does not have the required permission.
        /// </exception>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            info.AddValue(IndexKey, _Index);
            info.AddValue(DirtyIdKey, _DirtyId);
            info.AddValue(TimestampKey, _Timestamp);
        }

        private string FormatIdentifier()
        {
            if ((_DirtyId == 0) && (_Timestamp == 0))
            {
                return UnknownIdentifierText;
            }

            const uint mask = 0xFFFFFFFF;
            var eventTime = (uint)(_DirtyId & mask);
            var eventCounter = (uint)(_Timestamp & mask);
            var id = (((ulong)eventTime) << 32) | eventCounter;
            var identifier = string.Format(CultureInfo.InvariantCulture, "{0}-{1:X16}", _Index, id);
            return identifier;
        }

        private static readonly RuntimeIdentifier _Empty = new RuntimeIdentifier();
    }
}
