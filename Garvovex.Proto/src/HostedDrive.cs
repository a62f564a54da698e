/*
 * Defines the gRPC contract for the HostedDrive service, with five calls: GetCapabilities,
 * Download, Upload, List and Metadata. Each call is one static Method object that joins the
 * service name, a method name, a call type and two protobuf marshallers. The client turns each
 * call into a CallInvoker invocation on one of these objects, and BindService registers server
 * handlers against the same objects. Because both sides share these objects, the call path, call
 * type and message parsers always match. The server base class makes every handler fail with
 * Unimplemented until a derived class overrides it.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
using grpc = global::Grpc.Core;
namespace Garvovex.Proto {

  #region Messages
  #endregion

  /// <summary>
  /// All state is static readonly and is set once by the type initializer. C# runs static field
  /// initializers in textual order, so the fields that others read must stay above them. The
  /// service name and the marshallers have to precede the Method fields.
  /// </summary>
  public static class HostedDrive
  {
    /// <summary>
    /// Both client and server build each call path from this name and the method name, for example
    /// "/garvovex.filehosting.HostedDrive/Upload". Changing either side alone breaks every call
    /// between them.
    /// </summary>
    static readonly string __ServiceName = "garvovex.filehosting.HostedDrive";

    /// <summary>
    /// Each marshaller serializes with ToByteArray and deserializes with the message type's static
    /// Parser.ParseFrom. One marshaller serves both the sending side and the receiving side. Bytes
    /// that do not parse as the expected message make ParseFrom throw, and that fails the call
    /// instead of yielding a partly filled object.
    /// </summary>
    static readonly grpc::Marshaller<global::Garvovex.Proto.CapabilitiesRequest> __Marshaller_garvovex_filehosting_CapabilitiesRequest = grpc::Marshallers.Create(arg => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Garvovex.Proto.CapabilitiesRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Garvovex.Proto.Capabilities> __Marshaller_garvovex_filehosting_Capabilities = grpc::Marshallers.Create(arg => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Garvovex.Proto.Capabilities.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Garvovex.Proto.DownloadRequest> __Marshaller_garvovex_filehosting_DownloadRequest = grpc::Marshallers.Create(arg => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Garvovex.Proto.DownloadRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Garvovex.Proto.DownloadResponse> __Marshaller_garvovex_filehosting_DownloadResponse = grpc::Marshallers.Create(arg => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Garvovex.Proto.DownloadResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Garvovex.Proto.UploadRequest> __Marshaller_garvovex_filehosting_UploadRequest = grpc::Marshallers.Create(arg => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Garvovex.Proto.UploadRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Garvovex.Proto.UploadResponse> __Marshaller_garvovex_filehosting_UploadResponse = grpc::Marshallers.Create(arg => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Garvovex.Proto.UploadResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Garvovex.Proto.ListRequest> __Marshaller_garvovex_filehosting_ListRequest = grpc::Marshallers.Create(arg => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Garvovex.Proto.ListRequest.Parser.ParseFrom);
    /// <summary>
    /// ListItem is the element type of the List stream, and the server sends one ListItem per
    /// message.
    /// </summary>
    static readonly grpc::Marshaller<global::Garvovex.Proto.ListItem> __Marshaller_garvovex_filehosting_ListItem = grpc::Marshallers.Create(arg => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Garvovex.Proto.ListItem.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Garvovex.Proto.MetadataRequest> __Marshaller_garvovex_filehosting_MetadataRequest = grpc::Marshallers.Create(arg => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Garvovex.Proto.MetadataRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Garvovex.Proto.FileMeta> __Marshaller_garvovex_filehosting_FileMeta = grpc::Marshallers.Create(arg => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Garvovex.Proto.FileMeta.Parser.ParseFrom);

    /// <summary>
    /// Unary: exactly one CapabilitiesRequest goes out and exactly one Capabilities comes back.
    /// This field reads the marshallers declared above it, so moving it higher would capture null
    /// marshallers.
    /// </summary>
    static readonly grpc::Method<global::Garvovex.Proto.CapabilitiesRequest, global::Garvovex.Proto.Capabilities> __Method_GetCapabilities = new grpc::Method<global::Garvovex.Proto.CapabilitiesRequest, global::Garvovex.Proto.Capabilities>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetCapabilities",
        __Marshaller_garvovex_filehosting_CapabilitiesRequest,
        __Marshaller_garvovex_filehosting_Capabilities);

    /// <summary>
    /// Duplex streaming: the request stream and the response stream run independently. The client
    /// call therefore takes no request argument and returns both streams to the caller.
    /// </summary>
    static readonly grpc::Method<global::Garvovex.Proto.DownloadRequest, global::Garvovex.Proto.DownloadResponse> __Method_Download = new grpc::Method<global::Garvovex.Proto.DownloadRequest, global::Garvovex.Proto.DownloadResponse>(
        grpc::MethodType.DuplexStreaming,
        __ServiceName,
        "Download",
        __Marshaller_garvovex_filehosting_DownloadRequest,
        __Marshaller_garvovex_filehosting_DownloadResponse);

    /// <summary>
    /// Client streaming: the client writes any number of UploadRequest messages, including none.
    /// After the client signals the end, the server answers with a single UploadResponse.
    /// </summary>
    static readonly grpc::Method<global::Garvovex.Proto.UploadRequest, global::Garvovex.Proto.UploadResponse> __Method_Upload = new grpc::Method<global::Garvovex.Proto.UploadRequest, global::Garvovex.Proto.UploadResponse>(
        grpc::MethodType.ClientStreaming,
        __ServiceName,
        "Upload",
        __Marshaller_garvovex_filehosting_UploadRequest,
        __Marshaller_garvovex_filehosting_UploadResponse);

    /// <summary>
    /// Server streaming: a single ListRequest yields zero or more ListItem messages. The stream
    /// ends when the server handler's Task completes.
    /// </summary>
    static readonly grpc::Method<global::Garvovex.Proto.ListRequest, global::Garvovex.Proto.ListItem> __Method_List = new grpc::Method<global::Garvovex.Proto.ListRequest, global::Garvovex.Proto.ListItem>(
        grpc::MethodType.ServerStreaming,
        __ServiceName,
        "List",
        __Marshaller_garvovex_filehosting_ListRequest,
        __Marshaller_garvovex_filehosting_ListItem);

    /// <summary>
    /// The method-name string "Metadata" only forms the call path. It is unrelated to
    /// grpc::Metadata, which the client overloads use for request headers.
    /// </summary>
    static readonly grpc::Method<global::Garvovex.Proto.MetadataRequest, global::Garvovex.Proto.FileMeta> __Method_Metadata = new grpc::Method<global::Garvovex.Proto.MetadataRequest, global::Garvovex.Proto.FileMeta>(
        grpc::MethodType.Unary,
        __ServiceName,
        "Metadata",
        __Marshaller_garvovex_filehosting_MetadataRequest,
        __Marshaller_garvovex_filehosting_FileMeta);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      // Services lists the services in their order of declaration in the schema file, so index 0
      // is the first service declared there. If another service is declared before HostedDrive,
      // this index would return that service.
      get { return global::Garvovex.Proto.FileHostingReflection.Descriptor.Services[0]; }
    }

    /// <summary>Base class for server-side implementations of HostedDrive</summary>
    public abstract class HostedDriveBase
    {
      /// <summary>
      /// Every handler in this base class throws before returning a Task, so a caller gets
      /// StatusCode.Unimplemented with empty detail text. Because of this, a derived class may
      /// override only the calls it serves, and BindService still registers all five.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Garvovex.Proto.Capabilities> GetCapabilities(global::Garvovex.Proto.CapabilitiesRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// An override reads DownloadRequest messages from requestStream and writes DownloadResponse
      /// messages to responseStream. The call finishes when the returned Task completes.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task Download(grpc::IAsyncStreamReader<global::Garvovex.Proto.DownloadRequest> requestStream, grpc::IServerStreamWriter<global::Garvovex.Proto.DownloadResponse> responseStream, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// An override should read requestStream until it reports no more messages, because that
      /// marks the end of the client's stream. The value of the returned Task is the one
      /// UploadResponse that the client receives.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Garvovex.Proto.UploadResponse> Upload(grpc::IAsyncStreamReader<global::Garvovex.Proto.UploadRequest> requestStream, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Each write to responseStream sends one ListItem. If the override returns without writing
      /// anything, the client sees an empty but successful stream.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task List(global::Garvovex.Proto.ListRequest request, grpc::IServerStreamWriter<global::Garvovex.Proto.ListItem> responseStream, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// The result of the returned Task becomes the single FileMeta response. An RpcException
      /// thrown here reaches the client as the status it carries.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Garvovex.Proto.FileMeta> Metadata(global::Garvovex.Proto.MetadataRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

    }

    /// <summary>Client for HostedDrive</summary>
    public class HostedDriveClient : grpc::ClientBase<HostedDriveClient>
    {
      /// <summary>Creates a new client for HostedDrive</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      public HostedDriveClient(grpc::Channel channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for HostedDrive that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      public HostedDriveClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      protected HostedDriveClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      protected HostedDriveClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      /// <summary>
      /// Packs headers, deadline and cancellationToken into a CallOptions and delegates to the
      /// overload below. A null deadline sets no time limit, and the default token never cancels.
      /// </summary>
      public virtual global::Garvovex.Proto.Capabilities GetCapabilities(global::Garvovex.Proto.CapabilitiesRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetCapabilities(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Garvovex.Proto.Capabilities GetCapabilities(global::Garvovex.Proto.CapabilitiesRequest request, grpc::CallOptions options)
      {
        // Blocks the calling thread until the response arrives or the call fails. A non-OK status
        // surfaces as an RpcException. The null host argument leaves the target to the channel.
        return CallInvoker.BlockingUnaryCall(__Method_GetCapabilities, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Garvovex.Proto.Capabilities> GetCapabilitiesAsync(global::Garvovex.Proto.CapabilitiesRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetCapabilitiesAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Returns at once. The caller awaits the result through the returned AsyncUnaryCall, which
      /// also exposes the response headers and the final status.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::Garvovex.Proto.Capabilities> GetCapabilitiesAsync(global::Garvovex.Proto.CapabilitiesRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_GetCapabilities, null, options, request);
      }
      /// <summary>
      /// Takes no request message, because all Download requests are written to the returned call's
      /// RequestStream after it starts.
      /// </summary>
      public virtual grpc::AsyncDuplexStreamingCall<global::Garvovex.Proto.DownloadRequest, global::Garvovex.Proto.DownloadResponse> Download(grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return Download(new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncDuplexStreamingCall<global::Garvovex.Proto.DownloadRequest, global::Garvovex.Proto.DownloadResponse> Download(grpc::CallOptions options)
      {
        // The caller writes to RequestStream and reads ResponseStream, and can do both
        // concurrently. It calls RequestStream.CompleteAsync to tell the server that no more
        // requests will follow.
        return CallInvoker.AsyncDuplexStreamingCall(__Method_Download, null, options);
      }
      public virtual grpc::AsyncClientStreamingCall<global::Garvovex.Proto.UploadRequest, global::Garvovex.Proto.UploadResponse> Upload(grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return Upload(new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// The caller writes UploadRequest messages, then calls RequestStream.CompleteAsync, and then
      /// awaits ResponseAsync. Until the stream is completed, a server that reads to the end cannot
      /// finish, so the response does not arrive.
      /// </summary>
      public virtual grpc::AsyncClientStreamingCall<global::Garvovex.Proto.UploadRequest, global::Garvovex.Proto.UploadResponse> Upload(grpc::CallOptions options)
      {
        return CallInvoker.AsyncClientStreamingCall(__Method_Upload, null, options);
      }
      public virtual grpc::AsyncServerStreamingCall<global::Garvovex.Proto.ListItem> List(global::Garvovex.Proto.ListRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return List(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// The request is sent once when the call starts. The caller then advances ResponseStream
      /// until MoveNext returns false, which happens after the last ListItem has been received.
      /// </summary>
      public virtual grpc::AsyncServerStreamingCall<global::Garvovex.Proto.ListItem> List(global::Garvovex.Proto.ListRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncServerStreamingCall(__Method_List, null, options, request);
      }
      public virtual global::Garvovex.Proto.FileMeta Metadata(global::Garvovex.Proto.MetadataRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return Metadata(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Garvovex.Proto.FileMeta Metadata(global::Garvovex.Proto.MetadataRequest request, grpc::CallOptions options)
      {
        // This is the blocking form, and it behaves like GetCapabilities above. A failed call
        // throws RpcException and does not return a FileMeta.
        return CallInvoker.BlockingUnaryCall(__Method_Metadata, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Garvovex.Proto.FileMeta> MetadataAsync(global::Garvovex.Proto.MetadataRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return MetadataAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Garvovex.Proto.FileMeta> MetadataAsync(global::Garvovex.Proto.MetadataRequest request, grpc::CallOptions options)
      {
        // This is the non-blocking form of Metadata; it returns at once, and the caller awaits the
        // FileMeta.
        return CallInvoker.AsyncUnaryCall(__Method_Metadata, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      protected override HostedDriveClient NewInstance(ClientBaseConfiguration configuration)
      {
        // ClientBase calls this when it derives a reconfigured client, for example with WithHost.
        // The result is a new instance, and the client it came from keeps its own configuration.
        return new HostedDriveClient(configuration);
      }
    }

    /// <summary>Creates service definition that can be registered with a server</summary>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static grpc::ServerServiceDefinition BindService(HostedDriveBase serviceImpl)
    {
      // Creates a delegate for every call on the given instance, so virtual dispatch picks any
      // overrides at this point. All five calls are registered whether or not they are overridden.
      // Adding a call to the contract means adding it here and in the overload below.
      return grpc::ServerServiceDefinition.CreateBuilder()
          .AddMethod(__Method_GetCapabilities, serviceImpl.GetCapabilities)
          .AddMethod(__Method_Download, serviceImpl.Download)
          .AddMethod(__Method_Upload, serviceImpl.Upload)
          .AddMethod(__Method_List, serviceImpl.List)
          .AddMethod(__Method_Metadata, serviceImpl.Metadata).Build();
    }

    /// <summary>Register a service implementation with a service binder.
    /// This enables service distribution builders to enumerate the bindable methods on a service and bind the service to them(usually a service registry).
    /// The client is responsible for instantiating "serviceImpl" and "serviceBinder", including initialization tasks like credentials validation and optional caching.
    /// </summary>
    /// <param name="serviceBinder">Service methods will be bound by calling <c>AddMethod</c> on this object.</param>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static void BindService(grpc::ServiceBinderBase serviceBinder, HostedDriveBase serviceImpl)
    {
      // Registers the same five Method and handler pairs as the builder overload above. A call
      // missing from either overload would be unreachable on servers that use that overload.
      serviceBinder.AddMethod(__Method_GetCapabilities, serviceImpl.GetCapabilities);
      serviceBinder.AddMethod(__Method_Download, serviceImpl.Download);
      serviceBinder.AddMethod(__Method_Upload, serviceImpl.Upload);
      serviceBinder.AddMethod(__Method_List, serviceImpl.List);
      serviceBinder.AddMethod(__Method_Metadata, serviceImpl.Metadata);
    }

  }
}
#endregion
