/*
 * Manages one device connection over the parent communication channel and polls the device for the
 * UI. StartCommunication connects in the background, checks the device type from the connect
 * response and reads the variable count. BeginStopCommunication stops polling and disconnects.
 * StartObservation picks one of four polling loops by function id and runs it as a parallel
 * DtmOperation kept in _AsyncVariableObserver. Each loop keeps running a read method that batches
 * transaction requests, decodes floats or integers from the reply bytes and sends a UI event
 * message. Every request after connect reuses the communication reference stored by the connect,
 * so the connect must finish before any read or SendRequests call.
 */
using System;
using System.Threading;
using Altatec.Device.Dtm.Other;
using Altatec.Device.Dtm.UserInterface;
using Altatec.Device.Dtm.UserInterface.Messages;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Communication;
using Fdt.Communication.Telralor;
using Fdt.Dtm.Network.Telralor;
using Fdt.Telralor;

namespace Altatec.Device.Dtm
{
	internal class CommunicationController : ICommunicationController
	{
		readonly IDtmComponent _DtmComponent;
		readonly IDeviceModel _DeviceModel;

		/// <summary>
		/// Stored by StartCommunication and read only there to decide whether a connect is
		/// attempted.
		/// </summary>
		ConnectMode _ConnectMode;

		/// <summary>
		/// Set from the connect response and passed with every later transaction batch and with the
		/// disconnect request. It stays at its default Guid until a connect succeeds.
		/// </summary>
		Guid _CommunicationReference;

		/// <summary>
		/// True only after a connect whose device type check returned OkWithCurrentCommunication.
		/// It is cleared at the start of each StartCommunication, on any connect failure and when
		/// stopping.
		/// </summary>
		public bool State { get; private set; }

		/// <summary>
		/// Starts at 0 and is only overwritten when the identification request after a successful
		/// connect returns a reply. A failed read keeps the previous value.
		/// </summary>
		public int DeviceVariables { get; private set; }

		/// <summary>
		/// Sets only the initial state; no communication starts until StartCommunication is called.
		/// </summary>
		public CommunicationController(IDtmComponent dtmComponent, IDeviceModel deviceModel)
		{
			_DtmComponent = dtmComponent;
			_DeviceModel = deviceModel;

			_AsyncVariableObserver = null;

            converter = new ValuesConverter();

            State = false;
            _SyncObject = new object();
            DeviceVariables = 0;
		}

		/// <summary>
		/// Stops the polling loop first, then blocks until every running DtmOperation has finished
		/// before it queues the disconnect. Because of this, the caller's thread may wait here even
		/// though the method follows the Begin/End pattern.
		/// </summary>
		public IAsyncResult BeginStopCommunication(ProgressCallback progress, AsyncCallback callback, object asyncState)
		{
			// Only requests cancellation of the observer without waiting; the WaitAll below is
			// what lets the loop and its current read finish.
			StopObservation();

			// Waits so that no read is still using _CommunicationReference when the disconnect
			// goes out.
			_DtmComponent.DtmOperation.WaitAll();

			var asyncResult = new DtmOperation("BeginStopCommunication", (currentOperation) =>
				{
					State = false;
					// Queues the disconnect under the "SwitchOffline" key, which the next line
					// waits on, so the stop operation completes only after EndDisconnect returns.
					SwitchToOfflineAsynchronusly();

					_DtmComponent.DtmOperation.WaitAll("SwitchOffline");
				}, callback, asyncState);

			// Sequential execution keeps this stop from overlapping other sequential operations on
			// the same component.
			_DtmComponent.DtmOperation.Start(asyncResult, DtmOperationExecutionType.Sequentially);
            return asyncResult;
		}

		/// <summary>
		/// Pairs with BeginStopCommunication; pass the IAsyncResult it returned.
		/// </summary>
		public void EndStopCommunication(IAsyncResult asyncResult)
		{
			DtmOperation.End(asyncResult);
		}

