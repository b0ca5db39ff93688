// Stand-in for the FDT standard types of namespace Fdt (lists, progress, type/user/bus information and the
// Fdt*Exception classes), written from their callers in this repository.

using System;
using System.Collections.Generic;
using Fdt.Datatypes;
using Fdt.Dtm;
using Fdt.Dtm.Functions;

namespace Fdt
{
    public class FdtList<T> : List<T>
    {
        public FdtList()
        {
        }

        public FdtList(params T[] items)
            : base(items)
        {
        }

        public FdtList<T> Clone()
        {
            var copy = new FdtList<T>();
            copy.AddRange(this);
            return copy;
        }

        /// <summary>
        /// Empty in this stub, so it checks none of the items and never throws. The FDT data
        /// objects' Verify checks their content and raises VerifyException when it is invalid,
        /// which the callers catch and turn into an FDT exception. Here that path is never taken.
        /// </summary>
        public void Verify()
        {
        }
    }

    public class IdReference
    {
    }

    public delegate void ProgressCallback(ProgressInfo progressInfo, object asyncState);

    public delegate void ProgressCallback<T>(ProgressInfo<T> progressInfo, object asyncState);

    public class ProgressInfo
    {
        public ProgressInfo(int percentComplete)
        {
            PercentComplete = percentComplete;
        }

        public int PercentComplete { get; private set; }

        public string Message { get; set; }

        /// <summary>
        /// Empty here as well, so a ProgressInfo with any PercentComplete passes, even a negative
        /// one or one above 100. The standard's Verify would reject invalid content with a
        /// VerifyException.
        /// </summary>
        public void Verify()
        {
        }
    }

    public class ProgressInfo<T> : ProgressInfo
    {
        public ProgressInfo(int percentComplete)
            : base(percentComplete)
        {
        }

        public ProgressInfo(int percentComplete, T intermediateResult)
            : base(percentComplete)
        {
            IntermediateResult = intermediateResult;
        }

        public T IntermediateResult { get; private set; }
    }

    public class TypeInfo
    {
        public Guid Id { get; set; }

        public string ProductName { get; set; }

        public string ProductRevision { get; set; }

        public string ProductManufacturerName { get; set; }

        public CommunicationCapability CommunicationSupport { get; set; }

        public FdtList<BusCategory> BusCategories { get; set; }

        public DatasetFormats DatasetFormats { get; set; }

        public FdtList<Role> Roles { get; set; }

        public string Date { get; set; }

        public string Descriptor { get; set; }

        public FdtList<Document> Documents { get; set; }

        public FdtList<FdtBitmapInfo> Bitmaps { get; set; }

        public FdtList<FdtIconInfo> Icons { get; set; }

        public DtmCategory DtmCategory { get; set; }

        public TypeInfo Clone()
        {
            return (TypeInfo)MemberwiseClone();
        }
    }

    public class UserInfo
    {
        public enum UserLevel
        {
            EngineeringExpert
        }

        public UserLevel Level { get; set; }

        public UserInfo Clone()
        {
            return (UserInfo)MemberwiseClone();
        }
    }

    // Persisted by the framework with a DTM's channels (Core PersistentData, DataContractSerializer).
    [System.Runtime.Serialization.DataContract]
    public class BusCategory
    {
        public enum CategoryType
        {
            Required,
            Supported,
            Parent,
            ElectronicBusCommunication
        }

        public BusCategory(Guid protocolId, CategoryType communicationType, string protocolName)
        {
            ProtocolId = protocolId;
            CommunicationType = communicationType;
            ProtocolName = protocolName;
        }

