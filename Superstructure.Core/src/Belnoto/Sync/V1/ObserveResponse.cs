/*
 * Holds one frame of an observer stream that carries at most one of fourteen event payloads, and
 * implements the Google.Protobuf message contract for it: copy, merge, equality, hashing, sizing,
 * writing and parsing. All state lives in two fields kept in step: event_ holds the payload object
 * and eventCase_ says which typed property may return it. Every setter, ClearEvent and the parse
 * loop update both together. Writing runs WriteTo → WriteRawMessage → InternalWriteTo, and parsing
 * runs MergeFrom(CodedInputStream) → ReadRawMessage → InternalMergeFrom. CalculateSize must count
 * exactly the bytes InternalWriteTo emits, and tags this type does not recognize are kept in
 * _unknownFields and written back out.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Belnoto.Sync.V1 {

  #region Messages
  /// <summary>
  /// A single frame of the observer stream; at most one event is populated.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class ObserveResponse : pb::IMessage<ObserveResponse>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Stays null until parsing or merging meets a tag with no matching case, so hashing, writing
    /// and sizing each check for null before using it.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>
    /// A single shared parser whose factory builds an empty instance (EventCase None) for each
    /// parse to fill.
    /// </summary>
    private static readonly pb::MessageParser<ObserveResponse> _parser = new pb::MessageParser<ObserveResponse>(() => new ObserveResponse());
    /// <summary>Gets the parser for this message type.</summary>
    public static pb::MessageParser<ObserveResponse> Parser { get { return _parser; } }

    /// <summary>Gets the descriptor for this message type.</summary>
    public static pbr::MessageDescriptor Descriptor {
      // Picks this message by its position in ObserverReflection's descriptor; the index must keep
      // matching where ObserveResponse sits in that descriptor's message list.
      get { return global::Belnoto.Sync.V1.ObserverReflection.Descriptor.MessageTypes[7]; }
    }

    /// <summary>
    /// Explicit interface member so code holding only an IMessage reaches the same static
    /// descriptor.
    /// </summary>
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>
    /// Enum of possible cases for the "event" oneof.
    /// </summary>
    public enum EventOneofCase {
        /// <summary>
        /// The default state: no event present, and every typed property returns null.
        /// </summary>
        None = 0,
        /// <summary>
        /// Each case value equals the field number of its event (BranchState is field 1,
        /// ResultsAvailable is field 14), and GetHashCode folds this integer into the hash.
        /// </summary>
        BranchState = 1,
        TickSequenced = 2,
        ClientJoined = 3,
        ClientLeft = 4,
        Reject = 5,
        SlowClientDropped = 6,
        AdvisoryHash = 7,
        Snapshot = 8,
        BranchLatched = 9,
        Presence = 10,
        BranchCreated = 11,
        MergeCommitted = 12,
        Label = 13,
        ResultsAvailable = 14,
    }
    #region Properties
    /// <summary>Field number for the "branch_state" field.</summary>
    public const int BranchStateFieldNumber = 1;
    /// <summary>Field number for the "tick_sequenced" field.</summary>
    public const int TickSequencedFieldNumber = 2;
    /// <summary>Field number for the "client_joined" field.</summary>
    public const int ClientJoinedFieldNumber = 3;
    /// <summary>Field number for the "client_left" field.</summary>
    public const int ClientLeftFieldNumber = 4;
    /// <summary>Field number for the "reject" field.</summary>
    public const int RejectFieldNumber = 5;
    /// <summary>Field number for the "slow_client_dropped" field.</summary>
    public const int SlowClientDroppedFieldNumber = 6;
    /// <summary>Field number for the "advisory_hash" field.</summary>
    public const int AdvisoryHashFieldNumber = 7;
    /// <summary>Field number for the "snapshot" field.</summary>
    public const int SnapshotFieldNumber = 8;
    /// <summary>Field number for the "branch_latched" field.</summary>
    public const int BranchLatchedFieldNumber = 9;
    /// <summary>Field number for the "presence" field.</summary>
    public const int PresenceFieldNumber = 10;
    /// <summary>Field number for the "branch_created" field.</summary>
    public const int BranchCreatedFieldNumber = 11;
    /// <summary>Field number for the "merge_committed" field.</summary>
    public const int MergeCommittedFieldNumber = 12;
    /// <summary>Field number for the "label" field.</summary>
    public const int LabelFieldNumber = 13;
    /// <summary>Field number for the "results_available" field.</summary>
    public const int ResultsAvailableFieldNumber = 14;

    /// <summary>
    /// Typed as object so one slot can hold whichever payload is active; the cast in each getter
    /// runs only when eventCase_ names that payload's type.
    /// </summary>
    private object event_;
    /// <summary>
    /// Starts at None, so a new or cleared message reports no event and writes no event field.
    /// </summary>
    private EventOneofCase eventCase_ = EventOneofCase.None;

    public global::Belnoto.Sync.V1.BranchStateEvent BranchState {
      // Reading a property that is not the active case returns null rather than failing the cast;
      // with Snapshot active, BranchState reads as null.
      get { return eventCase_ == EventOneofCase.BranchState ? (global::Belnoto.Sync.V1.BranchStateEvent) event_ : null; }
      set {
        // Assigning replaces whatever event was held before, because all cases share event_.
        event_ = value;
        // Assigning null clears the whole oneof, not just this case: with Reject active, setting
        // BranchState = null leaves event_ null and EventCase None, so Reject is gone too.
        eventCase_ = value == null ? EventOneofCase.None : EventOneofCase.BranchState;
      }
    }

    /// <summary>
    /// Follows the same read-if-active, replace-on-write rule as BranchState, as does every event
    /// property below.
    /// </summary>
    public global::Belnoto.Sync.V1.TickSequencedEvent TickSequenced {
      get { return eventCase_ == EventOneofCase.TickSequenced ? (global::Belnoto.Sync.V1.TickSequencedEvent) event_ : null; }
      set {
        event_ = value;
        eventCase_ = value == null ? EventOneofCase.None : EventOneofCase.TickSequenced;
      }
    }

    public global::Belnoto.Sync.V1.ClientJoinedEvent ClientJoined {
      get { return eventCase_ == EventOneofCase.ClientJoined ? (global::Belnoto.Sync.V1.ClientJoinedEvent) event_ : null; }
      set {
        event_ = value;
        eventCase_ = value == null ? EventOneofCase.None : EventOneofCase.ClientJoined;
      }
    }

    public global::Belnoto.Sync.V1.ClientLeftEvent ClientLeft {
      get { return eventCase_ == EventOneofCase.ClientLeft ? (global::Belnoto.Sync.V1.ClientLeftEvent) event_ : null; }
      set {
        event_ = value;
        eventCase_ = value == null ? EventOneofCase.None : EventOneofCase.ClientLeft;
      }
    }

    public global::Belnoto.Sync.V1.RejectEvent Reject {
      get { return eventCase_ == EventOneofCase.Reject ? (global::Belnoto.Sync.V1.RejectEvent) event_ : null; }
      set {
        event_ = value;
        eventCase_ = value == null ? EventOneofCase.None : EventOneofCase.Reject;
      }
    }

    public global::Belnoto.Sync.V1.SlowClientDroppedEvent SlowClientDropped {
      get { return eventCase_ == EventOneofCase.SlowClientDropped ? (global::Belnoto.Sync.V1.SlowClientDroppedEvent) event_ : null; }
      set {
        event_ = value;
        eventCase_ = value == null ? EventOneofCase.None : EventOneofCase.SlowClientDropped;
      }
    }

    public global::Belnoto.Sync.V1.AdvisoryHashEvent AdvisoryHash {
      get { return eventCase_ == EventOneofCase.AdvisoryHash ? (global::Belnoto.Sync.V1.AdvisoryHashEvent) event_ : null; }
      set {
        event_ = value;
        eventCase_ = value == null ? EventOneofCase.None : EventOneofCase.AdvisoryHash;
      }
    }

    public global::Belnoto.Sync.V1.SnapshotEvent Snapshot {
      get { return eventCase_ == EventOneofCase.Snapshot ? (global::Belnoto.Sync.V1.SnapshotEvent) event_ : null; }
      set {
        event_ = value;
        eventCase_ = value == null ? EventOneofCase.None : EventOneofCase.Snapshot;
      }
    }

    public global::Belnoto.Sync.V1.BranchLatchedEvent BranchLatched {
      get { return eventCase_ == EventOneofCase.BranchLatched ? (global::Belnoto.Sync.V1.BranchLatchedEvent) event_ : null; }
      set {
        event_ = value;
        eventCase_ = value == null ? EventOneofCase.None : EventOneofCase.BranchLatched;
      }
    }

    public global::Belnoto.Sync.V1.PresenceEvent Presence {
      get { return eventCase_ == EventOneofCase.Presence ? (global::Belnoto.Sync.V1.PresenceEvent) event_ : null; }
      set {
        event_ = value;
        eventCase_ = value == null ? EventOneofCase.None : EventOneofCase.Presence;
      }
    }

    public global::Belnoto.Sync.V1.BranchCreatedEvent BranchCreated {
      get { return eventCase_ == EventOneofCase.BranchCreated ? (global::Belnoto.Sync.V1.BranchCreatedEvent) event_ : null; }
      set {
        event_ = value;
        eventCase_ = value == null ? EventOneofCase.None : EventOneofCase.BranchCreated;
      }
    }

    public global::Belnoto.Sync.V1.MergeCommittedEvent MergeCommitted {
      get { return eventCase_ == EventOneofCase.MergeCommitted ? (global::Belnoto.Sync.V1.MergeCommittedEvent) event_ : null; }
      set {
        event_ = value;
        eventCase_ = value == null ? EventOneofCase.None : EventOneofCase.MergeCommitted;
      }
    }

    public global::Belnoto.Sync.V1.LabelEvent Label {
      get { return eventCase_ == EventOneofCase.Label ? (global::Belnoto.Sync.V1.LabelEvent) event_ : null; }
      set {
        event_ = value;
        eventCase_ = value == null ? EventOneofCase.None : EventOneofCase.Label;
      }
    }

    public global::Belnoto.Sync.V1.ResultsAvailableEvent ResultsAvailable {
      get { return eventCase_ == EventOneofCase.ResultsAvailable ? (global::Belnoto.Sync.V1.ResultsAvailableEvent) event_ : null; }
      set {
        event_ = value;
        eventCase_ = value == null ? EventOneofCase.None : EventOneofCase.ResultsAvailable;
      }
    }

    /// <summary>Gets the oneof type containing the current event.</summary>
    public EventOneofCase EventCase => eventCase_;
    #endregion

    /// <summary>Clears the event.</summary>
    public void ClearEvent() {
      // Resets both fields together so no typed getter can see the old payload.
      eventCase_ = EventOneofCase.None;
      event_ = null;
    }

    #region Constructors
    /// <summary>Creates a new ObserveResponse instance.</summary>
    public ObserveResponse() {
      // Runs the partial hook; if no other part of this partial class implements it, C# removes
      // the call.
      OnConstruction();
    }

    /// <summary>
    /// Optional extension point for other parts of this partial class, called from the
    /// parameterless constructor that the copy constructor also chains to.
    /// </summary>
    partial void OnConstruction();

    /// <summary>Creates a deep copy of <paramref name="other"/>.</summary>
    public ObserveResponse(ObserveResponse other) : this() {
      // Clones only the active payload so the copy shares no submessage with the source; with
      // EventCase None nothing is assigned and the copy stays empty. A null argument throws when
      // EventCase is read.
      switch (other.EventCase) {
        case EventOneofCase.BranchState:
          BranchState = other.BranchState.Clone();
          break;
        case EventOneofCase.TickSequenced:
          TickSequenced = other.TickSequenced.Clone();
          break;
        case EventOneofCase.ClientJoined:
          ClientJoined = other.ClientJoined.Clone();
          break;
        case EventOneofCase.ClientLeft:
          ClientLeft = other.ClientLeft.Clone();
          break;
        case EventOneofCase.Reject:
          Reject = other.Reject.Clone();
          break;
        case EventOneofCase.SlowClientDropped:
          SlowClientDropped = other.SlowClientDropped.Clone();
          break;
        case EventOneofCase.AdvisoryHash:
          AdvisoryHash = other.AdvisoryHash.Clone();
          break;
        case EventOneofCase.Snapshot:
          Snapshot = other.Snapshot.Clone();
          break;
        case EventOneofCase.BranchLatched:
          BranchLatched = other.BranchLatched.Clone();
          break;
        case EventOneofCase.Presence:
          Presence = other.Presence.Clone();
          break;
        case EventOneofCase.BranchCreated:
          BranchCreated = other.BranchCreated.Clone();
          break;
        case EventOneofCase.MergeCommitted:
          MergeCommitted = other.MergeCommitted.Clone();
          break;
        case EventOneofCase.Label:
          Label = other.Label.Clone();
          break;
        case EventOneofCase.ResultsAvailable:
          ResultsAvailable = other.ResultsAvailable.Clone();
          break;
      }

      // Copies the unknown fields too, so the clone writes out the same unrecognized data as the
      // source.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    /// <summary>Creates a deep copy of this instance.</summary>
    public ObserveResponse Clone() {
      // Builds a deep copy through the copy constructor.
      return new ObserveResponse(this);
    }
    #endregion

    #region Object methods
    /// <summary>Returns true if <paramref name="other"/> is an equal ObserveResponse.</summary>
    public override bool Equals(object other) {
      // Passing any object that is not an ObserveResponse makes the cast yield null, and the typed
      // overload returns false.
      return Equals(other as ObserveResponse);
    }

    /// <summary>Returns true if <paramref name="other"/> has the same field values as this instance.</summary>
    public bool Equals(ObserveResponse other) {
      // Null is never equal; the same reference is always equal, which skips the field
      // comparisons.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Inactive properties read as null on both sides, and object.Equals(null, null) is true, so
      // only the active payloads are actually compared.
      if (!object.Equals(BranchState, other.BranchState)) return false;
      if (!object.Equals(TickSequenced, other.TickSequenced)) return false;
      if (!object.Equals(ClientJoined, other.ClientJoined)) return false;
      if (!object.Equals(ClientLeft, other.ClientLeft)) return false;
      if (!object.Equals(Reject, other.Reject)) return false;
      if (!object.Equals(SlowClientDropped, other.SlowClientDropped)) return false;
      if (!object.Equals(AdvisoryHash, other.AdvisoryHash)) return false;
      if (!object.Equals(Snapshot, other.Snapshot)) return false;
      if (!object.Equals(BranchLatched, other.BranchLatched)) return false;
      if (!object.Equals(Presence, other.Presence)) return false;
      if (!object.Equals(BranchCreated, other.BranchCreated)) return false;
      if (!object.Equals(MergeCommitted, other.MergeCommitted)) return false;
      if (!object.Equals(Label, other.Label)) return false;
      if (!object.Equals(ResultsAvailable, other.ResultsAvailable)) return false;
      // Also compares which case is set, so two frames are equal only when they hold the same kind
      // of event.
      if (EventCase != other.EventCase) return false;
      // Calls the static two-argument object.Equals, which treats two null unknown-field sets as
      // equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>Computes the hash code.</summary>
    public override int GetHashCode() {
      // Starts at 1 and XORs in only the active payload's hash, then the case number; with Reject
      // active the result is 1 ^ Reject.GetHashCode() ^ 5.
      int hash = 1;
      if (eventCase_ == EventOneofCase.BranchState) hash ^= BranchState.GetHashCode();
      if (eventCase_ == EventOneofCase.TickSequenced) hash ^= TickSequenced.GetHashCode();
      if (eventCase_ == EventOneofCase.ClientJoined) hash ^= ClientJoined.GetHashCode();
      if (eventCase_ == EventOneofCase.ClientLeft) hash ^= ClientLeft.GetHashCode();
      if (eventCase_ == EventOneofCase.Reject) hash ^= Reject.GetHashCode();
      if (eventCase_ == EventOneofCase.SlowClientDropped) hash ^= SlowClientDropped.GetHashCode();
      if (eventCase_ == EventOneofCase.AdvisoryHash) hash ^= AdvisoryHash.GetHashCode();
      if (eventCase_ == EventOneofCase.Snapshot) hash ^= Snapshot.GetHashCode();
      if (eventCase_ == EventOneofCase.BranchLatched) hash ^= BranchLatched.GetHashCode();
      if (eventCase_ == EventOneofCase.Presence) hash ^= Presence.GetHashCode();
      if (eventCase_ == EventOneofCase.BranchCreated) hash ^= BranchCreated.GetHashCode();
      if (eventCase_ == EventOneofCase.MergeCommitted) hash ^= MergeCommitted.GetHashCode();
      if (eventCase_ == EventOneofCase.Label) hash ^= Label.GetHashCode();
      if (eventCase_ == EventOneofCase.ResultsAvailable) hash ^= ResultsAvailable.GetHashCode();
      // Mixes in the case so an empty frame hashes to 1 ^ 0 = 1.
      hash ^= (int) eventCase_;
      // Unknown fields count only when present, matching Equals, which treats them as part of the
      // value.
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    /// <summary>Renders the message as a JSON string.</summary>
    public override string ToString() {
      // Produces diagnostic JSON through the library formatter, and the DebuggerDisplay attribute
      // on the class uses it too.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>Writes the fields included in this message to the output stream.</summary>
    public void WriteTo(pb::CodedOutputStream output) {
      // Hands off to the buffer-based writer, which calls back into InternalWriteTo through
      // IBufferMessage.
      output.WriteRawMessage(this);
    }

    /// <inheritdoc />
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Each raw tag is (field number << 3) | 2, wire type 2 marking a length-delimited embedded
      // message: field 1 gives 10 and field 14 gives 112 | 2 = 114. Because only the active case
      // matches, a frame holds at most one event field.
      if (eventCase_ == EventOneofCase.BranchState) {
        // WriteRawTag emits the precomputed tag byte; WriteMessage that follows writes the length
        // prefix and then the event body.
        output.WriteRawTag(10);
        output.WriteMessage(BranchState);
      }
      if (eventCase_ == EventOneofCase.TickSequenced) {
        output.WriteRawTag(18);
        output.WriteMessage(TickSequenced);
      }
      if (eventCase_ == EventOneofCase.ClientJoined) {
        output.WriteRawTag(26);
        output.WriteMessage(ClientJoined);
      }
      if (eventCase_ == EventOneofCase.ClientLeft) {
        output.WriteRawTag(34);
        output.WriteMessage(ClientLeft);
      }
      if (eventCase_ == EventOneofCase.Reject) {
        output.WriteRawTag(42);
        output.WriteMessage(Reject);
      }
      if (eventCase_ == EventOneofCase.SlowClientDropped) {
        output.WriteRawTag(50);
        output.WriteMessage(SlowClientDropped);
      }
      if (eventCase_ == EventOneofCase.AdvisoryHash) {
        output.WriteRawTag(58);
        output.WriteMessage(AdvisoryHash);
      }
      if (eventCase_ == EventOneofCase.Snapshot) {
        // Snapshot is field 8: 8 << 3 | 2 = 66.
        output.WriteRawTag(66);
        output.WriteMessage(Snapshot);
      }
      if (eventCase_ == EventOneofCase.BranchLatched) {
        output.WriteRawTag(74);
        output.WriteMessage(BranchLatched);
      }
      if (eventCase_ == EventOneofCase.Presence) {
        output.WriteRawTag(82);
        output.WriteMessage(Presence);
      }
      if (eventCase_ == EventOneofCase.BranchCreated) {
        output.WriteRawTag(90);
        output.WriteMessage(BranchCreated);
      }
      if (eventCase_ == EventOneofCase.MergeCommitted) {
        output.WriteRawTag(98);
        output.WriteMessage(MergeCommitted);
      }
      if (eventCase_ == EventOneofCase.Label) {
        output.WriteRawTag(106);
        output.WriteMessage(Label);
      }
      if (eventCase_ == EventOneofCase.ResultsAvailable) {
        // Field 14 is the highest field number here, and its tag 114 still fits in one byte.
        output.WriteRawTag(114);
        output.WriteMessage(ResultsAvailable);
      }
      // Unknown fields are written after the event so data from fields this type does not know
      // survives a parse-and-write round trip.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    /// <summary>Calculates the buffer size needed to encode this instance.</summary>
    public int CalculateSize() {
      // Must stay in step with InternalWriteTo, since callers size the buffer from this result
      // before writing.
      int size = 0;
      if (eventCase_ == EventOneofCase.BranchState) {
        // The 1 counts the single tag byte, because every tag here (10 to 114) is below 128 and
        // fits in one varint byte; ComputeMessageSize adds the length prefix and the body.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(BranchState);
      }
      if (eventCase_ == EventOneofCase.TickSequenced) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(TickSequenced);
      }
      if (eventCase_ == EventOneofCase.ClientJoined) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ClientJoined);
      }
      if (eventCase_ == EventOneofCase.ClientLeft) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ClientLeft);
      }
      if (eventCase_ == EventOneofCase.Reject) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Reject);
      }
      if (eventCase_ == EventOneofCase.SlowClientDropped) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SlowClientDropped);
      }
      if (eventCase_ == EventOneofCase.AdvisoryHash) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(AdvisoryHash);
      }
      if (eventCase_ == EventOneofCase.Snapshot) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Snapshot);
      }
      if (eventCase_ == EventOneofCase.BranchLatched) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(BranchLatched);
      }
      if (eventCase_ == EventOneofCase.Presence) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Presence);
      }
      if (eventCase_ == EventOneofCase.BranchCreated) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(BranchCreated);
      }
      if (eventCase_ == EventOneofCase.MergeCommitted) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(MergeCommitted);
      }
      if (eventCase_ == EventOneofCase.Label) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Label);
      }
      if (eventCase_ == EventOneofCase.ResultsAvailable) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ResultsAvailable);
      }
      // Adds the exact byte count of the unknown fields that InternalWriteTo re-emits.
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>Merges the specified message into this instance.</summary>
    public void MergeFrom(ObserveResponse other) {
      // A null source leaves this message unchanged.
      if (other == null) {
        return;
      }
      // If both frames hold the same case, the payloads merge field by field; if they differ, the
      // getter below returns null, so a new payload replaces the current event. With Reject held
      // and a Snapshot source, a new SnapshotEvent is assigned (dropping Reject) and then filled
      // from the source.
      switch (other.EventCase) {
        case EventOneofCase.BranchState:
          // Null here means either no event or a different case, and in both cases the setter
          // makes this case active.
          if (BranchState == null) {
            BranchState = new global::Belnoto.Sync.V1.BranchStateEvent();
          }
          BranchState.MergeFrom(other.BranchState);
          break;
        case EventOneofCase.TickSequenced:
          if (TickSequenced == null) {
            TickSequenced = new global::Belnoto.Sync.V1.TickSequencedEvent();
          }
          TickSequenced.MergeFrom(other.TickSequenced);
          break;
        case EventOneofCase.ClientJoined:
          if (ClientJoined == null) {
            ClientJoined = new global::Belnoto.Sync.V1.ClientJoinedEvent();
          }
          ClientJoined.MergeFrom(other.ClientJoined);
          break;
        case EventOneofCase.ClientLeft:
          if (ClientLeft == null) {
            ClientLeft = new global::Belnoto.Sync.V1.ClientLeftEvent();
          }
          ClientLeft.MergeFrom(other.ClientLeft);
          break;
        case EventOneofCase.Reject:
          if (Reject == null) {
            Reject = new global::Belnoto.Sync.V1.RejectEvent();
          }
          Reject.MergeFrom(other.Reject);
          break;
        case EventOneofCase.SlowClientDropped:
          if (SlowClientDropped == null) {
            SlowClientDropped = new global::Belnoto.Sync.V1.SlowClientDroppedEvent();
          }
          SlowClientDropped.MergeFrom(other.SlowClientDropped);
          break;
        case EventOneofCase.AdvisoryHash:
          if (AdvisoryHash == null) {
            AdvisoryHash = new global::Belnoto.Sync.V1.AdvisoryHashEvent();
          }
          AdvisoryHash.MergeFrom(other.AdvisoryHash);
          break;
        case EventOneofCase.Snapshot:
          if (Snapshot == null) {
            Snapshot = new global::Belnoto.Sync.V1.SnapshotEvent();
          }
          // Merges into the existing payload, which is shared with any earlier reference to
          // Snapshot, rather than replacing it.
          Snapshot.MergeFrom(other.Snapshot);
          break;
        case EventOneofCase.BranchLatched:
          if (BranchLatched == null) {
            BranchLatched = new global::Belnoto.Sync.V1.BranchLatchedEvent();
          }
          BranchLatched.MergeFrom(other.BranchLatched);
          break;
        case EventOneofCase.Presence:
          if (Presence == null) {
            Presence = new global::Belnoto.Sync.V1.PresenceEvent();
          }
          Presence.MergeFrom(other.Presence);
          break;
        case EventOneofCase.BranchCreated:
          if (BranchCreated == null) {
            BranchCreated = new global::Belnoto.Sync.V1.BranchCreatedEvent();
          }
          BranchCreated.MergeFrom(other.BranchCreated);
          break;
        case EventOneofCase.MergeCommitted:
          if (MergeCommitted == null) {
            MergeCommitted = new global::Belnoto.Sync.V1.MergeCommittedEvent();
          }
          MergeCommitted.MergeFrom(other.MergeCommitted);
          break;
        case EventOneofCase.Label:
          if (Label == null) {
            Label = new global::Belnoto.Sync.V1.LabelEvent();
          }
          Label.MergeFrom(other.Label);
          break;
        case EventOneofCase.ResultsAvailable:
          if (ResultsAvailable == null) {
            ResultsAvailable = new global::Belnoto.Sync.V1.ResultsAvailableEvent();
          }
          ResultsAvailable.MergeFrom(other.ResultsAvailable);
          break;
      }
      // Combines the two unknown-field sets so neither side's unrecognized data is lost.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>Merges fields from the input stream.</summary>
    public void MergeFrom(pb::CodedInputStream input) {
      // Hands off to the buffer-based reader, which calls back into InternalMergeFrom; existing
      // content is merged with, not cleared.
      input.ReadRawMessage(this);
    }

    /// <inheritdoc />
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the current length limit, which ends the
      // loop.
      while ((tag = input.ReadTag()) != 0) {
      // The low three bits are the wire type, and 4 marks the end of a group, so returning hands
      // control back to whatever reader opened that group.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Every tag not listed below is kept, including a known field number sent with another
            // wire type; field 1 sent as a varint arrives as tag 8 and lands here.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // Tag 10 is field 1 as an embedded message. If BranchState is already active, its
          // content is copied in first so repeated occurrences on the wire merge; otherwise the
          // read starts from an empty payload and replaces any other event.
          case 10: {
            global::Belnoto.Sync.V1.BranchStateEvent subBuilder = new global::Belnoto.Sync.V1.BranchStateEvent();
            if (eventCase_ == EventOneofCase.BranchState) {
              subBuilder.MergeFrom(BranchState);
            }
            // Reads the length prefix and then exactly that many bytes into subBuilder.
            input.ReadMessage(subBuilder);
            // Assigning through the setter sets eventCase_, so any previously held event of
            // another kind is dropped; when the same field appears twice the merged result is
            // kept.
            BranchState = subBuilder;
            break;
          }
          case 18: {
            global::Belnoto.Sync.V1.TickSequencedEvent subBuilder = new global::Belnoto.Sync.V1.TickSequencedEvent();
            if (eventCase_ == EventOneofCase.TickSequenced) {
              subBuilder.MergeFrom(TickSequenced);
            }
            input.ReadMessage(subBuilder);
            TickSequenced = subBuilder;
            break;
          }
          case 26: {
            global::Belnoto.Sync.V1.ClientJoinedEvent subBuilder = new global::Belnoto.Sync.V1.ClientJoinedEvent();
            if (eventCase_ == EventOneofCase.ClientJoined) {
              subBuilder.MergeFrom(ClientJoined);
            }
            input.ReadMessage(subBuilder);
            ClientJoined = subBuilder;
            break;
          }
          case 34: {
            global::Belnoto.Sync.V1.ClientLeftEvent subBuilder = new global::Belnoto.Sync.V1.ClientLeftEvent();
            if (eventCase_ == EventOneofCase.ClientLeft) {
              subBuilder.MergeFrom(ClientLeft);
            }
            input.ReadMessage(subBuilder);
            ClientLeft = subBuilder;
            break;
          }
          // Tag 42 is field 5 (5 << 3 | 2), the reject event, merged or replaced by the same rule
          // as tag 10.
          case 42: {
            global::Belnoto.Sync.V1.RejectEvent subBuilder = new global::Belnoto.Sync.V1.RejectEvent();
            if (eventCase_ == EventOneofCase.Reject) {
              subBuilder.MergeFrom(Reject);
            }
            input.ReadMessage(subBuilder);
            Reject = subBuilder;
            break;
          }
          case 50: {
            global::Belnoto.Sync.V1.SlowClientDroppedEvent subBuilder = new global::Belnoto.Sync.V1.SlowClientDroppedEvent();
            if (eventCase_ == EventOneofCase.SlowClientDropped) {
              subBuilder.MergeFrom(SlowClientDropped);
            }
            input.ReadMessage(subBuilder);
            SlowClientDropped = subBuilder;
            break;
          }
          case 58: {
            global::Belnoto.Sync.V1.AdvisoryHashEvent subBuilder = new global::Belnoto.Sync.V1.AdvisoryHashEvent();
            if (eventCase_ == EventOneofCase.AdvisoryHash) {
              subBuilder.MergeFrom(AdvisoryHash);
            }
            input.ReadMessage(subBuilder);
            AdvisoryHash = subBuilder;
            break;
          }
          case 66: {
            global::Belnoto.Sync.V1.SnapshotEvent subBuilder = new global::Belnoto.Sync.V1.SnapshotEvent();
            if (eventCase_ == EventOneofCase.Snapshot) {
              subBuilder.MergeFrom(Snapshot);
            }
            input.ReadMessage(subBuilder);
            Snapshot = subBuilder;
            break;
          }
          case 74: {
            global::Belnoto.Sync.V1.BranchLatchedEvent subBuilder = new global::Belnoto.Sync.V1.BranchLatchedEvent();
            if (eventCase_ == EventOneofCase.BranchLatched) {
              subBuilder.MergeFrom(BranchLatched);
            }
            input.ReadMessage(subBuilder);
            BranchLatched = subBuilder;
            break;
          }
          case 82: {
            global::Belnoto.Sync.V1.PresenceEvent subBuilder = new global::Belnoto.Sync.V1.PresenceEvent();
            if (eventCase_ == EventOneofCase.Presence) {
              subBuilder.MergeFrom(Presence);
            }
            input.ReadMessage(subBuilder);
            Presence = subBuilder;
            break;
          }
          // Tag 90 is field 11 (11 << 3 | 2).
          case 90: {
            global::Belnoto.Sync.V1.BranchCreatedEvent subBuilder = new global::Belnoto.Sync.V1.BranchCreatedEvent();
            if (eventCase_ == EventOneofCase.BranchCreated) {
              subBuilder.MergeFrom(BranchCreated);
            }
            input.ReadMessage(subBuilder);
            BranchCreated = subBuilder;
            break;
          }
          case 98: {
            global::Belnoto.Sync.V1.MergeCommittedEvent subBuilder = new global::Belnoto.Sync.V1.MergeCommittedEvent();
            if (eventCase_ == EventOneofCase.MergeCommitted) {
              subBuilder.MergeFrom(MergeCommitted);
            }
            input.ReadMessage(subBuilder);
            MergeCommitted = subBuilder;
            break;
          }
          case 106: {
            global::Belnoto.Sync.V1.LabelEvent subBuilder = new global::Belnoto.Sync.V1.LabelEvent();
            if (eventCase_ == EventOneofCase.Label) {
              subBuilder.MergeFrom(Label);
            }
            input.ReadMessage(subBuilder);
            Label = subBuilder;
            break;
          }
          // Tag 114 is field 14, the last case; any later tag falls through to the default branch
          // and is kept as unknown.
          case 114: {
            global::Belnoto.Sync.V1.ResultsAvailableEvent subBuilder = new global::Belnoto.Sync.V1.ResultsAvailableEvent();
            if (eventCase_ == EventOneofCase.ResultsAvailable) {
              subBuilder.MergeFrom(ResultsAvailable);
            }
            input.ReadMessage(subBuilder);
            // As in every case above, the setter makes this the only active event.
            ResultsAvailable = subBuilder;
            break;
          }
        }
      }
    }
    #endregion

  }

  #endregion
}

#endregion Designer generated code