		/// <summary>
		/// Returns at once: for Online mode the connect, device check and identification read all
		/// run in a parallel DtmOperation, so State turns true only later. For any other mode it
		/// just records the mode and clears State. The deviceTypeCheckMode argument is not used.
		/// </summary>
		public void StartCommunication(ConnectMode onlineConnectMode, DeviceTypeCheckMode deviceTypeCheckMode)
		{
			_ConnectMode = onlineConnectMode;
			State = false;
			if (_ConnectMode == ConnectMode.Online)
			{
				var asyncResult = new DtmOperation("ParentChannel.Connect", (context) =>
				{
					// The connect targets device address 0 with the protocol id and the DTM system
					// tag of this component.
					var telralorAddress = new TelralorDeviceAddress(0);
					var connectRequest = new TelralorConnectRequest(TelralorFskInfo.ProtocolId, _DtmComponent.RuntimeInformation.DtmSystemTag, telralorAddress);
					// The abort callback is empty, so a connection abort raised through it has no
					// effect here.
					var beginConnectAsyncResult = _DtmComponent.ParentCommunicationChannel.Communication.BeginConnect(connectRequest, (abortMessage) => {}, null, null, null);
					try
					{
						var response = _DtmComponent.ParentCommunicationChannel.Communication.EndConnect(beginConnectAsyncResult);
						// If the response is of another type, the cast throws and the catch below
						// leaves State false.
						var telralorConnectResponse = (TelralorConnectResponse)response;
						// Stored before the device check and the identification read because
						// SendRequests sends the request with this reference.
						_CommunicationReference = response.CommunicationReference;

						// The long address from the connect response decides whether this device
						// is accepted, as shown in PerformDeviceTypeCheck.
						var deviceTypeCheck = PerformDeviceTypeCheck (telralorConnectResponse.Address.LongAddress);

                        if (deviceTypeCheck == DeviceTypeCheckResult.OkWithCurrentCommunication)
                        {
                            State = true;
                            // The number of device variables is byte 13 of the device's command 0
                            // reply (Read Unique Identifier); the connect response carries only the
                            // preamble count.
                            var identification = SendRequests(new FdtList<TransactionRequest> { new TelralorTransactionRequest(0) });
                            if (identification != null)
                                DeviceVariables = ((TelralorTransactionResponse)identification[0]).CommunicationData[13];
                        }
						// Reported to the channel for both accepted and rejected devices, but not
						// when an exception is thrown before this line.
						_DtmComponent.ParentCommunicationChannel.Communication.SetDeviceTypeCheckResult(deviceTypeCheck);
					}
					catch
					{
						// Any failure, such as a connect error, a wrong response type or an
						// identification reply shorter than 14 bytes, ends here with State false.
						// Nothing is passed to SetDeviceTypeCheckResult in that case.
						State = false;
					}
				});

				// Parallel, so the connect does not wait for other queued operations.
				_DtmComponent.DtmOperation.Start(asyncResult, DtmOperationExecutionType.Parallel);
			}
		}

		/// <summary>
		/// Takes the lower six bits of Address1 as the manufacturer id and all of Address2 as the
		/// device type. For example, Address1 0xE4 gives 0xE4 &amp; 0x3F = 0x24.
		/// </summary>
		private DeviceTypeCheckResult PerformDeviceTypeCheck(TelralorLongAddress addr)
		{
			// The mask drops the top two bits, so Address1 values that differ only in those bits
			// give the same id.
			var manufactuerID = addr.Address1 & 0x3f;
			var deviceType = addr.Address2;

			// Only this one pairing passes. Every other device is reported as DeviceTypeCheckRejected, and State
			// stays false.
			if (manufactuerID == 0x24 && deviceType == 0x29)
			{
				return DeviceTypeCheckResult.OkWithCurrentCommunication;
			}
			else return DeviceTypeCheckResult.DeviceTypeCheckRejected;
		}
        

