/*
 * Waits on a local HTTP address for a browser redirect whose query string carries a code. The
 * constructor fixes the address, and StartListen starts the listener and a loop that calls Listen
 * over and over. Each Listen takes one request and raises CRMAuthorizationCodeReceived when a code
 * is present. It then writes an empty reply, and stops the listener once a code has been handed
 * on. Handlers should be attached before StartListen, because the event is raised with no null
 * check.
 */
using GarvaRia.Core;
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace BrilaVio
{
    public class HttpListenerThread
    {
        public class CRMAuthorizationCodeReceivedEventArgs : EventArgs
        {
            public string ClientId { get; set; }
            public string Code { get; set; }
        }

        private HttpListener listener;
        public event EventHandler<CRMAuthorizationCodeReceivedEventArgs> CRMAuthorizationCodeReceived;

        public HttpListenerThread(string listenUrl)
        {
            // An empty or null address falls back to the local callback port.
            if (string.IsNullOrEmpty(listenUrl))
            {
                listenUrl = "https://localhost:7240";
            }
            if (!listenUrl.EndsWith("/"))
            {
                listenUrl += "/";
            }

            this.listener = new HttpListener();
            this.listener.Prefixes.Add(listenUrl); //https://localhost:7240/ is the uri for callback
        }

        public void StartListen()
        {
            if (!listener.IsListening)
            {
                listener.Start();
                // The loop has no exit condition of its own, and each pass waits for the next
                // request. The IsListening check keeps a second call from starting a second loop
                // while the first one still listens.
                Task.Factory.StartNew(async () =>
                {
                    while (true)
                    {
                        await Listen(listener);
                    }
                }, TaskCreationOptions.LongRunning);
                Console.WriteLine("Listener started");
            }
        }

        public void StopListen()
        {
            if (listener.IsListening)
            {
                listener.Stop();
                Console.WriteLine("Listener stopped");
            }
        }

        private async Task Listen(HttpListener httpListener)
        {
            try
            {
                var context = await this.listener.GetContextAsync();
                var request = context.Request;
                var response = context.Response;

                var eventArgs = new CRMAuthorizationCodeReceivedEventArgs();

                Console.WriteLine($"Request Hit: {request.Url}");

                // Only the "Code" query value is read; any other parameter in the callback is
                // ignored.
                if (request.QueryString["Code"] != null)
                {
                    eventArgs.Code = request.QueryString["Code"];
                    // ClientId comes from the application's client name, not from the request.
                    eventArgs.ClientId = App.ClientName;
                }

                // Only the callback that carries a code is handed on and ends listening; other
                // requests, such as a browser's icon request, are answered and listening goes on.
                if (eventArgs.Code != null)
                {
                    this.CRMAuthorizationCodeReceived(this, eventArgs);
                }

                string responseString = "";
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
                // An empty body with a zero length lets the browser finish the request at once.
                response.ContentLength64 = buffer.Length;
                var output = response.OutputStream;
                await output.WriteAsync(buffer, 0, buffer.Length);
                output.Close();

                if (eventArgs.Code != null)
                {
                    // Stopping happens only after the reply is written and closed, so the browser
                    // still gets its response.
                    listener.Stop();
                }
            }
            catch (HttpListenerException ex)
            {
                // Log the custom error,
                RaygunLogger.LogErrorWithInternalId(ref App._raygunClient, App.MQClient.GetCustomerInternalIdentifier(), ex);
                // Errors are logged and swallowed, so the surrounding loop moves on to its next
                // pass.
                Console.WriteLine($"Listener error: {ex}");
            }
        }
    }
}
