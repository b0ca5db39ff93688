/*
 * Defines the custom-code signal descriptors for reporting, dataset storage, parent communication
 * channels, scanning, subscriptions and the channel controller, along with the immutable parameter
 * objects those signals carry. Each descriptor is a static readonly field that pairs an owner
 * type, a parameter type and a result type with the signal's registered name and its feature
 * flags. Static constructors then give selected signals a list of expected exception types and a
 * factory. The factory wraps an inner exception in an FdtOperationFailedException or
 * FdtCancelFailedException whose message contains the signal's full name. Parameter classes are
 * set once through internal constructors and only read afterwards.
 */
using System;
using Fdt.Frame;
using Fdt.Frame.Storage;
using Fdt.Dtm.Reporting;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Topology;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Datatypes;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
  using Communication = Fdt.Communication;
  using Logging = Fdt.Dtm.CommonComponent.Infrastructure.Logging;

  internal static partial class CustomCodeSignal
  {
    internal static partial class CommonComponent
    {
      internal partial class Frame
      {
        internal partial class DtmProxy
        {
          internal partial class IReporting
          {
            #region static constructor

            /// <summary>
            /// C# runs this body once, before the first use of any static member of IReporting. It
            /// also runs after the static field initializers, so the BeginGenerateReport and
            /// CancelGenerateReport signal objects already exist when their properties are assigned
            /// here.
            /// </summary>
            static IReporting()
            {
              // Stores the ten exception types that BeginGenerateReport lists as expected. The
              // list is built from an array literal, so adding a type means adding one more typeof
              // entry here.
              BeginGenerateReport.ExpectedExceptions = new System.Collections.Generic.List<Type>(new Type[] { typeof(FdtInvalidReferenceException), typeof(FdtInvalidStateException), typeof(FdtOperationFailedException), typeof(FdtOperationCancelledException), typeof(FdtCommunicationErrorException), typeof(FdtConnectRefusedException), typeof(FdtConnectionAbortedException), typeof(FdtDeviceTypeNotSupportedException), typeof(FdtInvalidValueException), typeof(FdtInvalidDataObjectException), });
              // The factory casts the untyped processing signal to BeginGenerateReport's typed
              // form so it can read FullName. It passes innerException through so the original
              // cause stays attached. For example, a FullName of "R" gives "The device model has
              // raised an exception during the R call."
              BeginGenerateReport.CreateDefaultException = (processingSignal, innerException) =>
                {
                  var params_ = BeginGenerateReport.Cast(processingSignal);
                  return Logging.ExceptionFactory.FdtOperationFailedException(innerException, "The device model has raised an exception during the {0} call.", params_.FullName);
                };

              // A cancel call has a narrower expected set of three types. FdtCancelFailedException
              // takes the place of FdtOperationFailedException, and the factory below builds that
              // same cancel-failed type.
              CancelGenerateReport.ExpectedExceptions = new System.Collections.Generic.List<Type>(new Type[] { typeof(FdtInvalidReferenceException), typeof(FdtInvalidStateException), typeof(FdtCancelFailedException), });
              CancelGenerateReport.CreateDefaultException = (processingSignal, innerException) =>
                {
                  // The cast to CancelGenerateReport's typed form is needed to reach FullName,
                  // because the lambda only receives the generic processing signal.
                  var params_ = CancelGenerateReport.Cast(processingSignal);
                  return Logging.ExceptionFactory.FdtCancelFailedException(innerException, "The frame application has raised an exception during the {0} call.", params_.FullName);
                };

            }

            #endregion

            #region helper classes

            /// <summary>
            /// Carries the arguments of a report-generation request. Deriving from
            /// DtmProxySignalParameters gives it the original proxy and the RoleContainer view, and
            /// it adds the report id and target directory. Both values are fixed at construction by
            /// the private setters.
            /// </summary>
            public class BeginGenerateReportParameters : CustomCodeSignal.CommonComponent.Frame.DtmProxy.DtmProxySignalParameters
            {
              public int ReportId { get; private set; }
              public System.Uri DirectoryPath { get; private set; }

              /// <summary>
              /// Internal, so only this assembly creates these objects. The proxy goes to the base
              /// constructor, and the id and path are stored unchecked, so a null path is kept as
              /// null.
              /// </summary>
              internal BeginGenerateReportParameters(Fdt.Frame.IDtmProxy originalDtmProxy, int reportId, System.Uri directoryPath)
                : base(originalDtmProxy)
              {
                ReportId = reportId;
                DirectoryPath = directoryPath;
              }
            }


            #endregion

          }
          /// <summary>
          /// The cancel-side counterpart of DtmProxySignalParameters. It already derives from
          /// CancelSignalParameters, and C# allows only one base class, so it repeats the proxy and
          /// RoleContainer members instead of inheriting them. Through the two interfaces it can be
          /// handled like the non-cancel parameters.
          /// </summary>
          internal class DtmProxyCancelSignalParameters : CancelSignalParameters, CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxySignalParameters, FdtSignal.Dtm.IDtm.IDeviceRoleAccessParameters
          {
            public Fdt.Frame.IDtmProxy OriginalDtmProxy { get; private set; }

            public Managers.LifetimeManagement.IDeviceRoleContainer RoleContainer
            {
              // The as-cast returns null, without throwing, when the proxy does not implement
              // IDeviceRoleContainer or is itself null, so readers of RoleContainer must accept
              // null.
              get { return OriginalDtmProxy as Managers.LifetimeManagement.IDeviceRoleContainer; }
            }

            internal DtmProxyCancelSignalParameters(Fdt.Frame.IDtmProxy originalDtmProxy)
            {
              OriginalDtmProxy = originalDtmProxy;
            }

          }
          /// <summary>
          /// Abstract base for the parameters of proxy-targeted signals. It keeps the proxy the
          /// signal was raised on, and it exposes that proxy as a device-role container to code
          /// that works through IDeviceRoleAccessParameters.
          /// </summary>
          internal abstract class DtmProxySignalParameters : CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxySignalParameters, FdtSignal.Dtm.IDtm.IDeviceRoleAccessParameters
          {
            public Fdt.Frame.IDtmProxy OriginalDtmProxy { get; private set; }

            public Managers.LifetimeManagement.IDeviceRoleContainer RoleContainer
            {
              // Same rule as the cancel variant: yields null when the proxy is not an
              // IDeviceRoleContainer.
              get { return OriginalDtmProxy as Managers.LifetimeManagement.IDeviceRoleContainer; }
            }

            /// <summary>
            /// Protected, so instances only come from derived parameter classes such as
            /// BeginGenerateReportParameters.
            /// </summary>
            protected DtmProxySignalParameters(Fdt.Frame.IDtmProxy originalDtmProxy)
            {
              OriginalDtmProxy = originalDtmProxy;
            }

          }
          /// <summary>
          /// Lets code read the original proxy from both the cancel and the non-cancel parameter
          /// families without knowing which concrete class it holds.
          /// </summary>
          internal interface IDtmProxySignalParameters
          {
            Fdt.Frame.IDtmProxy OriginalDtmProxy { get; }

          }
        }
      }
      /// <summary>
      /// Descriptors for dataset operations. StartTransaction returns a LockResult, while
      /// CommitTransaction and CloseTransaction return nothing. FormatId uses the read-write
      /// property group over a Guid, and InstanceData and BulkData use the read-only group over an
      /// IDataSubsetDictionary.
      /// </summary>
      internal class IDataset
      {
        #region public methods

        /// <summary>
        /// The generic arguments fix the owner type and the result type. The string is the name the
        /// signal is registered under, and SignalFeatures.CustomCode is its only flag.
        /// </summary>
        public static readonly FunctionSignalType<CustomCodeSignal.CommonComponent.IDataset, LockResult> StartTransaction =
          new FunctionSignalType<CustomCodeSignal.CommonComponent.IDataset, LockResult>(
          "StartTransaction", SignalFeatures.CustomCode);
        public static readonly ActionSignalType<CustomCodeSignal.CommonComponent.IDataset> CommitTransaction =
          new ActionSignalType<CustomCodeSignal.CommonComponent.IDataset>(
          "CommitTransaction", SignalFeatures.CustomCode);
        public static readonly ActionSignalType<CustomCodeSignal.CommonComponent.IDataset> CloseTransaction =
          new ActionSignalType<CustomCodeSignal.CommonComponent.IDataset>(
          "CloseTransaction", SignalFeatures.CustomCode);
        public static readonly PropertyActionSignalGroup<CustomCodeSignal.CommonComponent.IDataset, System.Guid> FormatId =
          new PropertyActionSignalGroup<CustomCodeSignal.CommonComponent.IDataset, System.Guid>(
          "FormatId", SignalFeatures.CustomCode);
        public static readonly ReadonlyPropertyActionSignalGroup<CustomCodeSignal.CommonComponent.IDataset, Fdt.Frame.Storage.IDataSubsetDictionary> InstanceData =
          new ReadonlyPropertyActionSignalGroup<CustomCodeSignal.CommonComponent.IDataset, Fdt.Frame.Storage.IDataSubsetDictionary>(
          "InstanceData", SignalFeatures.CustomCode);
        public static readonly ReadonlyPropertyActionSignalGroup<CustomCodeSignal.CommonComponent.IDataset, Fdt.Frame.Storage.IDataSubsetDictionary> BulkData =
          new ReadonlyPropertyActionSignalGroup<CustomCodeSignal.CommonComponent.IDataset, Fdt.Frame.Storage.IDataSubsetDictionary>(
          "BulkData", SignalFeatures.CustomCode);

        #endregion

      }
      /// <summary>
      /// Descriptors for a single data subset. ReadData returns the raw bytes as byte[], WriteData
      /// returns no result, and Descriptor (read-write) and Key (read-only) are string-valued
      /// property groups.
      /// </summary>
      internal class IDataSubset
      {
        #region public methods

        public static readonly FunctionSignalType<CustomCodeSignal.CommonComponent.IDataSubset, byte[]> ReadData =
          new FunctionSignalType<CustomCodeSignal.CommonComponent.IDataSubset, byte[]>(
          "ReadData", SignalFeatures.CustomCode);
        public static readonly ActionSignalType<CustomCodeSignal.CommonComponent.IDataSubset> WriteData =
          new ActionSignalType<CustomCodeSignal.CommonComponent.IDataSubset>(
          "WriteData", SignalFeatures.CustomCode);
        public static readonly PropertyActionSignalGroup<CustomCodeSignal.CommonComponent.IDataset, System.String> Descriptor =
          new PropertyActionSignalGroup<CustomCodeSignal.CommonComponent.IDataset, System.String>(
          "Descriptor", SignalFeatures.CustomCode);
        public static readonly ReadonlyPropertyActionSignalGroup<CustomCodeSignal.CommonComponent.IDataset, System.String> Key =
          new ReadonlyPropertyActionSignalGroup<CustomCodeSignal.CommonComponent.IDataset, System.String>(
          "Key", SignalFeatures.CustomCode);

        #endregion

      }
      /// <summary>
      /// Descriptors that mirror dictionary operations over data subsets keyed by string.
      /// ContainsKey, Remove and TryGetValue each yield a bool, and Add yields the IDataSubset.
      /// </summary>
      internal class IDataSubsetDictionary
      {
        #region public methods

        public static readonly FunctionSignalType<CustomCodeSignal.CommonComponent.IDataSubsetDictionary, Fdt.Frame.Storage.IDataSubset> Add =
          new FunctionSignalType<CustomCodeSignal.CommonComponent.IDataSubsetDictionary, Fdt.Frame.Storage.IDataSubset>(
          "Add", SignalFeatures.CustomCode);
        public static readonly ActionSignalType<CustomCodeSignal.CommonComponent.IDataSubsetDictionary> Clear =
          new ActionSignalType<CustomCodeSignal.CommonComponent.IDataSubsetDictionary>(
          "Clear", SignalFeatures.CustomCode);
        public static readonly FunctionSignalType<CustomCodeSignal.CommonComponent.IDataSubsetDictionary, System.Boolean> ContainsKey =
          new FunctionSignalType<CustomCodeSignal.CommonComponent.IDataSubsetDictionary, System.Boolean>(
          "ContainsKey", SignalFeatures.CustomCode);
        /// <summary>
        /// The non-generic and generic enumerators would both be GetEnumerator on a dictionary
        /// type. Registering the second one as "GetGenericEnumerator" keeps the two signal names
        /// distinct.
        /// </summary>
        public static readonly FunctionSignalType<CustomCodeSignal.CommonComponent.IDataSubsetDictionary, System.Collections.IEnumerator> GetEnumerator =
          new FunctionSignalType<CustomCodeSignal.CommonComponent.IDataSubsetDictionary, System.Collections.IEnumerator>(
          "GetEnumerator", SignalFeatures.CustomCode);
        public static readonly FunctionSignalType<CustomCodeSignal.CommonComponent.IDataSubsetDictionary, System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<System.String, Fdt.Frame.Storage.IDataSubset>>> GetGenericEnumerator =
          new FunctionSignalType<CustomCodeSignal.CommonComponent.IDataSubsetDictionary, System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<System.String, Fdt.Frame.Storage.IDataSubset>>>(
          "GetGenericEnumerator", SignalFeatures.CustomCode);
        public static readonly FunctionSignalType<CustomCodeSignal.CommonComponent.IDataSubsetDictionary, System.Boolean> Remove =
          new FunctionSignalType<CustomCodeSignal.CommonComponent.IDataSubsetDictionary, System.Boolean>(
          "Remove", SignalFeatures.CustomCode);
        public static readonly FunctionSignalType<CustomCodeSignal.CommonComponent.IDataSubsetDictionary, System.Boolean> TryGetValue =
          new FunctionSignalType<CustomCodeSignal.CommonComponent.IDataSubsetDictionary, System.Boolean>(
          "TryGetValue", SignalFeatures.CustomCode);

        #endregion

      }
      /// <summary>
      /// Holds the read-only SupportedProtocols property group, a sequence of BusCategory values,
      /// along with the nested classes for communication, scanning, subscription and sub-topology
      /// signals.
      /// </summary>
      internal class ParentCommunicationChannel
      {
        #region public methods

        public static readonly ReadonlyPropertyActionSignalGroup<CustomCodeSignal.CommonComponent.ParentCommunicationChannel, System.Collections.Generic.IEnumerable<BusCategory>> SupportedProtocols =
          new ReadonlyPropertyActionSignalGroup<CustomCodeSignal.CommonComponent.ParentCommunicationChannel, System.Collections.Generic.IEnumerable<BusCategory>>(
          "SupportedProtocols", SignalFeatures.CustomCode);

        #endregion
        /// <summary>
        /// Connect and Disconnect are AsyncSignalGroups, which expose the Begin member configured
        /// in the static constructor. BeginCommunicationRequest is a single SignalType flagged
        /// ProcessAsynchronously, registered under the name "CommunicationRequest" without the
        /// Begin prefix.
        /// </summary>
        internal class IParentCommunication
        {
          #region public methods

          public static readonly AsyncSignalGroup<CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication, CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.BeginConnectParameters, Communication.ConnectResponse> Connect =
            new AsyncSignalGroup<CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication, CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.BeginConnectParameters, Communication.ConnectResponse>(
            "Connect", SignalFeatures.CustomCode);

          /// <summary>
          /// Takes only the base CancelSignalParameters and returns VoidSignalResult, so a cancel
          /// carries no data beyond what that base class holds.
          /// </summary>
          public static readonly SignalType<CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication, CancelSignalParameters, VoidSignalResult> CancelConnect =
            new SignalType<CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication, CancelSignalParameters, VoidSignalResult>(
            "CancelConnect", SignalFeatures.CustomCode);

          /// <summary>
          /// The result is an FdtList of TransactionResponse, matching the FdtList of
          /// TransactionRequest in BeginCommunicationRequestParameters. The ProcessAsynchronously
          /// flag is combined with CustomCode using a bitwise OR.
          /// </summary>
          public static readonly SignalType<CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication, CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.BeginCommunicationRequestParameters, FdtList<Communication.TransactionResponse>> BeginCommunicationRequest =
            new SignalType<CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication, CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.BeginCommunicationRequestParameters, FdtList<Communication.TransactionResponse>>(
            "CommunicationRequest", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);

          public static readonly SignalType<CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication, CancelSignalParameters, VoidSignalResult> CancelCommunicationRequest =
            new SignalType<CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication, CancelSignalParameters, VoidSignalResult>(
            "CancelCommunicationRequest", SignalFeatures.CustomCode);

          public static readonly AsyncSignalGroup<CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication, CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.BeginDisconnectParameters, Communication.DisconnectResponse> Disconnect =
            new AsyncSignalGroup<CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication, CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.BeginDisconnectParameters, Communication.DisconnectResponse>(
            "Disconnect", SignalFeatures.CustomCode);

          /// <summary>
          /// An action signal with no parameter class and no result.
          /// </summary>
          public static readonly ActionSignalType<CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication> AbortCallback =
            new ActionSignalType<CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication>(
            "AbortCallback", SignalFeatures.CustomCode);

          /// <summary>
          /// Its parameter object holds a single DeviceTypeCheckResult value.
          /// SetCommDtmDeviceTypeCheckResultParameters is a preset variant of that object.
          /// </summary>
          public static readonly SignalType<CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication, CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.SetDeviceTypeCheckResultParameters, VoidSignalResult> SetDeviceTypeCheckResult =
            new SignalType<CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication, CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.SetDeviceTypeCheckResultParameters, VoidSignalResult>(
            "SetDeviceTypeCheckResult", SignalFeatures.CustomCode);

          #endregion

          #region static constructor

          /// <summary>
          /// Runs once, after the field initializers above, so Connect, Disconnect and the other
          /// fields are already built. Only five signals get expected exceptions and a factory.
          /// AbortCallback and SetDeviceTypeCheckResult are left unconfigured here.
          /// </summary>
          static IParentCommunication()
          {
            // Connect is configured through its Begin member, which lists seven expected types.
            // Unlike Disconnect, the list includes FdtConfigurationErrorException and
            // FdtConnectRefusedException.
            Connect.Begin.ExpectedExceptions = new System.Collections.Generic.List<Type>(new Type[] { typeof(FdtInvalidReferenceException), typeof(FdtInvalidStateException), typeof(FdtOperationFailedException), typeof(FdtOperationCancelledException), typeof(FdtConnectRefusedException), typeof(FdtCommunicationErrorException), typeof(FdtConfigurationErrorException), });
            Connect.Begin.CreateDefaultException = (processingSignal, innerException) =>
              {
                var params_ = Connect.Begin.Cast(processingSignal);
                // The message adds the connect request's DtmSystemTag. For example, a tag "T1"
                // ends the text with "System tag: T1", which identifies the device in the log.
                return Logging.ExceptionFactory.FdtOperationFailedException(innerException, "The parent communication channel has raised an exception during the {0} call. System tag: {1}", params_.FullName, params_.Parameters.Request.DtmSystemTag);
              };
            // CancelConnect and CancelCommunicationRequest share the same three expected types,
            // and both wrap other failures in FdtCancelFailedException.
            CancelConnect.ExpectedExceptions = new System.Collections.Generic.List<Type>(new Type[] { typeof(FdtInvalidReferenceException), typeof(FdtInvalidStateException), typeof(FdtCancelFailedException), });
            CancelConnect.CreateDefaultException = (processingSignal, innerException) =>
              {
                var params_ = CancelConnect.Cast(processingSignal);
                return Logging.ExceptionFactory.FdtCancelFailedException(innerException, "The parent communication channel has raised an exception during the {0} call.", params_.FullName);
              };
            // Disconnect.Begin lists five expected types, the same set as
            // BeginCommunicationRequest.
            Disconnect.Begin.ExpectedExceptions = new System.Collections.Generic.List<Type>(new Type[] { typeof(FdtInvalidReferenceException), typeof(FdtInvalidStateException), typeof(FdtOperationFailedException), typeof(FdtConnectionAbortedException), typeof(FdtCommunicationErrorException), });
            Disconnect.Begin.CreateDefaultException = (processingSignal, innerException) =>
              {
                var params_ = Disconnect.Begin.Cast(processingSignal);
                // Here the communication reference comes from the DisconnectRequest inside the
                // parameters.
                return Logging.ExceptionFactory.FdtOperationFailedException(innerException, "The parent communication channel has raised an exception during the {0} call. Communication reference: {1}", params_.FullName, params_.Parameters.Request.CommunicationReference);
              };
            BeginCommunicationRequest.ExpectedExceptions = new System.Collections.Generic.List<Type>(new Type[] { typeof(FdtInvalidReferenceException), typeof(FdtInvalidStateException), typeof(FdtOperationFailedException), typeof(FdtConnectionAbortedException), typeof(FdtCommunicationErrorException), });
            BeginCommunicationRequest.CreateDefaultException = (processingSignal, innerException) =>
              {
                var params_ = BeginCommunicationRequest.Cast(processingSignal);
                // Here, instead, CommunicationReference is read directly from
                // BeginCommunicationRequestParameters, because that class stores the Guid beside
                // the request list rather than inside a request object.
                return Logging.ExceptionFactory.FdtOperationFailedException(innerException, "The parent communication channel has raised an exception during the {0} call. Communication reference: {1}", params_.FullName, params_.Parameters.CommunicationReference);
              };
            CancelCommunicationRequest.ExpectedExceptions = new System.Collections.Generic.List<Type>(new Type[] { typeof(FdtInvalidReferenceException), typeof(FdtInvalidStateException), typeof(FdtCancelFailedException), });
            CancelCommunicationRequest.CreateDefaultException = (processingSignal, innerException) =>
              {
                var params_ = CancelCommunicationRequest.Cast(processingSignal);
                return Logging.ExceptionFactory.FdtCancelFailedException(innerException, "The parent communication channel has raised an exception during the {0} call.", params_.FullName);
              };

          }
          #endregion

          #region helper classes

          /// <summary>
          /// Holds the connect request together with the abort callback supplied with it. Both are
          /// assigned once by the internal constructor.
          /// </summary>
          public class BeginConnectParameters
          {
            public Communication.ConnectRequest Request { get; private set; }
            public Communication.AbortCallback AbortCallback { get; private set; }

            internal BeginConnectParameters(Communication.ConnectRequest request, Communication.AbortCallback abortCallback)
            {
              Request = request;
              AbortCallback = abortCallback;
            }
          }

          /// <summary>
          /// A single call carries a whole list of transaction requests along with the Guid that
          /// names the connection they run on.
          /// </summary>
          public class BeginCommunicationRequestParameters
          {
            public Fdt.FdtList<Communication.TransactionRequest> Request { get; private set; }
            public System.Guid CommunicationReference { get; private set; }

            internal BeginCommunicationRequestParameters(FdtList<Communication.TransactionRequest> request, System.Guid communicationReference)
            {
              Request = request;
              CommunicationReference = communicationReference;
            }
          }

          /// <summary>
          /// Wraps the DeviceTypeCheckResult passed with SetDeviceTypeCheckResult.
          /// </summary>
          public class SetDeviceTypeCheckResultParameters
          {
            public DeviceTypeCheckResult DeviceTypeCheckResult { get; private set; }

            internal SetDeviceTypeCheckResultParameters(DeviceTypeCheckResult deviceTypeCheckResult)
            {
              DeviceTypeCheckResult = deviceTypeCheckResult;
            }
          }
          /// <summary>
          /// A fixed variant that takes no arguments and always carries
          /// DeviceTypeCheckResult.OkWithCurrentCommunication, set through the base constructor.
          /// </summary>
          internal class SetCommDtmDeviceTypeCheckResultParameters : CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IParentCommunication.SetDeviceTypeCheckResultParameters
          {
            internal SetCommDtmDeviceTypeCheckResultParameters()
              : base(DeviceTypeCheckResult.OkWithCurrentCommunication)
            {
            }
          }
          /// <summary>
          /// Holds only the DisconnectRequest. The factory for Disconnect.Begin reads its
          /// CommunicationReference.
          /// </summary>
          public class BeginDisconnectParameters
          {
            public Communication.DisconnectRequest Request { get; private set; }

            internal BeginDisconnectParameters(Communication.DisconnectRequest request)
            {
              Request = request;
            }
          }


          #endregion


        }
        /// <summary>
        /// Holds a scan request flagged ProcessAsynchronously, whose result is an FdtList of
        /// DeviceScanInfo, plus a cancel signal that takes plain CancelSignalParameters.
        /// </summary>
        internal class IScanning
        {
          #region public methods

          public static readonly SignalType<CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IScanning, CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IScanning.BeginScanRequestParameters, FdtList<DeviceScanInfo>> BeginScanRequest =
            new SignalType<CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IScanning, CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IScanning.BeginScanRequestParameters, FdtList<DeviceScanInfo>>(
            "BeginScanRequest", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);

          public static readonly SignalType<CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IScanning, CancelSignalParameters, VoidSignalResult> CancelScanRequest =
            new SignalType<CustomCodeSignal.CommonComponent.ParentCommunicationChannel.IScanning, CancelSignalParameters, VoidSignalResult>(
            "CancelScanRequest", SignalFeatures.CustomCode);

          #endregion

          #region static constructor

          static IScanning()
          {
            // BeginScanRequest lists eight expected types, combining the connect-related and
            // communication-related exception types. CancelScanRequest receives no configuration
            // in this constructor.
            BeginScanRequest.ExpectedExceptions = new System.Collections.Generic.List<Type>(new Type[] { typeof(FdtInvalidReferenceException), typeof(FdtInvalidStateException), typeof(FdtOperationFailedException), typeof(FdtOperationCancelledException), typeof(FdtConfigurationErrorException), typeof(FdtCommunicationErrorException), typeof(FdtConnectRefusedException), typeof(FdtConnectionAbortedException), });
            BeginScanRequest.CreateDefaultException = (processingSignal, innerException) =>
              {
                var params_ = BeginScanRequest.Cast(processingSignal);
                // Unlike the connect and disconnect factories, this message carries only the
                // signal's full name and no detail from the scan request.
                return Logging.ExceptionFactory.FdtOperationFailedException(innerException, "The parent communication channel has raised an exception during the {0} call.", params_.FullName);
              };

          }
          #endregion

          #region helper classes

          /// <summary>
          /// Holds the ScanRequest passed to BeginScanRequest.
          /// </summary>
          public class BeginScanRequestParameters
          {
            public Communication.ScanRequest Request { get; private set; }

            internal BeginScanRequestParameters(Communication.ScanRequest request)
            {
              Request = request;
            }
          }


          #endregion


        }
        /// <summary>
        /// Holds the subscription start and stop signals, both flagged ProcessAsynchronously, plus
        /// SubscriptionCallback. This class has no static constructor, so none of these signals
        /// gets expected exceptions or a default factory here.
        /// </summary>
        internal class ISubscription
        {
          #region public methods

          public static readonly SignalType<CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription, CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription.BeginSubscriptionInitializationParameters, Communication.SubscribeResponse> BeginSubscriptionInitialization =
            new SignalType<CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription, CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription.BeginSubscriptionInitializationParameters, Communication.SubscribeResponse>(
            "BeginSubscriptionInitialization", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);

          public static readonly SignalType<CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription, CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription.BeginSubscriptionTerminationParameters, Communication.UnsubscribeResponse> BeginSubscriptionTermination =
            new SignalType<CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription, CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription.BeginSubscriptionTerminationParameters, Communication.UnsubscribeResponse>(
            "BeginSubscriptionTermination", SignalFeatures.ProcessAsynchronously | SignalFeatures.CustomCode);

          public static readonly ActionSignalType<CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription> SubscriptionCallback =
            new ActionSignalType<CustomCodeSignal.CommonComponent.ParentCommunicationChannel.ISubscription>(
            "SubscriptionCallback", SignalFeatures.CustomCode);

          #endregion

          #region helper classes

          /// <summary>
          /// Holds the subscribe request together with the callback that goes with it.
          /// </summary>
          public class BeginSubscriptionInitializationParameters
          {
            public Communication.SubscribeRequest Request { get; private set; }
            public Communication.SubscriptionCallback SubscriptionCallback { get; private set; }

            internal BeginSubscriptionInitializationParameters(Communication.SubscribeRequest request, Communication.SubscriptionCallback subscriptionCallback)
            {
              Request = request;
              SubscriptionCallback = subscriptionCallback;
            }
          }

          /// <summary>
          /// Holds only the UnsubscribeRequest.
          /// </summary>
          public class BeginSubscriptionTerminationParameters
          {
            public Communication.UnsubscribeRequest Request { get; private set; }

            internal BeginSubscriptionTerminationParameters(Communication.UnsubscribeRequest request)
            {
              Request = request;
            }
          }


          #endregion


        }
        /// <summary>
        /// Contains parameter classes only, with the same shape as ISubscription's but as separate
        /// types, and declares no signal fields of its own.
        /// </summary>
        internal class ISubTopology
        {
          #region helper classes

          public class BeginSubscriptionInitializationParameters
          {
            public Communication.SubscribeRequest Request { get; private set; }
            public Communication.SubscriptionCallback SubscriptionCallback { get; private set; }

            internal BeginSubscriptionInitializationParameters(Communication.SubscribeRequest request, Communication.SubscriptionCallback subscriptionCallback)
            {
              Request = request;
              SubscriptionCallback = subscriptionCallback;
            }
          }

          public class BeginSubscriptionTerminationParameters
          {
            public Communication.UnsubscribeRequest Request { get; private set; }

            internal BeginSubscriptionTerminationParameters(Communication.UnsubscribeRequest request)
            {
              Request = request;
            }
          }


          #endregion


        }
      }
      /// <summary>
      /// Descriptors through which a channel controller receives its channel configurations and the
      /// protocols of one channel. Both return VoidSignalResult.
      /// </summary>
      internal class IChannelController
      {
        #region public methods

        public static readonly SignalType<CustomCodeSignal.CommonComponent.IChannelController, CustomCodeSignal.CommonComponent.IChannelController.SetCommunicationChannelsParameters, VoidSignalResult> SetCommunicationChannels =
          new SignalType<CustomCodeSignal.CommonComponent.IChannelController, CustomCodeSignal.CommonComponent.IChannelController.SetCommunicationChannelsParameters, VoidSignalResult>(
          "SetCommunicationChannels", SignalFeatures.CustomCode);

        public static readonly SignalType<CustomCodeSignal.CommonComponent.IChannelController, CustomCodeSignal.CommonComponent.IChannelController.SetSupportedProtocolsParameters, VoidSignalResult> SetSupportedProtocols =
          new SignalType<CustomCodeSignal.CommonComponent.IChannelController, CustomCodeSignal.CommonComponent.IChannelController.SetSupportedProtocolsParameters, VoidSignalResult>(
          "SetSupportedProtocols", SignalFeatures.CustomCode);

        #endregion

        #region helper classes

        /// <summary>
        /// Holds the configuration sequence as given. It is not copied into a new collection here,
        /// so it is enumerated whenever consumers read it.
        /// </summary>
        public class SetCommunicationChannelsParameters
        {
          public System.Collections.Generic.IEnumerable<CommunicationChannelConfiguration> ChannelConfigurations { get; private set; }

          internal SetCommunicationChannelsParameters(System.Collections.Generic.IEnumerable<CommunicationChannelConfiguration> channelConfigurations)
          {
            ChannelConfigurations = channelConfigurations;
          }
        }

        /// <summary>
        /// Pairs a channel id with the protocols set for that channel. Both values are stored as
        /// passed to the internal constructor.
        /// </summary>
        public class SetSupportedProtocolsParameters
        {
          public System.String ChannelId { get; private set; }
          public System.Collections.Generic.IEnumerable<BusCategory> SupportedProtocols { get; private set; }

          internal SetSupportedProtocolsParameters(System.String channelId, System.Collections.Generic.IEnumerable<BusCategory> supportedProtocols)
          {
            ChannelId = channelId;
            SupportedProtocols = supportedProtocols;
          }
        }


        #endregion


      }
      internal partial class IDtmLifetimeInformation
      {
      }
    }

  }
}