		/// <summary>
		/// Sends a batch synchronously by calling End directly on Begin. It uses the stored
		/// communication reference, so it only works after a successful connect.
		/// </summary>
		public FdtList<TransactionResponse> SendRequests(FdtList<TransactionRequest> telralorTransactionRequests)
		{
			var parentCommunicationChannel = _DtmComponent.ParentCommunicationChannel.Communication;
			try
			{
				// Both Begin and End are inside the try, so any failure of either returns null.
				var transactionResponses = parentCommunicationChannel.EndCommunicationRequest(
					parentCommunicationChannel.BeginCommunicationRequest(
						telralorTransactionRequests,
						_CommunicationReference,
						null, null, null));
				return transactionResponses;
			}
			catch (FdtInvalidStateException exc)
			{
				// An invalid state, an aborted connection and any other exception all give null,
				// with no detail passed on. Callers must check for null, as StartCommunication
				// does.
				return null;
			}
			catch (FdtConnectionAbortedException exc)
			{
				return null;
			}
			catch (Exception exc)
			{
				return null;
			}
		}

		/// <summary>
		/// Builds the disconnect request right away with the current reference. A reference changed
		/// after this call is not seen by the queued operation.
		/// </summary>
		private void SwitchToOfflineAsynchronusly()
		{
			var disconnectRequest = new TelralorDisconnectRequest(_CommunicationReference);

			var disconnectAsyncCall = new DtmOperation("BeginDisconnect",
			(op) =>
			{
				var disconnectAsyncResult = _DtmComponent.ParentCommunicationChannel.Communication.BeginDisconnect(disconnectRequest, null, null, null);
				_DtmComponent.ParentCommunicationChannel.Communication.EndDisconnect(disconnectAsyncResult);
			});
			// The "SwitchOffline" key is what BeginStopCommunication's WaitAll("SwitchOffline")
			// waits on.
			_DtmComponent.DtmOperation.Start("SwitchOffline", disconnectAsyncCall, DtmOperationExecutionType.Sequentially);
		}

		/// <summary>
		/// Runs one read as its own DtmOperation started by ObserveVariables. It sends the two
		/// commands in one batch and matches each reply by CommandNumber, not by its position. A
		/// value whose reply is missing or of another type stays 0 in the event.
		/// </summary>
		private void ReadObservedVariables(DtmOperationContext asyncOperationContext, DtmOperationCancellationToken cancellationToken)
        {
            float PV = 0;
            float SV = 0;

            float comm1 = 0;
            float comm2 = 0;
            float comm3 = 0;
            float comm4 = 0;

            var readMeasurements = new TelralorTransactionRequest(0x02);
            var readPvVariables = new TelralorTransactionRequest(0x03);

            FdtList<TransactionRequest> reqList = new FdtList<TransactionRequest>();
            reqList.Add(readMeasurements);
            reqList.Add(readPvVariables);

            // Begin is called outside the try, so a failure here escapes to the DtmOperation,
            // where the waiting loop's empty catch swallows it.
            var asyncResult = _DtmComponent.ParentCommunicationChannel.Communication.BeginCommunicationRequest(reqList, _CommunicationReference, null, null, null);

            try 
            {
                foreach (var response in _DtmComponent.ParentCommunicationChannel.Communication.EndCommunicationRequest(asyncResult))
                {
                    if (response != null)
                    {
                        // Null replies and replies of other response types are skipped without
                        // error.
                        if (response is TelralorTransactionResponse)
                        {
                            TelralorTransactionResponse telralorResponse = (TelralorTransactionResponse)response;
                            switch (telralorResponse.CommandNumber)
                            {
                                case 0x02:
                                    {
                                        // Command 0x02 data holds two floats, at offsets 0 and 4.
                                        PV = converter.GetFloat(telralorResponse.CommunicationData, 0);
                                        SV = converter.GetFloat(telralorResponse.CommunicationData, 4);
                                    }
                                    break;
                                case 0x03:
                                    {
                                        // Command 0x03 data is read at a stride of 5 bytes
                                        // starting at offset 5, giving floats at 5, 10, 15 and 20.
                                        comm1 = converter.GetFloat(telralorResponse.CommunicationData, 5);
                                        comm2 = converter.GetFloat(telralorResponse.CommunicationData, 10);
                                        comm3 = converter.GetFloat(telralorResponse.CommunicationData, 15);
                                        comm4 = converter.GetFloat(telralorResponse.CommunicationData, 20);
                                    }
                                    break;
                            }
                        }
                    }
                }
            
            // Reached only when the whole batch succeeded. On any exception no event is sent, and
            // the UI keeps its last values.
            var readResultEvent = new DynamicEventMessage(PV, SV, comm1, comm2, comm3, comm4);
            _DtmComponent.Functions.SendUiFunctionEvent(readResultEvent);
            }
            catch (FdtCommunicationErrorException exc)
            {
                //request failed
            }
            catch (FdtConnectionAbortedException exc)
            {
                //connection aborted
            }
            catch (Exception exc)
            {
                //request failed
            }
        }

