/*
 * Gives the DTM code component access to the DTM proxy's sub-interfaces and role access, and
 * forwards comparison and device-data GetDataInfo calls. Each getter handler reads one property of
 * the original proxy inside an outgoing FDT Get signal and sets the returned object as the
 * custom-code signal's result. The role-access handler validates the system tag and role id, then
 * uses TryGetDtmProxyRoleAccessSignalAdapter and CreateDtmProxyRoleAccessSignalAdapter so that it
 * refuses a second adapter while one for the same tag and role is still undisposed. The Begin and
 * Cancel handlers follow the nested async pattern: _SignalProcessor starts the FDT call, the
 * completion delegate calls End and sets the result, and cancellation passes the supplied async
 * result to the proxy.
 */
namespace Fdt.Dtm.CommonComponent.Core.Managers
{
  using System;
  using Fdt.Dtm.CommonComponent.Core.Signals;
  using Fdt.Dtm.CommonComponent.Core.SignalExecution;
  using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
  using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
  using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
  using Fdt.Dtm.CommonComponent.Core.Managers.TopologyManagement;
  using Fdt.Dtm.CommonComponent.Contract;
  using Fdt.Dtm.Comparison;
  using Fdt.Dtm.IO;
  using Fdt.Dtm.Security;
  using Fdt.Dtm.DataAccess;
  using Fdt.Dtm.DataTypes;
  using Fdt.Exceptions;
  using Fdt.Dtm.Network;
  using Fdt.Frame;
  using Fdt.Interfaces;

  /// <summary>
  /// Handles topology management, networks, process data etc.
  /// </summary>
  internal sealed partial class TopologyManager : ISignalConnector
  {
    /// <summary>
    /// Process signal to get instance data of dtm proxy.
    /// </summary>
    /// <param name="processingSignal">Signal to process.</param>
    private void ProcessDtmProxyGetInstanceDataCall(ISignal processingSignal)
    {
      // The typed GetInstanceData signal's Parameters is the original DTM proxy itself.
      var signal = CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetInstanceData.Cast(processingSignal);
      // Captured so the Execute delegate reads from this proxy.
      var originalDtmProxy = signal.Parameters;
      
      // Execute takes, in order, the delegate, the logger, the execution engine's outgoing
      // connector and the caller's device role container; the delegate's return value is the value
      // Execute returns here.
      var instanceData = FdtSignal.Frame.DtmProxy.IDtmProxy.InstanceData.
        Get.Execute(() =>
                    {
                      return originalDtmProxy.InstanceData;
                    }, _Logger, _LifetimeManager.ExecutionEngine.OutgoingSignalConnector, signal.DeviceRoleContainer);

      // The instance data object obtained from the proxy becomes the result seen by the code
      // component.
      signal.SetExecutionResult(instanceData);
    }

    /// <summary>
    /// Process signal to get device data of dtm proxy.
    /// </summary>
    /// <param name="processingSignal">Signal to process.</param>
    private void ProcessDtmProxyGetDeviceDataCall(ISignal processingSignal)
    {
      // Same getter pattern as instance data, for the proxy's DeviceData property.
      var signal = CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetDeviceData.Cast(processingSignal);
      var originalDtmProxy = signal.Parameters;
      
      // Read under the outgoing DeviceData Get signal with the caller's role container.
      var deviceData = FdtSignal.Frame.DtmProxy.IDtmProxy.DeviceData.
        Get.Execute(() =>
                    {
                      return originalDtmProxy.DeviceData;
                    }, _Logger, _LifetimeManager.ExecutionEngine.OutgoingSignalConnector, signal.DeviceRoleContainer);

      signal.SetExecutionResult(deviceData);
    }
    
    /// <summary>
    /// Process signal to get network data of dtm proxy.
    /// </summary>
    /// <param name="processingSignal">Signal to process.</param>
    private void ProcessDtmProxyGetNetworkDataCall(ISignal processingSignal)
    {
      // Same getter pattern, for the NetworkData property.
      var signal = CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetNetworkData.Cast(processingSignal);
      var originalDtmProxy = signal.Parameters;
      
      var networkData = FdtSignal.Frame.DtmProxy.IDtmProxy.NetworkData.
        Get.Execute(() =>
                    {
                      return originalDtmProxy.NetworkData;
                    }, _Logger, _LifetimeManager.ExecutionEngine.OutgoingSignalConnector, signal.DeviceRoleContainer);

      signal.SetExecutionResult(networkData);
    }
    