        [System.Runtime.Serialization.DataMember]
        public Guid ProtocolId { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public CategoryType CommunicationType { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public string ProtocolName { get; private set; }
    }

    public class SemanticInfo
    {
        public SemanticInfo(string applicationDomain, string semanticId)
        {
            ApplicationDomain = applicationDomain;
            SemanticId = semanticId;
        }

        public string ApplicationDomain { get; private set; }

        public string SemanticId { get; private set; }

        /// <summary>
        /// Empty in this stub, so an empty or null ApplicationDomain or SemanticId is accepted
        /// without any VerifyException being raised.
        /// </summary>
        public void Verify()
        {
        }
    }

    public class Role
    {
        public Guid RoleId { get; set; }
    }

    // Exceptions: every Fdt*Exception derives from FdtException directly (siblings), because callers catch
    // several of them in one try statement. SignalType.GetExecutionResult re-creates any thrown exception
    // through its (string, Exception) constructor, so each class has that one.

    public class FdtException : Exception
    {
        protected FdtException()
        {
        }

        public FdtException(string message)
            : base(message)
        {
        }

        public FdtException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public class FdtOperationFailedException : FdtException
    {
        public FdtOperationFailedException(string message) : base(message) { }
        public FdtOperationFailedException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class FdtInvalidStateException : FdtException
    {
        public FdtInvalidStateException(string message) : base(message) { }
        public FdtInvalidStateException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class FdtInvalidReferenceException : FdtException
    {
        public FdtInvalidReferenceException(string message) : base(message) { }
        public FdtInvalidReferenceException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class FdtInvalidValueException : FdtException
    {
        public FdtInvalidValueException(string message) : base(message) { }
        public FdtInvalidValueException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class FdtInvalidTypeIdException : FdtException
    {
        public FdtInvalidTypeIdException(string message) : base(message) { }
        public FdtInvalidTypeIdException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class FdtInvalidDataObjectException : FdtException
    {
        public FdtInvalidDataObjectException(string message) : base(message) { }
        public FdtInvalidDataObjectException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class FdtInvalidCommunicationChannelException : FdtException
    {
        public FdtInvalidCommunicationChannelException(string message) : base(message) { }
        public FdtInvalidCommunicationChannelException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class FdtOperationCancelledException : FdtException
    {
        public FdtOperationCancelledException(string message) : base(message) { }
        public FdtOperationCancelledException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class FdtCancelFailedException : FdtException
    {
        public FdtCancelFailedException(string message) : base(message) { }
        public FdtCancelFailedException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class FdtConfigurationErrorException : FdtException
    {
        public FdtConfigurationErrorException(string message) : base(message) { }
        public FdtConfigurationErrorException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class FdtConnectRefusedException : FdtException
    {
        public FdtConnectRefusedException(string message) : base(message) { }
        public FdtConnectRefusedException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class FdtConnectionAbortedException : FdtException
    {
        public FdtConnectionAbortedException(string message) : base(message) { }
        public FdtConnectionAbortedException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class FdtCommitTransactionFailedException : FdtException
    {
        public FdtCommitTransactionFailedException(string message) : base(message) { }
        public FdtCommitTransactionFailedException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class FdtLockDatasetException : FdtException
    {
        public FdtLockDatasetException() { }
        public FdtLockDatasetException(string message) : base(message) { }
        public FdtLockDatasetException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class FdtCommunicationErrorException : FdtException
    {
        public FdtCommunicationErrorException(string message) : base(message) { }
        public FdtCommunicationErrorException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class FdtInvalidUserPermissionsException : FdtException
    {
        public FdtInvalidUserPermissionsException(string message) : base(message) { }
        public FdtInvalidUserPermissionsException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class FdtDeviceTypeNotSupportedException : FdtException
    {
        public FdtDeviceTypeNotSupportedException(string message) : base(message) { }
        public FdtDeviceTypeNotSupportedException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class FdtCannotCloseUiException : FdtException
    {
        public FdtCannotCloseUiException(string message) : base(message) { }
        public FdtCannotCloseUiException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class FdtInvalidDatasetException : FdtException
    {
        public FdtInvalidDatasetException(string message) : base(message) { }
        public FdtInvalidDatasetException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class FdtNoReadAccessException : FdtException
    {
        public FdtNoReadAccessException(string message) : base(message) { }
        public FdtNoReadAccessException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class FdtNoWriteAccessException : FdtException
    {
        public FdtNoWriteAccessException(string message) : base(message) { }
        public FdtNoWriteAccessException(string message, Exception innerException) : base(message, innerException) { }
    }

    // Raised by a data object's Verify(); callers catch it and re-raise it as an FDT exception.
    public class VerifyException : Exception
    {
        public VerifyException(string message) : base(message) { }
        public VerifyException(string message, Exception innerException) : base(message, innerException) { }
    }
}
