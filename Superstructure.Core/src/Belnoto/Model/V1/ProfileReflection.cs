#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Belnoto.Model.V1 {

  /// <summary>Holder for reflection information generated from belnoto/model/v1/profile.proto</summary>
  public static partial class ProfileReflection {
    #region Descriptor
    /// <summary>File descriptor for belnoto/model/v1/profile.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // No null check or lazy creation is needed here, because the runtime finishes the static
      // constructor before any static member is read. Every call therefore returns the same
      // FileDescriptor instance. If the constructor threw, for example on a malformed Base64
      // string, this getter throws TypeInitializationException instead, on that access and on
      // every later one.
      get { return descriptor; }
    }
    /// <summary>
    /// This is the only state in the class. Within this file, only the static constructor assigns
    /// it, and it does so once. After that the reflection data is only read, so callers share a
    /// single descriptor and do not build their own copies.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this once per application domain, under its own lock, the first time the
    /// class is touched. Concurrent first callers wait for it to finish, so decoding and descriptor
    /// construction happen exactly once. That cost is paid on first use, not at program start.
    /// </summary>
    static ProfileReflection() {
      // The literal chunks are joined into one Base64 string and decoded into the serialized
      // file-descriptor bytes that FromGeneratedCode parses. The bytes and the type table below
      // describe the same messages in the same order, so editing a single chunk breaks either the
      // Base64 padding or the schema. FromBase64String throws FormatException on a bad length or
      // an invalid character, and that exception surfaces as TypeInitializationException.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Ch1zcHJzdHIvbW9kZWwvdjEvcHJvZmlsZS5wcm90bxIPc3Byc3RyLm1vZGVs",
            "LnYxIioKDFByb2ZpbGVQb2ludBIMCgR5X21tGAEgASgBEgwKBHpfbW0YAiAB",
            "KAEiNwoQUHJvZmlsZVJlY3RhbmdsZRIQCgh3aWR0aF9tbRgBIAEoARIRCglo",
            "ZWlnaHRfbW0YAiABKAEiJAoNUHJvZmlsZUNpcmNsZRITCgtkaWFtZXRlcl9t",
            "bRgBIAEoASI1Cg5Qcm9maWxlRWxsaXBzZRIQCgh3aWR0aF9tbRgBIAEoARIR",
            "CgloZWlnaHRfbW0YAiABKAEigwEKDVByb2ZpbGVJU2hhcGUSEQoJaGVpZ2h0",
            "X21tGAEgASgBEhAKCHdpZHRoX21tGAIgASgBEhsKE2ZsYW5nZV90aGlja25l",
            "c3NfbW0YAyABKAESGAoQd2ViX3RoaWNrbmVzc19tbRgEIAEoARIWCg5yb290",
            "X3JhZGl1c19tbRgFIAEoASK/AQoOUHJvZmlsZUN1c3RvbUkSEQoJaGVpZ2h0",
            "X21tGAEgASgBEhsKE3RvcF9mbGFuZ2Vfd2lkdGhfbW0YAiABKAESHgoWYm90",
            "dG9tX2ZsYW5nZV93aWR0aF9tbRgDIAEoARIfChd0b3BfZmxhbmdlX3RoaWNr",
            "bmVzc19tbRgEIAEoARIiChpib3R0b21fZmxhbmdlX3RoaWNrbmVzc19tbRgF",
            "IAEoARIYChB3ZWJfdGhpY2tuZXNzX21tGAYgASgBIoABCgpQcm9maWxlVGVl",
            "EhEKCWhlaWdodF9tbRgBIAEoARIQCgh3aWR0aF9tbRgCIAEoARIbChNmbGFu",
            "Z2VfdGhpY2tuZXNzX21tGAMgASgBEhgKEHdlYl90aGlja25lc3NfbW0YBCAB",
            "KAESFgoOcm9vdF9yYWRpdXNfbW0YBSABKAEihAEKDlByb2ZpbGVDaGFubmVs",
            "EhEKCWhlaWdodF9tbRgBIAEoARIQCgh3aWR0aF9tbRgCIAEoARIYChB3ZWJf",
            "dGhpY2tuZXNzX21tGAMgASgBEhsKE2ZsYW5nZV90aGlja25lc3NfbW0YBCAB",
            "KAESFgoOcm9vdF9yYWRpdXNfbW0YBSABKAEimQEKDFByb2ZpbGVBbmdsZRIR",
            "CgloZWlnaHRfbW0YASABKAESEAoId2lkdGhfbW0YAiABKAESGAoQd2ViX3Ro",
            "aWNrbmVzc19tbRgDIAEoARIbChNmbGFuZ2VfdGhpY2tuZXNzX21tGAQgASgB",
            "EhYKDnJvb3RfcmFkaXVzX21tGAUgASgBEhUKDXRvZV9yYWRpdXNfbW0YBiAB",
            "KAEiewoNUHJvZmlsZUNTaGFwZRIRCgloZWlnaHRfbW0YASABKAESEAoId2lk",
            "dGhfbW0YAiABKAESGAoQd2ViX3RoaWNrbmVzc19tbRgDIAEoARIbChNmbGFu",
            "Z2VfdGhpY2tuZXNzX21tGAQgASgBEg4KBmxpcF9tbRgFIAEoASKgAQoNUHJv",
            "ZmlsZVpTaGFwZRIRCgloZWlnaHRfbW0YASABKAESGwoTdG9wX2ZsYW5nZV93",
            "aWR0aF9tbRgCIAEoARIeChZib3R0b21fZmxhbmdlX3dpZHRoX21tGAMgASgB",
            "EhQKDHRoaWNrbmVzc19tbRgEIAEoARISCgp0b3BfbGlwX21tGAUgASgBEhUK",
            "DWJvdHRvbV9saXBfbW0YBiABKAEibgoQUHJvZmlsZUNydWNpZm9ybRIRCglo",
            "ZWlnaHRfbW0YASABKAESEAoId2lkdGhfbW0YAiABKAESGwoTZmxhbmdlX3Ro",
            "aWNrbmVzc19tbRgDIAEoARIYChB3ZWJfdGhpY2tuZXNzX21tGAQgASgBIlQK",
            "EFByb2ZpbGVUcmFwZXpvaWQSFAoMdG9wX3dpZHRoX21tGAEgASgBEhcKD2Jv",
            "dHRvbV93aWR0aF9tbRgCIAEoARIRCgloZWlnaHRfbW0YAyABKAEiQgoVUHJv",
            "ZmlsZUNpcmN1bGFySG9sbG93EhMKC2RpYW1ldGVyX21tGAEgASgBEhQKDHRo",
            "aWNrbmVzc19tbRgCIAEoASJsChhQcm9maWxlUmVjdGFuZ3VsYXJIb2xsb3cS",
            "EAoId2lkdGhfbW0YASABKAESEQoJaGVpZ2h0X21tGAIgASgBEhQKDHRoaWNr",
            "bmVzc19tbRgDIAEoAUoECAQQBVIPb3V0ZXJfcmFkaXVzX21tIlEKFFByb2Zp",
            "bGVFbGxpcHNlSG9sbG93EhAKCHdpZHRoX21tGAEgASgBEhEKCWhlaWdodF9t",
            "bRgCIAEoARIUCgx0aGlja25lc3NfbW0YAyABKAEibQoXUHJvZmlsZVJvdW5k",
            "ZWRSZWN0YW5nbGUSEAoId2lkdGhfbW0YASABKAESEQoJaGVpZ2h0X21tGAIg",
            "ASgBEhUKDWZsYXRfd2lkdGhfbW0YAyABKAESFgoOZmxhdF9oZWlnaHRfbW0Y",
            "BCABKAEipAEKH1Byb2ZpbGVSb3VuZGVkUmVjdGFuZ3VsYXJIb2xsb3cSEAoI",
            "d2lkdGhfbW0YASABKAESEQoJaGVpZ2h0X21tGAIgASgBEhUKDWZsYXRfd2lk",
            "dGhfbW0YAyABKAESFgoOZmxhdF9oZWlnaHRfbW0YBCABKAESFAoMdGhpY2tu",
            "ZXNzX21tGAUgASgBEhcKD2lubmVyX3JhZGl1c19tbRgGIAEoASK4AQoSUHJv",
            "ZmlsZURvdWJsZUFuZ2xlEhEKCWhlaWdodF9tbRgBIAEoARIQCgh3aWR0aF9t",
            "bRgCIAEoARIYChB3ZWJfdGhpY2tuZXNzX21tGAMgASgBEhsKE2ZsYW5nZV90",
            "aGlja25lc3NfbW0YBCABKAESFwoPYmFja190b19iYWNrX21tGAUgASgBEhYK",
            "DnJvb3RfcmFkaXVzX21tGAYgASgBEhUKDXRvZV9yYWRpdXNfbW0YByABKAEi",
            "uAEKFFByb2ZpbGVEb3VibGVDaGFubmVsEhEKCWhlaWdodF9tbRgBIAEoARIQ",
            "Cgh3aWR0aF9tbRgCIAEoARIYChB3ZWJfdGhpY2tuZXNzX21tGAMgASgBEhsK",
            "E2ZsYW5nZV90aGlja25lc3NfbW0YBCABKAESFwoPYmFja190b19iYWNrX21t",
            "GAUgASgBEhYKDnJvb3RfcmFkaXVzX21tGAYgASgBEhMKC29yaWVudGF0aW9u",
            "GAcgASgNIm8KEFByb2ZpbGVQZXJpbWV0ZXISLAoFb3V0ZXIYASADKAsyHS5z",
            "cHJzdHIubW9kZWwudjEuUHJvZmlsZVBvaW50Ei0KBXZvaWRzGAIgAygLMh4u",
            "c3Byc3RyLm1vZGVsLnYxLlBlcmltZXRlclZvaWQiPwoNUGVyaW1ldGVyVm9p",
            "ZBIuCgdvdXRsaW5lGAEgAygLMh0uc3Byc3RyLm1vZGVsLnYxLlByb2ZpbGVQ",
            "b2ludCJFChBQcm9maWxlQ2F0YWxvZ3VlEg8KB2NhdGFsb2cYASABKA0SDwoH",
            "dmFyaWFudBgCIAEoDRIPCgd2ZXJzaW9uGAMgASgNItgJCgdQcm9maWxlEjYK",
            "CXJlY3RhbmdsZRgBIAEoCzIhLnNwcnN0ci5tb2RlbC52MS5Qcm9maWxlUmVj",
            "dGFuZ2xlSAASMAoGY2lyY2xlGAIgASgLMh4uc3Byc3RyLm1vZGVsLnYxLlBy",
            "b2ZpbGVDaXJjbGVIABIyCgdlbGxpcHNlGAMgASgLMh8uc3Byc3RyLm1vZGVs",
            "LnYxLlByb2ZpbGVFbGxpcHNlSAASMQoHaV9zaGFwZRgEIAEoCzIeLnNwcnN0",
            "ci5tb2RlbC52MS5Qcm9maWxlSVNoYXBlSAASMwoIY3VzdG9tX2kYBSABKAsy",
            "Hy5zcHJzdHIubW9kZWwudjEuUHJvZmlsZUN1c3RvbUlIABIqCgN0ZWUYBiAB",
            "KAsyGy5zcHJzdHIubW9kZWwudjEuUHJvZmlsZVRlZUgAEjIKB2NoYW5uZWwY",
            "ByABKAsyHy5zcHJzdHIubW9kZWwudjEuUHJvZmlsZUNoYW5uZWxIABIuCgVh",
            "bmdsZRgIIAEoCzIdLnNwcnN0ci5tb2RlbC52MS5Qcm9maWxlQW5nbGVIABIx",
            "CgdjX3NoYXBlGAkgASgLMh4uc3Byc3RyLm1vZGVsLnYxLlByb2ZpbGVDU2hh",
            "cGVIABIxCgd6X3NoYXBlGAogASgLMh4uc3Byc3RyLm1vZGVsLnYxLlByb2Zp",
            "bGVaU2hhcGVIABI2CgljcnVjaWZvcm0YCyABKAsyIS5zcHJzdHIubW9kZWwu",
            "djEuUHJvZmlsZUNydWNpZm9ybUgAEjYKCXRyYXBlem9pZBgMIAEoCzIhLnNw",
            "cnN0ci5tb2RlbC52MS5Qcm9maWxlVHJhcGV6b2lkSAASQQoPY2lyY3VsYXJf",
            "aG9sbG93GA0gASgLMiYuc3Byc3RyLm1vZGVsLnYxLlByb2ZpbGVDaXJjdWxh",
            "ckhvbGxvd0gAEkcKEnJlY3Rhbmd1bGFyX2hvbGxvdxgOIAEoCzIpLnNwcnN0",
            "ci5tb2RlbC52MS5Qcm9maWxlUmVjdGFuZ3VsYXJIb2xsb3dIABI/Cg5lbGxp",
            "cHNlX2hvbGxvdxgPIAEoCzIlLnNwcnN0ci5tb2RlbC52MS5Qcm9maWxlRWxs",
            "aXBzZUhvbGxvd0gAEkUKEXJvdW5kZWRfcmVjdGFuZ2xlGBAgASgLMiguc3By",
            "c3RyLm1vZGVsLnYxLlByb2ZpbGVSb3VuZGVkUmVjdGFuZ2xlSAASVgoacm91",
            "bmRlZF9yZWN0YW5ndWxhcl9ob2xsb3cYESABKAsyMC5zcHJzdHIubW9kZWwu",
            "djEuUHJvZmlsZVJvdW5kZWRSZWN0YW5ndWxhckhvbGxvd0gAEjsKDGRvdWJs",
            "ZV9hbmdsZRgSIAEoCzIjLnNwcnN0ci5tb2RlbC52MS5Qcm9maWxlRG91Ymxl",
            "QW5nbGVIABI/Cg5kb3VibGVfY2hhbm5lbBgTIAEoCzIlLnNwcnN0ci5tb2Rl",
            "bC52MS5Qcm9maWxlRG91YmxlQ2hhbm5lbEgAEjYKCXBlcmltZXRlchgUIAEo",
            "CzIhLnNwcnN0ci5tb2RlbC52MS5Qcm9maWxlUGVyaW1ldGVySAASNgoJY2F0",
            "YWxvZ3VlGBUgASgLMiEuc3Byc3RyLm1vZGVsLnYxLlByb2ZpbGVDYXRhbG9n",
            "dWVIAEIHCgVzaGFwZSIvChFMaW5lU2VjdGlvbk9mZnNldBIMCgR5X21tGAEg",
            "ASgBEgwKBHpfbW0YAiABKAEiKQoUU3VyZmFjZVNlY3Rpb25PZmZzZXQSEQoJ",
            "bm9ybWFsX21tGAEgASgBIn0KDkNhdGFsb2d1ZUVudHJ5Eg8KB2NhdGFsb2cY",
            "ASABKA0SDwoHdmFyaWFudBgCIAEoDRIPCgd2ZXJzaW9uGAMgASgNEg0KBWxh",
            "YmVsGAQgASgJEikKB3Byb2ZpbGUYBSABKAsyGC5zcHJzdHIubW9kZWwudjEu",
            "UHJvZmlsZSJEChBDYXRhbG9ndWVMaWJyYXJ5EjAKB2VudHJpZXMYASADKAsy",
            "Hy5zcHJzdHIubW9kZWwudjEuQ2F0YWxvZ3VlRW50cnliBnByb3RvMw=="));
      // The empty FileDescriptor array means the schema bytes name no other file as a dependency,
      // so every message type they refer to must be declared in these bytes. The outer
      // GeneratedClrTypeInfo has null enums and null extensions, and its list holds one entry per
      // top-level message. The library pairs those entries with the messages by position, and
      // pairs each property-name array with that message's fields by position too. Adding,
      // removing or reordering an entry without the matching schema change misbinds accessors or
      // fails here. Profile is the only entry with a oneof name, Shape. Every other entry passes
      // null for oneofs, nested enums, extensions and nested types.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Model.V1.ProfilePoint), global::Belnoto.Model.V1.ProfilePoint.Parser, new[]{ "YMm", "ZMm" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Model.V1.ProfileRectangle), global::Belnoto.Model.V1.ProfileRectangle.Parser, new[]{ "WidthMm", "HeightMm" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Model.V1.ProfileCircle), global::Belnoto.Model.V1.ProfileCircle.Parser, new[]{ "DiameterMm" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Model.V1.ProfileEllipse), global::Belnoto.Model.V1.ProfileEllipse.Parser, new[]{ "WidthMm", "HeightMm" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Model.V1.ProfileIShape), global::Belnoto.Model.V1.ProfileIShape.Parser, new[]{ "HeightMm", "WidthMm", "FlangeThicknessMm", "WebThicknessMm", "RootRadiusMm" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Model.V1.ProfileCustomI), global::Belnoto.Model.V1.ProfileCustomI.Parser, new[]{ "HeightMm", "TopFlangeWidthMm", "BottomFlangeWidthMm", "TopFlangeThicknessMm", "BottomFlangeThicknessMm", "WebThicknessMm" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Model.V1.ProfileTee), global::Belnoto.Model.V1.ProfileTee.Parser, new[]{ "HeightMm", "WidthMm", "FlangeThicknessMm", "WebThicknessMm", "RootRadiusMm" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Model.V1.ProfileChannel), global::Belnoto.Model.V1.ProfileChannel.Parser, new[]{ "HeightMm", "WidthMm", "WebThicknessMm", "FlangeThicknessMm", "RootRadiusMm" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Model.V1.ProfileAngle), global::Belnoto.Model.V1.ProfileAngle.Parser, new[]{ "HeightMm", "WidthMm", "WebThicknessMm", "FlangeThicknessMm", "RootRadiusMm", "ToeRadiusMm" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Model.V1.ProfileCShape), global::Belnoto.Model.V1.ProfileCShape.Parser, new[]{ "HeightMm", "WidthMm", "WebThicknessMm", "FlangeThicknessMm", "LipMm" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Model.V1.ProfileZShape), global::Belnoto.Model.V1.ProfileZShape.Parser, new[]{ "HeightMm", "TopFlangeWidthMm", "BottomFlangeWidthMm", "ThicknessMm", "TopLipMm", "BottomLipMm" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Model.V1.ProfileCruciform), global::Belnoto.Model.V1.ProfileCruciform.Parser, new[]{ "HeightMm", "WidthMm", "FlangeThicknessMm", "WebThicknessMm" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Model.V1.ProfileTrapezoid), global::Belnoto.Model.V1.ProfileTrapezoid.Parser, new[]{ "TopWidthMm", "BottomWidthMm", "HeightMm" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Model.V1.ProfileCircularHollow), global::Belnoto.Model.V1.ProfileCircularHollow.Parser, new[]{ "DiameterMm", "ThicknessMm" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Model.V1.ProfileRectangularHollow), global::Belnoto.Model.V1.ProfileRectangularHollow.Parser, new[]{ "WidthMm", "HeightMm", "ThicknessMm" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Model.V1.ProfileEllipseHollow), global::Belnoto.Model.V1.ProfileEllipseHollow.Parser, new[]{ "WidthMm", "HeightMm", "ThicknessMm" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Model.V1.ProfileRoundedRectangle), global::Belnoto.Model.V1.ProfileRoundedRectangle.Parser, new[]{ "WidthMm", "HeightMm", "FlatWidthMm", "FlatHeightMm" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Model.V1.ProfileRoundedRectangularHollow), global::Belnoto.Model.V1.ProfileRoundedRectangularHollow.Parser, new[]{ "WidthMm", "HeightMm", "FlatWidthMm", "FlatHeightMm", "ThicknessMm", "InnerRadiusMm" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Model.V1.ProfileDoubleAngle), global::Belnoto.Model.V1.ProfileDoubleAngle.Parser, new[]{ "HeightMm", "WidthMm", "WebThicknessMm", "FlangeThicknessMm", "BackToBackMm", "RootRadiusMm", "ToeRadiusMm" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Model.V1.ProfileDoubleChannel), global::Belnoto.Model.V1.ProfileDoubleChannel.Parser, new[]{ "HeightMm", "WidthMm", "WebThicknessMm", "FlangeThicknessMm", "BackToBackMm", "RootRadiusMm", "Orientation" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Model.V1.ProfilePerimeter), global::Belnoto.Model.V1.ProfilePerimeter.Parser, new[]{ "Outer", "Voids" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Model.V1.PerimeterVoid), global::Belnoto.Model.V1.PerimeterVoid.Parser, new[]{ "Outline" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Model.V1.ProfileCatalogue), global::Belnoto.Model.V1.ProfileCatalogue.Parser, new[]{ "Catalog", "Variant", "Version" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Model.V1.Profile), global::Belnoto.Model.V1.Profile.Parser, new[]{ "Rectangle", "Circle", "Ellipse", "IShape", "CustomI", "Tee", "Channel", "Angle", "CShape", "ZShape", "Cruciform", "Trapezoid", "CircularHollow", "RectangularHollow", "EllipseHollow", "RoundedRectangle", "RoundedRectangularHollow", "DoubleAngle", "DoubleChannel", "Perimeter", "Catalogue" }, new[]{ "Shape" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Model.V1.LineSectionOffset), global::Belnoto.Model.V1.LineSectionOffset.Parser, new[]{ "YMm", "ZMm" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Model.V1.SurfaceSectionOffset), global::Belnoto.Model.V1.SurfaceSectionOffset.Parser, new[]{ "NormalMm" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Model.V1.CatalogueEntry), global::Belnoto.Model.V1.CatalogueEntry.Parser, new[]{ "Catalog", "Variant", "Version", "Label", "Profile" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Model.V1.CatalogueLibrary), global::Belnoto.Model.V1.CatalogueLibrary.Parser, new[]{ "Entries" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
