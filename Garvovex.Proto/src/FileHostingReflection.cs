#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Garvovex.Proto {

  /// <summary>Holder for reflection information generated from FileHosting.proto</summary>
  public static class FileHostingReflection {

    #region Descriptor
    /// <summary>File descriptor for FileHosting.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // C# runs the static constructor before the first access to any static member. Callers
      // therefore see the built descriptor, not null. If the constructor threw, this access raises
      // a TypeInitializationException instead.
      get { return descriptor; }
    }
    /// <summary>
    /// The static constructor assigns this once, and nothing else in this class writes it.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this at most once per application domain and makes other threads wait for
    /// it to finish. If it fails, every later use of the class fails too.
    /// </summary>
    static FileHostingReflection() {
      // The string fragments are joined into one base64 text before decoding, so a fragment cannot
      // be decoded on its own. Malformed base64 makes FromBase64String throw a FormatException.
      // The resulting bytes are the serialized file descriptor that FromGeneratedCode parses.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChFGaWxlSG9zdGluZy5wcm90bxIQcWxpay5maWxlaG9zdGluZyJpCgVTZXR1",
            "cBIOCgZjb25maWcYASABKAkSEAoIcmVsb2FkSWQYAiABKAkSDQoFYXBwSWQY",
            "AyABKAkSDAoEdXNlchgEIAEoCRIQCghwYXNzd29yZBgFIAEoCRIPCgdzcGFj",
            "ZUlkGAYgASgJIvEBCg9Eb3dubG9hZFJlcXVlc3QSNgoEZmlsZRgBIAEoCzIm",
            "LnFsaWsuZmlsZWhvc3RpbmcuRG93bmxvYWRSZXF1ZXN0LkZpbGVIABI4CgVj",
            "aHVuaxgCIAEoCzInLnFsaWsuZmlsZWhvc3RpbmcuRG93bmxvYWRSZXF1ZXN0",
            "LkNodW5rSAAaPAoERmlsZRImCgVzZXR1cBgBIAEoCzIXLnFsaWsuZmlsZWhv",
            "c3RpbmcuU2V0dXASDAoEbmFtZRgCIAEoCRomCgVDaHVuaxINCgVzdGFydBgB",
            "IAEoAxIOCgZsZW5ndGgYAiABKANCBgoERGF0YSLHAQoQRG93bmxvYWRSZXNw",
            "b25zZRI/CghyZXNwb25zZRgBIAEoCzIrLnFsaWsuZmlsZWhvc3RpbmcuRG93",
            "bmxvYWRSZXNwb25zZS5SZXNwb25zZUgAEjkKBWNodW5rGAIgASgLMigucWxp",
            "ay5maWxlaG9zdGluZy5Eb3dubG9hZFJlc3BvbnNlLkNodW5rSAAaIwoFQ2h1",
            "bmsSDAoEZGF0YRgBIAEoDBIMCgRsYXN0GAIgASgIGgoKCFJlc3BvbnNlQgYK",
            "BERhdGEi2gEKDVVwbG9hZFJlcXVlc3QSNAoEZmlsZRgBIAEoCzIkLnFsaWsu",
            "ZmlsZWhvc3RpbmcuVXBsb2FkUmVxdWVzdC5GaWxlSAASNgoFY2h1bmsYAiAB",
            "KAsyJS5xbGlrLmZpbGVob3N0aW5nLlVwbG9hZFJlcXVlc3QuQ2h1bmtIABo8",
            "CgRGaWxlEiYKBXNldHVwGAEgASgLMhcucWxpay5maWxlaG9zdGluZy5TZXR1",
            "cBIMCgRuYW1lGAIgASgJGhUKBUNodW5rEgwKBGRhdGEYASABKAxCBgoERGF0",
            "YSIQCg5VcGxvYWRSZXNwb25zZSJKCgtMaXN0UmVxdWVzdBImCgVzZXR1cBgB",
            "IAEoCzIXLnFsaWsuZmlsZWhvc3RpbmcuU2V0dXASEwoLcGF0aFBhdHRlcm4Y",
            "AiABKAkiVAoITGlzdEl0ZW0SDAoEbmFtZRgBIAEoCRIQCghpc0ZvbGRlchgC",
            "IAEoCBIoCgRtZXRhGAMgASgLMhoucWxpay5maWxlaG9zdGluZy5GaWxlTWV0",
            "YSJLCg9NZXRhZGF0YVJlcXVlc3QSJgoFc2V0dXAYASABKAsyFy5xbGlrLmZp",
            "bGVob3N0aW5nLlNldHVwEhAKCGZpbGVOYW1lGAIgASgJIi0KCEZpbGVNZXRh",
            "EgwKBHNpemUYASABKAMSEwoLbGFzdFVwZGF0ZWQYAiABKAMiPQoTQ2FwYWJp",
            "bGl0aWVzUmVxdWVzdBImCgVzZXR1cBgBIAEoCzIXLnFsaWsuZmlsZWhvc3Rp",
            "bmcuU2V0dXAiKgoMQ2FwYWJpbGl0aWVzEhoKEnN1cHBvcnRzUmFuZG9tUmVh",
            "ZBgBIAEoCDKnAwoLSG9zdGVkRHJpdmUSWgoPR2V0Q2FwYWJpbGl0aWVzEiUu",
            "cWxpay5maWxlaG9zdGluZy5DYXBhYmlsaXRpZXNSZXF1ZXN0Gh4ucWxpay5m",
            "aWxlaG9zdGluZy5DYXBhYmlsaXRpZXMiABJXCghEb3dubG9hZBIhLnFsaWsu",
            "ZmlsZWhvc3RpbmcuRG93bmxvYWRSZXF1ZXN0GiIucWxpay5maWxlaG9zdGlu",
            "Zy5Eb3dubG9hZFJlc3BvbnNlIgAoATABEk8KBlVwbG9hZBIfLnFsaWsuZmls",
            "ZWhvc3RpbmcuVXBsb2FkUmVxdWVzdBogLnFsaWsuZmlsZWhvc3RpbmcuVXBs",
            "b2FkUmVzcG9uc2UiACgBEkUKBExpc3QSHS5xbGlrLmZpbGVob3N0aW5nLkxp",
            "c3RSZXF1ZXN0GhoucWxpay5maWxlaG9zdGluZy5MaXN0SXRlbSIAMAESSwoI",
            "TWV0YWRhdGESIS5xbGlrLmZpbGVob3N0aW5nLk1ldGFkYXRhUmVxdWVzdBoa",
            "LnFsaWsuZmlsZWhvc3RpbmcuRmlsZU1ldGEiAEINqgIKUWxpay5Qcm90b2IG",
            "cHJvdG8z"));
      // The empty array means the descriptor declares no imported files. In the root
      // GeneratedClrTypeInfo, null means no top-level enums, followed by 11 message entries. The
      // library matches these entries to the messages in the descriptor bytes by position, so
      // their order must match. Each entry gives the CLR type, its parser, its property names, its
      // oneof names, its enums and its nested types. For example, DownloadRequest lists properties
      // File and Chunk, the oneof Data, and nested types File and Chunk. UploadResponse and
      // DownloadResponse.Response pass null for property names because they have no fields.
      // Property names are bound to the generated properties by name, so a mismatch breaks
      // reflection access.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Garvovex.Proto.Setup), global::Garvovex.Proto.Setup.Parser, new[]{ "Config", "ReloadId", "AppId", "User", "Password", "SpaceId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Garvovex.Proto.DownloadRequest), global::Garvovex.Proto.DownloadRequest.Parser, new[]{ "File", "Chunk" }, new[]{ "Data" }, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Garvovex.Proto.DownloadRequest.Types.File), global::Garvovex.Proto.DownloadRequest.Types.File.Parser, new[]{ "Setup", "Name" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Garvovex.Proto.DownloadRequest.Types.Chunk), global::Garvovex.Proto.DownloadRequest.Types.Chunk.Parser, new[]{ "Start", "Length" }, null, null, null)}),
            new pbr::GeneratedClrTypeInfo(typeof(global::Garvovex.Proto.DownloadResponse), global::Garvovex.Proto.DownloadResponse.Parser, new[]{ "Response", "Chunk" }, new[]{ "Data" }, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Garvovex.Proto.DownloadResponse.Types.Chunk), global::Garvovex.Proto.DownloadResponse.Types.Chunk.Parser, new[]{ "Data", "Last" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Garvovex.Proto.DownloadResponse.Types.Response), global::Garvovex.Proto.DownloadResponse.Types.Response.Parser, null, null, null, null)}),
            new pbr::GeneratedClrTypeInfo(typeof(global::Garvovex.Proto.UploadRequest), global::Garvovex.Proto.UploadRequest.Parser, new[]{ "File", "Chunk" }, new[]{ "Data" }, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Garvovex.Proto.UploadRequest.Types.File), global::Garvovex.Proto.UploadRequest.Types.File.Parser, new[]{ "Setup", "Name" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Garvovex.Proto.UploadRequest.Types.Chunk), global::Garvovex.Proto.UploadRequest.Types.Chunk.Parser, new[]{ "Data" }, null, null, null)}),
            new pbr::GeneratedClrTypeInfo(typeof(global::Garvovex.Proto.UploadResponse), global::Garvovex.Proto.UploadResponse.Parser, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Garvovex.Proto.ListRequest), global::Garvovex.Proto.ListRequest.Parser, new[]{ "Setup", "PathPattern" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Garvovex.Proto.ListItem), global::Garvovex.Proto.ListItem.Parser, new[]{ "Name", "IsFolder", "Meta" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Garvovex.Proto.MetadataRequest), global::Garvovex.Proto.MetadataRequest.Parser, new[]{ "Setup", "FileName" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Garvovex.Proto.FileMeta), global::Garvovex.Proto.FileMeta.Parser, new[]{ "Size", "LastUpdated" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Garvovex.Proto.CapabilitiesRequest), global::Garvovex.Proto.CapabilitiesRequest.Parser, new[]{ "Setup" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Garvovex.Proto.Capabilities), global::Garvovex.Proto.Capabilities.Parser, new[]{ "SupportsRandomRead" }, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