		/// <summary>
		/// Asks with command 0x09 for the eight indexes 10 to 17 and reads the reply slots by
		/// position, in request order. The index byte in each slot is not checked.
		/// </summary>
		private void ReadSpectrum(DtmOperationContext asyncOperationContext, DtmOperationCancellationToken cancellationToken)
		{
            float count_raw = 0;
            float count_norm = 0;

            float freq8 = 0;
            float freq9 = 0;
            float freq10 = 0;
            float freq11 = 0;
            float freq12 = 0;
            float freq13 = 0;

            var getValuesFromIndx80 = new TelralorTransactionRequest(0x09);
            // The requested index order decides which field each positional slot fills: slot one
            // goes to count_raw, slot two to count_norm, then freq8 to freq13.
            getValuesFromIndx80.CommunicationData = new Byte[] { 10, 11, 12, 13, 14, 15, 16, 17 };

            FdtList<TransactionRequest> reqList = new FdtList<TransactionRequest>();
            reqList.Add(getValuesFromIndx80);

            // Begin is outside the try, as in ReadObservedVariables.
            var asyncResult = _DtmComponent.ParentCommunicationChannel.Communication.BeginCommunicationRequest(reqList, _CommunicationReference, null, null, null);

            try 
            {
                foreach (var response in _DtmComponent.ParentCommunicationChannel.Communication.EndCommunicationRequest(asyncResult))
                {
                    if (response != null)
                    {
                        if (response is TelralorTransactionResponse)
                        {
                            TelralorTransactionResponse telralorResponse = (TelralorTransactionResponse)response;
                            // A reply shorter than 65 bytes ends the whole read with no event. The
                            // last float read starts at offset 60.
                            if (telralorResponse.CommunicationData.Length < 65)
                            {
                                return;
                            }

                            if (telralorResponse.CommandNumber == 0x09)
                            {
                                // Slots are 8 bytes long starting at offset 1, with the value 3
                                // bytes into each slot: 1+3=4, 9+3=12, and so on up to 57+3=60.
                                count_raw = converter.GetFloat(telralorResponse.CommunicationData, 4);
                                count_norm = converter.GetFloat(telralorResponse.CommunicationData, 12);

                                freq8 = converter.GetFloat(telralorResponse.CommunicationData, 20);
                                freq9 = converter.GetFloat(telralorResponse.CommunicationData, 28);
                                freq10 = converter.GetFloat(telralorResponse.CommunicationData, 36);
                                freq11 = converter.GetFloat(telralorResponse.CommunicationData, 44);
                                freq12 = converter.GetFloat(telralorResponse.CommunicationData, 52);
                                freq13 = converter.GetFloat(telralorResponse.CommunicationData, 60);
                            }
                        }
                    }
                }

                var readResultEvent = new SpectrumEventMessage(count_raw, count_norm, freq8, freq9, freq10, freq11, freq12, freq13);
                _DtmComponent.Functions.SendUiFunctionEvent(readResultEvent);
            }
            catch (FdtCommunicationErrorException exc)
            {
                //request failed
            }
            catch (FdtConnectionAbortedException exc)
            {
                //connection aborted
            }
            catch (Exception exc)
            {
                //request failed
            }
		}

