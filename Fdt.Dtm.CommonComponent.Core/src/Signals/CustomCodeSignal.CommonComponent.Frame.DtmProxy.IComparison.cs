/*
 * Declares signal descriptors for the DTM proxy interfaces IComparison, IDeviceData,
 * IDtmMessaging, IHardwareInformation and IInstanceData, and configures how exceptions raised
 * while they are processed are treated. Each descriptor is a static readonly SignalType or
 * ActionSignalType that is built from a signal name and a SignalFeatures combination. Every Begin
 * signal declared here is flagged ProcessAsynchronously and CustomCode. Cancel, getter and event
 * signals carry CustomCode alone. The static constructors run after the field initializers of
 * their class, and they attach to each Begin and Cancel signal a list of expected exception types
 * and a factory for a fallback exception. The nested parameter classes carry the originating proxy
 * plus the arguments of each call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Fdt.Interfaces.Logging;
using Fdt.Datatypes.DateTimeHandling;
using Fdt.Datatypes.DeviceCommunication;
using Fdt.Dtm.CommonComponent.Core;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.Comparison;
using Fdt.Dtm.DataAccess;
using Fdt.Exceptions;
using Fdt.Frame;
using Fdt.Frame.Communication;
using Fdt.Frame.Storage;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
   /// <summary>
   /// This class contains code that was custom-made in order to implement
   /// special signal handling.
   /// The signals are declared by the base class signal interface proxies.
   ///
   /// DO NOT RENAME THIS CLASS, IT IS USED BY THE CUSTOM-CODE SIGNALING FRAMEWORK!
   /// </summary>
   internal static partial class CustomCodeSignal
   {
      internal static partial class CommonComponent
      {
         internal partial class Frame
         {
            internal partial class DtmProxy
            {
               internal partial class IComparison
               {
                  /// <summary>
                  /// Runs once, before the first access to a static member of this class, and fills
                  /// in exception handling for the two compare operations and their cancel
                  /// counterparts.
                  /// </summary>
                  static IComparison()
                  {
                     // Eight exception types are listed for device compare: reference, state,
                     // failure and cancellation errors, plus communication, connection and
                     // device-type errors, because this call reaches the device.
                     BeginDeviceDataCompare.ExpectedExceptions =
                        new List<Type>
                        {
                           typeof (FdtInvalidReferenceException),
                           typeof (FdtInvalidStateException),
                           typeof (FdtOperationFailedException),
                           typeof (FdtOperationCancelledException),
                           typeof (FdtCommunicationErrorException),
                           typeof (FdtConnectRefusedException),
                           typeof (FdtConnectionAbortedException),
                           typeof (FdtDeviceTypeNotSupportedException)
                        };

                     // Builds the fallback exception from the processing signal and the caught
                     // inner exception. The result wraps the inner exception instead of replacing
                     // it.
                     BeginDeviceDataCompare.CreateDefaultException =
                        (processingSignal, innerException) =>
                        {
                           // Cast turns the general processing signal into this signal's typed
                           // form, so that its FullName is available for the message.
                           var currentSignal = BeginDeviceDataCompare.Cast(processingSignal);
                           // The message text holds a {0} placeholder, and currentSignal.FullName
                           // is passed as its argument, so the fallback names the signal that
                           // failed.
                           return ExceptionFactory.FdtOperationFailedException(
                              innerException, "The frame application has raised an exception " +
                                              "during the {0} call.", currentSignal.FullName);
                        };

                     // Cancel signals list only three types: invalid reference, invalid state and
                     // cancel failure.
                     CancelDeviceDataCompare.ExpectedExceptions =
                        new List<Type>
                        {
                           typeof (FdtInvalidReferenceException),
                           typeof (FdtInvalidStateException),
                           typeof (FdtCancelFailedException)
                        };

                     // A failed cancel falls back to FdtCancelFailedException rather than
                     // FdtOperationFailedException, in line with the type list above.
                     CancelDeviceDataCompare.CreateDefaultException =
                        (processingSignal, innerException) =>
                        {
                           var currentSignal = CancelDeviceDataCompare.Cast(processingSignal);
                           return ExceptionFactory.FdtCancelFailedException(
                              innerException, "The frame application has raised an exception " +
                                              "during the {0} call.", currentSignal.FullName);
                        };

                     // Instance compare lists five types. It drops the communication and
                     // connection errors of the device compare and adds
                     // FdtInvalidDatasetException, because it works on a dataset.
                     BeginInstanceDataCompare.ExpectedExceptions =
                        new List<Type>
                        {
                           typeof (FdtInvalidReferenceException),
                           typeof (FdtInvalidStateException),
                           typeof (FdtOperationFailedException),
                           typeof (FdtOperationCancelledException),
                           typeof (FdtInvalidDatasetException)
                        };

                     // Same fallback pattern as BeginDeviceDataCompare, but cast through
                     // BeginInstanceDataCompare so that the message names this signal.
                     BeginInstanceDataCompare.CreateDefaultException =
                        (processingSignal, innerException) =>
                        {
                           var currentSignal = BeginInstanceDataCompare.Cast(processingSignal);
                           return ExceptionFactory.FdtOperationFailedException(
                              innerException, "The frame application has raised an exception " +
                                              "during the {0} call.", currentSignal.FullName);
                        };

                     // Identical list to CancelDeviceDataCompare. Each signal gets its own List
                     // instance, so changing one list does not affect another.
                     CancelInstanceDataCompare.ExpectedExceptions =
                        new List<Type>
                        {
                           typeof (FdtInvalidReferenceException),
                           typeof (FdtInvalidStateException),
                           typeof (FdtCancelFailedException)
                        };

                     // A fallback cancel failure for the instance compare, built the same way as
                     // the device-side cancel factory.
                     CancelInstanceDataCompare.CreateDefaultException =
                        (processingSignal, innerException) =>
                        {
                           var currentSignal = CancelInstanceDataCompare.Cast(processingSignal);
                           return ExceptionFactory.FdtCancelFailedException(
                              innerException, "The frame application has raised an exception " +
                                              "during the {0} call.", currentSignal.FullName);
                        };
                  }

                  #region "Signal Parameters"

                  /// <summary>
                  /// Device compare takes no argument beyond the proxy, so this class only forwards
                  /// the proxy to the base parameters.
                  /// </summary>
                  public class BeginDeviceDataCompareParameters : DtmProxySignalParameters
                  {
                     /// <summary>
                     /// The constructor is internal, so these parameters are created only within
                     /// this assembly.
                     /// </summary>
                     internal BeginDeviceDataCompareParameters(Fdt.Frame.IDtmProxy originalDtmProxy)
                        : base(originalDtmProxy)
                     {
                     }
                  }

                  /// <summary>
                  /// Parameters for an instance compare, which carry the dataset that the
                  /// comparison runs against.
                  /// </summary>
                  public class BeginInstanceDataCompareParameters : DtmProxySignalParameters
                  {
                     /// <summary>
                     /// The setter is private, so the dataset is fixed at construction and
                     /// read-only to consumers.
                     /// </summary>
                     public Fdt.Frame.Storage.IDataset DatasetToCompare { get; private set; }

                     /// <summary>
                     /// The dataset is stored as given, with no null check.
                     /// </summary>
                     internal BeginInstanceDataCompareParameters(Fdt.Frame.IDtmProxy originalDtmProxy, Fdt.Frame.Storage.IDataset datasetToCompare)
                        : base(originalDtmProxy)
                     {
                        // Only a reference is stored, because IDataset is an interface type.
                        DatasetToCompare = datasetToCompare;
                     }
                  }

                  #endregion "Signal Parameters"
               }

               /// <summary>
               /// Signal descriptors for the device data interface: data info, read and write
               /// operations with their cancels, a modification getter, and two change events.
               /// </summary>
               internal class IDeviceData
               {
                  #region "Signal"

                  /// <summary>
                  /// Returns DataInfo and is processed asynchronously, and it uses its own
                  /// parameter class that carries only the proxy.
                  /// </summary>
                  public static readonly
                     SignalType<IDeviceData, IDeviceData.BeginGetDataInfoParameters, DataInfo>
                     BeginGetDataInfo = new SignalType
                        <IDeviceData, IDeviceData.BeginGetDataInfoParameters, DataInfo>
                        ("BeginGetDataInfo", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);


                  /// <summary>
                  /// Cancel signals across these classes share DtmProxyCancelSignalParameters and
                  /// yield VoidSignalResult, because a cancel has no result value.
                  /// </summary>
                  public static readonly
                     SignalType<IDeviceData, DtmProxyCancelSignalParameters, VoidSignalResult>
                     CancelGetDataInfo = new SignalType
                        <IDeviceData, DtmProxyCancelSignalParameters, VoidSignalResult>
                        ("CancelGetDataInfo", SignalFeatures.CustomCode);


                  /// <summary>
                  /// A read yields one ResponseInfo entry per request, collected in an FdtList. The
                  /// requests travel in BeginReadParameters.
                  /// </summary>
                  public static readonly
                     SignalType<IDeviceData, IDeviceData.BeginReadParameters, FdtList<ResponseInfo>>
                     BeginRead = new SignalType
                        <IDeviceData, IDeviceData.BeginReadParameters, FdtList<ResponseInfo>>
                        ("BeginRead", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);


                  /// <summary>
                  /// Cancels a pending BeginRead, and uses the shared cancel parameters.
                  /// </summary>
                  public static readonly
                     SignalType<IDeviceData, DtmProxyCancelSignalParameters, VoidSignalResult>
                     CancelRead = new SignalType
                        <IDeviceData, DtmProxyCancelSignalParameters, VoidSignalResult>
                        ("CancelRead", SignalFeatures.CustomCode);


                  /// <summary>
                  /// A write mirrors the read. It has the same result type but a different
                  /// parameter class, one that carries WriteRequest items.
                  /// </summary>
                  public static readonly
                     SignalType<IDeviceData, IDeviceData.BeginWriteParameters, FdtList<ResponseInfo>>
                     BeginWrite = new SignalType
                        <IDeviceData, IDeviceData.BeginWriteParameters, FdtList<ResponseInfo>>
                        ("BeginWrite", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);


                  /// <summary>
                  /// Cancels a pending BeginWrite, and has no asynchronous flag, like every cancel
                  /// here.
                  /// </summary>
                  public static readonly
                     SignalType<IDeviceData, DtmProxyCancelSignalParameters, VoidSignalResult>
                     CancelWrite = new SignalType
                        <IDeviceData, DtmProxyCancelSignalParameters, VoidSignalResult>
                        ("CancelWrite", SignalFeatures.CustomCode);


                  /// <summary>
                  /// The parameter type is the proxy itself rather than a parameter class, and the
                  /// name string follows a Property.Get form.
                  /// </summary>
                  public static readonly
                     SignalType<IDeviceData, Fdt.Frame.IDtmProxy, ModificationInDevice>
                     GetModifiedInDevice = new SignalType
                        <IDeviceData, Fdt.Frame.IDtmProxy, ModificationInDevice>
                        ("ModifiedInDevice.Get", SignalFeatures.CustomCode);


                  /// <summary>
                  /// An ActionSignalType carries only the owning interface type, with no parameter
                  /// or result types, which fits an event notification.
                  /// </summary>
                  public static readonly
                     ActionSignalType<IDeviceData>
                     DataInfoChanged = new ActionSignalType
                        <IDeviceData>
                        ("DataInfoChanged", SignalFeatures.CustomCode);


                  /// <summary>
                  /// An event signal for changes of the device modification state that
                  /// GetModifiedInDevice returns.
                  /// </summary>
                  public static readonly
                     ActionSignalType<IDeviceData>
                     ModifiedInDeviceChanged = new ActionSignalType
                        <IDeviceData>
                        ("ModifiedInDeviceChanged", SignalFeatures.CustomCode);

                  #endregion

                  /// <summary>
                  /// Static field initializers run before this body, so every signal above already
                  /// exists when its properties are assigned here.
                  /// </summary>
                  static IDeviceData()
                  {
                     // The same eight types as BeginDeviceDataCompare, since both calls talk to
                     // the device and can fail on connection or device type.
                     BeginGetDataInfo.ExpectedExceptions =
                        new List<Type>
                        {
                           typeof (FdtInvalidReferenceException),
                           typeof (FdtInvalidStateException),
                           typeof (FdtOperationFailedException),
                           typeof (FdtOperationCancelledException),
                           typeof (FdtCommunicationErrorException),
                           typeof (FdtConnectRefusedException),
                           typeof (FdtConnectionAbortedException),
                           typeof (FdtDeviceTypeNotSupportedException)
                        };

                     // The fallback is FdtOperationFailedException, which wraps the inner
                     // exception and names the signal through Cast and FullName.
                     BeginGetDataInfo.CreateDefaultException =
                        (processingSignal, innerException) =>
                        {
                           var currentSignal = BeginGetDataInfo.Cast(processingSignal);
                           return ExceptionFactory.FdtOperationFailedException(
                              innerException, "The frame application has raised an exception " +
                                              "during the {0} call.", currentSignal.FullName);
                        };

                     // The standard three-type cancel list.
                     CancelGetDataInfo.ExpectedExceptions =
                        new List<Type>
                        {
                           typeof (FdtInvalidReferenceException),
                           typeof (FdtInvalidStateException),
                           typeof (FdtCancelFailedException)
                        };

                     // A fallback cancel failure that uses CancelGetDataInfo's own FullName.
                     CancelGetDataInfo.CreateDefaultException =
                        (processingSignal, innerException) =>
                        {
                           var currentSignal = CancelGetDataInfo.Cast(processingSignal);
                           return ExceptionFactory.FdtCancelFailedException(
                              innerException, "The frame application has raised an exception " +
                                              "during the {0} call.", currentSignal.FullName);
                        };

                     // Read lists eight types. It omits the communication error and connection
                     // abort, and adds invalid data object and missing read access.
                     BeginRead.ExpectedExceptions =
                        new List<Type>
                        {
                           typeof (FdtInvalidReferenceException),
                           typeof (FdtInvalidStateException),
                           typeof (FdtOperationFailedException),
                           typeof (FdtOperationCancelledException),
                           typeof (FdtConnectRefusedException),
                           typeof (FdtDeviceTypeNotSupportedException),
                           typeof (FdtInvalidDataObjectException),
                           typeof (FdtNoReadAccessException)
                        };

                     // The same fallback shape as the other Begin signals, cast through BeginRead.
                     BeginRead.CreateDefaultException =
                        (processingSignal, innerException) =>
                        {
                           var currentSignal = BeginRead.Cast(processingSignal);
                           return ExceptionFactory.FdtOperationFailedException(
                              innerException, "The frame application has raised an exception " +
                                              "during the {0} call.", currentSignal.FullName);
                        };

                     // The standard three-type cancel list for a pending read.
                     CancelRead.ExpectedExceptions =
                        new List<Type>
                        {
                           typeof (FdtInvalidReferenceException),
                           typeof (FdtInvalidStateException),
                           typeof (FdtCancelFailedException)
                        };

                     // A failed read cancel becomes FdtCancelFailedException that wraps the
                     // original.
                     CancelRead.CreateDefaultException =
                        (processingSignal, innerException) =>
                        {
                           var currentSignal = CancelRead.Cast(processingSignal);
                           return ExceptionFactory.FdtCancelFailedException(
                              innerException, "The frame application has raised an exception " +
                                              "during the {0} call.", currentSignal.FullName);
                        };

                     // Write has the largest list, twelve types. Beyond the read set without
                     // FdtNoReadAccessException, it adds user permission, invalid value, dataset
                     // lock, transaction commit and write access errors.
                     BeginWrite.ExpectedExceptions =
                        new List<Type>
                        {
                           typeof (FdtInvalidReferenceException),
                           typeof (FdtInvalidStateException),
                           typeof (FdtOperationFailedException),
                           typeof (FdtOperationCancelledException),
                           typeof (FdtConnectRefusedException),
                           typeof (FdtDeviceTypeNotSupportedException),
                           typeof (FdtInvalidUserPermissionsException),
                           typeof (FdtInvalidValueException),
                           typeof (FdtInvalidDataObjectException),
                           typeof (FdtLockDatasetException),
                           typeof (FdtCommitTransactionFailedException),
                           typeof (FdtNoWriteAccessException)
                        };

                     // A fallback FdtOperationFailedException for writes, named through
                     // BeginWrite's FullName.
                     BeginWrite.CreateDefaultException =
                        (processingSignal, innerException) =>
                        {
                           var currentSignal = BeginWrite.Cast(processingSignal);
                           return ExceptionFactory.FdtOperationFailedException(
                              innerException, "The frame application has raised an exception " +
                                              "during the {0} call.", currentSignal.FullName);
                        };

                     // The standard three-type cancel list for a pending write.
                     CancelWrite.ExpectedExceptions =
                        new List<Type>
                        {
                           typeof (FdtInvalidReferenceException),
                           typeof (FdtInvalidStateException),
                           typeof (FdtCancelFailedException)
                        };

                     // A fallback cancel failure for writes, following the shared cancel pattern.
                     CancelWrite.CreateDefaultException =
                        (processingSignal, innerException) =>
                        {
                           var currentSignal = CancelWrite.Cast(processingSignal);
                           return ExceptionFactory.FdtCancelFailedException(
                              innerException, "The frame application has raised an exception " +
                                              "during the {0} call.", currentSignal.FullName);
                        };
                  }

                  #region "Signal Parameters"

                  /// <summary>
                  /// Carries only the proxy, because the data info request has no further
                  /// arguments.
                  /// </summary>
                  public class BeginGetDataInfoParameters : DtmProxySignalParameters
                  {

                     internal BeginGetDataInfoParameters(Fdt.Frame.IDtmProxy originalDtmProxy)
                        : base(originalDtmProxy)
                     {
                     }
                  }

                  /// <summary>
                  /// Bundles the read requests with the proxy that issued them.
                  /// </summary>
                  public class BeginReadParameters : DtmProxySignalParameters
                  {
                     /// <summary>
                     /// Read-only after construction, because the setter is private.
                     /// </summary>
                     public FdtList<ReadRequest> ReadRequests { get; private set; }

                     /// <summary>
                     /// The requests are stored as passed, with no null or empty check here.
                     /// </summary>
                     internal BeginReadParameters(Fdt.Frame.IDtmProxy originalDtmProxy,
                        FdtList<ReadRequest> readRequests)
                        : base(originalDtmProxy)
                     {
                        ReadRequests = readRequests;
                     }
                  }

                  /// <summary>
                  /// Bundles the write requests with the proxy that issued them.
                  /// </summary>
                  public class BeginWriteParameters : DtmProxySignalParameters
                  {
                     /// <summary>
                     /// Read-only after construction, because the setter is private.
                     /// </summary>
                     public FdtList<WriteRequest> WriteRequests { get; private set; }

                     /// <summary>
                     /// The requests are stored as passed, with no null or empty check here.
                     /// </summary>
                     internal BeginWriteParameters(Fdt.Frame.IDtmProxy originalDtmProxy,
                        FdtList<WriteRequest> writeRequests)
                        : base(originalDtmProxy)
                     {
                        WriteRequests = writeRequests;
                     }
                  }

                  #endregion "Signal Parameters"
               }

               /// <summary>
               /// Signal descriptors for DTM messaging: sending messages, cancelling the send,
               /// querying the private message types, and a DTM-specific event.
               /// </summary>
               internal class IDtmMessaging
               {
                  #region "Signal"

                  /// <summary>
                  /// Sends a list of DtmRequestMessage and yields an FdtList of DtmResponseMessage,
                  /// processed asynchronously.
                  /// </summary>
                  public static readonly
                     SignalType<IDtmMessaging, IDtmMessaging.BeginSendMessagesParameters, FdtList<DtmResponseMessage>>
                     BeginSendMessages = new SignalType
                        <IDtmMessaging, IDtmMessaging.BeginSendMessagesParameters, FdtList<DtmResponseMessage>>
                        ("BeginSendMessages", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);


                  /// <summary>
                  /// Cancels a pending BeginSendMessages.
                  /// </summary>
                  public static readonly
                     SignalType<IDtmMessaging, DtmProxyCancelSignalParameters, VoidSignalResult>
                     CancelSendMessages = new SignalType
                        <IDtmMessaging, DtmProxyCancelSignalParameters, VoidSignalResult>
                        ("CancelSendMessages", SignalFeatures.CustomCode);


                  /// <summary>
                  /// Unlike the modification getters, this one uses a parameter class,
                  /// GetPrivateMessageTypesParameters, which carries only the proxy.
                  /// </summary>
                  public static readonly
                     SignalType<IDtmMessaging, IDtmMessaging.GetPrivateMessageTypesParameters, DtmMessageTypes>
                     GetPrivateMessageTypes = new SignalType
                        <IDtmMessaging, IDtmMessaging.GetPrivateMessageTypesParameters, DtmMessageTypes>
                        ("PrivateMessageTypes.Get", SignalFeatures.CustomCode);


                  /// <summary>
                  /// An event signal with no parameters or result, for DTM-specific events.
                  /// </summary>
                  public static readonly
                     ActionSignalType<IDtmMessaging>
                     DtmSpecificEventOccurred = new ActionSignalType
                        <IDtmMessaging>
                        ("DtmSpecificEventOccurred", SignalFeatures.CustomCode);

                  #endregion

                  /// <summary>
                  /// Configures exceptions only for the send and cancel signals. The getter and the
                  /// event get no entries here.
                  /// </summary>
                  static IDtmMessaging()
                  {
                     // Only the four generic types are listed, with no communication or device
                     // errors.
                     BeginSendMessages.ExpectedExceptions =
                        new List<Type>
                        {
                           typeof (FdtInvalidReferenceException),
                           typeof (FdtInvalidStateException),
                           typeof (FdtOperationFailedException),
                           typeof (FdtOperationCancelledException),
                        };

                     // A fallback FdtOperationFailedException for a failed send, named through
                     // BeginSendMessages.
                     BeginSendMessages.CreateDefaultException =
                        (processingSignal, innerException) =>
                        {
                           var currentSignal = BeginSendMessages.Cast(processingSignal);
                           return ExceptionFactory.FdtOperationFailedException(
                              innerException, "The frame application has raised an exception " +
                                              "during the {0} call.", currentSignal.FullName);
                        };

                     // The standard three-type cancel list.
                     CancelSendMessages.ExpectedExceptions =
                        new List<Type>
                        {
                           typeof (FdtInvalidReferenceException),
                           typeof (FdtInvalidStateException),
                           typeof (FdtCancelFailedException),
                        };

                     // A fallback cancel failure, named through CancelSendMessages.
                     CancelSendMessages.CreateDefaultException =
                        (processingSignal, innerException) =>
                        {
                           var currentSignal = CancelSendMessages.Cast(processingSignal);
                           return ExceptionFactory.FdtCancelFailedException(
                              innerException, "The frame application has raised an exception " +
                                              "during the {0} call.", currentSignal.FullName);
                        };
                  }

                  #region "Signal Parameters"

                  /// <summary>
                  /// Bundles the outgoing request messages with the proxy.
                  /// </summary>
                  public class BeginSendMessagesParameters : DtmProxySignalParameters
                  {
                     /// <summary>
                     /// Read-only after construction, because the setter is private.
                     /// </summary>
                     public FdtList<DtmRequestMessage> Requests { get; private set; }

                     /// <summary>
                     /// The requests are stored as passed, without validation.
                     /// </summary>
                     internal BeginSendMessagesParameters(Fdt.Frame.IDtmProxy originalDtmProxy,
                        FdtList<DtmRequestMessage> requests)
                        : base(originalDtmProxy)
                     {
                        Requests = requests;
                     }
                  }

                  /// <summary>
                  /// Carries only the proxy, because the query takes no arguments.
                  /// </summary>
                  public class GetPrivateMessageTypesParameters : DtmProxySignalParameters
                  {
                     internal GetPrivateMessageTypesParameters(Fdt.Frame.IDtmProxy originalDtmProxy)
                        : base(originalDtmProxy)
                     {
                     }
                  }

                  #endregion "Signal Parameters"
               }

               /// <summary>
               /// Signal descriptors for hardware scanning: start a scan and cancel it.
               /// </summary>
               internal class IHardwareInformation
               {
                  #region "Signal"

                  /// <summary>
                  /// Yields DeviceScanInfo and is processed asynchronously. The protocol to scan is
                  /// passed in BeginHardwareScanParameters.
                  /// </summary>
                  public static readonly
                     SignalType<IHardwareInformation, IHardwareInformation.BeginHardwareScanParameters, DeviceScanInfo>
                     BeginHardwareScan = new SignalType
                        <IHardwareInformation, IHardwareInformation.BeginHardwareScanParameters, DeviceScanInfo>
                        ("BeginHardwareScan", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);


                  /// <summary>
                  /// Cancels a pending BeginHardwareScan.
                  /// </summary>
                  public static readonly
                     SignalType<IHardwareInformation, DtmProxyCancelSignalParameters, VoidSignalResult>
                     CancelHardwareScan = new SignalType
                        <IHardwareInformation, DtmProxyCancelSignalParameters, VoidSignalResult>
                        ("CancelHardwareScan", SignalFeatures.CustomCode);

                  #endregion

                  /// <summary>
                  /// Static field initializers run first, so both scan signals exist before their
                  /// exception settings are assigned.
                  /// </summary>
                  static IHardwareInformation()
                  {
                     // Scan lists seven types and is the only list in this code with
                     // FdtConfigurationErrorException. It also includes communication and
                     // connect-refused errors.
                     BeginHardwareScan.ExpectedExceptions =
                        new List<Type>
                        {
                           typeof (FdtInvalidReferenceException),
                           typeof (FdtInvalidStateException),
                           typeof (FdtOperationFailedException),
                           typeof (FdtOperationCancelledException),
                           typeof (FdtConfigurationErrorException),
                           typeof (FdtCommunicationErrorException),
                           typeof (FdtConnectRefusedException)
                        };

                     // A fallback FdtOperationFailedException for a failed scan, named through
                     // BeginHardwareScan.
                     BeginHardwareScan.CreateDefaultException =
                        (processingSignal, innerException) =>
                        {
                           var currentSignal = BeginHardwareScan.Cast(processingSignal);
                           return ExceptionFactory.FdtOperationFailedException(
                              innerException, "The frame application has raised an exception " +
                                              "during the {0} call.", currentSignal.FullName);
                        };

                     // The standard three-type cancel list.
                     CancelHardwareScan.ExpectedExceptions =
                        new List<Type>
                        {
                           typeof (FdtInvalidReferenceException),
                           typeof (FdtInvalidStateException),
                           typeof (FdtCancelFailedException)
                        };

                     // A fallback cancel failure, named through CancelHardwareScan.
                     CancelHardwareScan.CreateDefaultException =
                        (processingSignal, innerException) =>
                        {
                           var currentSignal = CancelHardwareScan.Cast(processingSignal);
                           return ExceptionFactory.FdtCancelFailedException(
                              innerException, "The frame application has raised an exception " +
                                              "during the {0} call.", currentSignal.FullName);
                        };
                  }

                  #region "Signal Parameters"

                  /// <summary>
                  /// Adds the protocol identifier to the proxy for a scan request.
                  /// </summary>
                  public class BeginHardwareScanParameters : DtmProxySignalParameters
                  {
                     /// <summary>
                     /// A Guid is a value type, so the stored identifier is a copy and cannot
                     /// change afterwards.
                     /// </summary>
                     public Guid ProtocolId { get; private set; }

                     /// <summary>
                     /// No check is made against Guid.Empty. The value is stored as given.
                     /// </summary>
                     internal BeginHardwareScanParameters(Fdt.Frame.IDtmProxy originalDtmProxy, Guid protocolId)
                        : base(originalDtmProxy)
                     {
                        // Set once here, and read-only to consumers because the setter is private.
                        ProtocolId = protocolId;
                     }
                  }

                  #endregion "Signal Parameters"
               }

               internal partial class IInstanceData
               {
                  #region "Signal"

                  /// <summary>
                  /// These names match the IDeviceData signals, but the owner type differs, so each
                  /// is a distinct SignalType instance.
                  /// </summary>
                  public static readonly
                     SignalType<IInstanceData, IInstanceData.BeginGetDataInfoParameters, DataInfo>
                     BeginGetDataInfo = new SignalType
                        <IInstanceData, IInstanceData.BeginGetDataInfoParameters, DataInfo>
                        ("BeginGetDataInfo", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);


                  /// <summary>
                  /// Cancels a pending instance data info request.
                  /// </summary>
                  public static readonly
                     SignalType<IInstanceData, DtmProxyCancelSignalParameters, VoidSignalResult>
                     CancelGetDataInfo = new SignalType
                        <IInstanceData, DtmProxyCancelSignalParameters, VoidSignalResult>
                        ("CancelGetDataInfo", SignalFeatures.CustomCode);


                  /// <summary>
                  /// Reads instance data and yields one ResponseInfo list, using IInstanceData's
                  /// own read parameters.
                  /// </summary>
                  public static readonly
                     SignalType<IInstanceData, IInstanceData.BeginReadParameters, FdtList<ResponseInfo>>
                     BeginRead = new SignalType
                        <IInstanceData, IInstanceData.BeginReadParameters, FdtList<ResponseInfo>>
                        ("BeginRead", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);


                  /// <summary>
                  /// Cancels a pending instance read.
                  /// </summary>
                  public static readonly
                     SignalType<IInstanceData, DtmProxyCancelSignalParameters, VoidSignalResult>
                     CancelRead = new SignalType
                        <IInstanceData, DtmProxyCancelSignalParameters, VoidSignalResult>
                        ("CancelRead", SignalFeatures.CustomCode);


                  /// <summary>
                  /// Writes instance data, processed asynchronously, and uses IInstanceData's own
                  /// write parameters.
                  /// </summary>
                  public static readonly
                     SignalType<IInstanceData, IInstanceData.BeginWriteParameters, FdtList<ResponseInfo>>
                     BeginWrite = new SignalType
                        <IInstanceData, IInstanceData.BeginWriteParameters, FdtList<ResponseInfo>>
                        ("BeginWrite", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);


                  /// <summary>
                  /// Cancels a pending instance write.
                  /// </summary>
                  public static readonly
                     SignalType<IInstanceData, DtmProxyCancelSignalParameters, VoidSignalResult>
                     CancelWrite = new SignalType
                        <IInstanceData, DtmProxyCancelSignalParameters, VoidSignalResult>
                        ("CancelWrite", SignalFeatures.CustomCode);


                  /// <summary>
                  /// Mirrors GetModifiedInDevice, but yields ModificationInDtm and is named in the
                  /// same Property.Get form.
                  /// </summary>
                  public static readonly
                     SignalType<IInstanceData, Fdt.Frame.IDtmProxy, ModificationInDtm>
                     GetModifiedInDtm = new SignalType
                        <IInstanceData, Fdt.Frame.IDtmProxy, ModificationInDtm>
                        ("ModifiedInDtm.Get", SignalFeatures.CustomCode);


                  /// <summary>
                  /// An event signal for changed instance data info.
                  /// </summary>
                  public static readonly
                     ActionSignalType<IInstanceData>
                     DataInfoChanged = new ActionSignalType
                        <IInstanceData>
                        ("DataInfoChanged", SignalFeatures.CustomCode);


                  /// <summary>
                  /// IInstanceData has this event on top of those it shares with IDeviceData. It
                  /// signals changed data values.
                  /// </summary>
                  public static readonly
                     ActionSignalType<IInstanceData>
                     DataValueChanged = new ActionSignalType
                        <IInstanceData>
                        ("DataValueChanged", SignalFeatures.CustomCode);


                  /// <summary>
                  /// An event signal for changes of the state that GetModifiedInDtm returns.
                  /// </summary>
                  public static readonly
                     ActionSignalType<IInstanceData>
                     ModifiedInDtmChanged = new ActionSignalType
                        <IInstanceData>
                        ("ModifiedInDtmChanged", SignalFeatures.CustomCode);


                  #endregion
               }
            }
         }
      }
   }
}
