// Stand-in for Garlario.IoT.Client.IC.Server, the interprocess-communication server that 035 IcManager
// starts with "--urls <RemoteDeploymentClientConfiguration.ServerAddress>". It serves the IoTClient
// service over gRPC-Web at that address, streams what a tester asks for and records the package
// statuses the IoT client sends. Tester endpoints (each POST answers with the number of open
// streams it reached):
//   POST /tester/package-install?packageId=<id>[&name=<n>&version=<v>]
//   POST /tester/feature?enable=true|false
//   POST /tester/download-settings?mode=BeforeNotification|AfterNotification&retentionTime=01:30:00
//   GET  /tester/package-statuses   (the received packages as JSON, oldest first)
using System;
using System.Linq;
using Google.Protobuf;
using InterProcessCommunicator.Common;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Garlario.IoT.Client.IC.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Services.AddGrpc();
            builder.Services.AddSingleton<IoTClientTester>();

            var app = builder.Build();
            app.UseGrpcWeb(new GrpcWebOptions { DefaultEnabled = true });
            app.MapGrpcService<IoTClientService>();

            app.MapPost("/tester/package-install", (IoTClientTester tester, string packageId, string name, string version) =>
                tester.PackageInstalls.Publish(new RemoteDeploymentPackage
                {
                    PackageId = packageId,
                    Name = name ?? string.Empty,
                    PackageVersion = version ?? string.Empty
                }));
            app.MapPost("/tester/feature", (IoTClientTester tester, bool enable) =>
                tester.FeatureToggles.Publish(new ToggleFeatureMessage { Enable = enable }));
            app.MapPost("/tester/download-settings", (IoTClientTester tester, DownloadMode mode, string retentionTime) =>
                tester.DownloadSettings.Publish(new DownloadSettingsMessage { Mode = mode, RetentionTime = retentionTime }));
            app.MapGet("/tester/package-statuses", (IoTClientTester tester) =>
                Results.Text("[" + string.Join(",", tester.ReceivedPackages.Select(p => JsonFormatter.Default.Format(p))) + "]", "application/json"));

            app.Run();
        }
    }
}