		/// <summary>
		/// Sends command 0x09 for index 117 and command 0x30 in one batch. It builds two 32-bit
		/// integers from raw reply bytes and needs no converter.
		/// </summary>
		private void ReadDiagnostics(DtmOperationContext asyncOperationContext, DtmOperationCancellationToken cancellationToken)
        {
            // Both stay 0 in the event if their reply is missing.
            Int32 light_total = 0;
            Int32 light_average = 0;

            var getLight_total = new TelralorTransactionRequest(0x09);
            getLight_total.CommunicationData = new Byte[] { 117 };

            var getLightAverage = new TelralorTransactionRequest(0x30);

            FdtList<TransactionRequest> reqList = new FdtList<TransactionRequest>();
            reqList.Add(getLight_total);
            reqList.Add(getLightAverage);

            var asyncResult = _DtmComponent.ParentCommunicationChannel.Communication.BeginCommunicationRequest(reqList, _CommunicationReference, null, null, null);
                
            try 
            {
                foreach (var response in _DtmComponent.ParentCommunicationChannel.Communication.EndCommunicationRequest(asyncResult))
                {
                    if (response != null)
                    {
                        if (response is TelralorTransactionResponse)
                        {
                            TelralorTransactionResponse telralorResponse = (TelralorTransactionResponse)response;
                            switch (telralorResponse.CommandNumber)
                            {
                                case 0x09:
                                    {
                                        // Big-endian: byte 4 is the most significant. Bytes 00 00
                                        // 01 2C give ((0*256+0)*256+1)*256+0x2C = 300. Arithmetic
                                        // is int and unchecked by default, so byte 4 ≥ 0x80 wraps
                                        // to a negative value.
                                        light_total = (((telralorResponse.CommunicationData[4]*0x100) + telralorResponse.CommunicationData[5])*0x100 + telralorResponse.CommunicationData[6])*0x100 + telralorResponse.CommunicationData[7];
                                    }
                                    break;
                                case 0x30:
                                    {
                                        // Little-endian, the reverse of light_total: byte 17 is
                                        // the most significant and byte 14 the least. Bytes 14..17
                                        // = 2C 01 00 00 give 300.
                                        light_average = (((telralorResponse.CommunicationData[17] * 0x100) + telralorResponse.CommunicationData[16]) * 0x100 + telralorResponse.CommunicationData[15]) * 0x100 + telralorResponse.CommunicationData[14];
                                    }
                                    break;
                            }
                        }
                    }
                }
            
            // Not sent if the batch throws; the exceptions below are swallowed.
            var readResultEvent = new DiagnosticsEventMessage(light_total, light_average);
            _DtmComponent.Functions.SendUiFunctionEvent(readResultEvent);
            }
            catch (FdtCommunicationErrorException exc)
            {
                //request failed
            }
            catch (FdtConnectionAbortedException exc)
            {
                //connection aborted
            }
            catch (Exception exc)
            {
                //request failed
            }
		}
        
