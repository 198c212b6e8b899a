// Stand-in for the gRPC peer of the property updater client (057 PropertyUpdaterClient), which is in
// no folder. Start it with "--urls <PropertyUpdaterClientConfiguration.ServerAddress>". It serves the
// PropertyUpdateConsumerService over gRPC-Web at that address and keeps the properties the client
// updates in memory: GetPropertyForConsumer answers with the stored value (nothing when none is stored).
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace PropertyUpdaterServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Services.AddGrpc();
            builder.Services.AddSingleton<PropertyStore>();

            var app = builder.Build();
            app.UseGrpcWeb(new GrpcWebOptions { DefaultEnabled = true });
            app.MapGrpcService<PropertyUpdateConsumerServiceImpl>();
            app.MapGet("/", () => "PropertyUpdaterServer stand-in");

            app.Run();
        }
    }
}
