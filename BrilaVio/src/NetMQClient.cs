/*
 * Connects this desktop client to an MQTT broker through a managed MQTTnet client and routes
 * messages for one location to popup, CRM re-authorization and report handlers. SetData must run
 * first: it decodes a Base64 JSON connection string into location, which every topic string and
 * outgoing message depends on, and then starts or restarts the client. Each successful connection
 * subscribes to five topics under ClientId/LocationId, and MqttMessageReceivedHandler compares
 * incoming topics against the same strings. Popup messages run on the UI dispatcher. Report
 * replies are parsed on new STA threads and raised through ReportDataReceived only when they are
 * addressed to this client's id. Outgoing messages are queued with EnqueueAsync and sent once the
 * client is connected.
 */
using System.Text;
using System.Text.Json;
using MQTTnet;
using BrilaVio.Models.Reports;
using MQTTnet.Exceptions;
using MQTTnet.Extensions.ManagedClient;
using MQTTnet.Protocol;
using GarvaRia.Core;
using System.Windows;
using System.Windows.Threading;

namespace BrilaVio
{
    internal class NetMQClient
    {
        /// <summary>
        /// Created once in the constructor and reused; SetData stops and restarts this same
        /// instance with new options rather than replacing it.
        /// </summary>
        private IManagedMqttClient _ManagedMqttClient;

        private MqttClientFactory _factory;
        /// <summary>
        /// Null until SetData succeeds; the handlers, Subscribe and BroadcastDismiss all build
        /// their topics from it.
        /// </summary>
        private LocationString? location;

        /// <summary>
        /// Handlers receive the deserialized report payload, which report it is, and the error flag
        /// taken from the reply.
        /// </summary>
        internal delegate Task ReportDataDelegate(
            object objReportData,
            enmReportType enmReportType,
            bool hasError
        );

        internal event ReportDataDelegate ReportDataReceived;

        

        

        /// <summary>
        /// Handlers are attached here, before any start, so the very first connection already
        /// triggers subscription and message routing.
        /// </summary>
        public NetMQClient()
        {
            _factory = new MqttClientFactory();
            _ManagedMqttClient = _factory.CreateManagedMqttClient();
            _ManagedMqttClient.ConnectedAsync += MqttConnecthandler;
            _ManagedMqttClient.DisconnectedAsync += MqttDisconnectHandler;
            _ManagedMqttClient.ApplicationMessageReceivedAsync += MqttMessageReceivedHandler;
        }

        