		/// <summary>
		/// Sends three command 0x09 requests, each with a list of indexes, plus one command 0x02 in
		/// a single batch. The 0x09 replies are decoded by the index byte inside each slot, so all
		/// three share one case no matter which request a reply answers.
		/// </summary>
		private void ReadAll(DtmOperationContext asyncOperationContext, DtmOperationCancellationToken cancellationToken)
		{
			// "All parameters"
            FdtList<TransactionRequest> reqList = new FdtList<TransactionRequest> ();

            TelralorTransactionRequest get0to7 = new TelralorTransactionRequest (0x09);
            get0to7.CommunicationData = new Byte[]{0, 1, 2, 3, 4, 5, 6, 7};
            reqList.Add (get0to7);

            TelralorTransactionRequest get8to97 = new TelralorTransactionRequest (0x09);
            get8to97.CommunicationData = new Byte[] { 8, 9, 96, 97, 111, 112, 113, 114};
            reqList.Add (get8to97);

            TelralorTransactionRequest get117 = new TelralorTransactionRequest (0x09);
            get117.CommunicationData = new Byte[] { 115 };
            reqList.Add (get117);

            TelralorTransactionRequest get129_130 = new TelralorTransactionRequest (0x02);
            reqList.Add (get129_130);

            float PV = 0, SV = 0, 
            ref_noise_ratio = 0, meas_noise_ratio = 0, 
            baseline_obstructed = 0, baseline_clean_medium_1 = 0, low_f_slope = 0,
            low_f_intercept = 0, folder1 = 0, folder2 = 0, object_detection_ratio = 0,
            high_f_slope = 0, high_f_intercept = 0, spectr_min = 0, spectr_max = 0,
            average_lastMin = 0, online_min = 0, online_max = 0, lightCurrentMinute = 0;


            // Begin is outside the try, as in the other read methods.
            var asyncResult = _DtmComponent.ParentCommunicationChannel.Communication.BeginCommunicationRequest(reqList, _CommunicationReference, null, null, null);

            try
            {
                foreach (var response in _DtmComponent.ParentCommunicationChannel.Communication.EndCommunicationRequest(asyncResult))
                {
                    if (response != null)
                    {
                        if (response is TelralorTransactionResponse)
                        {
                            TelralorTransactionResponse telralorResponse = (TelralorTransactionResponse)response;
                            switch (telralorResponse.CommandNumber)
                            {
                                case 0x02: {
                                        PV = converter.GetFloat (telralorResponse.CommunicationData, 0);
                                        SV = converter.GetFloat (telralorResponse.CommunicationData, 4);
                                    }
                                    break;
                                case 0x09:
                                    {
                                        // A 0x09 reply under 10 bytes leaves this case without
                                        // decoding, and the other replies are still processed.
                                        if (telralorResponse.CommunicationData.Length < 10)
                                        {
                                            break;
                                        }

                                        // Walks 8-byte slots starting at offset 1: byte i is the
                                        // index and the float starts at i+3. For a 65-byte reply,
                                        // i takes the values 1, 9, …, 57 (8 slots), because 65 <
                                        // 65-5 fails.
                                        for (int i = 1; i < telralorResponse.CommunicationData.Length - 5; i += 8)
                                        {
                                            // Index bytes with no case are ignored, and each
                                            // matched index overwrites its field, so a repeated
                                            // index keeps the last value.
                                            switch (telralorResponse.CommunicationData[i])
                                            {
                                                case 0: ref_noise_ratio = converter.GetFloat(telralorResponse.CommunicationData, i + 3); break;
                                                case 1: meas_noise_ratio = converter.GetFloat(telralorResponse.CommunicationData, i + 3); break;
                                                case 2: baseline_obstructed = converter.GetFloat(telralorResponse.CommunicationData, i + 3); break;
                                                case 3: baseline_clean_medium_1 = converter.GetFloat(telralorResponse.CommunicationData, i + 3); break;
                                                case 4: low_f_slope = converter.GetFloat(telralorResponse.CommunicationData, i + 3); break;
                                                case 96: low_f_intercept = converter.GetFloat(telralorResponse.CommunicationData, i + 3); break;
                                                case 97: folder1 = converter.GetFloat(telralorResponse.CommunicationData, i + 3); break;
                                                case 7: folder2 = converter.GetFloat(telralorResponse.CommunicationData, i + 3); break;
                                                case 8: object_detection_ratio = converter.GetFloat(telralorResponse.CommunicationData, i + 3); break;
                                                case 5: high_f_intercept = converter.GetFloat(telralorResponse.CommunicationData, i + 3); break;
                                                case 6: high_f_slope = converter.GetFloat(telralorResponse.CommunicationData, i + 3); break;
                                                case 9: spectr_min = converter.GetFloat(telralorResponse.CommunicationData, i + 3); break;

                                                case 111: spectr_max = converter.GetFloat(telralorResponse.CommunicationData, i + 3); break;
                                                case 112: average_lastMin = converter.GetFloat(telralorResponse.CommunicationData, i + 3); break;
                                                case 113: online_min = converter.GetFloat(telralorResponse.CommunicationData, i + 3); break;
                                                case 114: online_max = converter.GetFloat(telralorResponse.CommunicationData, i + 3); break;
                                                case 115: lightCurrentMinute = converter.GetFloat(telralorResponse.CommunicationData, i + 3); break;
                                            } //switch (index)

                                            new DeviceVariables (telralorResponse.CommunicationData [i], 
                                                                 telralorResponse.CommunicationData, 
                                                                 i + 3);

                                        } //for
                                    }
                                    break;
                            }
                        }
                    }
                }

                // All nineteen values go out in one message; fields whose reply was missing stay
                // 0.
                var readResultEvent = new GetVariablesEventMessage (PV, SV,
                                                                   ref_noise_ratio, meas_noise_ratio, 
                                                                   baseline_obstructed, baseline_clean_medium_1, low_f_slope,
                                                                   low_f_intercept, folder1, folder2, object_detection_ratio,
                                                                   high_f_slope, high_f_intercept, spectr_min, spectr_max,
                                                                   average_lastMin, online_min, online_max, lightCurrentMinute);
                _DtmComponent.Functions.SendUiFunctionEvent(readResultEvent);
            }
            catch (FdtCommunicationErrorException exc)
            {
                //request failed
            }
            catch (FdtConnectionAbortedException exc)
            {
                //connection aborted
            }
            catch (Exception exc)
            {
                //request failed
            }
		}

