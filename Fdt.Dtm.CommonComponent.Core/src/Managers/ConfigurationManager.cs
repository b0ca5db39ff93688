/*
 * Answers configuration and identity queries for a DTM that arrive as signals. Execute hands each
 * signal to a SignalProcessor, which calls the handler registered for that signal's identifier in
 * ConfigureSignalProcessing. Most handlers read from a DtmInformationProvider. That provider is
 * built lazily from DtmRootPath, CustomSettings and the test overrides, so ProcessSignalParameters
 * has to run before the first handler that touches it. Release disposes the provider and clears
 * the reference, after which any provider access throws an invalid-state exception. Changing the
 * GUI label or the active device type also raises an outgoing event asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Fdt.Dtm.CommonComponent.Core.Managers.ConfigurationManagement;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
using Fdt.Dtm.CommonComponent.InfoBuilder;
using Fdt.Dtm.CommonComponent.InfoBuilder.ResourceLoader;
using Fdt.Dtm.CommonComponent.Contract.Configuration;

namespace Fdt.Dtm.CommonComponent.Core.Managers
{
   /// <summary>
   /// Acts as an ISignalConnector: callers pass signals to Execute, each handler writes its answer
   /// back with SetExecutionResult, and the caller reads it from the signal.
   /// </summary>
   internal sealed class ConfigurationManager : ISignalConnector
   {
      private readonly DtmLogger m_Logger;
      private readonly LifetimeManager m_LifetimeManager;
      private readonly SignalProcessor m_SignalProcessor;
      /// <summary>
      /// Its OutgoingSignalConnector carries the asynchronous DtmSystemGuiLabelChanged notification
      /// sent by ProcessSetDtmSystemGuiLabel.
      /// </summary>
      private readonly InteractionController<InteractionControllerState> m_InteractionController;
      /// <summary>
      /// Created once in the constructor and exposed read-only; ProcessSetDtmSystemGuiLabel raises
      /// the label-changed event through it.
      /// </summary>
      private readonly DtmRuntimeInformationSignalAdapter m_DtmRuntimeInformationSignalAdapter;

      /// <summary>
      /// Not readonly because Release sets it to null, and null is the released marker checked by
      /// the DtmInformationProvider property and SafeGetActiveDeviceType.
      /// </summary>
      private LazyReference<DtmInformationProvider> m_DtmInformationProvider;

      /// <summary>
      /// Passes null for all three test overrides, which are then handed unchanged to
      /// DtmInformationProvider when it is created.
      /// </summary>
      public ConfigurationManager(DtmLogger logger, InteractionController<InteractionControllerState> interactionController,
                                  LifetimeManager lifetimeManager)
           : this(logger, interactionController, lifetimeManager, null, null, null)
      {            
      }

      /// <summary>
      /// The three test arguments are stored as they are, without null checks, and only take effect
      /// when LazyDtmInformationProviderInitializer builds the provider.
      /// </summary>
      internal ConfigurationManager(DtmLogger logger, InteractionController<InteractionControllerState> interactionController, 
                                    LifetimeManager lifetimeManager, IDtmConfiguration testDtmConfiguration,
                                    Version testConfigurationAssemblyVersion, IDtmResourceLoader testDtmResourceLoader)
      {
         // Only these three dependencies are mandatory; each one missing fails fast with
         // ArgumentNullException.
         if (logger == null)
            throw new ArgumentNullException("logger");
         if (interactionController == null)
            throw new ArgumentNullException("interactionController");
         if (lifetimeManager == null)
            throw new ArgumentNullException("lifetimeManager");
         
         TestDtmConfiguration = testDtmConfiguration;
         TestConfigurationAssemblyVersion = testConfigurationAssemblyVersion;
         TestDtmResourceLoader = testDtmResourceLoader;
         
         m_Logger = logger;
         m_LifetimeManager = lifetimeManager;
         m_InteractionController = interactionController;
         m_DtmRuntimeInformationSignalAdapter = new DtmRuntimeInformationSignalAdapter(m_Logger, interactionController);
         // The string passed here is the processor's name.
         m_SignalProcessor = new SignalProcessor(m_Logger, "ConfigurationManager");
         
         // Only the initializer is stored here, because DtmRootPath and CustomSettings are still
         // unset at construction time and are filled in later by ProcessSignalParameters.
         m_DtmInformationProvider =
            new LazyReference<DtmInformationProvider>(LazyDtmInformationProviderInitializer);

         // Handlers are registered during construction, so Execute can dispatch as soon as the
         // object exists.
         ConfigureSignalProcessing();

         m_Logger.LogVerbose(this, "ConfigurationManager created.");
      }

      /// <summary>
      /// Dispatch is synchronous: the handler has finished and set its result by the time this
      /// method returns.
      /// </summary>
      public void Execute(SignalExecutionContainer signalExecutionContainer)
      {
         if(signalExecutionContainer == null)
            throw new ArgumentNullException("signalExecutionContainer");

         // The signal's Identifier selects the handler that ConfigureSignalProcessing registered
         // for it.
         m_SignalProcessor.StartSynchronousSignalProcessing(signalExecutionContainer.Signal.Identifier, signalExecutionContainer);
      }

      /// <summary>
      /// Both properties stay null until ProcessSignalParameters assigns them; the matching getter
      /// signals return whatever value they hold at that moment.
      /// </summary>
      private IDtmCustomSettings CustomSettings { get; set; }
      private UserInfo UserInfo { get; set; }

      /// <summary>
      /// Assigned from outside this class; ProcessSetActiveDeviceType reads both this property and
      /// OutgoingEventInvoker, so they must be set before that signal arrives.
      /// </summary>
      public IInteractionController ExecutionEngine { get; set; }
      public OutgoingEventInvoker OutgoingEventInvoker { get; set; }

      public DtmRuntimeInformationSignalAdapter DtmRuntimeInformationSignalAdapter
      {
         get { return m_DtmRuntimeInformationSignalAdapter; }
      }
      
      /// <summary>
      /// Stays Guid.Empty until SetActiveDeviceTypeInternal succeeds; SafeGetActiveDeviceType
      /// treats Empty as "no type chosen yet".
      /// </summary>
      public Guid ActiveDeviceType { get; private set; }
      public string DtmRootPath { get; private set; }
      public Guid DtmSystemTag { get; private set; }
      /// <summary>
      /// Null until the first successful Set signal, because the setter path rejects null and empty
      /// values.
      /// </summary>
      public string DtmSystemGuiLabel { get; private set; }
      
      /// <summary>
      /// Disposes the provider only if it was actually created, so releasing never builds a
      /// provider just to dispose it. After this call the field is null, and later provider
      /// accesses throw FdtInvalidStateException.
      /// </summary>
      public void Release()
      {
         if (m_DtmInformationProvider.IsValueCreated)
         {
            m_DtmInformationProvider.Value.Dispose();            
         }
         m_DtmInformationProvider = null;
         
         m_Logger.LogVerbose(this, "ConfigurationManager released.");
      }

      /// <summary>
      /// Maps the active type's configuration to an FDT DtmCategory. It checks for device types
      /// first, then module types, then block types. For example, a device type whose Category is
      /// CompositeDevice yields DeviceAndShadowCompositeDTM. Any other configuration kind, or an
      /// unlisted device category, throws NotImplementedException, which is not wrapped because it
      /// is raised outside the try block.
      /// </summary>
      internal DtmCategory GetDeviceTypeCategory()
      {
         ITypeConfiguration activeDeviceType;

         try
         {
            // Inside the try, so any failure here is rethrown as FdtOperationFailedException,
            // including the invalid-state exception the provider property raises after Release.
            activeDeviceType = DtmInformationProvider.DtmConfiguration.GetDeviceType(this.ActiveDeviceType);
         }
         catch (Exception e)
         {
            throw ExceptionFactory.FdtOperationFailedException(this, m_Logger, e,
                                                               "Cannot read device type configuration.");
         }

         var deviceTypeCategory = activeDeviceType as IDeviceTypeConfiguration;
         if (deviceTypeCategory != null)
         {
            switch (deviceTypeCategory.Category)
            {
               case DeviceTypeCategory.Device:
                  return DtmCategory.Device;
               case DeviceTypeCategory.CompositeDevice:
                  return DtmCategory.DeviceAndShadowCompositeDTM;
               case DeviceTypeCategory.Gateway:
                  return DtmCategory.Gateway;
               case DeviceTypeCategory.Communication:
                  return DtmCategory.Communication;
               default:
                  throw new NotImplementedException();
            }
         }

         if (activeDeviceType is IModuleTypeConfiguration)
         {
            return DtmCategory.ModuleDevice;
         }

         if (activeDeviceType is IBlockTypeConfiguration)
         {
            return DtmCategory.BlockDevice;
         }

         throw new NotImplementedException();
      }

      /// <summary>
      /// Convenience overload that discards the TypeInfo the validation produces.
      /// </summary>
      internal void SetActiveDeviceTypeInternal(Guid deviceTypeId)
      {
         TypeInfo typeInfo;
         SetActiveDeviceTypeInternal(deviceTypeId, out typeInfo);
      }
      
      /// <summary>
      /// Refused while the DTM is Releasing. GetSupportedType is called before the assignment, so
      /// if it throws for an unknown id, ActiveDeviceType and the logger's DeviceTypeName stay
      /// unchanged.
      /// </summary>
      internal void SetActiveDeviceTypeInternal(Guid deviceTypeId, out TypeInfo typeInfo)
      {
         if (m_LifetimeManager.DtmState == DtmState.Releasing)
         {
            throw ExceptionFactory.FdtInvalidStateException(this, m_Logger, "The ActiveDeviceType cannot be changed in Releasing state of DTM.");
         }

         typeInfo = DtmInformationProvider.GetSupportedType(deviceTypeId);
         ActiveDeviceType = deviceTypeId;
         // Keeps the logger's DeviceTypeName property in step with the newly active type.
         m_Logger.Properties.DeviceTypeName = typeInfo.ProductName;
      }
      
      /// <summary>
      /// Any configuration read failure reaches the caller as the FdtOperationFailedException
      /// thrown by GetActiveDeviceType.
      /// </summary>
      internal IEnumerable<BusCategory> GetActiveDeviceTypeBusCategories()
      {
         return GetActiveDeviceType().BusCategories;
      }

      internal ITypeConfiguration GetActiveDeviceType()
      {
         try
         {            
            return DtmInformationProvider.DtmConfiguration.GetDeviceType(ActiveDeviceType);
         }
         catch (Exception e)
         {
            throw ExceptionFactory.FdtOperationFailedException(this, m_Logger, e, "Cannot read device type configuration.");
         }
      }

      /// <summary>
      /// Select is deferred, so only reading CompatibleDatasetFormats happens inside the try.
      /// Exceptions raised while the caller later enumerates the ProgIds are not wrapped.
      /// </summary>
      internal IEnumerable<string> GetProgIdsOfSupportedFdt12Dtms()
      {
         try
         {
            return DtmInformationProvider.DtmConfiguration.CompatibleDatasetFormats.Select(compatibleDatasetFormat => compatibleDatasetFormat.ProgId);
         }
         catch (Exception e)
         {
            throw ExceptionFactory.FdtOperationFailedException(this, m_Logger, e, "Cannot read device type configuration.");
         }
      }

      /// <summary>
      /// Returns null instead of throwing when the manager has been released or no active type is
      /// set yet. Errors from reading an existing type still propagate as
      /// FdtOperationFailedException.
      /// </summary>
      internal ITypeConfiguration SafeGetActiveDeviceType()
      {
         ITypeConfiguration typeConfiguration = null;
         if (m_DtmInformationProvider != null && ActiveDeviceType != Guid.Empty)
         {
            typeConfiguration = GetActiveDeviceType();
         }
         return typeConfiguration;
      }

      /// <summary>
      /// Single gateway to the provider: it checks for the released state first, then forces lazy
      /// creation through Value.
      /// </summary>
      private DtmInformationProvider DtmInformationProvider
      {
         get
         {
            if(m_DtmInformationProvider == null)
               throw ExceptionFactory.FdtInvalidStateException(this, m_Logger, "The IDtmInformation cannot be accessed in Released state of the DTM.");
            
            return m_DtmInformationProvider.Value;
         }
      }

      /// <summary>
      /// Reads DtmRootPath, CustomSettings and the lifetime manager's CustomCodeLoader at the
      /// moment it runs, not at construction. Values assigned afterwards do not reach an already
      /// built provider.
      /// </summary>
      private DtmInformationProvider LazyDtmInformationProviderInitializer()
      {
         return new DtmInformationProvider(m_Logger, DtmRootPath, CustomSettings, m_LifetimeManager.CustomCodeLoader, TestDtmConfiguration, 
            TestConfigurationAssemblyVersion, TestDtmResourceLoader);
      }


      /// <summary>
      /// Registers two groups of handlers: FDT IDtm/IDtmInformation signals, and the custom-code
      /// IDtmLifetimeInformation signals. DtmSystemTag and DtmSystemGuiLabel are served by one
      /// handler in each group, and both read the same property.
      /// </summary>
      private void ConfigureSignalProcessing()
      {
         m_SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtmInformation.GetDtmInfo, ProcessGetDtmInfo);
         m_SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtmInformation.BeginGetSupportedTypes,
                                                    ProcessBeginGetSupportedTypes);
         m_SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtmInformation.GetDeviceIdentInfo, ProcessGetDeviceIdentInfo);
         m_SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtmInformation.GetFdtBitmap, ProcessGetFdtBitmap);
         m_SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtmInformation.GetFdtIcon, ProcessGetFdtIcon);
         m_SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.DtmSystemGuiLabel.Get, ProcessGetDtmSystemGuiLabel);
         m_SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.DtmSystemGuiLabel.Set, ProcessSetDtmSystemGuiLabel);
         m_SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.DtmSystemTag.Get, ProcessGetDtmSystemTag);
         m_SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.ActiveType.Get, ProcessGetActiveType);
         m_SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.FdtVersion.Get, ProcessGetFdtVersion);

         m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.ActiveDeviceType.Get,
                                                    ProcessGetActiveDeviceType);
         m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.SetActiveDeviceType,
                                                    ProcessSetActiveDeviceType);
         m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.GetDeviceTypes,
                                                    ProcessGetDeviceTypes);
         m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.GetDeviceType,
                                                    ProcessGetDeviceType);
         m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.CompatibleDatasetFormats.Get,
                                                    ProcessGetCompatibleDatasetFormats);
         m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.DtmRootPath.Get,
                                                    ProcessGetDtmRootPath);
         m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.DtmSystemTag.Get,
                                                    ProcessGetDtmSystemTagInternal);
         m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.CustomSettings.Get,
                                                    ProcessGetCustomSettings);
         m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.UserInfo.Get,
                                                    ProcessGetUserInfo);
         m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.DtmSystemGuiLabel.Get,
                                                    ProcessGetDtmSystemGuiLabelInternal);
         m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.DtmIdentity.Get,
                                                    ProcessGetDtmIdentity);

         m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.DtmState.Get,
                                                    ProcessGetDtmState);
         m_SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.DtmOnlineState.Get,
                                                    ProcessGetDtmOnlineState);
      }
      
      /// <summary>
      /// These test overrides are read only by LazyDtmInformationProviderInitializer.
      /// </summary>
      internal IDtmConfiguration TestDtmConfiguration { get; private set; }
      internal Version TestConfigurationAssemblyVersion { get; private set; }
      internal IDtmResourceLoader TestDtmResourceLoader { get; private set; }

      /// <summary>
      /// Must run before the first provider access, because the lazy initializer reads DtmRootPath
      /// and CustomSettings. Each call creates a new DtmCustomSettings from the parameters'
      /// UserData.
      /// </summary>
      internal void ProcessSignalParameters(FdtSignal.Dtm.IDtm.InitParameters parameters)
      {
         DtmRootPath = parameters.DtmRootPath;
         DtmSystemTag = parameters.DtmSystemTag;
         UserInfo = parameters.UserInfo;
         CustomSettings = new DtmCustomSettings(parameters.UserData);
      }

      #region IDtmRuntimeInformation signal processing

      private void ProcessGetDtmInfo(ISignal processingSignal)
      {
         var signal = FdtSignal.Dtm.IDtmInformation.GetDtmInfo.Cast(processingSignal);
         // The first handler that reaches this line triggers construction of the provider.
         DtmInfo typeIdentInfo = DtmInformationProvider.GetDtmInfo();
         signal.SetExecutionResult(typeIdentInfo);
      }

      private void ProcessBeginGetSupportedTypes(ISignal processingSignal)
      {
         var signal = FdtSignal.Dtm.IDtmInformation.BeginGetSupportedTypes.Cast(processingSignal);
         // The signal's own progress callback is forwarded, so type enumeration reports progress
         // to whoever issued the signal.
         FdtList<TypeInfo> typeInfos = DtmInformationProvider.GetSupportedTypes(processingSignal.Progress.ProgressCallback);
         signal.SetExecutionResult(typeInfos);
      }

      private void ProcessGetDeviceIdentInfo(ISignal processingSignal)
      {
         Signal<FdtSignal.Dtm.IDtmInformation.GetDeviceIdentInfoParameters, FdtList<DeviceIdentInfo>> signal = FdtSignal.Dtm.IDtmInformation.GetDeviceIdentInfo.Cast(processingSignal);
         // Both the type id and the bus category come from the signal's parameters and are passed
         // straight to the provider.
         FdtList<DeviceIdentInfo> deviceIdentInfos = DtmInformationProvider.GetDeviceIdentInfo(signal.Parameters.TypeId, signal.Parameters.BusCategory);
         signal.SetExecutionResult(deviceIdentInfos);
      }

      private void ProcessGetFdtBitmap(ISignal processingSignal)
      {
         Signal<FdtSignal.Dtm.IDtmInformation.GetFdtBitmapParameters, Bitmap> signal = FdtSignal.Dtm.IDtmInformation.GetFdtBitmap.Cast(processingSignal);
         // The requested Id is resolved by the provider; the bitmap is returned as it is.
         Bitmap bitmap = DtmInformationProvider.GetFdtBitmap(signal.Parameters.Id);
         signal.SetExecutionResult(bitmap);
      }

      private void ProcessGetFdtIcon(ISignal processingSignal)
      {
         Signal<FdtSignal.Dtm.IDtmInformation.GetFdtIconParameters, Icon> signal = FdtSignal.Dtm.IDtmInformation.GetFdtIcon.Cast(processingSignal);
         // The icon lookup works like the bitmap lookup, keyed by the signal's Id.
         Icon icon = DtmInformationProvider.GetFdtIcon(signal.Parameters.Id);
         signal.SetExecutionResult(icon);
      }

      private void ProcessGetDtmSystemGuiLabel(ISignal processingSignal)
      {
         var signal = FdtSignal.Dtm.IDtm.DtmSystemGuiLabel.Get.Cast(processingSignal);
         signal.SetExecutionResult(DtmSystemGuiLabel);
      }

      /// <summary>
      /// Rejects null or empty labels with FdtInvalidValueException. The logger is updated and an
      /// event is raised only when the value actually changes: setting "A" twice raises one event,
      /// and the second call just reports success.
      /// </summary>
      private void ProcessSetDtmSystemGuiLabel(ISignal processingSignal)
      {
         var signal = FdtSignal.Dtm.IDtm.DtmSystemGuiLabel.Set.Cast(processingSignal);
         var value = signal.Parameters;
         if (string.IsNullOrEmpty(value))
         {
            throw ExceptionFactory.FdtInvalidValueException(this, m_Logger, "The DTM DtmSystemGuiLabel is an empty string.");
         }
         if (DtmSystemGuiLabel != value)
         {
            DtmSystemGuiLabel = value;
            m_Logger.Properties.DtmSystemGuiLabel = value;
            
            // The notification runs asynchronously through the interaction controller's outgoing
            // connector. The lambda captures the new value, so the event carries the label as set
            // here.
            CustomCodeSignal.DeviceModel.IDtmLifetimeInformation.DtmSystemGuiLabelChanged.AsyncExecute(
               sig => m_DtmRuntimeInformationSignalAdapter.RaiseDtmSystemGuiLabelChangedEvent(value), 
               m_Logger, m_InteractionController.OutgoingSignalConnector);
         }
         signal.SetExecutionResult(VoidSignalResult.Value);
      }

      private void ProcessGetDtmSystemTag(ISignal processingSignal)
      {
         var signal = FdtSignal.Dtm.IDtm.DtmSystemTag.Get.Cast(processingSignal);
         signal.SetExecutionResult(DtmSystemTag);
      }

      private void ProcessGetActiveType(ISignal processingSignal)
      {
         var signal = FdtSignal.Dtm.IDtm.ActiveType.Get.Cast(processingSignal);
         // The TypeInfo is recomputed from the provider on every request rather than cached when
         // the type is set.
         TypeInfo typeInfo = DtmInformationProvider.GetSupportedType(ActiveDeviceType);
         signal.SetExecutionResult(typeInfo);
      }

      private void ProcessGetFdtVersion(ISignal processingSignal)
      {
         var signal = FdtSignal.Dtm.IDtm.FdtVersion.Get.Cast(processingSignal);
         // The FDT version comes from the provider, so this handler also forces its creation.
         signal.SetExecutionResult(DtmInformationProvider.FdtVersion);
      }

      #endregion

      #region IDtmLifetimeInformation signal processing
      private void ProcessGetActiveDeviceType(ISignal processingSignal)
      {
         var signal = CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.ActiveDeviceType.Get.Cast(processingSignal);
         var activeDeviceTypeId = ActiveDeviceType;
         // Returns Guid.Empty if no active type has been set yet.
         signal.SetExecutionResult(activeDeviceTypeId);         
      }

      /// <summary>
      /// Unlike the label setter, this raises ActiveTypeChanged on every call, even when the id
      /// equals the current one. The event goes through ExecutionEngine's outgoing connector, not
      /// the interaction controller's.
      /// </summary>
      private void ProcessSetActiveDeviceType(ISignal processingSignal)
      {
         var signal = CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.SetActiveDeviceType.Cast(processingSignal);
         var parameters = signal.Parameters;
         var activeDeviceType = parameters.DeviceTypeId;

         TypeInfo typeInfo;
         // Validation and the Releasing-state check happen here; if they throw, no event is raised
         // and no result is set.
         SetActiveDeviceTypeInternal(activeDeviceType, out typeInfo);
         // The event carries this DTM's system tag and the TypeInfo returned by the validation
         // above.
         FdtSignal.Dtm.IDtm.ActiveTypeChanged.AsyncExecute(eventSignal => OutgoingEventInvoker.Dtm.RaiseActiveTypeChangedEvent(DtmSystemTag, typeInfo), 
            m_Logger, this.ExecutionEngine.OutgoingSignalConnector);
         signal.SetExecutionResult(VoidSignalResult.Value);
      }

      private void ProcessGetDeviceTypes(ISignal processingSignal)
      {
         var signal = CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.GetDeviceTypes.Cast(processingSignal);
         // This custom-code signal's own progress is not used; a local OperationProgress supplies
         // the callback for the configuration read.
         var operationProgress = new OperationProgress(m_Logger, "IDtmRuntimeInformation.GetDeviceTypes");
         // Each type configuration is wrapped in ReadonlyTypeConfiguration. Select is deferred, so
         // the wrapping happens when the receiver enumerates the result.
         var result = DtmInformationProvider.DtmConfiguration.GetDeviceTypes(operationProgress.ProgressCallback).Select(ReadonlyTypeConfiguration.Wrap);
         signal.SetExecutionResult(result);
      }

      private void ProcessGetDeviceType(ISignal processingSignal)
      {
         var signal = CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.GetDeviceType.Cast(processingSignal);
         var parameters = signal.Parameters;
         var deviceType = parameters.Identifier;
         // The single type is wrapped the same way, so callers never receive the provider's
         // configuration object directly.
         var result = ReadonlyTypeConfiguration.Wrap(DtmInformationProvider.DtmConfiguration.GetDeviceType(deviceType));
         signal.SetExecutionResult(result);
      }

      private void ProcessGetCompatibleDatasetFormats(ISignal processingSignal)
      {
         var signal = CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.CompatibleDatasetFormats.Get.Cast(processingSignal);
         // Returned as the provider exposes it, without the ProgId projection used by
         // GetProgIdsOfSupportedFdt12Dtms.
         var result = DtmInformationProvider.DtmConfiguration.CompatibleDatasetFormats;
         signal.SetExecutionResult(result);
      }

      private void ProcessGetDtmRootPath(ISignal processingSignal)
      {
         var signal = CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.DtmRootPath.Get.Cast(processingSignal);
         var result = DtmRootPath;
         signal.SetExecutionResult(result);
      }
      
      private void ProcessGetDtmSystemTagInternal(ISignal processingSignal)
      {
         var signal = CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.DtmSystemTag.Get.Cast(processingSignal);
         var result = DtmSystemTag;
         signal.SetExecutionResult(result);
      }

      private void ProcessGetCustomSettings(ISignal processingSignal)
      {
         var signal = CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.CustomSettings.Get.Cast(processingSignal);
         // Null if ProcessSignalParameters has not run yet.
         var result = CustomSettings;
         signal.SetExecutionResult(result);
      }

      private void ProcessGetUserInfo(ISignal processingSignal)
      {
         var signal = CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.UserInfo.Get.Cast(processingSignal);
         var result = UserInfo;
         signal.SetExecutionResult(result);
      }
      
      private void ProcessGetDtmSystemGuiLabelInternal(ISignal processingSignal)
      {
         var signal = CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.DtmSystemGuiLabel.Get.Cast(processingSignal);
         var result = DtmSystemGuiLabel;
         signal.SetExecutionResult(result);
      }

      private void ProcessGetDtmIdentity(ISignal processingSignal)
      {
         var signal = CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.DtmIdentity.Get.Cast(processingSignal);
         // Read from the provider's configuration, so it fails with an invalid-state exception
         // after Release.
         var result = DtmInformationProvider.DtmConfiguration.DtmIdentity;
         signal.SetExecutionResult(result);
      }
      
      private void ProcessGetDtmState(ISignal processingSignal)
      {
         var signal = CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.DtmState.Get.Cast(processingSignal);
         // Reports the lifetime manager's state at the moment of the call; this class does not
         // hold the state itself.
         var result = m_LifetimeManager.DtmState;
         signal.SetExecutionResult(result);
      }

      private void ProcessGetDtmOnlineState(ISignal processingSignal)
      {
         var signal = CustomCodeSignal.CommonComponent.IDtmLifetimeInformation.DtmOnlineState.Get.Cast(processingSignal);
         // The online state is likewise read live from the lifetime manager.
         var result = m_LifetimeManager.DtmOnlineState;
         signal.SetExecutionResult(result);
      }

      #endregion
   }
}
