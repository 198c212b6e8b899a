#pragma warning disable 0414, 1591, 8981
#region Designer generated code

using grpc = global::Grpc.Core;

namespace Garlario.IoT.Client.PropertyUpdater.Proto {
  /// <summary>
  ///  Service definition of Property Updater
  ///  Property Updater consumer service
  /// </summary>
  public static class PropertyUpdateConsumerService
  {
    static readonly string __ServiceName = "PropertyUpdater.PropertyUpdateConsumerService";

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Garlario.IoT.Client.PropertyUpdater.Proto.Empty> __Marshaller_PropertyUpdater_Empty = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Garlario.IoT.Client.PropertyUpdater.Proto.Empty.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Garlario.IoT.Client.PropertyUpdater.Proto.PropertyMessage> __Marshaller_PropertyUpdater_PropertyMessage = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Garlario.IoT.Client.PropertyUpdater.Proto.PropertyMessage.Parser));

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Garlario.IoT.Client.PropertyUpdater.Proto.Empty, global::Garlario.IoT.Client.PropertyUpdater.Proto.Empty> __Method_IsAliveForConsumer = new grpc::Method<global::Garlario.IoT.Client.PropertyUpdater.Proto.Empty, global::Garlario.IoT.Client.PropertyUpdater.Proto.Empty>(
        grpc::MethodType.ServerStreaming,
        __ServiceName,
        "IsAliveForConsumer",
        __Marshaller_PropertyUpdater_Empty,
        __Marshaller_PropertyUpdater_Empty);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Garlario.IoT.Client.PropertyUpdater.Proto.PropertyMessage, global::Garlario.IoT.Client.PropertyUpdater.Proto.PropertyMessage> __Method_UpdatePropertyForConsumer = new grpc::Method<global::Garlario.IoT.Client.PropertyUpdater.Proto.PropertyMessage, global::Garlario.IoT.Client.PropertyUpdater.Proto.PropertyMessage>(
        grpc::MethodType.ServerStreaming,
        __ServiceName,
        "UpdatePropertyForConsumer",
        __Marshaller_PropertyUpdater_PropertyMessage,
        __Marshaller_PropertyUpdater_PropertyMessage);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Garlario.IoT.Client.PropertyUpdater.Proto.PropertyMessage, global::Garlario.IoT.Client.PropertyUpdater.Proto.PropertyMessage> __Method_GetPropertyForConsumer = new grpc::Method<global::Garlario.IoT.Client.PropertyUpdater.Proto.PropertyMessage, global::Garlario.IoT.Client.PropertyUpdater.Proto.PropertyMessage>(
        grpc::MethodType.ServerStreaming,
        __ServiceName,
        "GetPropertyForConsumer",
        __Marshaller_PropertyUpdater_PropertyMessage,
        __Marshaller_PropertyUpdater_PropertyMessage);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      get { return global::Garlario.IoT.Client.PropertyUpdater.Proto.PropertyUpdaterReflection.Descriptor.Services[1]; }
    }

    /// <summary>Client for PropertyUpdateConsumerService</summary>
    public class PropertyUpdateConsumerServiceClient : grpc::ClientBase<PropertyUpdateConsumerServiceClient>
    {
      /// <summary>Creates a new client for PropertyUpdateConsumerService</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public PropertyUpdateConsumerServiceClient(grpc::ChannelBase channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for PropertyUpdateConsumerService that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public PropertyUpdateConsumerServiceClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected PropertyUpdateConsumerServiceClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected PropertyUpdateConsumerServiceClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncServerStreamingCall<global::Garlario.IoT.Client.PropertyUpdater.Proto.Empty> IsAliveForConsumer(global::Garlario.IoT.Client.PropertyUpdater.Proto.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return IsAliveForConsumer(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Is Alive Consumer 
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncServerStreamingCall<global::Garlario.IoT.Client.PropertyUpdater.Proto.Empty> IsAliveForConsumer(global::Garlario.IoT.Client.PropertyUpdater.Proto.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncServerStreamingCall(__Method_IsAliveForConsumer, null, options, request);
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncServerStreamingCall<global::Garlario.IoT.Client.PropertyUpdater.Proto.PropertyMessage> UpdatePropertyForConsumer(global::Garlario.IoT.Client.PropertyUpdater.Proto.PropertyMessage request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return UpdatePropertyForConsumer(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Update Property Consumer 
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncServerStreamingCall<global::Garlario.IoT.Client.PropertyUpdater.Proto.PropertyMessage> UpdatePropertyForConsumer(global::Garlario.IoT.Client.PropertyUpdater.Proto.PropertyMessage request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncServerStreamingCall(__Method_UpdatePropertyForConsumer, null, options, request);
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncServerStreamingCall<global::Garlario.IoT.Client.PropertyUpdater.Proto.PropertyMessage> GetPropertyForConsumer(global::Garlario.IoT.Client.PropertyUpdater.Proto.PropertyMessage request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetPropertyForConsumer(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Get Property Consumer
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncServerStreamingCall<global::Garlario.IoT.Client.PropertyUpdater.Proto.PropertyMessage> GetPropertyForConsumer(global::Garlario.IoT.Client.PropertyUpdater.Proto.PropertyMessage request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncServerStreamingCall(__Method_GetPropertyForConsumer, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected override PropertyUpdateConsumerServiceClient NewInstance(ClientBaseConfiguration configuration)
      {
        return new PropertyUpdateConsumerServiceClient(configuration);
      }
    }

    /// <summary>
    /// Helper for compatible serialization of messages between different Protobuf versions.
    /// Note: we can remove this helper once Protobuf version 3.3.1 or later is released and we start using it
    /// with new enough generated code.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static class __Helper_MessageCache<T>
    {
      public static readonly bool IsBufferMessage = global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::Google.Protobuf.IBufferMessage)).IsAssignableFrom(typeof(T));
    }
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static void __Helper_SerializeMessage(global::Google.Protobuf.IMessage message, grpc::SerializationContext context)
    {
      #if !GRPC_DISABLE_PROTOBUF_BUFFER_SERIALIZATION
      if (message is global::Google.Protobuf.IBufferMessage)
      {
        context.SetPayloadLength(message.CalculateSize());
        global::Google.Protobuf.MessageExtensions.WriteTo(message, context.GetBufferWriter());
        context.Complete();
        return;
      }
      #endif
      context.Complete(global::Google.Protobuf.MessageExtensions.ToByteArray(message));
    }

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static T __Helper_DeserializeMessage<T>(grpc::DeserializationContext context, global::Google.Protobuf.MessageParser<T> parser) where T : global::Google.Protobuf.IMessage<T>
    {
      #if !GRPC_DISABLE_PROTOBUF_BUFFER_SERIALIZATION
      if (__Helper_MessageCache<T>.IsBufferMessage)
      {
        return parser.ParseFrom(context.PayloadAsReadOnlySequence());
      }
      #endif
      return parser.ParseFrom(context.PayloadAsNewBuffer());
    }

  }
}
#endregion