		/// <summary>
		/// Polls while the runtime reports Online, roughly every read plus 100 ms. Each read runs
		/// as a separate parallel DtmOperation that this loop waits on and then disposes.
		/// </summary>
		private void ObserveVariables(DtmOperationContext asyncOperationContext, DtmOperationCancellationToken cancellationToken)
		{
            while (_DtmComponent.RuntimeInformation.DtmOnlineState == OnlineState.Online)
            {
                // Cancellation is checked once per pass, so a stop takes effect only after the
                // current read and sleep finish. A cancelled loop returns without the message
                // below.
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                var readAsync = new DtmOperation("ReadObservedVariables", ReadObservedVariables);
                using (readAsync)
                {
                    _DtmComponent.DtmOperation.Start(readAsync, DtmOperationExecutionType.Parallel);
                    try
                    {
                        // The empty catch keeps a failed read from ending the polling loop.
                        readAsync.Wait();
                    }
                    catch { }
                }
                Thread.Sleep(TimeSpan.FromMilliseconds(100));
            }
            // Reached when the state leaves Online. The message box appears for any state except
            // Offline.
            if (_DtmComponent.RuntimeInformation.DtmOnlineState != OnlineState.Offline)
            {
				_DtmComponent.FrameApplication.FrameUi.ShowMessageBox("Нет подключения к устройству");
            }		
		}

		/// <summary>
		/// Same loop pattern as ObserveVariables, running ReadSpectrum.
		/// </summary>
		private void ObserveSpectrum(DtmOperationContext asyncOperationContext, DtmOperationCancellationToken cancellationToken)
		{
            while (_DtmComponent.RuntimeInformation.DtmOnlineState == OnlineState.Online)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                var readAsync = new DtmOperation("ReadSpectrum", ReadSpectrum);
                using (readAsync)
                {
                    _DtmComponent.DtmOperation.Start(readAsync, DtmOperationExecutionType.Parallel);
                    try
                    {
                        readAsync.Wait();
                    }
                    catch { }
                }
                Thread.Sleep(TimeSpan.FromMilliseconds(100));
            }
            if (_DtmComponent.RuntimeInformation.DtmOnlineState != OnlineState.Offline)
            {
				_DtmComponent.FrameApplication.FrameUi.ShowMessageBox("Нет подключения к устройству");
            }			
		}

