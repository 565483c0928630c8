/*
 * Checks that a managed MQTT client connects to a local broker and receives its own message back
 * through a subscription. The subscription is registered, and the message queued, right after
 * start. Event handlers complete task sources that the test awaits with timeouts, then it stops
 * the client.
 */
using MQTTnet;
using MQTTnet.Extensions.ManagedClient;
using MQTTnet.Protocol;
using Xunit;

namespace GarvaRia.Tests;

/// <summary>
/// Needs an MQTT broker on 127.0.0.1:1883 (.ci/run starts mosquitto).
/// </summary>
public class ManagedMqttClientTests
{
    [Fact]
    public async Task ConnectsReceivesSubscribedTopicAndDeliversEnqueuedMessage()
    {
        var client = new MqttClientFactory().CreateManagedMqttClient();
        // Task sources bridge the client's event callbacks to awaitable results; TrySetResult
        // keeps a second connect or message from throwing.
        var connected = new TaskCompletionSource();
        var received = new TaskCompletionSource<string>();
        client.ConnectedAsync += _ => { connected.TrySetResult(); return Task.CompletedTask; };
        client.ApplicationMessageReceivedAsync += e => { received.TrySetResult(e.ApplicationMessage.ConvertPayloadToString()); return Task.CompletedTask; };
        // A fresh topic per run keeps other clients on the same broker from feeding this test
        // stray messages.
        var topic = $"test/{Guid.NewGuid()}";
        // The subscription is registered before StartAsync, so the client has to send it once
        // connected for the message to come back.
        await client.SubscribeAsync(topic, MqttQualityOfServiceLevel.AtMostOnce);

        await client.StartAsync(new ManagedMqttClientOptionsBuilder()
            .WithClientOptions(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", 1883).Build())
            .WithAutoReconnectDelay(TimeSpan.FromMilliseconds(200))
            .Build());
        // Enqueued before the connection is made, so it waits in the pending queue.
        await client.EnqueueAsync(new MqttApplicationMessageBuilder().WithTopic(topic).WithPayload("hello").Build());

        // Bounded waits make a missing broker fail the test after ten seconds instead of hanging
        // it.
        await connected.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal("hello", await received.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        await client.StopAsync();
        // IsStarted must read false once StopAsync completes.
        Assert.False(client.IsStarted);
    }
}
