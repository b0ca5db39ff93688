/*
 * Handles the INetworkData signals routed to the topology manager. Each call handler casts the
 * generic signal to its typed form and checks its parameters: empty protocol ids, protocol ids
 * missing from the active electronic bus categories, and null or empty data. It then forwards the
 * call through a custom-code signal's Execute to the role's device model NetworkData, checks what
 * comes back and stores the outcome with SetExecutionResult. Known Fdt exceptions are rethrown
 * unchanged, VerifyException becomes FdtInvalidValueException, and any other exception is wrapped
 * in FdtOperationFailedException. The two event handlers take the opposite direction: they check
 * the event arguments and then pass them to every role's outgoing event invoker.
 */
namespace Fdt.Dtm.CommonComponent.Core.Managers
{
    using System;
    using System.Linq;

    using Fdt.Dtm.CommonComponent.Contract;
    using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
    using Fdt.Dtm.CommonComponent.Core.Signals;
    using Fdt.Dtm.CommonComponent.Core.SignalExecution;
    using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
    using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
    using Fdt.Dtm.Network;

    /// <summary>
    /// Defines the topology manager that encapsulates the cross-cutting concerns performed for incoming and outgoing calls of the INetworkData interface. 
    /// </summary>
    internal sealed partial class TopologyManager : ISignalConnector
    {
        #region Methods

        /// <summary> 
        /// Processes the incoming INetworkData.GetAddressInfoCall callback to the application. 
        /// </summary> 
        /// <param name="processingSignal">The incoming signal.</param>
        private void ProcessGetAddressInfoCall(ISignal processingSignal)
        {
            // Casting gives typed access to the protocol id and role container, and lets
            // SetExecutionResult accept an AddressInfo later on.
            Signal<Signals.FdtSignal.Dtm.INetworkData.GetAddressInfoParameters, Fdt.Dtm.Network.AddressInfo> signal = Signals.FdtSignal.Dtm.INetworkData.GetAddressInfo.Cast(processingSignal);
            Guid protocolId = signal.Parameters.ProtocolId;
            IDeviceRoleContainer deviceRole = signal.Parameters.RoleContainer;
            var networkDataInterface = deviceRole.DeviceModelRoleAccess.NetworkData;

            // These checks run before the try block, so their FdtInvalidValueException goes
            // straight to the caller. The caller sees the same thing either way, because the catch
            // chain rethrows that type unchanged.
            if (protocolId == Guid.Empty)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The protocolID cannot be empty.");
            }

            // The protocol must match a bus category of the active device type whose
            // CommunicationType is ElectronicBusCommunication. An id that is configured only under
            // another category type is rejected here.
            if (!this.CheckValidProtocolIdInRequiredBusCategories(protocolId))
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The protocolId was not found.");
            }

