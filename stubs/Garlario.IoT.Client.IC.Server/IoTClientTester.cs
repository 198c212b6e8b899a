// Stand-in for Garlario.IoT.Client.IC.Server: what a tester asks to stream, and what the client sent.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Grpc.Core;
using InterProcessCommunicator.Common;

namespace Garlario.IoT.Client.IC.Server
{
    public class IoTClientTester
    {
        private readonly ConcurrentQueue<RemoteDeploymentPackage> _receivedPackages = new ConcurrentQueue<RemoteDeploymentPackage>();

        public Broadcast<RemoteDeploymentPackage> PackageInstalls { get; } = new Broadcast<RemoteDeploymentPackage>();
        public Broadcast<ToggleFeatureMessage> FeatureToggles { get; } = new Broadcast<ToggleFeatureMessage>();
        public Broadcast<DownloadSettingsMessage> DownloadSettings { get; } = new Broadcast<DownloadSettingsMessage>();

        public IEnumerable<RemoteDeploymentPackage> ReceivedPackages => _receivedPackages.ToArray();

        public void Record(RemoteDeploymentPackage package)
        {
            _receivedPackages.Enqueue(package);
            Console.WriteLine($"Package status received: {package.PackageId} {package.PackageVersion} {package.PackageStatus?.Name}");
        }
    }

    /// <summary>
    /// Hands each published message to every open server stream of one RPC.
    /// </summary>
    public class Broadcast<T>
    {
        private readonly ConcurrentDictionary<Channel<T>, bool> _streams = new ConcurrentDictionary<Channel<T>, bool>();

        public int Publish(T message)
        {
            var reached = 0;
            foreach (var stream in _streams.Keys)
            {
                if (stream.Writer.TryWrite(message))
                {
                    reached++;
                }
            }
            return reached;
        }

        public async Task Stream(IServerStreamWriter<T> responseStream, CancellationToken cancellationToken)
        {
            var channel = Channel.CreateUnbounded<T>();
            _streams[channel] = true;
            try
            {
                await foreach (var message in channel.Reader.ReadAllAsync(cancellationToken))
                {
                    await responseStream.WriteAsync(message);
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                _streams.TryRemove(channel, out _);
            }
        }
    }
}