		/// <summary>
		/// Same loop pattern as ObserveVariables, running ReadDiagnostics.
		/// </summary>
		private void ObserveDiagnostics(DtmOperationContext asyncOperationContext, DtmOperationCancellationToken cancellationToken)
		{
            while (_DtmComponent.RuntimeInformation.DtmOnlineState == OnlineState.Online)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                var readAsync = new DtmOperation("ReadDiagnostics", ReadDiagnostics);
                using (readAsync)
                {
                    _DtmComponent.DtmOperation.Start(readAsync, DtmOperationExecutionType.Parallel);
                    try
                    {
                        readAsync.Wait();
                    }
                    catch { }
                }
                Thread.Sleep(TimeSpan.FromMilliseconds(100));
                
            }
            if (_DtmComponent.RuntimeInformation.DtmOnlineState != OnlineState.Offline)
            {
				_DtmComponent.FrameApplication.FrameUi.ShowMessageBox("Нет подключения к устройству");
            }
		}

		/// <summary>
		/// Same loop pattern as ObserveVariables, running ReadAll each pass.
		/// </summary>
		private void ObserveAll(DtmOperationContext asyncOperationContext, DtmOperationCancellationToken cancellationToken)
		{
			while (_DtmComponent.RuntimeInformation.DtmOnlineState == OnlineState.Online)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                var readAsync = new DtmOperation("ReadDiagnostics", ReadAll);
                using (readAsync)
                {
                    _DtmComponent.DtmOperation.Start(readAsync, DtmOperationExecutionType.Parallel);
                    try
                    {
                        readAsync.Wait();
                    }
                    catch { }
                }
                Thread.Sleep(TimeSpan.FromMilliseconds(100));

            }
            if (_DtmComponent.RuntimeInformation.DtmOnlineState != OnlineState.Offline)
            {
				_DtmComponent.FrameApplication.FrameUi.ShowMessageBox("Нет подключения к устройству");
            }
		}

		/// <summary>
		/// The one polling loop currently started by StartObservation, or null when none has been
		/// started or the function id had no loop.
		/// </summary>
		DtmOperation _AsyncVariableObserver;
		/// <summary>
		/// Decodes the floats at given offsets of the reply byte arrays for all read methods.
		/// </summary>
		ValuesConverter converter;

		/// <summary>
		/// Guards the replacement of _AsyncVariableObserver in StartObservation. StopObservation
		/// called from BeginStopCommunication does not take it.
		/// </summary>
		object _SyncObject;

		/// <summary>
		/// Does nothing unless the UI connector reports the function with this invokeId as still
		/// running. Otherwise it cancels the current loop and, if online, starts the loop mapped to
		/// functionId.
		/// </summary>
		internal void StartObservation(int functionId, Guid invokeId)
		{
			if (((UserInterfaceConnector)_DeviceModel.UserInterfaceConnector).IsObserveFunctionRunning(invokeId) == false)
			{
				return;
			}
			lock (_SyncObject)
			{
				// Cancels without waiting, so the previous loop may still finish its current read
				// after the new one is started.
				StopObservation();
			}

			lock (_SyncObject)
			{
				// When not online, only the four observer ids get the message box; any other id
				// returns silently. In both cases the previous observer has already been
				// cancelled.
				if (_DtmComponent.RuntimeInformation.DtmOnlineState != OnlineState.Online)
				{
					if(functionId == (int)Functions.DynamicObserver || functionId == (int)Functions.HarmonicsSpectrumObserver || functionId == (int)Functions.DeviceObserver || functionId == (int)Functions.VariablesObserver)
					_DtmComponent.FrameApplication.FrameUi.ShowMessageBox("Нет подключения к устройству");
					return;
				}

				switch (functionId)
				{
					case (int)Functions.DynamicObserver:
						_AsyncVariableObserver = new DtmOperation("TObserveVariables", ObserveVariables);
						break;
					case (int)Functions.HarmonicsSpectrumObserver:
						_AsyncVariableObserver = new DtmOperation("TObserveSpectrum", ObserveSpectrum);
						break;
					case (int)Functions.DeviceObserver:
						_AsyncVariableObserver = new DtmOperation("TObserveDiagnostics", ObserveDiagnostics);
						break;
					case (int)Functions.VariablesObserver:
						_AsyncVariableObserver = new DtmOperation("TObserveAll", ObserveAll);
						break;
					default:
						// An unknown id drops the reference to the cancelled observer and starts
						// nothing.
						_AsyncVariableObserver = null;
						break;
				}

				if (_AsyncVariableObserver != null)
				{
					_DtmComponent.DtmOperation.Start(_AsyncVariableObserver, DtmOperationExecutionType.Parallel);
				}
			}
		}

		/// <summary>
		/// Cancels the loop only if it has not already completed. With synchronously true it also
		/// blocks until the loop ends; the callers shown use the default false.
		/// </summary>
		internal void StopObservation(bool synchronously = false)
		{
			if (_AsyncVariableObserver != null)
			{
				if (!_AsyncVariableObserver.IsCompleted)
				{
					_AsyncVariableObserver.Cancel();
				}

				if (synchronously)
				{
					_AsyncVariableObserver.Wait();
				}
			}
		}
	}
}