    /// <summary>
    /// Process signal to get process data of dtm proxy.
    /// </summary>
    /// <param name="processingSignal">Signal to process.</param>
    private void ProcessDtmProxyGetProcessDataCall(ISignal processingSignal)
    {
      // Same getter pattern, for the ProcessData property, with the caller's role container.
      var signal = CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetProcessData.Cast(processingSignal);
      var originalDtmProxy = signal.Parameters;
      
      var processData = FdtSignal.Frame.DtmProxy.IDtmProxy.ProcessData.
        Get.Execute(() =>
                    {
                      return originalDtmProxy.ProcessData;
                    }, _Logger, _LifetimeManager.ExecutionEngine.OutgoingSignalConnector, signal.DeviceRoleContainer);

      signal.SetExecutionResult(processData);
    }
    
    /// <summary>
    /// Process signal to get hardware information of dtm proxy.
    /// </summary>
    /// <param name="processingSignal">Signal to process.</param>
    private void ProcessDtmProxyGetHardwareInformationCall(ISignal processingSignal)
    {
      // The HardwareInformation, Ports and DtmMessaging getters pass no role container to Execute;
      // the other getters here pass signal.DeviceRoleContainer.
      var signal = CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetHardwareInformation.Cast(processingSignal);
      var originalDtmProxy = signal.Parameters;
      
      // Read under the outgoing HardwareInformation Get signal through the outgoing connector
      // only.
      var hardwareInformation = FdtSignal.Frame.DtmProxy.IDtmProxy.HardwareInformation.
        Get.Execute(() =>
                    {
                      return originalDtmProxy.HardwareInformation;
                    }, _Logger, _LifetimeManager.ExecutionEngine.OutgoingSignalConnector);

      signal.SetExecutionResult(hardwareInformation);
    }
    
    /// <summary>
    /// Process signal to get comparison of dtm proxy.
    /// </summary>
    /// <param name="processingSignal">Signal to process.</param>
    private void ProcessDtmProxyGetComparisonCall(ISignal processingSignal)
    {
      // Same getter pattern, for the Comparison property; its Begin and Cancel calls are handled
      // further down in this file.
      var signal = CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetComparison.Cast(processingSignal);
      var originalDtmProxy = signal.Parameters;
      
      var comparison = FdtSignal.Frame.DtmProxy.IDtmProxy.Comparison.
        Get.Execute(() =>
                    {
                      return originalDtmProxy.Comparison;
                    }, _Logger, _LifetimeManager.ExecutionEngine.OutgoingSignalConnector, signal.DeviceRoleContainer);

      signal.SetExecutionResult(comparison);
    }
    
    /// <summary>
    /// Process signal to get reporting of dtm proxy.
    /// </summary>
    /// <param name="processingSignal">Signal to process.</param>
    private void ProcessDtmProxyGetReportingCall(ISignal processingSignal)
    {
      // Same getter pattern, for the Reporting property, with the caller's role container.
      var signal = CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetReporting.Cast(processingSignal);
      var originalDtmProxy = signal.Parameters;
      
      var reporting = FdtSignal.Frame.DtmProxy.IDtmProxy.Reporting.
        Get.Execute(() =>
                    {
                      return originalDtmProxy.Reporting;
                    }, _Logger, _LifetimeManager.ExecutionEngine.OutgoingSignalConnector, signal.DeviceRoleContainer);

      signal.SetExecutionResult(reporting);
    }
    
    /// <summary>
    /// Process signal to get ports of dtm proxy.
    /// </summary>
    /// <param name="processingSignal">Signal to process.</param>
    private void ProcessDtmProxyGetPortsCall(ISignal processingSignal)
    {
      // Same getter pattern, for the Ports property; no role container is passed.
      var signal = CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetPorts.Cast(processingSignal);
      var originalDtmProxy = signal.Parameters;
      
      // The ports value is returned by Execute and set as the result unchanged.
      var ports = FdtSignal.Frame.DtmProxy.IDtmProxy.Ports.
        Get.Execute(() =>
                    {
                      return originalDtmProxy.Ports;
                    }, _Logger, _LifetimeManager.ExecutionEngine.OutgoingSignalConnector);

      signal.SetExecutionResult(ports);
    }

    /// <summary>
    /// Process signal to get messaging of dtm proxy.
    /// </summary>
    /// <param name="processingSignal">Signal to process.</param>
    private void ProcessDtmProxyGetDtmMessagingCall(ISignal processingSignal)
    {
      // Same getter pattern, for the DtmMessaging property; no role container is passed.
      var signal = CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetDtmMessaging.Cast(processingSignal);
      var originalDtmProxy = signal.Parameters;

      var dtmMessaging = FdtSignal.Frame.DtmProxy.IDtmProxy.DtmMessaging.
        Get.Execute(() =>
                    {
                      return originalDtmProxy.DtmMessaging;
                    }, _Logger, _LifetimeManager.ExecutionEngine.OutgoingSignalConnector);

      signal.SetExecutionResult(dtmMessaging);
    }

