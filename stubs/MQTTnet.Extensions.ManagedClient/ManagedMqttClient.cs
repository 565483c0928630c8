/*
 * Stand-in for the MQTTnet v4 managed-client extension, which is not served for MQTTnet 5: a thin
 * layer over the MQTTnet 5 client that keeps it connected (retrying every AutoReconnectDelay),
 * re-raises its events, renews subscriptions on each connect and holds enqueued messages until a
 * connection can send them.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet.Protocol;

namespace MQTTnet.Extensions.ManagedClient
{
    public enum MqttPendingMessagesOverflowStrategy
    {
        DropOldestQueuedMessage,
        DropNewMessage
    }

    public class ManagedMqttClientOptions
    {
        public MqttClientOptions ClientOptions { get; set; }
        public TimeSpan AutoReconnectDelay { get; set; } = TimeSpan.FromSeconds(5);
        public int MaxPendingMessages { get; set; } = int.MaxValue;
        /// <summary>
        /// With no initializer, this defaults to DropOldestQueuedMessage, the first member of the
        /// enum. In MQTTnet's managed client the default is DropNewMessage.
        /// </summary>
        public MqttPendingMessagesOverflowStrategy PendingMessagesOverflowStrategy { get; set; }
    }

    public class ManagedMqttClientOptionsBuilder
    {
        private readonly ManagedMqttClientOptions _options = new ManagedMqttClientOptions();

        public ManagedMqttClientOptionsBuilder WithClientOptions(MqttClientOptions value) { _options.ClientOptions = value; return this; }
        public ManagedMqttClientOptionsBuilder WithAutoReconnectDelay(TimeSpan value) { _options.AutoReconnectDelay = value; return this; }
        public ManagedMqttClientOptionsBuilder WithMaxPendingMessages(int value) { _options.MaxPendingMessages = value; return this; }
        public ManagedMqttClientOptionsBuilder WithPendingMessagesOverflowStrategy(MqttPendingMessagesOverflowStrategy value) { _options.PendingMessagesOverflowStrategy = value; return this; }
        public ManagedMqttClientOptions Build() => _options;
    }

    public interface IManagedMqttClient
    {
        event Func<MqttClientConnectedEventArgs, Task> ConnectedAsync;
        event Func<MqttClientDisconnectedEventArgs, Task> DisconnectedAsync;
        event Func<MqttApplicationMessageReceivedEventArgs, Task> ApplicationMessageReceivedAsync;
        bool IsConnected { get; }
        bool IsStarted { get; }
        Task StartAsync(ManagedMqttClientOptions options);
        Task StopAsync(bool cleanDisconnect = true);
        Task SubscribeAsync(string topic, MqttQualityOfServiceLevel qualityOfServiceLevel = MqttQualityOfServiceLevel.AtMostOnce);
        Task EnqueueAsync(MqttApplicationMessage applicationMessage);
    }

    public static class MqttClientFactoryExtensions
    {
        public static IManagedMqttClient CreateManagedMqttClient(this MqttClientFactory factory) => new ManagedMqttClient(factory.CreateMqttClient());
    }

    public class ManagedMqttClient : IManagedMqttClient
    {
        private readonly IMqttClient _client;
        private readonly ConcurrentDictionary<string, MqttQualityOfServiceLevel> _subscriptions = new();
        private readonly ConcurrentQueue<MqttApplicationMessage> _pending = new();
        private readonly SemaphoreSlim _sendLock = new(1, 1);
        private ManagedMqttClientOptions _options;
        private CancellationTokenSource _stop;

        public event Func<MqttClientConnectedEventArgs, Task> ConnectedAsync;
        public event Func<MqttClientDisconnectedEventArgs, Task> DisconnectedAsync;
        public event Func<MqttApplicationMessageReceivedEventArgs, Task> ApplicationMessageReceivedAsync;

        public ManagedMqttClient(IMqttClient client)
        {
            _client = client;
            _client.ConnectedAsync += async e =>
            {
                foreach (var subscription in _subscriptions)
                {
                    await _client.SubscribeAsync(subscription.Key, subscription.Value);
                }
                if (ConnectedAsync != null) await ConnectedAsync(e);
                await SendPendingAsync();
            };
            _client.DisconnectedAsync += e => DisconnectedAsync?.Invoke(e) ?? Task.CompletedTask;
            _client.ApplicationMessageReceivedAsync += e => ApplicationMessageReceivedAsync?.Invoke(e) ?? Task.CompletedTask;
        }

        public bool IsConnected => _client.IsConnected;

        public bool IsStarted => _stop != null;

        /// <summary>
        /// In this stub, a second call starts another reconnect loop and replaces _stop. MQTTnet's
        /// managed client throws InvalidOperationException when it is already started.
        /// </summary>
        public Task StartAsync(ManagedMqttClientOptions options)
        {
            _options = options;
            _stop = new CancellationTokenSource();
            _ = KeepConnectedAsync(_stop.Token);
            return Task.CompletedTask;
        }

        public async Task StopAsync(bool cleanDisconnect = true)
        {
            _stop?.Cancel();
            _stop = null;
            if (cleanDisconnect && _client.IsConnected)
            {
                await _client.DisconnectAsync();
            }
        }

        public async Task SubscribeAsync(string topic, MqttQualityOfServiceLevel qualityOfServiceLevel = MqttQualityOfServiceLevel.AtMostOnce)
        {
            _subscriptions[topic] = qualityOfServiceLevel;
            if (_client.IsConnected)
            {
                await _client.SubscribeAsync(topic, qualityOfServiceLevel);
            }
        }

        /// <summary>
        /// In this stub, when connected, the message is published inside this call and the caller
        /// waits for the send. MQTTnet's EnqueueAsync only queues the message for its background
        /// publishing loop.
        /// </summary>
        public async Task EnqueueAsync(MqttApplicationMessage applicationMessage)
        {
            if (_pending.Count >= _options.MaxPendingMessages)
            {
                if (_options.PendingMessagesOverflowStrategy == MqttPendingMessagesOverflowStrategy.DropNewMessage)
                {
                    return;
                }
                _pending.TryDequeue(out _);
            }
            _pending.Enqueue(applicationMessage);
            await SendPendingAsync();
        }

        private async Task KeepConnectedAsync(CancellationToken stop)
        {
            while (!stop.IsCancellationRequested)
            {
                if (!_client.IsConnected)
                {
                    try
                    {
                        await _client.ConnectAsync(_options.ClientOptions, stop);
                    }
                    catch (Exception) when (!stop.IsCancellationRequested)
                    {
                        // The broker is not reachable yet; the next round tries again.
                    }
                    catch (OperationCanceledException)
                    {
                        return;
                    }
                }
                try
                {
                    await Task.Delay(_options.AutoReconnectDelay, stop);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }
        }

        private async Task SendPendingAsync()
        {
            await _sendLock.WaitAsync();
            try
            {
                while (_client.IsConnected && _pending.TryPeek(out var message))
                {
                    await _client.PublishAsync(message);
                    _pending.TryDequeue(out _);
                }
            }
            finally
            {
                _sendLock.Release();
            }
        }
    }
}