        /// <summary>
        /// Compares the topic against each location-prefixed topic in turn, and a message whose
        /// topic matches none of them is ignored. For example, with ClientId c1 and LocationId L7,
        /// a message on c1/L7/popup/show is deserialized as PopupInfo and shown.
        /// </summary>
        private async Task MqttMessageReceivedHandler(MqttApplicationMessageReceivedEventArgs arg)
        {
            App? app = Application.Current as App;
            PopupManager popupManager = app.PopupManager;

            if (arg.ApplicationMessage.Topic == (location.ClientId + "/" + location.LocationId + "/popup/show"))
            {
                // ShowPopup creates UI, so deserialization and display both run on the
                // application's dispatcher thread.
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    var popupInfo = JsonSerializer.Deserialize<PopupInfo>(arg.ApplicationMessage.ConvertPayloadToString());
                    popupManager.ShowPopup(ref popupInfo);
                });
            }
            else if (arg.ApplicationMessage.Topic == (location.ClientId + "/" + location.LocationId + "/popup/dismiss"))
            {
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    var popupInfo = JsonSerializer.Deserialize<PopupInfo>(arg.ApplicationMessage.ConvertPayloadToString());
                    // Only the Guid from the payload is used to find the popup to close.
                    popupManager.ClosePopupbyGuid(popupInfo.Guid);
                });
            }
            else if (arg.ApplicationMessage.Topic == (location.ClientId + "/" + location.LocationId + "/crm/token/expired"))
            {
                // Re-authorization is handled only for the CRM named digitail, compared
                // case-insensitively; for any other CRM the message is dropped.
                if (App.CRM.ToLower() == "digitail")
                {
                    // Listens on the redirect URL read from the registry; when the listener
                    // reports an authorization code, HttpListener_CRMAuthorizationCodeReceived
                    // forwards it to the broker.
                    var redirectListener = new HttpListenerThread(RegistryStuff.GetCrmRedirectUrl());
                    redirectListener.StartListen();
                    // Removing the handler before adding it keeps it attached at most once to this
                    // listener.
                    redirectListener.CRMAuthorizationCodeReceived -= HttpListener_CRMAuthorizationCodeReceived;
                    redirectListener.CRMAuthorizationCodeReceived += HttpListener_CRMAuthorizationCodeReceived;

                    await Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        // Inside InvokeAsync this code runs on the UI thread, so the context
                        // installed here wraps the application dispatcher.
                        SynchronizationContext.SetSynchronizationContext(
                             new DispatcherSynchronizationContext(
                             Dispatcher.CurrentDispatcher));

                        PopupInfo popupInfo = new PopupInfo()
                        {
                            Guid = new Guid(),
                            IsKnown = false,
                            Number = "",
                            CallerID = "Digitail"
                        };
                        popupManager.ShowTokenPopup(ref popupInfo);

                    });

                }
            }

            else if (arg.ApplicationMessage.Topic == (location.ClientId + "/" + location.LocationId + "/report/data/averagecallsbyday"))
            {
                // LazyLoaded UI places require that the reply get handled on a background thread
                var handleReplyThread = new Thread(() =>
                {
                    // Dispatcher.CurrentDispatcher creates a dispatcher for this new thread, and
                    // the synchronization context installed here is built on it.
                    SynchronizationContext.SetSynchronizationContext(
                                 new DispatcherSynchronizationContext(
                            Dispatcher.CurrentDispatcher));

                    var parsedReportData = JsonSerializer.Deserialize<AvgCallsByDayReportResponse>(
                    arg.ApplicationMessage.ConvertPayloadToString()
                    );

                    // Replies are published to the whole location, so only a reply whose
                    // MqttClientId equals the id built in SetData is raised; all other replies are
                    // dropped.
                    if(parsedReportData.MqttClientId == App.MqttClientId)
                    {
                        ReportDataReceived?.Invoke(
                            parsedReportData.AvgCallsByDay,
                            enmReportType.CALLS_PER_DAY,
                            parsedReportData.IsError
                        );
                    }
                    
                });

                // WPF objects require an STA thread; IsBackground lets the process exit without
                // waiting for this thread.
                handleReplyThread.SetApartmentState(ApartmentState.STA);
                handleReplyThread.IsBackground = true;
                handleReplyThread.Start();
            }
            else if (arg.ApplicationMessage.Topic == (location.ClientId + "/" + location.LocationId + "/report/data/averagecallsbyhour"))
            {
                // LazyLoaded UI places require that the reply get handled on a background thread
                var handleReplyThread = new Thread(() =>
                {
                    SynchronizationContext.SetSynchronizationContext(
                                 new DispatcherSynchronizationContext(
                            Dispatcher.CurrentDispatcher));

                    // Follows the same flow as the per-day reply, but the payload is
                    // AvgCallsByHourReportResponse and the report type is CALLS_PER_HOUR.
                    var parsedReportData = JsonSerializer.Deserialize<AvgCallsByHourReportResponse>(
                    arg.ApplicationMessage.ConvertPayloadToString()
                    );

                    if(parsedReportData.MqttClientId == App.MqttClientId)
                    {
                        ReportDataReceived?.Invoke(
                            parsedReportData.AvgCallsByHour,
                            enmReportType.CALLS_PER_HOUR,
                            parsedReportData.IsError
                        );
                    }
                  
                });

                handleReplyThread.SetApartmentState(ApartmentState.STA);
                handleReplyThread.IsBackground = true;
                handleReplyThread.Start();
            }
        }

        /// <summary>
        /// This is async void because it is an event handler, so exceptions are caught here where
        /// they can still be logged. A null code is ignored; otherwise the code, the event's client
        /// id, the CRM name and the current redirect URL are sent to the broker.
        /// </summary>
        private async void HttpListener_CRMAuthorizationCodeReceived(object sender, HttpListenerThread.CRMAuthorizationCodeReceivedEventArgs e)
        {
            try
            {
                if(e.Code != null)
                {
                    var redirectUrl = RegistryStuff.GetCrmRedirectUrl();

                    await ConfirmAuthorizationCodeReceived(new CRMAuthorizationCodeMQTT()
                    {
                        AuthorizationCode = e.Code,
                        ClientId = e.ClientId,
                        CRM = App.CRM,
                        RedirectUrl = redirectUrl
                    });
                }
                
            } catch(Exception ex)
            {
                RaygunLogger.LogErrorWithInternalId(ref App._raygunClient, App.MQClient.GetCustomerInternalIdentifier(), ex);
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Every disconnect switches the App icon back to connecting; the managed client reconnects
        /// by itself after the delay set in createClientOptions.
        /// </summary>
        private async Task MqttDisconnectHandler(MqttClientDisconnectedEventArgs arg)
        {
            await App.SetIconToConnecting();
        }

        /// <summary>
        /// Subscribes on every successful connection, because the clean session set in
        /// createClientOptions starts each session with no subscriptions; a failed result leaves
        /// the icon unchanged.
        /// </summary>
        private async Task MqttConnecthandler(MqttClientConnectedEventArgs obj)
        {
            if (obj.ConnectResult.ResultCode == MqttClientConnectResultCode.Success)
            {
                await Subscribe();
                App.SetIconToConnected();
            }
        }

        /// <summary>
        /// This is async void, so callers can neither await it nor see its failures; any error in
        /// decoding, parsing or starting is logged, shown in a message box and written to the
        /// console.
        /// </summary>
        public async void SetData(string connectionsecret)
        {
            try
            {
                // The connection string is Base64 of UTF-8 JSON that deserializes to a
                // LocationString holding the broker, credentials and ids.
                byte[] data = Convert.FromBase64String(connectionsecret);
                string decodedcs = Encoding.UTF8.GetString(data);

                location = JsonSerializer.Deserialize<LocationString>(decodedcs);

                App.ClientName = location.ClientId;
                App.LocationName = location.LocationId;

                // A client that is already running must be stopped before StartAsync can take new
                // options; true requests a clean disconnect.
                if (
                    (_ManagedMqttClient.IsConnected)
                    ||
                    (_ManagedMqttClient.IsStarted)
                )
                {
                    await _ManagedMqttClient.StopAsync(true);
                }


                // Machine, user and session id are included so that separate sessions of the same
                // client get distinct ids, e.g. Win32_c1_PC01_user1_2 for client c1, machine PC01,
                // user user1 and session 2.
                string MqttClientId = $"Win32_{location.ClientId}_{Environment.MachineName}_{Environment.UserName}_{System.Diagnostics.Process.GetCurrentProcess().SessionId}";
                App.MqttClientId = MqttClientId;
                var options = createClientOptions(
                    MqttClientId,
                    location.Broker, location.UserName, location.Password);

                await _ManagedMqttClient.StartAsync(options);

             


                
            }
            catch (Exception ex)
            {
                RaygunLogger.LogErrorWithInternalId(ref App._raygunClient, App.MQClient.GetCustomerInternalIdentifier(), ex);
                MessageBox.Show(ex.Message);
                Console.WriteLine(ex);
            }
        }

        public void SendThatPopupWasFetched(Guid senderGuid)
        {
            
        }

        /// <summary>
        /// All five subscriptions use QoS AtMostOnce, so a message lost in transit is not resent.
        /// These strings must stay identical to the ones compared in MqttMessageReceivedHandler.
        /// </summary>
        private async Task Subscribe()
        {
            await _ManagedMqttClient.SubscribeAsync(location.ClientId + "/" + location.LocationId + "/popup/show", MqttQualityOfServiceLevel.AtMostOnce);
            await _ManagedMqttClient.SubscribeAsync(location.ClientId + "/" + location.LocationId + "/popup/dismiss", MqttQualityOfServiceLevel.AtMostOnce);
            await _ManagedMqttClient.SubscribeAsync(location.ClientId + "/" + location.LocationId + "/crm/token/expired", MqttQualityOfServiceLevel.AtMostOnce);
            await _ManagedMqttClient.SubscribeAsync(location.ClientId + "/" + location.LocationId + "/report/data/averagecallsbyday", MqttQualityOfServiceLevel.AtMostOnce);
            await _ManagedMqttClient.SubscribeAsync(location.ClientId + "/" + location.LocationId + "/report/data/averagecallsbyhour", MqttQualityOfServiceLevel.AtMostOnce);

        }

        /// <summary>
        /// Publishes to this location's dismiss topic, the one Subscribe listens on, so clients at
        /// the location close the popup with this Guid; the payload carries only the Guid.
        /// </summary>
        internal async Task BroadcastDismiss(Guid popupGuid)
        {
            // Serialize our outgoing message before we send it
            string serializedMessage = JsonSerializer.Serialize<PopupInfo>(new PopupInfo()
            {
                Guid = popupGuid
            });

            MqttApplicationMessage dismissMessage = new MqttApplicationMessageBuilder()
                        .WithTopic(location.ClientId + "/" + location.LocationId + "/popup/dismiss")
                        .WithPayload(serializedMessage)
                        .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtMostOnce)
                        .Build();

            // EnqueueAsync only queues the message; the managed client sends it when connected,
            // and under DropNewMessage a full queue discards it.
            await _ManagedMqttClient.EnqueueAsync(dismissMessage);
        }

        /// <summary>
        /// Chooses the transport by prefix: a URL starting with ws, including wss, uses WebSockets,
        /// and any other value is passed as a TCP server. TLS is always enabled and every session
        /// is clean.
        /// </summary>
        private ManagedMqttClientOptions createClientOptions(
            string MqttClientId,
            string ConnectionUrl,
            string username = "",
            string password = "")
        {
            bool isWebSocket = ConnectionUrl.StartsWith("ws");
            var options = new MqttClientOptionsBuilder();
            options.WithClientId(MqttClientId)
                    .WithCredentials(username, password)
                    .WithTlsOptions(o => o.UseTls())
                    .WithCleanSession(true);
            if (isWebSocket == true)
            {
                options.WithWebSocketServer(o => o.WithUri(ConnectionUrl));
            }
            else
            {
                options.WithTcpServer(ConnectionUrl);
            }

            // Reconnects 3 seconds after a drop; when the pending queue overflows, the newest
            // message is the one dropped.
            return new ManagedMqttClientOptionsBuilder()
                    .WithClientOptions(options.Build())
                    .WithAutoReconnectDelay(TimeSpan.FromSeconds(3))
                    .WithPendingMessagesOverflowStrategy(MqttPendingMessagesOverflowStrategy.DropNewMessage)
                    .Build();
        }

        /// <summary>
        /// Sent to a fixed topic outside the location prefix with QoS ExactlyOnce and a 10-second
        /// expiry, so the broker discards it if it is not delivered within that time.
        /// </summary>
        internal async Task ConfirmAuthorizationCodeReceived(CRMAuthorizationCodeMQTT _crmAuthorizationCodeMQTT)
        {
            MqttApplicationMessage authCodeMessage = new MqttApplicationMessageBuilder()
                        .WithTopic("lookupservice/crm/authcode")
                        .WithPayload(JsonSerializer.Serialize(_crmAuthorizationCodeMQTT))
                        .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.ExactlyOnce)
                        .WithMessageExpiryInterval(10)
                        .Build();

            await _ManagedMqttClient.EnqueueAsync(authCodeMessage);
        }

        /// <summary>
        /// Requests go to report/averagecallsbyday or report/averagecallsbyhour with no location
        /// prefix, and any other report type leaves the topic as just report. Replies come back on
        /// the location's report/data topics, which MqttMessageReceivedHandler handles.
        /// </summary>
        internal async Task SendCallHistoryDataRequest(
            ReportRequest request,
            enmReportType reportType
        )
        {
            string Topic = "report";

            if(reportType == enmReportType.CALLS_PER_DAY)
            {
                Topic += "/averagecallsbyday";
            } else if(reportType == enmReportType.CALLS_PER_HOUR)
            {
                Topic += "/averagecallsbyhour";
            }

            MqttApplicationMessage reportRequestMessage = new MqttApplicationMessageBuilder()
                        .WithTopic(Topic)
                        .WithPayload(JsonSerializer.Serialize(request))
                        .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.ExactlyOnce)
                        .WithMessageExpiryInterval(10)
                        .Build();

            await _ManagedMqttClient.EnqueueAsync(reportRequestMessage);
        }

        /// <summary>
        /// Used as the Raygun identifier; returns an empty string until SetData has set location.
        /// </summary>
        public string GetCustomerInternalIdentifier()
        {
            if (this.location != null)
            {
                return this.location.ClientId;
            }
            return "";
        }
    }
}