    /// <summary>
    /// Process signal to get role access of dtm proxy.
    /// </summary>
    /// <param name="processingSignal">Signal to process.</param>
    private void ProcessDtmProxyGetDtmProxyRoleAccessCall(ISignal processingSignal)
    {
      // Unlike the getters, Parameters here is a parameter object holding the proxy, its system
      // tag and the requested role id.
      var signal = CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy.GetDtmProxyRoleAccess.Cast(processingSignal);
      
      var originalDtmProxy = signal.Parameters.OriginalDtmProxy;
      var originalProxyDtmSystemTag = signal.Parameters.OriginalProxyDtmSystemTag;
      var roleId = signal.Parameters.RoleId;

      // Validation happens before the outgoing signal runs: an empty tag, an empty role id or the
      // reserved default role id each throw FdtInvalidValueException, and the proxy is not
      // contacted.
      if(originalProxyDtmSystemTag == Guid.Empty)
      {
        throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The originalProxyDtmSystemTag parameter is an empty Guid.");
      }

      if(roleId == Guid.Empty)
      {
        throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The roleId parameter is an empty Guid.");
      }

      // DeviceRoleContainer.DefaultRoleId is reserved for the component's own use, so a caller
      // asking for that role is refused.
      if(roleId == DeviceRoleContainer.DefaultRoleId)
      {
        throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The RoleId='{0}' is reserved by DTM Common Component for internal use.", roleId);
      }

      // Everything below runs inside the outgoing GetDtmProxyRoleAccess signal, and the signal's
      // result is the adapter, not the raw role access object.
      var result = FdtSignal.
        Frame.
        DtmProxy.
        IDtmProxy.
        GetDtmProxyRoleAccess.
        Execute(()=>
                {
                  // Filled by TryGet when an adapter for this tag and role is found; otherwise it
                  // is replaced by the newly created one.
                  DtmProxyRoleAccessSignalAdapter dtmProxyRoleAccessAdapter;
                  // Lookup is keyed by proxy system tag and role id. Example with tag T and role
                  // R: the first call creates adapter A; a second call while A is undisposed
                  // throws; once A is disposed, the lookup still finds it, but a new adapter is
                  // created.
                  if(TryGetDtmProxyRoleAccessSignalAdapter(originalProxyDtmSystemTag, roleId, out dtmProxyRoleAccessAdapter))
                  {
                    // Only an adapter that has not been disposed blocks a new request; a disposed
                    // one is simply replaced.
                    if(!dtmProxyRoleAccessAdapter.IsDisposed)
                    {
                      // This check comes before GetDtmProxyRoleAccess on the proxy, so the proxy
                      // is not asked for a second role access while one is live.
                      throw ExceptionFactory.
                        FdtOperationFailedException(this, 
                                                   _Logger, 
                                                   "The DTM RoleAccess proxy for RoleId='{0}' is already obtained via DTM proxy with DtmSystemTag='{1}' and not yet disposed. Only one DTM RoleAccess proxy instance can be obtained for the same RoleId and form the same DTM proxy.", 
                                                   roleId,
                                                   originalProxyDtmSystemTag);
                    }
                  }

                  // Role access is requested from the original proxy for the validated role id.
                  var roleAccess = originalDtmProxy.GetDtmProxyRoleAccess(roleId);

                  // The new adapter wraps the role access under the same tag and role key that the
                  // TryGet lookup above uses.
                  dtmProxyRoleAccessAdapter = CreateDtmProxyRoleAccessSignalAdapter(originalProxyDtmSystemTag, roleId, roleAccess);

                  // The adapter is returned to Execute and from there becomes the incoming
                  // signal's result.
                  return dtmProxyRoleAccessAdapter;
                }, _Logger, _LifetimeManager.ExecutionEngine.OutgoingSignalConnector);

      signal.SetExecutionResult(result);
    }

