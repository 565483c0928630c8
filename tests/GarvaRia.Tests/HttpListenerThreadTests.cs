/*
 * Runs HttpListenerThread on a real local port and checks which requests reach
 * CRMAuthorizationCodeReceived. The App class below takes the place of the WPF App statics that
 * the listener reads. The client id in each event comes from its ClientName, "acme".
 */
using System.Net;
using System.Net.Sockets;
using BrilaVio;
using Xunit;

namespace BrilaVio
{
    /// <summary>
    /// Test stand-in for the statics of the WPF App that HttpListenerThread reads, since WPF does not
    /// run here.
    /// </summary>
    public static class App
    {
        public static string ClientName = "acme";
        public static Mindscape.Raygun4Net.RaygunClient _raygunClient = new();

        public static class MQClient
        {
            public static string GetCustomerInternalIdentifier() => "";
        }
    }
}

namespace GarvaRia.Tests
{
    public class HttpListenerThreadTests
    {
        [Fact]
        public async Task OnlyTheCallbackWithACodeIsHandedOnAndEndsListening()
        {
            // Binding to port 0 makes the system pick a free port. The socket is stopped at once
            // so that HttpListenerThread can listen on that port.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            var listener = new HttpListenerThread($"http://localhost:{port}");
            var received = new List<string>();
            listener.CRMAuthorizationCodeReceived += (_, e) => received.Add($"{e.Code}/{e.ClientId}");
            listener.StartListen();

            using var http = new HttpClient();
            // A request without a code, such as this one, raises no event. The request with code
            // "abc" raises one, carrying "abc" and the ClientName "acme". After that the listener
            // has stopped, so the third request fails.
            await http.GetAsync($"http://localhost:{port}/favicon.ico");
            await http.GetAsync($"http://localhost:{port}/?code=abc");

            Assert.Equal(new[] { "abc/acme" }, received);
            await Assert.ThrowsAsync<HttpRequestException>(() => http.GetAsync($"http://localhost:{port}/?code=again"));
        }
    }
}
