/*
 * Declares two protobuf enums. Their numbers are the values sent on the wire, and each
 * OriginalName attribute keeps the schema spelling of its member.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Garvovex.Proto {

  #region Enums
  /// <summary>
  /// The numbers jump from 6 to 10, so no value here equals 7 to 9 and code must not treat the
  /// values as a dense range. A field that was never set reads back as Unknown (0).
  /// </summary>
  public enum FieldAttrType {
    [pbr::OriginalName("UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("TEXT")] Text = 1,
    [pbr::OriginalName("REAL")] Real = 2,
    [pbr::OriginalName("DATE")] Date = 3,
    [pbr::OriginalName("TIME")] Time = 4,
    [pbr::OriginalName("TIMESTAMP")] Timestamp = 5,
    [pbr::OriginalName("INTERVAL")] Interval = 6,
    [pbr::OriginalName("INTEGER")] Integer = 10,
    [pbr::OriginalName("FIX")] Fix = 11,
    [pbr::OriginalName("MONEY")] Money = 12,
  }

  public enum SemanticType {
    [pbr::OriginalName("DEFAULT")] Default = 0,
    [pbr::OriginalName("UNIX_SECONDS_SINCE_1970_UTC")] UnixSecondsSince1970Utc = 1,
    [pbr::OriginalName("ISO_8601")] Iso8601 = 2,
  }

  #endregion

}
#endregion