    /// <summary>
    /// Process DeviceData BeginDeviceDataCompare function call to proxy.
    /// </summary>
    /// <param name="processingSignal">Signal to process.</param>
    private void ProcessDtmProxyComparisonBeginDeviceDataCompareCall(ISignal processingSignal)
    {
      // Comparison calls need only the original proxy; device-data compare takes no extra
      // arguments.
      var signal = CustomCodeSignal.CommonComponent.Frame.DtmProxy.IComparison.BeginDeviceDataCompare.Cast(processingSignal);
      var originalDtmProxy = signal.Parameters.OriginalDtmProxy;
      
      // Generic type arguments are inferred here, and arguments are named: no init delegate, a
      // begin delegate that passes the callbacks and a null state to BeginDeviceDataCompare, and a
      // completion delegate.
      this._SignalProcessor.StartNestedAsyncSignal(FdtSignal.Frame.DtmProxy.IComparison.BeginDeviceDataCompare,
                                                   signal,
                                                   this._Logger,
                                                   this._LifetimeManager.ExecutionEngine,
                                                   initNestedAsyncSignalAction: null, beginNestedAsyncSignalAction: (progressCallback, asyncCallback) => originalDtmProxy.Comparison.BeginDeviceDataCompare(progressCallback, asyncCallback, null),
                                                   nestedSignalCallbackAction: (asyncResult) =>
                                                                          {
                                                                            // The async result is checked before
                                                                            // EndDeviceDataCompare, whose return value becomes
                                                                            // the incoming signal's result.
                                                                            this.CheckParameters(asyncResult);
                                                                            var result = originalDtmProxy.Comparison.EndDeviceDataCompare(asyncResult);
                                                                            signal.SetExecutionResult(result);
                                                                          });
    }

    /// <summary>
    /// Process DeviceData CancelDeviceDataCompare function call to proxy.
    /// </summary>
    /// <param name="processingSignal">Signal to process.</param>
    private void ProcessDtmProxyComparisonCancelDeviceDataCompareCall(ISignal processingSignal)
    {
      // Cancel for a running device-data comparison.
      var signal = CustomCodeSignal.CommonComponent.Frame.DtmProxy.IComparison.CancelDeviceDataCompare.Cast(processingSignal);
      var originalDtmProxy = signal.Parameters.OriginalDtmProxy;
      
      // The async result supplied by the processor for the cancelling signal is passed to
      // CancelDeviceDataCompare.
      this._SignalProcessor.CancelNestedOperation(signal.Parameters.CancellingSignal, 
                                                  (asyncResult) => 
                                                  {
                                                    // The proxy call runs under the outgoing cancel
                                                    // signal with the caller's role container.
                                                    FdtSignal.Frame.DtmProxy.IComparison.CancelDeviceDataCompare.Execute(() =>
                                                                                                                         {
                                                                                                                           originalDtmProxy.Comparison.CancelDeviceDataCompare(asyncResult);
                                                                                                                         }, _Logger, _LifetimeManager.ExecutionEngine.OutgoingSignalConnector, signal.DeviceRoleContainer);
                                                  });

      // Void result set as soon as the cancel request has been handed to the processor.
      signal.SetExecutionResult(VoidSignalResult.Value);
    }

    /// <summary>
    /// Process BeginInstanceDataCompare function call to proxy.
    /// </summary>
    /// <param name="processingSignal">Signal to process.</param>
    private void ProcessDtmProxyComparisonBeginInstanceDataCompareCall(ISignal processingSignal)
    {
      // Instance-data compare additionally carries the dataset to compare.
      var signal = CustomCodeSignal.CommonComponent.Frame.DtmProxy.IComparison.BeginInstanceDataCompare.Cast(processingSignal);
      var originalDtmProxy = signal.Parameters.OriginalDtmProxy;
      // Captured for both the null check in the init delegate and the BeginInstanceDataCompare
      // call.
      var datasetToCompare = signal.Parameters.DatasetToCompare;
      
      // Unlike device-data compare, an init delegate is given here to validate the dataset.
      this._SignalProcessor.StartNestedAsyncSignal(FdtSignal.Frame.DtmProxy.IComparison.BeginInstanceDataCompare,
                                                   signal,
                                                   this._Logger,
                                                   this._LifetimeManager.ExecutionEngine,
                                                   initNestedAsyncSignalAction: () =>
                                                   {
                                                     // A null dataset throws FdtOperationFailedException
                                                     // in the init delegate instead of being passed to
                                                     // the proxy.
                                                     if(datasetToCompare == null)
                                                     {
                                                       throw ExceptionFactory.
                                                         FdtOperationFailedException(this, 
                                                                                    _Logger, 
                                                                                    "The datasetToCompare parameter is null.");
                                                     }
                                                   },
                                                   beginNestedAsyncSignalAction: (progressCallback, asyncCallback) => originalDtmProxy.Comparison.BeginInstanceDataCompare(datasetToCompare, progressCallback, asyncCallback, null),
                                                   nestedSignalCallbackAction: (asyncResult) =>
                                                                          {
                                                                            // The async result is checked, then
                                                                            // EndInstanceDataCompare supplies the comparison
                                                                            // result.
                                                                            this.CheckParameters(asyncResult);
                                                                            var result = originalDtmProxy.Comparison.EndInstanceDataCompare(asyncResult);
                                                                            signal.SetExecutionResult(result);
                                                                          });
    }

