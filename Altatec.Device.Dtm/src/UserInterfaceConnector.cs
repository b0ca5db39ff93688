/*
 * Connects the DTM user interface to the device. Request messages from the UI are queued as one
 * sequential operation and dispatched by type to handler methods. Most handlers build Telralor
 * command transactions, send them in one batch through the device model's CommunicationController,
 * and turn the replies into matching response messages. Registered UI invocations are tracked in a
 * dictionary keyed by invoke id, and device observation is started or restarted for the observer
 * functions among them. Replies to commands that change values are checked by TestResponse, which
 * shows a message box on communication or command errors, and a device reset also runs a frame
 * progress bar as a parallel operation.
 */
using Altatec.Device.Dtm.UserInterface;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Telralor;
using Fdt.Communication.Telralor.TelralorFsk;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Exceptions;
using Fdt.Frame.Ui;
using Fdt.Frame.Ui.Constants;
using Fdt.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Altatec.Device.Dtm
{
  /// <summary>
  /// Holds per-connector state that is shared between the UI-facing methods and the message
  /// handlers: the registered invocations and the current reset progress operation. The handlers
  /// run inside DtmOperations started by BeginProcessMessages, so they read this state from there.
  /// </summary>
  public class UserInterfaceConnector : IUserInterfaceConnector
  {
    private IDtmComponent _DtmComponent;
    private IDeviceModel _DeviceModel;
    /// <summary>
    /// Maps each registered invoke id to its function id. Entries are added with Dictionary.Add, so
    /// an invoke id can appear only once.
    /// </summary>
    private Dictionary<Guid, int> _RunningFunctions;
    private List<Type> _KnownUiMessageTypes;
    private Altatec.Device.Dtm.Other.ValuesConverter converter;
    /// <summary>
    /// Most recent reset progress-bar operation, or null before the first reset. It is kept so that
    /// a later reset can cancel a bar that is still running.
    /// </summary>
    private DtmOperation _FrameProgressOperation;
    /// <summary>
    /// Message texts indexed by the command status code of a reply; TestResponse shows the entry
    /// for a nonzero code. The array has 22 entries, so codes 22 and above get no message.
    /// </summary>
    private readonly string[] MessageStatus =
    {  "Успешно",
        " ",
        "Неверный выбор",
        "Переданный параметр слишком велик",
        "Переданный параметр слишком мал",
        "Слишком мало байт данных",
        "Специфическая ошибка команды устройства",
        "В режиме защиты от записи",
        "Ошибка изменения значения",
        "Неверное сообщение",
        "Значение вне диапазона",
        "Неверный номер переменной",
        "Неверный режим записи",
        "Значение вне диапазона",
        "Динамическая переменная вместо переменной устройства",
        "",
        "Доступ ограничен",
        "Неверный номер переменной",
        "Неверные единицы измерения",
        "",
        "Неверный номер расширенной команды",
        "Команда не поддерживается" };

    /// <summary>
    /// The constructor.
    /// </summary>
    /// <param name="dtmComponent">The DTM component.</param>
    /// <param name="deviceModel">The device model.</param>
    public UserInterfaceConnector(IDtmComponent dtmComponent, IDeviceModel deviceModel)
    {
      _DeviceModel = deviceModel;
      _DtmComponent = dtmComponent;
      // Starts empty. Entries are added by RegisterUserInterface and removed by
      // UnregisterUserInterface.
      _RunningFunctions = new Dictionary<Guid, int>();
      converter = new Other.ValuesConverter();
      _FrameProgressOperation = null;

      // Lists every UI message class, both request and response, that the connector exchanges with
      // the frame. The list is exposed as is through KnownMessageTypes.
      _KnownUiMessageTypes = new List<Type>();
      _KnownUiMessageTypes.Add(typeof(Altatec.Device.Dtm.UserInterface.Messages.DynamicEventMessage));
      _KnownUiMessageTypes.Add(typeof(Altatec.Device.Dtm.UserInterface.Messages.SpectrumEventMessage));
      _KnownUiMessageTypes.Add(typeof(Altatec.Device.Dtm.UserInterface.Messages.DiagnosticsEventMessage));
      _KnownUiMessageTypes.Add(typeof(Altatec.Device.Dtm.UserInterface.Messages.GetVariablesEventMessage));
      _KnownUiMessageTypes.Add(typeof(Altatec.Device.Dtm.UserInterface.Messages.TelralorReviewRequestMessage));
      _KnownUiMessageTypes.Add(typeof(Altatec.Device.Dtm.UserInterface.Messages.TelralorReviewResponseMessage));
      _KnownUiMessageTypes.Add(typeof(Altatec.Device.Dtm.UserInterface.Messages.StartObserverRequestMessage));
      _KnownUiMessageTypes.Add(typeof(Altatec.Device.Dtm.UserInterface.Messages.StartObserverResponseMessage));
      _KnownUiMessageTypes.Add(typeof(Altatec.Device.Dtm.UserInterface.Messages.SetVariablesRequestMessage));
      _KnownUiMessageTypes.Add(typeof(Altatec.Device.Dtm.UserInterface.Messages.SetVariablesResponseMessage));
      _KnownUiMessageTypes.Add(typeof(Altatec.Device.Dtm.UserInterface.Messages.GetVariablesRequestMessage));
      _KnownUiMessageTypes.Add(typeof(Altatec.Device.Dtm.UserInterface.Messages.GetVariablesResponseMessage));
      _KnownUiMessageTypes.Add(typeof(Altatec.Device.Dtm.UserInterface.Messages.GetDynamicRequestMessage));
      _KnownUiMessageTypes.Add(typeof(Altatec.Device.Dtm.UserInterface.Messages.GetDynamicResponseMessage));
      _KnownUiMessageTypes.Add(typeof(Altatec.Device.Dtm.UserInterface.Messages.SetDynamicRequestMessage));
      _KnownUiMessageTypes.Add(typeof(Altatec.Device.Dtm.UserInterface.Messages.SetDynamicResponseMessage));
      _KnownUiMessageTypes.Add(typeof(Altatec.Device.Dtm.UserInterface.Messages.SetCurrentRequestMessage));
      _KnownUiMessageTypes.Add(typeof(Altatec.Device.Dtm.UserInterface.Messages.SetCurrentResponseMessage));
      _KnownUiMessageTypes.Add(typeof(Altatec.Device.Dtm.UserInterface.Messages.SetZeroRequestMessage));
      _KnownUiMessageTypes.Add(typeof(Altatec.Device.Dtm.UserInterface.Messages.SetZeroResponseMessage));
      _KnownUiMessageTypes.Add(typeof(Altatec.Device.Dtm.UserInterface.Messages.SetGainRequestMessage));
      _KnownUiMessageTypes.Add(typeof(Altatec.Device.Dtm.UserInterface.Messages.SetGainResponseMessage));
      _KnownUiMessageTypes.Add(typeof(Altatec.Device.Dtm.UserInterface.Messages.SendStringRequestMessage));
      _KnownUiMessageTypes.Add(typeof(Altatec.Device.Dtm.UserInterface.Messages.SendStringResponseMessage));
      _KnownUiMessageTypes.Add(typeof(Altatec.Device.Dtm.UserInterface.Messages.PerformDeviceResetRequestMessage));
      _KnownUiMessageTypes.Add(typeof(Altatec.Device.Dtm.UserInterface.Messages.PerformDeviceResetResponseMessage));
    }
    public IEnumerable<Type> KnownMessageTypes
    {
      get
      {
        // Returns the field itself rather than a copy, so callers see the same list instance.
        return _KnownUiMessageTypes;
      }
    }

    public IAsyncResult BeginProcessMessages(IEnumerable<DtmRequestMessage> requestMessages, ProgressCallback<FdtList<DtmResponseMessage>> progressCallback, AsyncCallback callback, Object asyncState)
    {
      // Runs ProcessMessages on the "Messaging" queue as a sequential operation. The result is
      // collected through EndProcessMessages with the same IAsyncResult.
      DtmOperation<IEnumerable<DtmResponseMessage>> dtmOperation = new DtmOperation<IEnumerable<DtmResponseMessage>>(
          name: "DeviceModel.ProcessUiMessages",
          action: (op, cancellationToken) => ProcessMessages(requestMessages), callback: callback, userState: asyncState);
      _DtmComponent.DtmOperation.Start(
        "Messaging",
        dtmOperation,
        DtmOperationExecutionType.Sequentially);
      // The returned operation is the IAsyncResult that callers pass to CancelProcessMessages and
      // EndProcessMessages.
      return dtmOperation;
    }

    public void CancelProcessMessages(IAsyncResult asyncResult)
    {
      DtmOperation.Cancel(asyncResult);
    }

    public IEnumerable<DtmResponseMessage> EndProcessMessages(IAsyncResult asyncResult)
    {
      // Yields the list built by ProcessMessages for that operation. When the device was offline,
      // that list is null.
      return DtmOperation<IEnumerable<DtmResponseMessage>>.End(asyncResult);
    }

    public void RegisterUserInterface(Int32 functionId, Guid invokeId)
    {
      // Dictionary.Add throws if this invokeId is already registered, and in that case observation
      // is not started.
      _RunningFunctions.Add(invokeId, functionId);
      // Only the four observer functions start device observation, and they start it as soon as
      // they are registered. Other functions are only recorded.
      if (functionId == (int)Functions.DeviceObserver ||
                     functionId == (int)Functions.VariablesObserver ||
                     functionId == (int)Functions.HarmonicsSpectrumObserver ||
                     functionId == (int)Functions.DynamicObserver) // події обновлення значень, спектру, діагностики
      {
        ((CommunicationController)_DeviceModel.CommunicationController).StartObservation(functionId, invokeId);
      }

    }

    public void UnregisterUserInterface(Guid invokeId)
    {
      ((CommunicationController)_DeviceModel.CommunicationController).StopObservation(false);
      // Waits for all started DtmOperations after observation is stopped, so nothing still running
      // uses the observation state while the registrations are changed.
      _DtmComponent.DtmOperation.WaitAll();
      // Removing an invoke id that was never registered does nothing.
      _RunningFunctions.Remove(invokeId);
      // Observation was stopped for everyone above, so it is restarted once for each observer
      // invocation that is still registered, in dictionary enumeration order.
      if (_RunningFunctions.Count > 0)
      {
        foreach (KeyValuePair<Guid, int> fn in _RunningFunctions)
        {
          if (fn.Value == (int)Functions.DeviceObserver ||
            fn.Value == (int)Functions.VariablesObserver ||
            fn.Value == (int)Functions.HarmonicsSpectrumObserver ||
            fn.Value == (int)Functions.DynamicObserver)
          {
            ((CommunicationController)_DeviceModel.CommunicationController).StartObservation(fn.Value, fn.Key);
          }
        }
      }
    }

    /// <summary>
    /// Returns one response per recognised request, in request order. It returns null, not an empty
    /// list, when the device is not online.
    /// </summary>
    private List<DtmResponseMessage> ProcessMessages(IEnumerable<DtmRequestMessage> requestMessages)
    {
      // The online check is made once per batch. The user is told by a message box and no request
      // of the batch is sent.
      if (_DtmComponent.RuntimeInformation.DtmOnlineState != OnlineState.Online)
      {
        _DtmComponent.FrameApplication.FrameUi.ShowMessageBox("Нет подключения к устройству");
        return null;
      }
      List<DtmResponseMessage> responseMessages = new List<DtmResponseMessage>();
      // Every recognised request of the batch adds its response, in order. Unrecognised requests are
      // skipped, and a batch with none returns the empty list.
      foreach (DtmRequestMessage requestMessage in requestMessages)
      {
        // Most handlers issue their own SendRequests call, so a batch of several requests causes
        // several separate device exchanges. SendString and StartObserver do not talk to the
        // device here.
        if (requestMessage is UserInterface.Messages.TelralorReviewRequestMessage)
        {
          responseMessages.AddRange(ProcessTelralorReviewRequestMessage());
        }
        else if (requestMessage is UserInterface.Messages.SetVariablesRequestMessage)
        {
          responseMessages.AddRange(ProcessSetVariablesRequestMessage(((UserInterface.Messages.SetVariablesRequestMessage)requestMessage).Lst));
        }
        else if (requestMessage is UserInterface.Messages.GetVariablesRequestMessage)
        {
          responseMessages.AddRange(ProcessGetVariablesRequestMessage(((UserInterface.Messages.GetVariablesRequestMessage)requestMessage).Lst));
        }
        else if (requestMessage is UserInterface.Messages.GetDynamicRequestMessage)
        {
          responseMessages.AddRange(ProcessGetDynamicRequestMessage());
        }
        else if (requestMessage is UserInterface.Messages.SetDynamicRequestMessage)
        {
          responseMessages.AddRange(ProcessSetDynamicRequestMessage((UserInterface.Messages.SetDynamicRequestMessage)requestMessage));
        }
        else if (requestMessage is UserInterface.Messages.SetCurrentRequestMessage)
        {
          responseMessages.AddRange(ProcessSetCurrentRequestMessage(((UserInterface.Messages.SetCurrentRequestMessage)requestMessage).Current));
        }
        else if (requestMessage is UserInterface.Messages.SetZeroRequestMessage)
        {
          responseMessages.AddRange(ProcessSetZeroRequestMessage(((UserInterface.Messages.SetZeroRequestMessage)requestMessage).Current));
        }
        else if (requestMessage is UserInterface.Messages.SetGainRequestMessage)
        {
          responseMessages.AddRange(ProcessSetGainRequestMessage(((UserInterface.Messages.SetGainRequestMessage)requestMessage).Current));
        }
        else if (requestMessage is UserInterface.Messages.SendStringRequestMessage)
        {
          responseMessages.AddRange(ProcessSendStringRequestMessage(((UserInterface.Messages.SendStringRequestMessage)requestMessage).Message));
        }
        else if (requestMessage is UserInterface.Messages.PerformDeviceResetRequestMessage)
        {
          responseMessages.AddRange(ProcessPerformDeviceResetRequestMessage());
        }
        else if (requestMessage is UserInterface.Messages.StartObserverRequestMessage)
        {
          responseMessages.AddRange(ProcessStartObserverRequestMessage(((UserInterface.Messages.StartObserverRequestMessage)requestMessage).FunctionId));
        }
      }
      return responseMessages;
    }

    /// <summary>
    /// Reads identification and status data from the device with commands 0, 9 and 13, sent in one
    /// batch, and packs the parsed values into one TelralorReviewResponseMessage.
    /// </summary>
    private List<DtmResponseMessage> ProcessTelralorReviewRequestMessage()
    {
      // All values start at 0 and keep that value when a reply is missing or shorter than its
      // required length, so a failed read still yields a response message made of zeros.
      int man_id = 0,
          dev_type = 0,
          dev_id = 0,
          dev_sw = 0,
          dev_hw = 0,
          operation_mode = 0,
          protection = 0,
          device_status = 0,
          min_span = 0,
          decimal_point = 0,
          dev_var_number = 0;

      List<DtmResponseMessage> responseMessages = new List<DtmResponseMessage>();
      FdtList<TransactionRequest> requests = new FdtList<TransactionRequest>();
      //Команда 0 (Read Unique Identifier)
      TelralorTransactionRequest request = new TelralorTransactionRequest(0);
      requests.Add(request);
      //Команда 9 (Read Device Variables with Status)
      request = new TelralorTransactionRequest(9);
      request.CommunicationData = new byte[] { 0x6B, 0x6C };
      requests.Add(request);
      //Команда 13 (Read Device Variable Information)
      request = new TelralorTransactionRequest(13);
      requests.Add(request);

      //Send requests and process responses
      FdtList<TransactionResponse> responses = ((CommunicationController)_DeviceModel.CommunicationController).SendRequests(requests);
      // Replies are told apart by CommandNumber, not by their position in the list. If two replies
      // share a command number, the later one overwrites the earlier one's values.
      foreach (TransactionResponse transactionResponse in responses)
      {
        TelralorTransactionResponse response = (TelralorTransactionResponse)transactionResponse;

        switch (response.CommandNumber)
        {
          case 0:
            {
              // Read Unique Identifier
              if (response.CommunicationData.Length >= 20)
              {
                // Two-byte values are big-endian: for example, bytes 17 and 18 equal to 0x12 and
                // 0x34 give 0x1234, which is 4660.
                man_id = response.CommunicationData[17] * 0x100 + response.CommunicationData[18];
                dev_type = response.CommunicationData[1] * 0x100 + response.CommunicationData[2];

                // Three-byte big-endian value: bytes 9, 10 and 11 equal to 0x01, 0x02 and 0x03
                // give 0x010203, which is 66051.
                dev_id = response.CommunicationData[9] * 0x10000 + response.CommunicationData[10] * 0x100 + response.CommunicationData[11];
                dev_sw = response.CommunicationData[6];
                // Keeps the top five bits of byte 7: 0x2B masked with 0xF8 gives 0x28, and
                // shifting right by 3 gives 5.
                dev_hw = (response.CommunicationData[7] & 0xF8) >> 3;
                dev_var_number = response.CommunicationData[13];
              }
              else
                break;
            }
            break;
          case 9:
            {
              //Read Device Variables with Status
              if (response.CommunicationData.Length >= 16)
              {
                // Four-byte big-endian values are built by repeated multiply-and-add: bytes 4 to 7
                // equal to 00 00 01 00 give 256. The decimal_point line uses the same form on
                // bytes 12 to 15.
                min_span = ((response.CommunicationData[4] * 0x100 + response.CommunicationData[5]) * 0x100 + response.CommunicationData[6]) * 0x100 + response.CommunicationData[7];
                decimal_point = ((response.CommunicationData[12] * 0x100 + response.CommunicationData[13]) * 0x100 + response.CommunicationData[14]) * 0x100 + response.CommunicationData[15];
              }
              else
                break;
            }
            break;
          case 13:
            {
              //Read Device Variable Information
              if (response.CommunicationData.Length >= 21)
              {
                // Bytes 18 to 20 are copied unchanged, one byte per value.
                operation_mode = response.CommunicationData[18];
                protection = response.CommunicationData[19];
                device_status = response.CommunicationData[20];
              }
              else
                break;
            }
            break;
        }//of switch
      }//of foreach
      // The numvars argument receives the variable count read from the command 0 reply.
      UserInterface.Messages.TelralorReviewResponseMessage responseMessage 
        = new UserInterface.Messages.TelralorReviewResponseMessage(manufacturer: man_id,
                                                               type: dev_type,
                                                               longAddress: dev_id,
                                                               crc1: min_span,
                                                               crc2: decimal_point,
                                                               numvars: dev_var_number,
                                                               softwarerev: dev_sw,
                                                               hardwarerev: dev_hw,
                                                               day: operation_mode,
                                                               month: protection,
                                                               year: device_status);
      responseMessages.Add(responseMessage);

      return responseMessages;
    }

    //~~~INTERFACE~~~
    private List<DtmResponseMessage> ProcessSetVariablesRequestMessage(List<Other.DeviceVariables> lst)
    {
      // Writes each variable with command 79 and reports the variables that the device accepted,
      // read back from its replies.
      FdtList<TransactionRequest> requests = new FdtList<TransactionRequest>();

      foreach (Other.DeviceVariables dv in lst)
      {
        // Variables numbered 250, or numbered at or above the controller's DeviceVariables count,
        // are skipped without any notice, so the response can hold fewer entries than the request.
        if (dv.Number != 250 && dv.Number < ((CommunicationController)_DeviceModel.CommunicationController).DeviceVariables)
        {
          TelralorTransactionRequest req = new TelralorTransactionRequest(79);
          // Payload layout of 8 bytes: variable number, a zero byte, units, the four value bytes
          // from GetValueBytes, then the device status byte.
          req.CommunicationData = new byte[8];
          req.CommunicationData[0] = dv.Number;
          req.CommunicationData[1] = 0;
          req.CommunicationData[2] = dv.Units;
          byte[] b = dv.GetValueBytes();
          req.CommunicationData[3] = b[0];
          req.CommunicationData[4] = b[1];
          req.CommunicationData[5] = b[2];
          req.CommunicationData[6] = b[3];
          req.CommunicationData[7] = dv.DeviceStatus;
          requests.Add(req);
        }
      }

      FdtList<TransactionResponse> responses = ((CommunicationController)_DeviceModel.CommunicationController).SendRequests(requests);
      List<Other.DeviceVariables> lsts = new List<Other.DeviceVariables>();
      // Each item is cast to TelralorTransactionResponse, so the controller must return only that
      // reply type.
      foreach (TelralorTransactionResponse response in responses)
      {
        // A reply rejected by TestResponse shows its message box and is left out of the response,
        // while the other variables are still reported.
        if (response.CommandNumber == 79 && TestResponse(response))
        {
          // The variable number is read from the first reply byte, and the data from offset 3
          // onward, which matches the position of the value bytes in the request payload.
          Other.DeviceVariables dv = new Other.DeviceVariables(response.CommunicationData[(byte)0], response.CommunicationData, 3);
          lsts.Add(dv);
        }
      }
      List<DtmResponseMessage> responseMessages = new List<DtmResponseMessage>();
      Altatec.Device.Dtm.UserInterface.Messages.SetVariablesResponseMessage responseMessage  = new Altatec.Device.Dtm.UserInterface.Messages.SetVariablesResponseMessage(lsts);
      responseMessages.Add(responseMessage);

      return responseMessages;
    }
    /// <summary>
    /// Reads the listed variable numbers with command 9, in groups of up to eight numbers per
    /// request.
    /// </summary>
    private List<DtmResponseMessage> ProcessGetVariablesRequestMessage(List<byte> lst)
    {
      FdtList<TransactionRequest> requests = new FdtList<TransactionRequest>();

      int n = lst.Count();
      // Splits the list into chunks of at most 8: for example, 19 numbers give requests carrying
      // 8, 8 and 3 numbers. An empty list sends an empty batch.
      for (int i = 0; i < n; i += 8)
      {
        TelralorTransactionRequest req = new TelralorTransactionRequest(9);
        int nn = n - i;
        if (nn > 8)
          nn = 8;
        req.CommunicationData = new byte[nn];
        for (int j = 0; j < nn; j++)
        {
          // A number at or above the controller's DeviceVariables count is sent as 0 instead, so
          // the reply then contains variable 0 in that place.
          if (lst[(int)(i+j)] >= ((CommunicationController)_DeviceModel.CommunicationController).DeviceVariables)
            req.CommunicationData[j] = 0;
          else
            req.CommunicationData[j] = (byte)(lst[(int)(i+j)]);
        }
        requests.Add(req);
      }

      FdtList<TransactionResponse> responses = ((CommunicationController)_DeviceModel.CommunicationController).SendRequests(requests);
      List<Other.DeviceVariables> lsts = new List<Other.DeviceVariables>();
      foreach (TelralorTransactionResponse response in responses)
      {
        // Replies shorter than 10 bytes are ignored entirely.
        if (response.CommandNumber == 9 && response.CommunicationData.Length >= 10)
        {
          int k = 1;
          // Walks the reply in 8-byte records that start at offset 1, with the variable number at
          // k and its data from k+3. For a 10-byte reply only k=1 is read. For an 18-byte reply,
          // k=1 and k=9 are read, because 9 is less than 13.
          while (k < response.CommunicationData.Length - 5)
          {
            Other.DeviceVariables dv = new Other.DeviceVariables(response.CommunicationData[(byte)k], response.CommunicationData, k+3);
            lsts.Add(dv);
            k += 8;
          }
        }
      }
      List<DtmResponseMessage> responseMessages = new List<DtmResponseMessage>();
      UserInterface.Messages.GetVariablesResponseMessage responseMessage = new UserInterface.Messages.GetVariablesResponseMessage(lsts);
      responseMessages.Add(responseMessage);

      return responseMessages;
    }
    /// <summary>
    /// Reads the four dynamic variable assignments with command 50.
    /// </summary>
    private List<DtmResponseMessage> ProcessGetDynamicRequestMessage()
    {
      // 250 is what the response reports for all four assignments when no command 50 reply of at
      // least 4 bytes arrives.
      byte pv = 250,
           sv = 250,
           tv = 250,
           qv = 250;

      List<DtmResponseMessage> responseMessages = new List<DtmResponseMessage>();
      FdtList<TransactionRequest> requests = new FdtList<TransactionRequest>();
      //Команда 50 (Read Dynamic Variable Assignments)
      TelralorTransactionRequest request = new TelralorTransactionRequest(50);
      requests.Add(request);

      //Send requests and process responses
      FdtList<TransactionResponse> responses = ((CommunicationController)_DeviceModel.CommunicationController).SendRequests(requests);
      foreach (TelralorTransactionResponse response in responses)
      {
        // Only the first four reply bytes are used, in the order pv, sv, tv, qv.
        if (response.CommandNumber == 50 && response.CommunicationData.Length >= 4)
        {
          pv = response.CommunicationData[0];
          sv = response.CommunicationData[1];
          tv = response.CommunicationData[2];
          qv = response.CommunicationData[3];
        }
      }//of foreach
      UserInterface.Messages.GetDynamicResponseMessage responseMessage = new UserInterface.Messages.GetDynamicResponseMessage(pv: pv, 
                                                                                                                              sv: sv, tv: tv, qv: qv);
      responseMessages.Add(responseMessage);

      return responseMessages;
    }
    /// <summary>
    /// Writes the four assignments with command 51 and reports what the device echoes back.
    /// </summary>
    private List<DtmResponseMessage> ProcessSetDynamicRequestMessage(UserInterface.Messages.SetDynamicRequestMessage msg)
    {
      byte pv = 250,
           sv = 250,
           tv = 250,
           qv = 250;

      List<DtmResponseMessage> responseMessages = new List<DtmResponseMessage>();
      FdtList<TransactionRequest> requests = new FdtList<TransactionRequest>();
      //Команда 51 (Write Dynamic Variable Assignments)
      TelralorTransactionRequest request = new TelralorTransactionRequest(51);
      // The payload order pv, sv, tv, qv matches the order in which the reply bytes are read back
      // below.
      request.CommunicationData = new byte[]
                                  {
                                    msg.PV,
                                    msg.SV,
                                    msg.TV,
                                    msg.QV,
                                  };
      requests.Add(request);

      //Send requests and process responses
      FdtList<TransactionResponse> responses = ((CommunicationController)_DeviceModel.CommunicationController).SendRequests(requests);
      foreach (TelralorTransactionResponse response in responses)
      {
        // The response carries the device's reply, not the requested values. Without a reply of at
        // least 4 bytes, all four are reported as 250.
        if (response.CommandNumber == 51 && response.CommunicationData.Length >= 4)
        {
          pv = response.CommunicationData[0];
          sv = response.CommunicationData[1];
          tv = response.CommunicationData[2];
          qv = response.CommunicationData[3];
        }
      }//of foreach
      UserInterface.Messages.SetDynamicResponseMessage responseMessage = new UserInterface.Messages.SetDynamicResponseMessage(pv: pv,
                                                                                                                              sv: sv, tv: tv, qv: qv);
      responseMessages.Add(responseMessage);

      return responseMessages;
    }
    /// <summary>
    /// Sends the requested current with command 40 and reports the value that the device confirms,
    /// or -1 when the command is rejected.
    /// </summary>
    private List<DtmResponseMessage> ProcessSetCurrentRequestMessage(float current)
    {
      List<DtmResponseMessage> responseMessages = new List<DtmResponseMessage>();
      FdtList<TransactionRequest> requests = new FdtList<TransactionRequest>();

      TelralorTransactionRequest request = new TelralorTransactionRequest(40);
      Altatec.Device.Dtm.Other.DeviceVariables dv = new Other.DeviceVariables();
      dv.Set(current);
      byte[] bb = dv.GetValueBytes();
      // The float is encoded by DeviceVariables.GetValueBytes, and only its first four bytes are
      // sent.
      request.CommunicationData = new byte[] { bb[0], bb[1], bb[2], bb[3] };
      requests.Add(request);

      FdtList<TransactionResponse> responses = ((CommunicationController)_DeviceModel.CommunicationController).SendRequests(requests);
      foreach (TelralorTransactionResponse response in responses)
      {
        // A rejected command 40 returns at once with -1, after TestResponse has shown its message
        // box.
        if (response.CommandNumber == 40)
        {
          if (!TestResponse(response))
          {
            UserInterface.Messages.SetCurrentResponseMessage responseMessage2 = new UserInterface.Messages.SetCurrentResponseMessage(-1.0f);
            responseMessages.Add(responseMessage2);
            return responseMessages;
          }
          // An accepted reply of at least 4 bytes replaces dv's value. If the reply is shorter, or
          // there is no command 40 reply at all, the requested current is reported back.
          if (response.CommunicationData.Length >= 4)
          {
            dv.Set(response.CommunicationData, 0);
          }
        }
      }//of foreach
      UserInterface.Messages.SetCurrentResponseMessage responseMessage = new UserInterface.Messages.SetCurrentResponseMessage(dv.GetValueFloat());
      responseMessages.Add(responseMessage);

      return responseMessages;
    }
    /// <summary>
    /// Sends command 45 with the given value, then command 40 with 20.0 in the same batch, and
    /// reports the value confirmed for command 40.
    /// </summary>
    private List<DtmResponseMessage> ProcessSetZeroRequestMessage(float current)
    {
      List<DtmResponseMessage> responseMessages = new List<DtmResponseMessage>();
      FdtList<TransactionRequest> requests = new FdtList<TransactionRequest>();

      TelralorTransactionRequest request = new TelralorTransactionRequest(45);
      Altatec.Device.Dtm.Other.DeviceVariables dv = new Other.DeviceVariables();
      dv.Set(current);
      byte[] bb = dv.GetValueBytes();
      request.CommunicationData = new byte[] { bb[0], bb[1], bb[2], bb[3] };
      requests.Add(request);
      // dv is reused, so after this point it holds 20.0. That value is what gets reported when the
      // command 40 reply is shorter than 4 bytes.
      request = new TelralorTransactionRequest(40);
      dv.Set(20.0f);
      bb = dv.GetValueBytes();
      request.CommunicationData = new byte[] { bb[0], bb[1], bb[2], bb[3] };
      requests.Add(request);

      FdtList<TransactionResponse> responses = ((CommunicationController)_DeviceModel.CommunicationController).SendRequests(requests);
      foreach (TelralorTransactionResponse response in responses)
      {
        switch (response.CommandNumber)
        {
          case 40:
            {
              if (!TestResponse(response))
              {
                // Only a rejected command 40 gives -1.
                UserInterface.Messages.SetZeroResponseMessage responseMessage2 = new UserInterface.Messages.SetZeroResponseMessage(-1.0f);
                responseMessages.Add(responseMessage2);
                return responseMessages;
              }
              if (response.CommunicationData.Length >= 4)
              {
                dv.Set(response.CommunicationData, 0);
              }
            }
            break;
          // Replies to command 45 are not checked, so a rejected 45 does not change the result.
          case 45:
            {
              //Do nothing
            }
            break;
        }
      }//of foreach
      UserInterface.Messages.SetZeroResponseMessage responseMessage = new UserInterface.Messages.SetZeroResponseMessage(dv.GetValueFloat());
      responseMessages.Add(responseMessage);

      return responseMessages;
    }
    /// <summary>
    /// Same pattern as the zero handler: command 46 with the given value, then command 40 with 0.0,
    /// and the result taken from command 40.
    /// </summary>
    private List<DtmResponseMessage> ProcessSetGainRequestMessage(float current)
    {
      List<DtmResponseMessage> responseMessages = new List<DtmResponseMessage>();
      FdtList<TransactionRequest> requests = new FdtList<TransactionRequest>();

      TelralorTransactionRequest request = new TelralorTransactionRequest(46);
      Altatec.Device.Dtm.Other.DeviceVariables dv = new Other.DeviceVariables();
      dv.Set(current);
      byte[] bb = dv.GetValueBytes();
      request.CommunicationData = new byte[] { bb[0], bb[1], bb[2], bb[3] };
      requests.Add(request);
      request = new TelralorTransactionRequest(40);
      // dv now holds 0.0, so that value is reported when the command 40 reply is accepted but
      // shorter than 4 bytes.
      dv.Set(0.0f);
      bb = dv.GetValueBytes();
      request.CommunicationData = new byte[] { bb[0], bb[1], bb[2], bb[3] };
      requests.Add(request);

      FdtList<TransactionResponse> responses = ((CommunicationController)_DeviceModel.CommunicationController).SendRequests(requests);
      foreach (TelralorTransactionResponse response in responses)
      {
        switch (response.CommandNumber)
        {
          case 40:
            {
              if (!TestResponse(response))
              {
                UserInterface.Messages.SetGainResponseMessage responseMessage2 = new UserInterface.Messages.SetGainResponseMessage(-1.0f);
                responseMessages.Add(responseMessage2);
                return responseMessages;
              }
              if (response.CommunicationData.Length >= 4)
              {
                dv.Set(response.CommunicationData, 0);
              }
            }
            break;
          // Replies to command 46 are not checked, so only the command 40 reply decides between -1
          // and the reported value.
          case 46:
            {
              //Do nothing
            }
            break;
        }
      }//of foreach
      UserInterface.Messages.SetGainResponseMessage responseMessage = new UserInterface.Messages.SetGainResponseMessage(dv.GetValueFloat());
      responseMessages.Add(responseMessage);

      return responseMessages;
    }
    /// <summary>
    /// Shows the text from the request in a frame message box and answers with an empty response,
    /// without sending anything to the device.
    /// </summary>
    private List<DtmResponseMessage> ProcessSendStringRequestMessage(string message)
    {
      _DtmComponent.FrameApplication.FrameUi.ShowMessageBox(message);

      UserInterface.Messages.SendStringResponseMessage responseMessage = new UserInterface.Messages.SendStringResponseMessage();
      return new List<DtmResponseMessage>() { responseMessage };
    }
    /// <summary>
    /// Sends the reset command and then, if the frame provides a UI, shows a timed progress bar.
    /// The response is returned at once and does not wait for the bar.
    /// </summary>
    private List<DtmResponseMessage> ProcessPerformDeviceResetRequestMessage()
    {
      FdtList<TransactionRequest> requests = new FdtList<TransactionRequest>();
      // The reply to command 42 is not examined.
      TelralorTransactionRequest request = new TelralorTransactionRequest(42); //device_reset
      requests.Add(request);
      ((CommunicationController)_DeviceModel.CommunicationController).SendRequests(requests);
      IFrameUi iProgress = _DtmComponent.FrameApplication.FrameUi;
      if (iProgress != null)
      {
        // A bar from an earlier reset that is still running is cancelled first. A failed cancel is
        // ignored, and the new bar is started anyway.
        if (_FrameProgressOperation != null && _FrameProgressOperation.IsCompleted == false)
        {
          try
          {
            _FrameProgressOperation.Cancel();
          }
          catch (FdtCancelFailedException)
          {
          }
        }
        // The field is assigned before the operation is started, so the cancel callback inside the
        // lambda refers to this operation.
        _FrameProgressOperation = new DtmOperation("FrameProgress", (context, cancellationToken) =>
          {
            // Pressing cancel on the bar cancels the operation, and the loop below sees this
            // through the token.
            IProgressUi progressBar = iProgress.ShowProgress("Сброс устройства", () =>
            {
              _FrameProgressOperation.Cancel();
              return true;
            });
            // Up to 100 steps of 150 ms each, about 15 seconds in all. The token is checked after
            // each step, so a cancel takes effect within one step.
            for (int n = 0; n < 100; n++)
            {
              progressBar.UpdateProgress(new ProgressInfo(n));
              Thread.Sleep(150);
              if (cancellationToken.IsCancellationRequested)
                break;
            }
            // The bar is disposed whether the loop ran to the end or stopped on cancellation.
            progressBar.Dispose();
          }
          );
        // Runs in parallel, so the bar does not hold up the sequential Messaging queue.
        _DtmComponent.DtmOperation.Start(_FrameProgressOperation, DtmOperationExecutionType.Parallel);
      }
      UserInterface.Messages.PerformDeviceResetResponseMessage responseMessage = new UserInterface.Messages.PerformDeviceResetResponseMessage();
      return new List<DtmResponseMessage>() { responseMessage };
    }
    /// <summary>
    /// Unlike RegisterUserInterface, this method does not check that functionId is one of the
    /// observer functions.
    /// </summary>
    private List<DtmResponseMessage> ProcessStartObserverRequestMessage(int functionId)
    {
      // The request names the function but not its invocation, so the observation is restarted for
      // the first registered invocation of that function.
      KeyValuePair<Guid, int> runningFunction = _RunningFunctions.FirstOrDefault(fn => fn.Value == functionId);
      ((CommunicationController)_DeviceModel.CommunicationController).StartObservation(functionId, runningFunction.Key);

      // The response is returned without checking whether observation actually started.
      UserInterface.Messages.StartObserverResponseMessage responseMessage = new UserInterface.Messages.StartObserverResponseMessage();
      return new List<DtmResponseMessage>() { responseMessage };
    }
    //-----------------------------------------------------------------------------
    /// <summary>
    /// Проверка ответа при изменении значений
    /// </summary>
    private bool TestResponse(TelralorTransactionResponse response)
    {
      // Accepts a reply only when it carries no communication status and its command status is 0.
      // Any communication status leads to the error message box below.
      if (!response.Status.CommunicationStatus.HasValue)
      {
        // A reply with neither status is rejected without any message.
        if (!response.Status.CommandStatus.HasValue)
          return false;
        int cmdst = response.Status.CommandStatus.HasValue ? (int)response.Status.CommandStatus.Value : -1;
        if (cmdst == 0)
          return true;
        if (cmdst == -1)
          return false;
        // For example, command status 7 shows MessageStatus[7]. Codes of 22 or more are rejected
        // with no message box.
        if (cmdst < MessageStatus.Length)
          _DtmComponent.FrameApplication.FrameUi.ShowMessageBox(MessageStatus[cmdst]);
        return false;
      }
      _DtmComponent.FrameApplication.FrameUi.ShowMessageBox("Ошибка связи");
      return false;
    }

    public bool IsObserveFunctionRunning(Guid invokeId)
    {
      // Checks only the invoke id, so this is true for any registered invocation, observer or not.
      return _RunningFunctions.Any(runningFunction => runningFunction.Key == invokeId);
    }
    
    public Guid[] GetRunningFunctionInvokeIds()
    {
      // Returns a new array, so later registrations do not change it.
      return _RunningFunctions.Keys.ToArray();
    }
  }
}