            try
            {
                // Execute runs the lambda against the device model, passing the logger and the
                // interaction controller's outgoing connector, and returns the device model's
                // AddressInfo.
                var addressInfo = Signals.CustomCodeSignal.DeviceModel.INetworkData.GetAddressInfo.Execute(
                        () => networkDataInterface.GetAddressInfo(protocolId),
                        _Logger,
                        _InteractionController.OutgoingSignalConnector);

                // The returned object must not be null and must pass Verify. A VerifyException
                // raised here turns into an FdtInvalidValueException in the catch below.
                this.CheckAddressInfo(addressInfo);
                this.CheckAddressInfoIDs(addressInfo, deviceRole);

                // The result is stored only after both checks pass, so a rejected AddressInfo is
                // never handed back on the signal.
                signal.SetExecutionResult(addressInfo);
            }
            catch (FdtInvalidStateException)
            {
                // Exceptions that already carry an Fdt meaning are rethrown as they are. Without
                // these clauses, the final catch of Exception would wrap them as
                // FdtOperationFailedException.
                throw;
            }
            catch (FdtInvalidValueException)
            {
                throw;
            }
            catch (VerifyException verifyException)
            {
                // The original VerifyException is passed on as the inner exception, so the
                // validation detail is kept.
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, verifyException, "AddressInfo data object has invalid value.");
            }
            catch (FdtOperationFailedException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Any other failure, including one thrown by the device model implementation, is
                // reported as a failed operation with the cause attached.
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, e, "The INetworkData.GetAddressInfo call failed.");
            }
        }

        /// <summary> 
        /// Processes the incoming INetworkData.SetAddressInfoCall callback to the application. 
        /// </summary> 
        /// <param name="processingSignal">The incoming signal.</param>
        private void ProcessSetAddressInfoCall(ISignal processingSignal)
        {
            var signal = Signals.FdtSignal.Dtm.INetworkData.SetAddressInfo.Cast(processingSignal);
            var addressInfo = signal.Parameters.DeviceAddresses;
            var deviceRole = signal.Parameters.RoleContainer;
            var networkDataInterface = deviceRole.DeviceModelRoleAccess.NetworkData;

            try
            {
                // CheckAddressInfo runs before ProtocolId is read, so a null AddressInfo is
                // rejected as an invalid value instead of failing on a null dereference.
                this.CheckAddressInfo(addressInfo);

                // Unlike the getter, these protocol checks sit inside the try block. They still
                // surface as FdtInvalidValueException, because that type is rethrown.
                if (addressInfo.ProtocolId == Guid.Empty)
                {
                    throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The protocolID cannot be empty.");
                }

                if (!this.CheckValidProtocolIdInRequiredBusCategories(addressInfo.ProtocolId))
                {
                    throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The protocolId was not found.");
                }

                // Call the md method body to pass the call to the corresponding framework layer method
                Signals.CustomCodeSignal.DeviceModel.INetworkData.SetAddressInfo.Execute(
                    () =>
                    {
                        networkDataInterface.SetAddressInfo(addressInfo);
                        // The result is set inside the lambda, so it is recorded only if
                        // SetAddressInfo returns without throwing.
                        signal.SetExecutionResult(VoidSignalResult.Value);
                    },
                    _Logger,
                    _InteractionController.OutgoingSignalConnector);
            }
            catch (FdtInvalidStateException)
            {
                // Setters also let permission, dataset-lock and commit-transaction exceptions
                // through unchanged, since these are failures a write can raise.
                throw;
            }
            catch (FdtInvalidUserPermissionsException)
            {
                throw;
            }
            catch (FdtInvalidValueException)
            {
                throw;
            }
            catch (FdtLockDatasetException)
            {
                throw;
            }
            catch (FdtCommitTransactionFailedException)
            {
                throw;
            }
            catch (FdtOperationFailedException)
            {
                throw;
            }
            catch (VerifyException verifyException)
            {
                // The catch for VerifyException comes after the Fdt clauses and before the general
                // one, so only verification failures are turned into invalid-value errors.
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, verifyException, "AddressInfo data object has invalid value.");
            }
            catch (Exception e)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, e, "The INetworkData.SetAddressInfo call failed.");
            }
        }

        /// <summary> 
        /// Processes the incoming INetworkData.GetNetworkDataInfoCall callback to the application. 
        /// </summary> 
        /// <param name="processingSignal">The incoming signal.</param>
        private void ProcessGetNetworkDataInfoCall(ISignal processingSignal)
        {
            var signal = Signals.FdtSignal.Dtm.INetworkData.GetNetworkDataInfo.Cast(processingSignal);
            var protocolId = signal.Parameters.ProtocolId;
            var deviceRole = signal.Parameters.RoleContainer;
            var networkDataInterface = deviceRole.DeviceModelRoleAccess.NetworkData;

            // The same empty-id and bus-category rules as GetAddressInfo apply before the device
            // model is asked for anything.
            if (protocolId == Guid.Empty)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The protocolID cannot be empty.");
            }

            if (!this.CheckValidProtocolIdInRequiredBusCategories(protocolId))
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The protocolId was not found.");
            }

            try
            {
                // The device model's GetNetworkDataInfo runs through the custom-code signal with
                // the same logger and outgoing connector as the other calls.
                var networkDataInfo = Signals.CustomCodeSignal.DeviceModel.INetworkData.GetNetworkDataInfo.Execute(
                    () => networkDataInterface.GetNetworkDataInfo(protocolId),
                    _Logger,
                    _InteractionController.OutgoingSignalConnector);

                // CheckNetworkDataInfo rejects a null result, an empty item list and plain
                // NetworkData items with Id 0, then runs Verify.
                this.CheckNetworkDataInfo(networkDataInfo);

                signal.SetExecutionResult(networkDataInfo);
            }
            catch (FdtInvalidValueException)
            {
                throw;
            }
            catch (FdtInvalidStateException)
            {
                throw;
            }
            catch (FdtOperationFailedException)
            {
                throw;
            }
            catch (VerifyException verifyException)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, verifyException, "NetworkDataInfo data object has invalid value.");
            }
            catch (Exception e)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, e, "The INetworkData.GetNetworkDataInfo call failed.");
            }
        }

        /// <summary> 
        /// Processes the incoming INetworkData.SetNetworkDataCall callback to the application. 
        /// </summary> 
        /// <param name="processingSignal">The incoming signal.</param>
        private void ProcessSetNetworkDataCall(ISignal processingSignal)
        {
            var signal = Signals.FdtSignal.Dtm.INetworkData.SetNetworkData.Cast(processingSignal);
            var networkData = signal.Parameters.NetworkData;
            // Here NetworkData is looked up on the role container inside the lambda, when Execute
            // runs, not before the try.
            var roleContainer = signal.Parameters.RoleContainer;

            try
            {
                // The null check has to come before the Id check below, which reads a member of
                // networkData.
                if (networkData == null)
                {
                    throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The NetworkData data object cannot be null.");
                }

                // An Id of 0 is refused before Verify runs, matching the zero-Id rule in
                // CheckNetworkDataInfo.
                if (networkData.Id == 0)
                {
                    throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The NetworkData ID cannot be zero.");
                }

                // Verifying before forwarding keeps invalid data from reaching the device model. A
                // VerifyException is mapped further down.
                networkData.Verify();

                // Call the md method body to pass the call to the corresponding framework layer method
                Signals.CustomCodeSignal.DeviceModel.INetworkData.SetNetworkData.Execute(
                    () => roleContainer.DeviceModelRoleAccess.NetworkData.SetNetworkData(networkData),
                    _Logger,
                    _InteractionController.OutgoingSignalConnector);

                // This result is set after Execute returns, outside the lambda.
                signal.SetExecutionResult(VoidSignalResult.Value);
            }
            catch (FdtInvalidStateException)
            {
                throw;
            }
            catch (FdtOperationFailedException)
            {
                throw;
            }
            catch (FdtInvalidUserPermissionsException)
            {
                throw;
            }
            catch (FdtInvalidValueException)
            {
                throw;
            }
            catch (FdtLockDatasetException)
            {
                throw;
            }
            catch (FdtCommitTransactionFailedException)
            {
                throw;
            }
            catch (VerifyException verifyException)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, verifyException, "NetworkDataInfo data object has invalid value.");
            }
            catch (Exception e)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, e, "The INetworkData.SetNetworkData call failed.");
            }
        }

        /// <summary> 
        /// Processes the incoming INetworkData.ActiveProtocols.GetCall callback to the application. 
        /// </summary> 
        /// <param name="processingSignal">The incoming signal.</param>
        private void ProcessGetActiveProtocolsCall(ISignal processingSignal)
        {
            var signal = Signals.FdtSignal.Dtm.INetworkData.ActiveProtocols.Get.Cast(processingSignal);
            // For this getter the parameters object is the role container itself, not a wrapper
            // holding one.
            var roleContainer = signal.Parameters;
            var networkDataInterface = roleContainer.DeviceModelRoleAccess.NetworkData;

            try
            {
                // The device model getter runs even for a Host, although its value is replaced by
                // null on that path.
                var activeProtocols = Signals.CustomCodeSignal.DeviceModel.INetworkData.ActiveProtocols.Get.Execute(
                    () => networkDataInterface.ActiveProtocols,
                    _Logger,
                    _InteractionController.OutgoingSignalConnector);

                // A Host always reports null active protocols, whatever the device model returned.
                if (_ConfigurationManager.GetDeviceTypeCategory() == DtmCategory.Host)
                {
                    activeProtocols = null;
                }
                else
                {
                    // For a non-Host, a null result from the device model falls back to the
                    // configured bus categories. For example, a configuration with two
                    // ElectronicBusCommunication categories and one of another type yields a list
                    // of those two.
                    if (activeProtocols == null)
                    {
                        var communcationSpecifications =
                            _ConfigurationManager.GetActiveDeviceTypeBusCategories()
                                .Where(protocol => protocol.CommunicationType == BusCategory.CategoryType.ElectronicBusCommunication);

                        // A new FdtList is built so that the filtered configuration entries can go
                        // through the same Verify as a list returned by the device model.
                        activeProtocols = new FdtList<BusCategory>();
                        activeProtocols.AddRange(communcationSpecifications);
                    }

                    // check only for Devices and NOT for empty list for Hosts.
                    activeProtocols.Verify();
                }

                // The value stored here may be null, which only happens on the Host path.
                signal.SetExecutionResult(activeProtocols);
            }
            catch (FdtInvalidStateException)
            {
                throw;
            }
            catch (FdtInvalidValueException)
            {
                throw;
            }
            catch (FdtOperationFailedException)
            {
                throw;
            }
            catch (VerifyException verifyException)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, verifyException, "ActiveProtocols data object has invalid value.");
            }
            catch (Exception e)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, e, "The INetworkData.ActiveProtocols getter call failed.");
            }
        }

        /// <summary> 
        /// Processes the incoming INetworkData.ActiveProtocols.SetCall callback to the application. 
        /// </summary> 
        /// <param name="processingSignal">The incoming signal.</param>
        private void ProcessSetActiveProtocolsCall(ISignal processingSignal)
        {
            var signal = Signals.FdtSignal.Dtm.INetworkData.ActiveProtocols.Set.Cast(processingSignal);
            var activeProtocols = signal.Parameters.PropertyValue;
            var roleContainer = signal.Parameters.RoleContainer;
            var networkDataInterface = roleContainer.DeviceModelRoleAccess.NetworkData;
            try
            {
                // Null is refused outright. An empty list is left to Verify to accept or reject.
                if (activeProtocols == null)
                {
                    throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The ActiveProtocols property is null.");
                }

                activeProtocols.Verify();

                // Call the md method body to pass the call to the corresponding framework layer method
                Signals.CustomCodeSignal.DeviceModel.INetworkData.ActiveProtocols.Set.Execute(
                    () => networkDataInterface.ActiveProtocols = activeProtocols,
                    _Logger,
                    _InteractionController.OutgoingSignalConnector);

                // The result is set only when Execute completes without an exception.
                signal.SetExecutionResult(VoidSignalResult.Value);
            }
            catch (FdtInvalidStateException)
            {
                throw;
            }
            catch (FdtOperationFailedException)
            {
                throw;
            }
            catch (FdtInvalidValueException)
            {
                throw;
            }
            catch (VerifyException verifyException)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, verifyException, "ActiveProtocols data object has invalid value.");
            }
            catch (Exception e)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, e, "The INetworkData.ActiveProtocols setter call failed.");
            }
        }

        /// <summary> 
        /// Processes a DTM addresses changed event call. 
        /// </summary> 
        /// <param name="processingSignal">The incoming signal.</param>
        private void ProcessAddressInfoChangedEvent(ISignal processingSignal)
        {
            // This signal comes from the common component side and is turned into an outgoing Fdt
            // AddressInfoChanged event.
            var signal = Signals.CustomCodeSignal.CommonComponent.INetworkData.AddressInfoChanged.Cast(processingSignal);
            var dtmSystemTag = signal.Parameters.DtmSystemTag;
            var protocolId = signal.Parameters.ProtocolId;
            var addresses = signal.Parameters.ChangedDeviceAddresses;

            // None of these checks, nor the Execute call, sits inside a try block, so exceptions
            // reach the caller without being mapped.
            if (dtmSystemTag == Guid.Empty)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The dtmSystemTag parameter is empty.");
            }

            if (protocolId == Guid.Empty)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The protocolId parameter is empty.");
            }

            if (addresses == null)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The changedDeviceAddresses parameter is null.");
            }

            // A non-null but empty address list is refused, so an event is raised only when at
            // least one address changed.
            if (!addresses.Any())
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The changedDeviceAddresses parameter is an empty list.");
            }

            // Call the md method body to pass the call to the corresponding framework layer method
            Signals.FdtSignal.Dtm.INetworkData.AddressInfoChanged.Execute(
                () =>
                {
                    // Event OutgoingEventInvoker of all roles are invoked.
                    foreach (var interfaces in signal.Parameters.RoleContainer.GetOutgoingEventInvokers())
                    {
                        // Every role's invoker gets the same tag, protocol and addresses. If one
                        // throws, the invokers after it in the loop are not called.
                        interfaces.NetworkData.AddressInfoChangedEvent(dtmSystemTag, protocolId, addresses);
                    }
                },
                _Logger,
                _LifetimeManager.ExecutionEngine.OutgoingSignalConnector,
                signal.Parameters.RoleContainer);

            // Execute here receives the role container and uses the lifetime manager's execution
            // engine connector instead of the interaction controller's.
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary> 
        /// Processes a DTM network data changed event call. 
        /// </summary> 
        /// <param name="processingSignal">The incoming signal.</param>
        private void ProcessNetworkDataInfoChangedEvent(ISignal processingSignal)
        {
            var signal = Signals.CustomCodeSignal.CommonComponent.INetworkData.NetworkDataInfoChanged.Cast(processingSignal);
            var dtmTag = signal.Parameters.DtmSystemTag;
            var protocolId = signal.Parameters.ProtocolId;
            var networkDataItems = signal.Parameters.ChangedNetworkDataItems;

            // This handler keeps the same argument rules as the address event: non-empty tag and
            // protocol id, and a non-null, non-empty item list.
            if (dtmTag == Guid.Empty)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The dtmSystemTag parameter is empty.");
            }

            if (protocolId == Guid.Empty)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The protocolId parameter is empty.");
            }

            if (networkDataItems == null)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The changedNetworkDataItems parameter is null.");
            }

            if (!networkDataItems.Any())
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The changedNetworkDataItems parameter is an empty list.");
            }

            // Call the md method body to pass the call to the corresponding framework layer method
            Signals.FdtSignal.Dtm.INetworkData.NetworkDataInfoChanged.Execute(
                () =>
                {
                    // Event OutgoingEventInvoker of all roles are invoked.
                    foreach (var interfaces in signal.Parameters.RoleContainer.GetOutgoingEventInvokers())
                    {
                        // Each role's outgoing NetworkData invoker is given the same changed items
                        // in turn.
                        interfaces.NetworkData.NetworkDataInfoChangedEvent(dtmTag, protocolId, networkDataItems);
                    }
                },
                _Logger,
                _LifetimeManager.ExecutionEngine.OutgoingSignalConnector,
                signal.Parameters.RoleContainer);

            // The result is recorded only after every invoker has been called without an
            // exception.
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary> 
        /// Checks the active protocol is part of the required bus categories list. 
        /// </summary> 
        /// <param name="protocolId"> A unique identifier for the protocol.</param>
        /// <returns>
        /// A value of true indicates that the protocol identifier is supported bus category. false if not found and not valid.
        /// </returns>
        private bool CheckValidProtocolIdInRequiredBusCategories(Guid protocolId)
        {
            // The lookup is repeated on every call and nothing is cached, so it always reflects
            // the configuration as it is at that moment.
            var availableProtocols = _ConfigurationManager.GetActiveDeviceTypeBusCategories();
            bool busCategoryFound = false;

            // A linear scan that stops at the first match. An empty configuration returns false.
            foreach (var argBusCategory in availableProtocols)
            {
                 // Both conditions must hold on the same entry. A matching protocol id under a
                 // non-electronic category does not count.
                 if (argBusCategory.CommunicationType == BusCategory.CategoryType.ElectronicBusCommunication
                     && argBusCategory.ProtocolId == protocolId)
                {
                    busCategoryFound = true;
                    break;
                }
            }

            return busCategoryFound;
        }

        /// <summary> 
        /// Checks the network data information. 
        /// </summary> 
        /// <param name="networkDataInfo"> Network data information.</param>
        private void CheckNetworkDataInfo(NetworkDataInfo networkDataInfo)
        {
            if (networkDataInfo == null)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "NetworkDataInfo is null.");
            }

            // A null item list is allowed and goes straight to Verify, but an empty list is
            // rejected.
            if (networkDataInfo.NetworkDataItems != null)
            {
                if (!networkDataInfo.NetworkDataItems.Any())
                {
                    throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The NetworkDataItems property is an empty list.");
                }

                foreach (var item in networkDataInfo.NetworkDataItems)
                {
                    // The exact type is compared, so instances of types derived from NetworkData
                    // skip the zero-Id check.
                    if (item.GetType() == typeof(NetworkData))
                    {
                        if (((NetworkData)item).Id == 0)
                        {
                            throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The NetworkData Id zero is not allowed.");
                        }
                    }
                }
            }

            // Verify runs last, after the explicit checks, so those failures are reported with
            // their own messages first.
            networkDataInfo.Verify();
        }

        /// <summary> 
        /// Checks the address information. 
        /// </summary> 
        /// <param name="addressInfo"> Complete collection of all parameters that make up the address information.</param>
        private void CheckAddressInfo(AddressInfo addressInfo)
        {
            if (addressInfo == null)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The AddressInfo data object is null.");
            }

            // Any VerifyException from here is left for the calling handler to convert into
            // FdtInvalidValueException.
            addressInfo.Verify();
        }

        #endregion
    }
}