    /// <summary>
    /// Process CancelInstanceDataCompare function call to proxy.
    /// </summary>
    /// <param name="processingSignal">Signal to process.</param>
    private void ProcessDtmProxyComparisonCancelInstanceDataCompareCall(ISignal processingSignal)
    {
      // Cancel for a running instance-data comparison.
      var signal = CustomCodeSignal.CommonComponent.Frame.DtmProxy.IComparison.CancelInstanceDataCompare.Cast(processingSignal);
      var originalDtmProxy = signal.Parameters.OriginalDtmProxy;
      
      // The supplied async result is passed to CancelInstanceDataCompare under the outgoing cancel
      // signal.
      this._SignalProcessor.CancelNestedOperation(signal.Parameters.CancellingSignal, 
                                                  (asyncResult) => 
                                                  {
                                                    FdtSignal.Frame.DtmProxy.IComparison.CancelInstanceDataCompare.Execute(() =>
                                                                                                                           {
                                                                                                                             originalDtmProxy.Comparison.CancelInstanceDataCompare(asyncResult);
                                                                                                                           }, _Logger, _LifetimeManager.ExecutionEngine.OutgoingSignalConnector, signal.DeviceRoleContainer);
                                                  });

      // Void result set right after the cancel request.
      signal.SetExecutionResult(VoidSignalResult.Value);
    }
    
    /// <summary>
    /// Process BeginGetDataInfo function call to proxy.
    /// </summary>
    /// <param name="processingSignal">Signal to process.</param>
    private void ProcessDtmProxyDeviceDataBeginGetDataInfoCall(ISignal processingSignal)
    {
      // Device-data GetDataInfo handler, kept separate from the instance-data one in the other
      // file.
      var signal = CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDeviceData.BeginGetDataInfo.Cast(processingSignal);
      var originalDtmProxy = signal.Parameters.OriginalDtmProxy;
      
      // The device data object is cast to IData so that the IData BeginGetDataInfo, EndGetDataInfo
      // and CancelGetDataInfo members are called; a null init delegate is passed because there are
      // no arguments to check.
      this._SignalProcessor.StartNestedAsyncSignal(FdtSignal.Frame.DtmProxy.IDeviceData.BeginGetDataInfo,
                                                   signal,
                                                   this._Logger,
                                                   this._LifetimeManager.ExecutionEngine,
                                                   initNestedAsyncSignalAction: null, beginNestedAsyncSignalAction: (progressCallback, asyncCallback) => ((IData)originalDtmProxy.DeviceData).BeginGetDataInfo(progressCallback, asyncCallback, null),
                                                   nestedSignalCallbackAction: (asyncResult) =>
                                                                          {
                                                                            // The async result is checked, then EndGetDataInfo
                                                                            // through IData supplies the result.
                                                                            this.CheckParameters(asyncResult);
                                                                            var result = ((IData)originalDtmProxy.DeviceData).EndGetDataInfo(asyncResult);
                                                                            signal.SetExecutionResult(result);
                                                                          });
    }

    /// <summary>
    /// Process DeviceData CancelGetDataInfo function call to proxy.
    /// </summary>
    /// <param name="processingSignal">Signal to process.</param>
    private void ProcessDtmProxyDeviceDataCancelGetDataInfoCall(ISignal processingSignal)
    {
      // Cancel for a running device-data GetDataInfo.
      var signal = CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDeviceData.CancelGetDataInfo.Cast(processingSignal);
      var originalDtmProxy = signal.Parameters.OriginalDtmProxy;
      
      // The supplied async result is passed to CancelGetDataInfo through the same IData cast used
      // by the begin call.
      this._SignalProcessor.CancelNestedOperation(signal.Parameters.CancellingSignal, 
                                                  (asyncResult) => 
                                                  {
                                                    FdtSignal.Frame.DtmProxy.IDeviceData.CancelGetDataInfo.Execute(() =>
                                                                                                                   {
                                                                                                                     ((IData)originalDtmProxy.DeviceData).CancelGetDataInfo(asyncResult);
                                                                                                                   }, _Logger, _LifetimeManager.ExecutionEngine.OutgoingSignalConnector, signal.DeviceRoleContainer);
                                                  });

      // Void result set once the cancel request has been handed to the processor.
      signal.SetExecutionResult(VoidSignalResult.Value);
    }
  }
}
