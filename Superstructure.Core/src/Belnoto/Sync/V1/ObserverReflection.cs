#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Belnoto.Sync.V1 {

  /// <summary>Holder for reflection information generated from belnoto/sync/v1/observer.proto</summary>
  public static class ObserverReflection {
    #region Descriptor
    /// <summary>File descriptor for belnoto/sync/v1/observer.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Reading this getter is what starts type initialization, so the first caller pays the
      // decode and link cost and later callers get the same instance. After a successful static
      // constructor the value is never null. If the constructor throws, for example on bad Base64
      // or a dependency that cannot be resolved, the runtime wraps the error in a
      // TypeInitializationException. Every later access then fails the same way for the life of
      // the process, with no retry.
      get { return descriptor; }
    }
    /// <summary>
    /// Backing store for Descriptor. The static constructor is the only place in this class that
    /// assigns it, so it is in effect write-once even though it is not marked readonly.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this at most once and blocks other threads that touch the class until it
    /// finishes, so Descriptor is never seen half built. The steps must stay in order: decode the
    /// bytes, then build the descriptor. Building it reads the Descriptor property of each
    /// dependency class, which in turn runs their own static constructors first.
    /// </summary>
    static ObserverReflection() {
      // The chunks are joined with string.Concat before anything is decoded, so where the text is
      // split between lines does not matter. Only the joined result must be valid Base64.
      // Convert.FromBase64String throws FormatException on a bad character or a wrong length, and
      // that would break the class as a whole. The bytes are a serialized descriptor in protobuf
      // wire format, so editing a chunk by hand corrupts the message and field table that
      // everything below relies on.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Ch1zcHJzdHIvc3luYy92MS9vYnNlcnZlci5wcm90bxIOc3Byc3RyLnN5bmMu",
            "djEaGXNwcnN0ci9tb2RlbC92MS9pZHMucHJvdG8aHnNwcnN0ci9tb2RlbC92",
            "MS9zbmFwc2hvdC5wcm90bxofc3Byc3RyL3N0b3JhZ2UvdjEvc3RvcmFnZS5w",
            "cm90bxoZc3Byc3RyL3N5bmMvdjEvc3luYy5wcm90byIgCg9HZXRTdGF0c1Jl",
            "cXVlc3QSDQoFbW9kZWwYASABKAki9wIKEEdldFN0YXRzUmVzcG9uc2USGAoQ",
            "cHJvdG9jb2xfdmVyc2lvbhgBIAEoDRISCgptb2RlbF9wYXRoGAIgASgJEi0K",
            "CGJyYW5jaGVzGAMgAygLMhsuc3Byc3RyLnN5bmMudjEuQnJhbmNoU3RhdHMS",
            "LAoHY2xpZW50cxgEIAMoCzIbLnNwcnN0ci5zeW5jLnYxLkNsaWVudFN0YXRz",
            "EhMKC2luYm94X2RlcHRoGAUgASgNEhYKDmluYm94X2NhcGFjaXR5GAYgASgN",
            "Eh0KFXByZXNlbmNlX3N0cmVhbV9jb3VudBgHIAEoDRIWCg5vYnNlcnZlcl9j",
            "b3VudBgIIAEoDRIwCghjb3VudGVycxgJIAEoCzIeLnNwcnN0ci5zeW5jLnYx",
            "LlNlcnZlckNvdW50ZXJzEikKBm1vZGVscxgKIAMoCzIZLnNwcnN0ci5zeW5j",
            "LnYxLk1vZGVsSW5mbxIXCg9kZXNjcmliZWRfbW9kZWwYCyABKAkiYgoJTW9k",
            "ZWxJbmZvEgwKBG5hbWUYASABKAkSEgoKbW9kZWxfdXVpZBgCIAEoDBIMCgRw",
            "YXRoGAMgASgJEhIKCmlzX2RlZmF1bHQYBCABKAgSEQoJYXZhaWxhYmxlGAUg",
            "ASgIIsMBCgtCcmFuY2hTdGF0cxIMCgRuYW1lGAEgASgJEhMKC2JyYW5jaF91",
            "dWlkGAIgASgMEgwKBGhlYWQYAyABKAwSDAoEdGljaxgEIAEoBBIYChBzdWJz",
            "Y3JpYmVyX2NvdW50GAUgASgNEhYKDnBlcnNpc3RfZmFpbGVkGAYgASgIEg4K",
            "Bm1lcmdlZBgHIAEoCBIPCgd2ZXJzaW9uGAggASgJEhIKCmZvcmtfcG9pbnQY",
            "CSABKAwSDgoGcGFyZW50GAogASgJIpsBCgtDbGllbnRTdGF0cxIRCgljbGll",
            "bnRfaWQYASABKA0SEQoJYXV0aG9yX2lkGAIgASgMEhQKDGRpc3BsYXlfbmFt",
            "ZRgDIAEoCRIOCgZicmFuY2gYBCABKAkSEwoLcXVldWVfZGVwdGgYBSABKA0S",
            "FgoOcXVldWVfY2FwYWNpdHkYBiABKA0SEwoLcHJlc2VuY2VfdXAYByABKAgi",
            "kwUKDlNlcnZlckNvdW50ZXJzEhMKC3N1Ym1pc3Npb25zGAEgASgEEhAKCGNv",
            "bW1hbmRzGAIgASgEEg0KBXRpY2tzGAMgASgEEhIKCnVuZG9fdGlja3MYBCAB",
            "KAQSGwoTcmVqZWN0c19yZWZlcmVudGlhbBgFIAEoBBIWCg5yZWplY3RzX2Rv",
            "bWFpbhgGIAEoBBIiChpyZWplY3RzX3VuZG9fbm90X3Blcm1pdHRlZBgHIAEo",
            "BBIcChRyZWplY3RzX3VuZG9fbm90aGluZxgIIAEoBBINCgVqb2lucxgJIAEo",
            "BBIOCgZsZWF2ZXMYCiABKAQSHAoUc2xvd19jbGllbnRzX2Ryb3BwZWQYCyAB",
            "KAQSEQoJc25hcHNob3RzGAwgASgEEh4KFnNuYXBzaG90X3NhdmVfZmFpbHVy",
            "ZXMYDSABKAQSFwoPYWR2aXNvcnlfaGFzaGVzGA4gASgEEhYKDmJyYW5jaF9s",
            "YXRjaGVzGA8gASgEEhYKDmJyYW5jaF9jcmVhdGVzGBAgASgEEkoKD3JlamVj",
            "dHNfYnlfY29kZRgRIAMoCzIxLnNwcnN0ci5zeW5jLnYxLlNlcnZlckNvdW50",
            "ZXJzLlJlamVjdHNCeUNvZGVFbnRyeRIVCg1tZXJnZV9jb21taXRzGBIgASgE",
            "EhMKC21lcmdlX2ZvcmtzGBMgASgEEhIKCnJlZG9fdGlja3MYFCABKAQSEgoK",
            "bGFiZWxfc2V0cxgVIAEoBBIZChFyZXN1bHRzX3B1Ymxpc2hlZBgWIAEoBBIW",
            "Cg5yZXN1bHRzX3BydW5lZBgXIAEoBBo0ChJSZWplY3RzQnlDb2RlRW50cnkS",
            "CwoDa2V5GAEgASgFEg0KBXZhbHVlGAIgASgEOgI4ASJNCg5PYnNlcnZlUmVx",
            "dWVzdBIQCghicmFuY2hlcxgBIAMoCRIaChJ3aXRoX2luaXRpYWxfc3RhdGUY",
            "AiABKAgSDQoFbW9kZWwYAyABKAkiywYKD09ic2VydmVSZXNwb25zZRI4Cgxi",
            "cmFuY2hfc3RhdGUYASABKAsyIC5zcHJzdHIuc3luYy52MS5CcmFuY2hTdGF0",
            "ZUV2ZW50SAASPAoOdGlja19zZXF1ZW5jZWQYAiABKAsyIi5zcHJzdHIuc3lu",
            "Yy52MS5UaWNrU2VxdWVuY2VkRXZlbnRIABI6Cg1jbGllbnRfam9pbmVkGAMg",
            "ASgLMiEuc3Byc3RyLnN5bmMudjEuQ2xpZW50Sm9pbmVkRXZlbnRIABI2Cgtj",
            "bGllbnRfbGVmdBgEIAEoCzIfLnNwcnN0ci5zeW5jLnYxLkNsaWVudExlZnRF",
            "dmVudEgAEi0KBnJlamVjdBgFIAEoCzIbLnNwcnN0ci5zeW5jLnYxLlJlamVj",
            "dEV2ZW50SAASRQoTc2xvd19jbGllbnRfZHJvcHBlZBgGIAEoCzImLnNwcnN0",
            "ci5zeW5jLnYxLlNsb3dDbGllbnREcm9wcGVkRXZlbnRIABI6Cg1hZHZpc29y",
            "eV9oYXNoGAcgASgLMiEuc3Byc3RyLnN5bmMudjEuQWR2aXNvcnlIYXNoRXZl",
            "bnRIABIxCghzbmFwc2hvdBgIIAEoCzIdLnNwcnN0ci5zeW5jLnYxLlNuYXBz",
            "aG90RXZlbnRIABI8Cg5icmFuY2hfbGF0Y2hlZBgJIAEoCzIiLnNwcnN0ci5z",
            "eW5jLnYxLkJyYW5jaExhdGNoZWRFdmVudEgAEjEKCHByZXNlbmNlGAogASgL",
            "Mh0uc3Byc3RyLnN5bmMudjEuUHJlc2VuY2VFdmVudEgAEjwKDmJyYW5jaF9j",
            "cmVhdGVkGAsgASgLMiIuc3Byc3RyLnN5bmMudjEuQnJhbmNoQ3JlYXRlZEV2",
            "ZW50SAASPgoPbWVyZ2VfY29tbWl0dGVkGAwgASgLMiMuc3Byc3RyLnN5bmMu",
            "djEuTWVyZ2VDb21taXR0ZWRFdmVudEgAEisKBWxhYmVsGA0gASgLMhouc3By",
            "c3RyLnN5bmMudjEuTGFiZWxFdmVudEgAEkIKEXJlc3VsdHNfYXZhaWxhYmxl",
            "GA4gASgLMiUuc3Byc3RyLnN5bmMudjEuUmVzdWx0c0F2YWlsYWJsZUV2ZW50",
            "SABCBwoFZXZlbnQiSgoQQnJhbmNoU3RhdGVFdmVudBIOCgZicmFuY2gYASAB",
            "KAkSJgoFc3RhdGUYAiABKAsyFy5zcHJzdHIuc3luYy52MS5XZWxjb21lIm0K",
            "ElRpY2tTZXF1ZW5jZWRFdmVudBIOCgZicmFuY2gYASABKAkSLQoFYmF0Y2gY",
            "AiABKAsyHi5zcHJzdHIuc3luYy52MS5TZXF1ZW5jZWRCYXRjaBIYChBzdWJz",
            "Y3JpYmVyX2NvdW50GAMgASgNInYKEUNsaWVudEpvaW5lZEV2ZW50EhEKCWNs",
            "aWVudF9pZBgBIAEoDRIRCglhdXRob3JfaWQYAiABKAwSFAoMZGlzcGxheV9u",
            "YW1lGAMgASgJEg4KBmJyYW5jaBgEIAEoCRIVCg13ZWxjb21lX2J5dGVzGAUg",
            "ASgEIl0KD0NsaWVudExlZnRFdmVudBIRCgljbGllbnRfaWQYASABKA0SEQoJ",
            "YXV0aG9yX2lkGAIgASgMEhQKDGRpc3BsYXlfbmFtZRgDIAEoCRIOCgZicmFu",
            "Y2gYBCABKAkiWAoLUmVqZWN0RXZlbnQSDgoGYnJhbmNoGAEgASgJEhEKCWNs",
            "aWVudF9pZBgCIAEoDRImCgZyZWplY3QYAyABKAsyFi5zcHJzdHIuc3luYy52",
            "MS5SZWplY3QiUwoWU2xvd0NsaWVudERyb3BwZWRFdmVudBIRCgljbGllbnRf",
            "aWQYASABKA0SDgoGYnJhbmNoGAIgASgJEhYKDnF1ZXVlX2NhcGFjaXR5GAMg",
            "ASgNIlMKEUFkdmlzb3J5SGFzaEV2ZW50Eg4KBmJyYW5jaBgBIAEoCRIuCghh",
            "ZHZpc29yeRgCIAEoCzIcLnNwcnN0ci5zeW5jLnYxLkFkdmlzb3J5SGFzaCJE",
            "Cg1TbmFwc2hvdEV2ZW50Eg4KBmJyYW5jaBgBIAEoCRIOCgZhbmNob3IYAiAB",
            "KAwSEwoLc2F2ZV9mYWlsZWQYAyABKAgiXwoSQnJhbmNoTGF0Y2hlZEV2ZW50",
            "Eg4KBmJyYW5jaBgBIAEoCRIMCgR0aWNrGAIgASgEEg4KBnJlYXNvbhgDIAEo",
            "CRIbChNzdWJzY3JpYmVyc19ldmljdGVkGAQgASgNIlAKDVByZXNlbmNlRXZl",
            "bnQSDgoGYnJhbmNoGAEgASgJEi8KBWV2ZW50GAIgASgLMiAuc3Byc3RyLnN5",
            "bmMudjEuUHJlc2VuY2VSZXNwb25zZSKbAQoTTWVyZ2VDb21taXR0ZWRFdmVu",
            "dBIOCgZicmFuY2gYASABKAkSFQoNc291cmNlX2JyYW5jaBgCIAEoCRIVCg10",
            "YXJnZXRfYnJhbmNoGAMgASgJEhEKCXRpY2tfaGFzaBgEIAEoDBIOCgZmb3Jr",
            "ZWQYBSABKAgSEQoJY2xpZW50X2lkGAYgASgNEhAKCGNvbW1hbmRzGAcgASgN",
            "IlgKCkxhYmVsRXZlbnQSDgoGYnJhbmNoGAEgASgJEicKBWxhYmVsGAIgASgL",
            "Mhguc3Byc3RyLnN0b3JhZ2UudjEuTGFiZWwSEQoJY2xpZW50X2lkGAMgASgN",
            "IoEBChVHZXRNb2RlbEF0VGlja1JlcXVlc3QSDQoFbW9kZWwYASABKAkSDgoG",
            "YnJhbmNoGAIgASgJEhEKCXRpY2tfaGFzaBgDIAEoDBIMCgR0aWNrGAQgASgE",
            "EhQKDGZvbGxvd190aWNrcxgFIAEoDRISCgpvbWl0X3N0YXRlGAYgASgIIk4K",
            "DEhpc3RvcnlCYXRjaBItCgViYXRjaBgBIAEoCzIeLnNwcnN0ci5zeW5jLnYx",
            "LlNlcXVlbmNlZEJhdGNoEg8KB3ZlcnNpb24YAiABKAki3gEKFkdldE1vZGVs",
            "QXRUaWNrUmVzcG9uc2USEQoJdGlja19oYXNoGAEgASgMEgwKBHRpY2sYAiAB",
            "KAQSKgoFc3RhdGUYAyABKAsyGy5zcHJzdHIubW9kZWwudjEuVGllcjFTdGF0",
            "ZRIPCgd2ZXJzaW9uGAQgASgJEi8KCWZvbGxvd2luZxgFIAMoCzIcLnNwcnN0",
            "ci5zeW5jLnYxLkhpc3RvcnlCYXRjaBIMCgRoZWFkGAYgASgMEhEKCWhlYWRf",
            "dGljaxgHIAEoBBIUCgxoZWFkX3ZlcnNpb24YCCABKAkisQEKFVJlc3VsdHNB",
            "dmFpbGFibGVFdmVudBIOCgZicmFuY2gYASABKAkSEQoJdGlja19oYXNoGAIg",
            "ASgMEgwKBHRpY2sYAyABKAQSKAoJbG9hZF9jYXNlGAQgASgLMhUuc3Byc3Ry",
            "Lm1vZGVsLnYxLlV1aWQSEQoJYXV0aG9yX2lkGAUgASgMEhQKDGRpc3BsYXlf",
            "bmFtZRgGIAEoCRIUCgxzdG9yZWRfYnl0ZXMYByABKAQiNgoSTGlzdFJlc3Vs",
            "dHNSZXF1ZXN0Eg0KBW1vZGVsGAEgASgJEhEKCXRpY2tfaGFzaBgCIAEoDCKQ",
            "AQoLUmVzdWx0RW50cnkSKAoJbG9hZF9jYXNlGAEgASgLMhUuc3Byc3RyLm1v",
            "ZGVsLnYxLlV1aWQSEQoJYXV0aG9yX2lkGAIgASgMEhQKDGRpc3BsYXlfbmFt",
            "ZRgDIAEoCRIXCg9wdWJsaXNoZWRfYXRfbnMYBCABKAQSFQoNcGF5bG9hZF9i",
            "eXRlcxgFIAEoBCJsCgtSZXN1bHRQb2ludBIRCgl0aWNrX2hhc2gYASABKAwS",
            "DAoEdGljaxgCIAEoBBIOCgZwcnVuZWQYAyABKAgSLAoHZW50cmllcxgEIAMo",
            "CzIbLnNwcnN0ci5zeW5jLnYxLlJlc3VsdEVudHJ5IkIKE0xpc3RSZXN1bHRz",
            "UmVzcG9uc2USKwoGcG9pbnRzGAEgAygLMhsuc3Byc3RyLnN5bmMudjEuUmVz",
            "dWx0UG9pbnQinQEKEUdldFJlc3VsdHNSZXF1ZXN0Eg0KBW1vZGVsGAEgASgJ",
            "EhEKCXRpY2tfaGFzaBgCIAEoDBIoCglsb2FkX2Nhc2UYAyABKAsyFS5zcHJz",
            "dHIubW9kZWwudjEuVXVpZBIRCglhdXRob3JfaWQYBCABKAwSKQoFcGFydHMY",
            "BSADKA4yGi5zcHJzdHIuc3luYy52MS5SZXN1bHRQYXJ0IkAKEkdldFJlc3Vs",
            "dHNSZXNwb25zZRIqCgdyZXN1bHRzGAEgAygLMhkuc3Byc3RyLnN5bmMudjEu",
            "UmVzdWx0U2V0InAKEkJyYW5jaENyZWF0ZWRFdmVudBIOCgZicmFuY2gYASAB",
            "KAkSEwoLYnJhbmNoX3V1aWQYAiABKAwSDgoGcGFyZW50GAMgASgJEhIKCmZv",
            "cmtfcG9pbnQYBCABKAwSEQoJY2xpZW50X2lkGAUgASgNKrIBCgpSZXN1bHRQ",
            "YXJ0EhsKF1JFU1VMVF9QQVJUX1VOU1BFQ0lGSUVEEAASGgoWUkVTVUxUX1BB",
            "UlRfREVGTEVDVElPThABEhkKFVJFU1VMVF9QQVJUX0RSQVdBQkxFUxACEh0K",
            "GVJFU1VMVF9QQVJUX01FTUJFUl9GT1JDRVMQAxIZChVSRVNVTFRfUEFSVF9S",
            "RUFDVElPTlMQBBIWChJSRVNVTFRfUEFSVF9ERVNJR04QBTK8AwoPT2JzZXJ2",
            "ZXJTZXJ2aWNlEk0KCEdldFN0YXRzEh8uc3Byc3RyLnN5bmMudjEuR2V0U3Rh",
            "dHNSZXF1ZXN0GiAuc3Byc3RyLnN5bmMudjEuR2V0U3RhdHNSZXNwb25zZRJM",
            "CgdPYnNlcnZlEh4uc3Byc3RyLnN5bmMudjEuT2JzZXJ2ZVJlcXVlc3QaHy5z",
            "cHJzdHIuc3luYy52MS5PYnNlcnZlUmVzcG9uc2UwARJfCg5HZXRNb2RlbEF0",
            "VGljaxIlLnNwcnN0ci5zeW5jLnYxLkdldE1vZGVsQXRUaWNrUmVxdWVzdBom",
            "LnNwcnN0ci5zeW5jLnYxLkdldE1vZGVsQXRUaWNrUmVzcG9uc2USVgoLTGlz",
            "dFJlc3VsdHMSIi5zcHJzdHIuc3luYy52MS5MaXN0UmVzdWx0c1JlcXVlc3Qa",
            "Iy5zcHJzdHIuc3luYy52MS5MaXN0UmVzdWx0c1Jlc3BvbnNlElMKCkdldFJl",
            "c3VsdHMSIS5zcHJzdHIuc3luYy52MS5HZXRSZXN1bHRzUmVxdWVzdBoiLnNw",
            "cnN0ci5zeW5jLnYxLkdldFJlc3VsdHNSZXNwb25zZWIGcHJvdG8z"));
      // FromGeneratedCode parses the bytes and resolves imports against the dependency array,
      // which must match the file's imports. It then pairs the enum list (only ResultPart) and the
      // message list with the file's declarations by position, so list order must match. The null
      // is the extension list. Each message entry names the property for each field in field
      // order. For example, GetStatsRequest's single field maps to the Model property.
      // ObserveResponse alone declares a oneof, named Event. ServerCounters has one null nested
      // slot, the form protobuf uses for a nested type without its own class, such as a map entry.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Belnoto.Model.V1.IdsReflection.Descriptor, global::Belnoto.Model.V1.SnapshotReflection.Descriptor, global::Belnoto.Storage.V1.StorageReflection.Descriptor, global::Belnoto.Sync.V1.SyncReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Belnoto.Sync.V1.ResultPart), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.GetStatsRequest), global::Belnoto.Sync.V1.GetStatsRequest.Parser, new[]{ "Model" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.GetStatsResponse), global::Belnoto.Sync.V1.GetStatsResponse.Parser, new[]{ "ProtocolVersion", "ModelPath", "Branches", "Clients", "InboxDepth", "InboxCapacity", "PresenceStreamCount", "ObserverCount", "Counters", "Models", "DescribedModel" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.ModelInfo), global::Belnoto.Sync.V1.ModelInfo.Parser, new[]{ "Name", "ModelUuid", "Path", "IsDefault", "Available" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.BranchStats), global::Belnoto.Sync.V1.BranchStats.Parser, new[]{ "Name", "BranchUuid", "Head", "Tick", "SubscriberCount", "PersistFailed", "Merged", "Version", "ForkPoint", "Parent" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.ClientStats), global::Belnoto.Sync.V1.ClientStats.Parser, new[]{ "ClientId", "AuthorId", "DisplayName", "Branch", "QueueDepth", "QueueCapacity", "PresenceUp" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.ServerCounters), global::Belnoto.Sync.V1.ServerCounters.Parser, new[]{ "Submissions", "Commands", "Ticks", "UndoTicks", "RejectsReferential", "RejectsDomain", "RejectsUndoNotPermitted", "RejectsUndoNothing", "Joins", "Leaves", "SlowClientsDropped", "Snapshots", "SnapshotSaveFailures", "AdvisoryHashes", "BranchLatches", "BranchCreates", "RejectsByCode", "MergeCommits", "MergeForks", "RedoTicks", "LabelSets", "ResultsPublished", "ResultsPruned" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.ObserveRequest), global::Belnoto.Sync.V1.ObserveRequest.Parser, new[]{ "Branches", "WithInitialState", "Model" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.ObserveResponse), global::Belnoto.Sync.V1.ObserveResponse.Parser, new[]{ "BranchState", "TickSequenced", "ClientJoined", "ClientLeft", "Reject", "SlowClientDropped", "AdvisoryHash", "Snapshot", "BranchLatched", "Presence", "BranchCreated", "MergeCommitted", "Label", "ResultsAvailable" }, new[]{ "Event" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.BranchStateEvent), global::Belnoto.Sync.V1.BranchStateEvent.Parser, new[]{ "Branch", "State" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.TickSequencedEvent), global::Belnoto.Sync.V1.TickSequencedEvent.Parser, new[]{ "Branch", "Batch", "SubscriberCount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.ClientJoinedEvent), global::Belnoto.Sync.V1.ClientJoinedEvent.Parser, new[]{ "ClientId", "AuthorId", "DisplayName", "Branch", "WelcomeBytes" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.ClientLeftEvent), global::Belnoto.Sync.V1.ClientLeftEvent.Parser, new[]{ "ClientId", "AuthorId", "DisplayName", "Branch" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.RejectEvent), global::Belnoto.Sync.V1.RejectEvent.Parser, new[]{ "Branch", "ClientId", "Reject" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.SlowClientDroppedEvent), global::Belnoto.Sync.V1.SlowClientDroppedEvent.Parser, new[]{ "ClientId", "Branch", "QueueCapacity" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.AdvisoryHashEvent), global::Belnoto.Sync.V1.AdvisoryHashEvent.Parser, new[]{ "Branch", "Advisory" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.SnapshotEvent), global::Belnoto.Sync.V1.SnapshotEvent.Parser, new[]{ "Branch", "Anchor", "SaveFailed" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.BranchLatchedEvent), global::Belnoto.Sync.V1.BranchLatchedEvent.Parser, new[]{ "Branch", "Tick", "Reason", "SubscribersEvicted" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.PresenceEvent), global::Belnoto.Sync.V1.PresenceEvent.Parser, new[]{ "Branch", "Event" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.MergeCommittedEvent), global::Belnoto.Sync.V1.MergeCommittedEvent.Parser, new[]{ "Branch", "SourceBranch", "TargetBranch", "TickHash", "Forked", "ClientId", "Commands" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.LabelEvent), global::Belnoto.Sync.V1.LabelEvent.Parser, new[]{ "Branch", "Label", "ClientId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.GetModelAtTickRequest), global::Belnoto.Sync.V1.GetModelAtTickRequest.Parser, new[]{ "Model", "Branch", "TickHash", "Tick", "FollowTicks", "OmitState" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.HistoryBatch), global::Belnoto.Sync.V1.HistoryBatch.Parser, new[]{ "Batch", "Version" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.GetModelAtTickResponse), global::Belnoto.Sync.V1.GetModelAtTickResponse.Parser, new[]{ "TickHash", "Tick", "State", "Version", "Following", "Head", "HeadTick", "HeadVersion" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.ResultsAvailableEvent), global::Belnoto.Sync.V1.ResultsAvailableEvent.Parser, new[]{ "Branch", "TickHash", "Tick", "LoadCase", "AuthorId", "DisplayName", "StoredBytes" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.ListResultsRequest), global::Belnoto.Sync.V1.ListResultsRequest.Parser, new[]{ "Model", "TickHash" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.ResultEntry), global::Belnoto.Sync.V1.ResultEntry.Parser, new[]{ "LoadCase", "AuthorId", "DisplayName", "PublishedAtNs", "PayloadBytes" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.ResultPoint), global::Belnoto.Sync.V1.ResultPoint.Parser, new[]{ "TickHash", "Tick", "Pruned", "Entries" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.ListResultsResponse), global::Belnoto.Sync.V1.ListResultsResponse.Parser, new[]{ "Points" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.GetResultsRequest), global::Belnoto.Sync.V1.GetResultsRequest.Parser, new[]{ "Model", "TickHash", "LoadCase", "AuthorId", "Parts" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.GetResultsResponse), global::Belnoto.Sync.V1.GetResultsResponse.Parser, new[]{ "Results" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Belnoto.Sync.V1.BranchCreatedEvent), global::Belnoto.Sync.V1.BranchCreatedEvent.Parser, new[]{ "Branch", "BranchUuid", "Parent", "ForkPoint", "ClientId" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
