/*
 * Defines a protocol buffer message with one oneof that holds either an empty Response marker or a
 * Chunk of bytes with a Last flag, along with both nested message types. The outer message keeps
 * the active member in a single object field and records which kind it is in dataCase_. Accessors,
 * equality, hashing, serialization and merging all branch on that case value. Encoding writes only
 * the active member as a length-delimited field. Decoding reads tags until the stream ends and
 * sends unrecognised tags to an unknown field set, which is kept through copies, merges and
 * re-serialization.
 */
using System;
namespace Garvovex.Proto {
    /// <summary>
    /// At most one of Response or Chunk is set at a time; assigning either one replaces the other
    /// because both share data_.
    /// </summary>
    public sealed class DownloadResponse : Google.Protobuf.IMessage<DownloadResponse>, Google.Protobuf.IMessage, System.IEquatable<DownloadResponse>, Google.Protobuf.IDeepCloneable<DownloadResponse> {
        /// <summary>
        /// Holds fields read from the wire that this type does not declare, so writing the message
        /// back out does not lose them; stays null until such a field is seen.
        /// </summary>
        private Google.Protobuf.UnknownFieldSet _unknownFields;
        public const int ResponseFieldNumber = 1;
        public const int ChunkFieldNumber = 2;
        /// <summary>
        /// Stores whichever oneof member is active, typed as object; it is only cast back after
        /// dataCase_ confirms the kind.
        /// </summary>
        private object data_;
        /// <summary>
        /// Defaults to None (0), so a new message has no member set and serializes to zero bytes
        /// unless unknown fields exist.
        /// </summary>
        private DownloadResponse.DataOneofCase dataCase_;
        [System.Diagnostics.DebuggerNonUserCode]
        public static Google.Protobuf.MessageParser<DownloadResponse> Parser {
            get {
                return _parser;
            }
        }
        [System.Diagnostics.DebuggerNonUserCode]
        public static Google.Protobuf.Reflection.MessageDescriptor Descriptor {
            get {
                return FileHostingReflection.Descriptor.MessageTypes[2];
            }
        }
        [System.Diagnostics.DebuggerNonUserCode]
        Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor {
            get {
                return Descriptor;
            }
        }
        [System.Diagnostics.DebuggerNonUserCode]
        public DownloadResponse() {
        }
        [System.Diagnostics.DebuggerNonUserCode]
        public DownloadResponse(DownloadResponse other) : this() {
            switch (other.DataCase) {
            case DownloadResponse.DataOneofCase.Response:
                Response = other.Response.Clone();
                break;
            case DownloadResponse.DataOneofCase.Chunk:
                Chunk = other.Chunk.Clone();
                break;
            }
            _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        public DownloadResponse Clone() {
            return new DownloadResponse(this);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        public DownloadResponse.Types.Response Response {
            get {
                if (dataCase_ != DownloadResponse.DataOneofCase.Response) {
                    return null;
                }
                return (DownloadResponse.Types.Response)data_;
            }
            // A null value clears the oneof to None; a non-null value overwrites any Chunk held in
            // data_ and switches the case to Response.
            set {
                data_ = value;
                dataCase_ = value == null ? DownloadResponse.DataOneofCase.None : DownloadResponse.DataOneofCase.Response;
            }
        }
        [System.Diagnostics.DebuggerNonUserCode]
        public DownloadResponse.Types.Chunk Chunk {
            get {
                if (dataCase_ != DownloadResponse.DataOneofCase.Chunk) {
                    return null;
                }
                return (DownloadResponse.Types.Chunk)data_;
            }
            set {
                data_ = value;
                dataCase_ = value == null ? DownloadResponse.DataOneofCase.None : DownloadResponse.DataOneofCase.Chunk;
            }
        }
        [System.Diagnostics.DebuggerNonUserCode]
        public DownloadResponse.DataOneofCase DataCase {
            get {
                return dataCase_;
            }
        }
        [System.Diagnostics.DebuggerNonUserCode]
        public void ClearData() {
            dataCase_ = DownloadResponse.DataOneofCase.None;
            data_ = null;
        }
        [System.Diagnostics.DebuggerNonUserCode]
        public override bool Equals(object other) {
            return Equals(other as DownloadResponse);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        public bool Equals(DownloadResponse other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            if (!object.Equals(Response, other.Response)) {
                return false;
            }
            if (!object.Equals(Chunk, other.Chunk)) {
                return false;
            }
            // This check also makes sure both messages agree on which member is active, including
            // both being None.
            if (DataCase != other.DataCase) {
                return false;
            }
            return object.Equals(_unknownFields, other._unknownFields);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        public override int GetHashCode() {
            int hash = 1;
            if (dataCase_ == DownloadResponse.DataOneofCase.Response) {
                hash ^= Response.GetHashCode();
            }
            if (dataCase_ == DownloadResponse.DataOneofCase.Chunk) {
                hash ^= Chunk.GetHashCode();
            }
            hash ^= (int)dataCase_;
            if (_unknownFields != null) {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }
        [System.Diagnostics.DebuggerNonUserCode]
        public override string ToString() {
            return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        public void WriteTo(Google.Protobuf.CodedOutputStream output) {
            if (dataCase_ == DownloadResponse.DataOneofCase.Response) {
                // Tag 10 is field number 1 shifted left by three bits, combined with wire type 2
                // (length-delimited); 18 likewise stands for field 2.
                output.WriteRawTag(10);
                output.WriteMessage(Response);
            }
            if (dataCase_ == DownloadResponse.DataOneofCase.Chunk) {
                output.WriteRawTag(18);
                output.WriteMessage(Chunk);
            }
            if (_unknownFields != null) {
                _unknownFields.WriteTo(output);
            }
        }
        [System.Diagnostics.DebuggerNonUserCode]
        public int CalculateSize() {
            int size = 0;
            if (dataCase_ == DownloadResponse.DataOneofCase.Response) {
                // One byte for the tag plus ComputeMessageSize, which counts the varint length
                // prefix and the sub-message body.
                size += 1 + Google.Protobuf.CodedOutputStream.ComputeMessageSize(Response);
            }
            if (dataCase_ == DownloadResponse.DataOneofCase.Chunk) {
                size += 1 + Google.Protobuf.CodedOutputStream.ComputeMessageSize(Chunk);
            }
            if (_unknownFields != null) {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }
        [System.Diagnostics.DebuggerNonUserCode]
        public void MergeFrom(DownloadResponse other) {
            if (other == null) {
                return;
            }
            // When other is None, neither branch runs and only its unknown fields are merged, so
            // this message keeps its current member.
            switch (other.DataCase) {
            case DownloadResponse.DataOneofCase.Response:
                if (Response == null) {
                    Response = new DownloadResponse.Types.Response();
                }
                Response.MergeFrom(other.Response);
                break;
            case DownloadResponse.DataOneofCase.Chunk:
                if (Chunk == null) {
                    Chunk = new DownloadResponse.Types.Chunk();
                }
                Chunk.MergeFrom(other.Chunk);
                break;
            }
            // Combines both unknown field sets; the result stays null only when both inputs are
            // null.
            _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        public void MergeFrom(Google.Protobuf.CodedInputStream input) {
            uint tag;
            while ((tag = input.ReadTag()) != 0u) {
                switch (tag) {
                case 10: {
                    DownloadResponse.Types.Response responseBuilder = new DownloadResponse.Types.Response();
                    // Copying the existing member into the builder first means a second occurrence
                    // of field 1 adds to the first rather than replacing it; if Chunk was active,
                    // this is skipped and the Response replaces it.
                    if (dataCase_ == DownloadResponse.DataOneofCase.Response) {
                        responseBuilder.MergeFrom(Response);
                    }
                    // ReadMessage reads the length prefix and limits parsing to that many bytes,
                    // then calls the builder's own MergeFrom.
                    input.ReadMessage(responseBuilder);
                    Response = responseBuilder;
                    break;
                }
                case 18: {
                    DownloadResponse.Types.Chunk chunkBuilder = new DownloadResponse.Types.Chunk();
                    if (dataCase_ == DownloadResponse.DataOneofCase.Chunk) {
                        chunkBuilder.MergeFrom(Chunk);
                    }
                    input.ReadMessage(chunkBuilder);
                    Chunk = chunkBuilder;
                    break;
                }
                default:
                    // MergeFieldFrom reads the field body for the last tag read and stores it, so
                    // unknown fields advance the stream and are not dropped.
                    _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                    break;
                }
            }
        }
        /// <summary>
        /// The factory passed to the parser creates an empty message for each parse.
        /// </summary>
        private static readonly Google.Protobuf.MessageParser<DownloadResponse> _parser = new Google.Protobuf.MessageParser<DownloadResponse>(new System.Func<DownloadResponse>(() => {
            return new DownloadResponse();
        } ));
        [System.Diagnostics.DebuggerNonUserCode]
        public static class Types {
            /// <summary>
            /// Carries one piece of downloaded data; Last set to true marks the final piece.
            /// </summary>
            public sealed class Chunk : Google.Protobuf.IMessage<DownloadResponse.Types.Chunk>, Google.Protobuf.IMessage, System.IEquatable<DownloadResponse.Types.Chunk>, Google.Protobuf.IDeepCloneable<DownloadResponse.Types.Chunk> {
                private Google.Protobuf.UnknownFieldSet _unknownFields;
                public const int DataFieldNumber = 1;
                public const int LastFieldNumber = 2;
                /// <summary>
                /// Defaults to false, which WriteTo leaves out of the encoding.
                /// </summary>
                private bool last_;
                [System.Diagnostics.DebuggerNonUserCode]
                public static Google.Protobuf.MessageParser<DownloadResponse.Types.Chunk> Parser {
                    get {
                        return _parser;
                    }
                }
                [System.Diagnostics.DebuggerNonUserCode]
                public static Google.Protobuf.Reflection.MessageDescriptor Descriptor {
                    get {
                        // Index 0 in NestedTypes must match Chunk's position among the nested
                        // types in the descriptor.
                        return DownloadResponse.Descriptor.NestedTypes[0];
                    }
                }
                [System.Diagnostics.DebuggerNonUserCode]
                Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor {
                    get {
                        return Descriptor;
                    }
                }
                /// <summary>
                /// Starts as Empty, so Data is never null and length checks on it never throw.
                /// </summary>
                private Google.Protobuf.ByteString data_ = Google.Protobuf.ByteString.Empty;
                [System.Diagnostics.DebuggerNonUserCode]
                public Chunk() {
                }
                [System.Diagnostics.DebuggerNonUserCode]
                public Chunk(DownloadResponse.Types.Chunk other) : this() {
                    // Shares the ByteString reference; Google.Protobuf's ByteString is immutable,
                    // so the copy and the source cannot change each other's bytes.
                    data_ = other.data_;
                    last_ = other.last_;
                    _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
                }
                [System.Diagnostics.DebuggerNonUserCode]
                public DownloadResponse.Types.Chunk Clone() {
                    return new DownloadResponse.Types.Chunk(this);
                }
                [System.Diagnostics.DebuggerNonUserCode]
                public Google.Protobuf.ByteString Data {
                    get {
                        return data_;
                    }
                    set {
                        // CheckNotNull throws ArgumentNullException for null; clear the data by
                        // assigning ByteString.Empty.
                        data_ = Google.Protobuf.ProtoPreconditions.CheckNotNull<Google.Protobuf.ByteString>(value, "value");
                    }
                }
                [System.Diagnostics.DebuggerNonUserCode]
                public bool Last {
                    get {
                        return last_;
                    }
                    set {
                        last_ = value;
                    }
                }
                [System.Diagnostics.DebuggerNonUserCode]
                public override bool Equals(object other) {
                    return Equals(other as DownloadResponse.Types.Chunk);
                }
                [System.Diagnostics.DebuggerNonUserCode]
                public bool Equals(DownloadResponse.Types.Chunk other) {
                    if (ReferenceEquals(other, null)) {
                        return false;
                    }
                    if (ReferenceEquals(other, this)) {
                        return true;
                    }
                    // ByteString's operators compare content, so two chunks holding equal bytes in
                    // separate instances are equal.
                    if (Data != other.Data) {
                        return false;
                    }
                    if (Last != other.Last) {
                        return false;
                    }
                    return object.Equals(_unknownFields, other._unknownFields);
                }
                [System.Diagnostics.DebuggerNonUserCode]
                public override int GetHashCode() {
                    int hash = 1;
                    if (Data.Length != 0) {
                        hash ^= Data.GetHashCode();
                    }
                    if (Last) {
                        hash ^= Last.GetHashCode();
                    }
                    if (_unknownFields != null) {
                        hash ^= _unknownFields.GetHashCode();
                    }
                    return hash;
                }
                [System.Diagnostics.DebuggerNonUserCode]
                public override string ToString() {
                    return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
                }
                [System.Diagnostics.DebuggerNonUserCode]
                public void WriteTo(Google.Protobuf.CodedOutputStream output) {
                    if (Data.Length != 0) {
                        output.WriteRawTag(10);
                        output.WriteBytes(Data);
                    }
                    if (Last) {
                        // Tag 16 is field 2 with wire type 0 (varint); a true bool is written as
                        // the single byte 1.
                        output.WriteRawTag(16);
                        output.WriteBool(Last);
                    }
                    if (_unknownFields != null) {
                        _unknownFields.WriteTo(output);
                    }
                }
                [System.Diagnostics.DebuggerNonUserCode]
                public int CalculateSize() {
                    int size = 0;
                    if (Data.Length != 0) {
                        size += 1 + Google.Protobuf.CodedOutputStream.ComputeBytesSize(Data);
                    }
                    if (Last) {
                        // Always two bytes: one for tag 16 and one for the varint 1.
                        size += 2;
                    }
                    if (_unknownFields != null) {
                        size += _unknownFields.CalculateSize();
                    }
                    return size;
                }
                [System.Diagnostics.DebuggerNonUserCode]
                public void MergeFrom(DownloadResponse.Types.Chunk other) {
                    if (other == null) {
                        return;
                    }
                    if (other.Data.Length != 0) {
                        Data = other.Data;
                    }
                    if (other.Last) {
                        Last = other.Last;
                    }
                    _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
                }
                [System.Diagnostics.DebuggerNonUserCode]
                public void MergeFrom(Google.Protobuf.CodedInputStream input) {
                    uint tag;
                    while ((tag = input.ReadTag()) != 0u) {
                        switch (tag) {
                        case 10:
                            Data = input.ReadBytes();
                            break;
                        case 16:
                            Last = input.ReadBool();
                            break;
                        default:
                            _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                            break;
                        }
                    }
                }
                private static readonly Google.Protobuf.MessageParser<DownloadResponse.Types.Chunk> _parser = new Google.Protobuf.MessageParser<DownloadResponse.Types.Chunk>(new System.Func<DownloadResponse.Types.Chunk>(() => {
                    return new DownloadResponse.Types.Chunk();
                } ));
            }
            /// <summary>
            /// Declares no fields of its own. Its whole content is the unknown field set, so
            /// equality, hashing, size and encoding all depend only on that set.
            /// </summary>
            public sealed class Response : Google.Protobuf.IMessage<DownloadResponse.Types.Response>, Google.Protobuf.IMessage, System.IEquatable<DownloadResponse.Types.Response>, Google.Protobuf.IDeepCloneable<DownloadResponse.Types.Response> {
                private Google.Protobuf.UnknownFieldSet _unknownFields;
                [System.Diagnostics.DebuggerNonUserCode]
                public static Google.Protobuf.MessageParser<DownloadResponse.Types.Response> Parser {
                    get {
                        return _parser;
                    }
                }
                [System.Diagnostics.DebuggerNonUserCode]
                public static Google.Protobuf.Reflection.MessageDescriptor Descriptor {
                    get {
                        // Index 1 in NestedTypes must match Response's position among the nested
                        // types in the descriptor.
                        return DownloadResponse.Descriptor.NestedTypes[1];
                    }
                }
                [System.Diagnostics.DebuggerNonUserCode]
                Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor {
                    get {
                        return Descriptor;
                    }
                }
                [System.Diagnostics.DebuggerNonUserCode]
                public Response() {
                }
                [System.Diagnostics.DebuggerNonUserCode]
                public Response(DownloadResponse.Types.Response other) : this() {
                    _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
                }
                [System.Diagnostics.DebuggerNonUserCode]
                public DownloadResponse.Types.Response Clone() {
                    return new DownloadResponse.Types.Response(this);
                }
                [System.Diagnostics.DebuggerNonUserCode]
                public override bool Equals(object other) {
                    return Equals(other as DownloadResponse.Types.Response);
                }
                [System.Diagnostics.DebuggerNonUserCode]
                public bool Equals(DownloadResponse.Types.Response other) {
                    if (ReferenceEquals(other, null)) {
                        return false;
                    }
                    if (ReferenceEquals(other, this)) {
                        return true;
                    }
                    return object.Equals(_unknownFields, other._unknownFields);
                }
                [System.Diagnostics.DebuggerNonUserCode]
                public override int GetHashCode() {
                    int hash = 1;
                    if (_unknownFields != null) {
                        hash ^= _unknownFields.GetHashCode();
                    }
                    return hash;
                }
                [System.Diagnostics.DebuggerNonUserCode]
                public override string ToString() {
                    return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
                }
                [System.Diagnostics.DebuggerNonUserCode]
                public void WriteTo(Google.Protobuf.CodedOutputStream output) {
                    if (_unknownFields != null) {
                        _unknownFields.WriteTo(output);
                    }
                }
                [System.Diagnostics.DebuggerNonUserCode]
                public int CalculateSize() {
                    int size = 0;
                    if (_unknownFields != null) {
                        size += _unknownFields.CalculateSize();
                    }
                    return size;
                }
                [System.Diagnostics.DebuggerNonUserCode]
                public void MergeFrom(DownloadResponse.Types.Response other) {
                    if (other == null) {
                        return;
                    }
                    _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
                }
                [System.Diagnostics.DebuggerNonUserCode]
                public void MergeFrom(Google.Protobuf.CodedInputStream input) {
                    // Every tag is treated as unknown. The tag value itself is not kept because
                    // MergeFieldFrom works from the last tag the input read.
                    while (input.ReadTag() != 0u) {
                        _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                    }
                }
                private static readonly Google.Protobuf.MessageParser<DownloadResponse.Types.Response> _parser = new Google.Protobuf.MessageParser<DownloadResponse.Types.Response>(new System.Func<DownloadResponse.Types.Response>(() => {
                    return new DownloadResponse.Types.Response();
                } ));
            }
        }
        /// <summary>
        /// Each value equals the field number of its member, and None (0) means nothing is set;
        /// GetHashCode also mixes these numbers into the hash.
        /// </summary>
        public enum DataOneofCase : int {
            None = 0,
            Response = 1,
            Chunk = 2,
        }
    }
}
