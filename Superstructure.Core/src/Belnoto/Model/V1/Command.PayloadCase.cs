#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;
namespace Belnoto.Model.V1 {

  /// <summary>
  /// The members of Command that its other partial files do not hold: the parser, the payload
  /// properties from add_surface_member on, the oneof case enum and the parse from a stream.
  /// </summary>
  public sealed partial class Command {
    /// <summary>
    /// Static and readonly, so one parser instance serves the whole type; its factory lambda gives
    /// each parse a fresh Command from the parameterless constructor, which means state from one
    /// parse is never carried into the next.
    /// </summary>
    private static readonly pb::MessageParser<Command> _parser = new pb::MessageParser<Command>(() => new Command());

    /// <summary>
    /// DebuggerNonUserCode makes a debugger step over these accessors by default, and GeneratedCode
    /// names protoc as the tool with a null version string; neither attribute changes what the
    /// property does at run time.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.AddSurfaceMember AddSurfaceMember {
      // Returns payload_ only when payloadCase_ equals AddSurfaceMember (120); if the Command
      // holds an AddSection payload, payloadCase_ is 130, the test fails and null comes back
      // before the cast is ever tried.
      get { return payloadCase_ == PayloadOneofCase.AddSurfaceMember ? (global::Belnoto.Model.V1.AddSurfaceMember) payload_ : null; }
      set {
        // Stores the caller's reference itself, not a copy, so later changes made through the
        // caller's object are seen through this Command's getter as well.
        payload_ = value;
        // A null value selects None (0) instead of AddSurfaceMember, so after assigning null here
        // every payload getter returns null and payload_ itself also holds null.
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddSurfaceMember;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.UpdateSurfaceMember UpdateSurfaceMember {
      // Each getter tests only its own case: with AddSurfaceMember stored (120), this getter
      // compares 120 with 121 and returns null, even though payload_ is not null.
      get { return payloadCase_ == PayloadOneofCase.UpdateSurfaceMember ? (global::Belnoto.Model.V1.UpdateSurfaceMember) payload_ : null; }
      set {
        payload_ = value;
        // Because payload_ is one field shared by every case, assigning here overwrites a
        // previously stored AddSurfaceMember, whose getter returns null from this point on.
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateSurfaceMember;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.RemoveSurfaceMember RemoveSurfaceMember {
      // The cast holds as long as every write to payload_ is paired with the case of the same
      // type, as each setter here does by writing both fields together.
      get { return payloadCase_ == PayloadOneofCase.RemoveSurfaceMember ? (global::Belnoto.Model.V1.RemoveSurfaceMember) payload_ : null; }
      set {
        payload_ = value;
        // Assigning null through any accessor clears the whole oneof, not only this case: if the
        // Command held UpdateSurfaceMember (121), setting RemoveSurfaceMember to null still sets
        // payloadCase_ to None and payload_ to null.
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveSurfaceMember;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.AddSection AddSection {
      // Reading a getter never changes state; on a Command whose case is None this returns null
      // and leaves payloadCase_ at 0.
      get { return payloadCase_ == PayloadOneofCase.AddSection ? (global::Belnoto.Model.V1.AddSection) payload_ : null; }
      set {
        // Assigning the same instance twice leaves the state as it was: payload_ keeps that
        // reference and payloadCase_ stays AddSection (130).
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddSection;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.UpdateSection UpdateSection {
      // Callers can test for this payload either by comparing the case with UpdateSection or by
      // checking the getter for null; through these setters both tests agree, since null is only
      // ever stored together with None.
      get { return payloadCase_ == PayloadOneofCase.UpdateSection ? (global::Belnoto.Model.V1.UpdateSection) payload_ : null; }
      set {
        payload_ = value;
        // The case comes from which property was assigned, never from the runtime type of the
        // value; the only check on the value is whether it is null.
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateSection;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.RemoveSection RemoveSection {
      get { return payloadCase_ == PayloadOneofCase.RemoveSection ? (global::Belnoto.Model.V1.RemoveSection) payload_ : null; }
      set {
        payload_ = value;
        // An empty RemoveSection message still marks the case as RemoveSection (132); only a null
        // reference selects None.
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveSection;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.AddMaterial AddMaterial {
      // With case 140 stored, only this getter hands out the object; UpdateMaterial (141) and
      // RemoveMaterial (142) compare against their own numbers and return null.
      get { return payloadCase_ == PayloadOneofCase.AddMaterial ? (global::Belnoto.Model.V1.AddMaterial) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddMaterial;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.UpdateMaterial UpdateMaterial {
      // If one UpdateMaterial instance is assigned to two Commands, both payload_ fields refer to
      // that same object, so an edit made through either Command shows up in the other.
      get { return payloadCase_ == PayloadOneofCase.UpdateMaterial ? (global::Belnoto.Model.V1.UpdateMaterial) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateMaterial;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.RemoveMaterial RemoveMaterial {
      get { return payloadCase_ == PayloadOneofCase.RemoveMaterial ? (global::Belnoto.Model.V1.RemoveMaterial) payload_ : null; }
      set {
        // Switching payloads needs no clearing step: after AddMaterial (140) is stored, assigning
        // a RemoveMaterial moves the case to 142 and AddMaterial reads null.
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveMaterial;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.AddNodeLoad AddNodeLoad {
      // The getter returns the stored reference, so changing fields on the returned AddNodeLoad
      // changes this Command's payload without any setter call.
      get { return payloadCase_ == PayloadOneofCase.AddNodeLoad ? (global::Belnoto.Model.V1.AddNodeLoad) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddNodeLoad;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.UpdateNodeLoad UpdateNodeLoad {
      // After UpdateNodeLoad is set to some instance, assigning AddNodeLoad = null gives case
      // None, this getter then returns null and the Command no longer holds the earlier instance.
      get { return payloadCase_ == PayloadOneofCase.UpdateNodeLoad ? (global::Belnoto.Model.V1.UpdateNodeLoad) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateNodeLoad;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.RemoveNodeLoad RemoveNodeLoad {
      get { return payloadCase_ == PayloadOneofCase.RemoveNodeLoad ? (global::Belnoto.Model.V1.RemoveNodeLoad) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveNodeLoad;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.AddMemberLoad AddMemberLoad {
      // The case names belong to the nested enum, so code outside the class refers to this one as
      // Command.PayloadOneofCase.AddMemberLoad.
      get { return payloadCase_ == PayloadOneofCase.AddMemberLoad ? (global::Belnoto.Model.V1.AddMemberLoad) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddMemberLoad;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.UpdateMemberLoad UpdateMemberLoad {
      get { return payloadCase_ == PayloadOneofCase.UpdateMemberLoad ? (global::Belnoto.Model.V1.UpdateMemberLoad) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateMemberLoad;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.RemoveMemberLoad RemoveMemberLoad {
      get { return payloadCase_ == PayloadOneofCase.RemoveMemberLoad ? (global::Belnoto.Model.V1.RemoveMemberLoad) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveMemberLoad;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.AddSurfaceLoad AddSurfaceLoad {
      // The test is strict equality on the case, not a range check, so only 170 selects this
      // payload even though the surface load cases 171 and 172 sit next to it.
      get { return payloadCase_ == PayloadOneofCase.AddSurfaceLoad ? (global::Belnoto.Model.V1.AddSurfaceLoad) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddSurfaceLoad;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.UpdateSurfaceLoad UpdateSurfaceLoad {
      get { return payloadCase_ == PayloadOneofCase.UpdateSurfaceLoad ? (global::Belnoto.Model.V1.UpdateSurfaceLoad) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateSurfaceLoad;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.RemoveSurfaceLoad RemoveSurfaceLoad {
      get { return payloadCase_ == PayloadOneofCase.RemoveSurfaceLoad ? (global::Belnoto.Model.V1.RemoveSurfaceLoad) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveSurfaceLoad;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.AddAreaLoad AddAreaLoad {
      // Tests for AddAreaLoad (260), a number above the support cases (180 to 192) even though
      // this accessor is declared before them; the order of members in the class has no effect on
      // case numbers.
      get { return payloadCase_ == PayloadOneofCase.AddAreaLoad ? (global::Belnoto.Model.V1.AddAreaLoad) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddAreaLoad;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.UpdateAreaLoad UpdateAreaLoad {
      get { return payloadCase_ == PayloadOneofCase.UpdateAreaLoad ? (global::Belnoto.Model.V1.UpdateAreaLoad) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateAreaLoad;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.RemoveAreaLoad RemoveAreaLoad {
      get { return payloadCase_ == PayloadOneofCase.RemoveAreaLoad ? (global::Belnoto.Model.V1.RemoveAreaLoad) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveAreaLoad;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.AddMemberPointLoad AddMemberPointLoad {
      // Member point loads continue the area load run at 263, so these three accessors test 263,
      // 264 and 265 rather than opening a new block of ten.
      get { return payloadCase_ == PayloadOneofCase.AddMemberPointLoad ? (global::Belnoto.Model.V1.AddMemberPointLoad) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddMemberPointLoad;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.UpdateMemberPointLoad UpdateMemberPointLoad {
      get { return payloadCase_ == PayloadOneofCase.UpdateMemberPointLoad ? (global::Belnoto.Model.V1.UpdateMemberPointLoad) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateMemberPointLoad;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.RemoveMemberPointLoad RemoveMemberPointLoad {
      get { return payloadCase_ == PayloadOneofCase.RemoveMemberPointLoad ? (global::Belnoto.Model.V1.RemoveMemberPointLoad) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveMemberPointLoad;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.AddNodeSupport AddNodeSupport {
      // Node supports use case 180; the getter returns null both when the oneof is empty and when
      // a different payload such as AddAreaLoad (260) is stored, so a null result alone does not
      // say which of the two applies.
      get { return payloadCase_ == PayloadOneofCase.AddNodeSupport ? (global::Belnoto.Model.V1.AddNodeSupport) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddNodeSupport;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.UpdateNodeSupport UpdateNodeSupport {
      get { return payloadCase_ == PayloadOneofCase.UpdateNodeSupport ? (global::Belnoto.Model.V1.UpdateNodeSupport) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateNodeSupport;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.RemoveNodeSupport RemoveNodeSupport {
      get { return payloadCase_ == PayloadOneofCase.RemoveNodeSupport ? (global::Belnoto.Model.V1.RemoveNodeSupport) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveNodeSupport;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.AddSurfaceEdgeSupport AddSurfaceEdgeSupport {
      // Setting AddSurfaceEdgeSupport stores case 190 and at once replaces any node support
      // payload held before, because supports share the same slot as every other command.
      get { return payloadCase_ == PayloadOneofCase.AddSurfaceEdgeSupport ? (global::Belnoto.Model.V1.AddSurfaceEdgeSupport) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddSurfaceEdgeSupport;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.UpdateSurfaceEdgeSupport UpdateSurfaceEdgeSupport {
      get { return payloadCase_ == PayloadOneofCase.UpdateSurfaceEdgeSupport ? (global::Belnoto.Model.V1.UpdateSurfaceEdgeSupport) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateSurfaceEdgeSupport;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.RemoveSurfaceEdgeSupport RemoveSurfaceEdgeSupport {
      get { return payloadCase_ == PayloadOneofCase.RemoveSurfaceEdgeSupport ? (global::Belnoto.Model.V1.RemoveSurfaceEdgeSupport) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveSurfaceEdgeSupport;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.AddLoadCase AddLoadCase {
      // Load cases take 200, 201 and 202 for add, update and remove, following the same triple
      // pattern as the node and member entries below 200.
      get { return payloadCase_ == PayloadOneofCase.AddLoadCase ? (global::Belnoto.Model.V1.AddLoadCase) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddLoadCase;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.UpdateLoadCase UpdateLoadCase {
      get { return payloadCase_ == PayloadOneofCase.UpdateLoadCase ? (global::Belnoto.Model.V1.UpdateLoadCase) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateLoadCase;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.RemoveLoadCase RemoveLoadCase {
      get { return payloadCase_ == PayloadOneofCase.RemoveLoadCase ? (global::Belnoto.Model.V1.RemoveLoadCase) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveLoadCase;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.AddLoadCombination AddLoadCombination {
      // AddLoadCombination (210) and AddLoadCase (200) are distinct cases, so a Command cannot
      // carry a load case and a combination at once; each needs its own Command.
      get { return payloadCase_ == PayloadOneofCase.AddLoadCombination ? (global::Belnoto.Model.V1.AddLoadCombination) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddLoadCombination;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.UpdateLoadCombination UpdateLoadCombination {
      get { return payloadCase_ == PayloadOneofCase.UpdateLoadCombination ? (global::Belnoto.Model.V1.UpdateLoadCombination) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateLoadCombination;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.RemoveLoadCombination RemoveLoadCombination {
      get { return payloadCase_ == PayloadOneofCase.RemoveLoadCombination ? (global::Belnoto.Model.V1.RemoveLoadCombination) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveLoadCombination;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.AddBlock AddBlock {
      // AddBlock (220) and AddBlockDefinition (245) are unrelated cases: a Command holding
      // AddBlock returns null from AddBlockDefinition and AddBlockInstance.
      get { return payloadCase_ == PayloadOneofCase.AddBlock ? (global::Belnoto.Model.V1.AddBlock) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddBlock;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.UpdateBlock UpdateBlock {
      get { return payloadCase_ == PayloadOneofCase.UpdateBlock ? (global::Belnoto.Model.V1.UpdateBlock) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateBlock;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.RemoveBlock RemoveBlock {
      get { return payloadCase_ == PayloadOneofCase.RemoveBlock ? (global::Belnoto.Model.V1.RemoveBlock) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveBlock;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.SetModelSettings SetModelSettings {
      // SetModelSettings (230) has no update or remove partner in the enum; to empty the slot
      // afterwards, assign null through any accessor.
      get { return payloadCase_ == PayloadOneofCase.SetModelSettings ? (global::Belnoto.Model.V1.SetModelSettings) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.SetModelSettings;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.SetSurfaceMeshOverride SetSurfaceMeshOverride {
      // SetSurfaceMeshOverride uses 231, the number right after SetModelSettings, since from 230
      // on the enum counts up by one rather than in blocks of ten.
      get { return payloadCase_ == PayloadOneofCase.SetSurfaceMeshOverride ? (global::Belnoto.Model.V1.SetSurfaceMeshOverride) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.SetSurfaceMeshOverride;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.AddSavedView AddSavedView {
      get { return payloadCase_ == PayloadOneofCase.AddSavedView ? (global::Belnoto.Model.V1.AddSavedView) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddSavedView;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.RemoveSavedView RemoveSavedView {
      // Saved views have only add (232) and remove (233) cases; the enum holds no update case for
      // them.
      get { return payloadCase_ == PayloadOneofCase.RemoveSavedView ? (global::Belnoto.Model.V1.RemoveSavedView) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveSavedView;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.SetHomeView SetHomeView {
      // SetHomeView (234) is a single case with no partner; storing it replaces any saved view
      // payload held in the slot.
      get { return payloadCase_ == PayloadOneofCase.SetHomeView ? (global::Belnoto.Model.V1.SetHomeView) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.SetHomeView;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.AddTag AddTag {
      // Tags run 240, 241 and 242 for add, update and remove, and the next two numbers go to tag
      // attachments.
      get { return payloadCase_ == PayloadOneofCase.AddTag ? (global::Belnoto.Model.V1.AddTag) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddTag;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.UpdateTag UpdateTag {
      get { return payloadCase_ == PayloadOneofCase.UpdateTag ? (global::Belnoto.Model.V1.UpdateTag) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateTag;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.RemoveTag RemoveTag {
      get { return payloadCase_ == PayloadOneofCase.RemoveTag ? (global::Belnoto.Model.V1.RemoveTag) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveTag;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.AddTagAttachment AddTagAttachment {
      // Tag attachments only have add (243) and remove (244) cases; a Command holding
      // AddTagAttachment returns null from AddTag and UpdateTag.
      get { return payloadCase_ == PayloadOneofCase.AddTagAttachment ? (global::Belnoto.Model.V1.AddTagAttachment) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddTagAttachment;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.RemoveTagAttachment RemoveTagAttachment {
      get { return payloadCase_ == PayloadOneofCase.RemoveTagAttachment ? (global::Belnoto.Model.V1.RemoveTagAttachment) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveTagAttachment;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.AddBlockDefinition AddBlockDefinition {
      get { return payloadCase_ == PayloadOneofCase.AddBlockDefinition ? (global::Belnoto.Model.V1.AddBlockDefinition) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddBlockDefinition;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.UpdateBlockDefinition UpdateBlockDefinition {
      get { return payloadCase_ == PayloadOneofCase.UpdateBlockDefinition ? (global::Belnoto.Model.V1.UpdateBlockDefinition) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateBlockDefinition;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.RemoveBlockDefinition RemoveBlockDefinition {
      get { return payloadCase_ == PayloadOneofCase.RemoveBlockDefinition ? (global::Belnoto.Model.V1.RemoveBlockDefinition) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveBlockDefinition;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.AddBlockInstance AddBlockInstance {
      // Block instances take 248 to 250, straight after block definitions at 245 to 247, with no
      // gap between the two groups.
      get { return payloadCase_ == PayloadOneofCase.AddBlockInstance ? (global::Belnoto.Model.V1.AddBlockInstance) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddBlockInstance;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.UpdateBlockInstance UpdateBlockInstance {
      get { return payloadCase_ == PayloadOneofCase.UpdateBlockInstance ? (global::Belnoto.Model.V1.UpdateBlockInstance) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateBlockInstance;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.RemoveBlockInstance RemoveBlockInstance {
      get { return payloadCase_ == PayloadOneofCase.RemoveBlockInstance ? (global::Belnoto.Model.V1.RemoveBlockInstance) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveBlockInstance;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.AddClipPlane AddClipPlane {
      // Clip planes use 251 to 253; like every getter here, this one casts only after the case
      // test has matched.
      get { return payloadCase_ == PayloadOneofCase.AddClipPlane ? (global::Belnoto.Model.V1.AddClipPlane) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddClipPlane;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.UpdateClipPlane UpdateClipPlane {
      get { return payloadCase_ == PayloadOneofCase.UpdateClipPlane ? (global::Belnoto.Model.V1.UpdateClipPlane) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateClipPlane;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.RemoveClipPlane RemoveClipPlane {
      get { return payloadCase_ == PayloadOneofCase.RemoveClipPlane ? (global::Belnoto.Model.V1.RemoveClipPlane) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveClipPlane;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.AddScenario AddScenario {
      // AddScenario (254) is set and cleared like every other accessor here: a non-null value
      // stores case 254, and null resets the slot to None.
      get { return payloadCase_ == PayloadOneofCase.AddScenario ? (global::Belnoto.Model.V1.AddScenario) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddScenario;
      }
    }

    /// <summary>Enum of possible cases for the "payload" oneof.</summary>
    public enum PayloadOneofCase {
      /// <summary>
      /// None (0) is the case every setter here stores on null, and it is also the value a C# enum
      /// field holds when nothing has been assigned to it.
      /// </summary>
      None = 0,
      /// <summary>
      /// Each value is the protobuf field number of that payload within the oneof, so changing a
      /// number changes the bytes written and stops older data from mapping to this case.
      /// </summary>
      AddNode = 100,
      UpdateNode = 101,
      RemoveNode = 102,
      /// <summary>
      /// From 100 to 222 entries come in add, update and remove triples at steps of ten: for
      /// example 110, 111 and 112 for line members.
      /// </summary>
      AddLineMember = 110,
      UpdateLineMember = 111,
      RemoveLineMember = 112,
      AddSurfaceMember = 120,
      UpdateSurfaceMember = 121,
      RemoveSurfaceMember = 122,
      AddSection = 130,
      UpdateSection = 131,
      RemoveSection = 132,
      AddMaterial = 140,
      UpdateMaterial = 141,
      RemoveMaterial = 142,
      AddNodeLoad = 150,
      UpdateNodeLoad = 151,
      RemoveNodeLoad = 152,
      AddMemberLoad = 160,
      UpdateMemberLoad = 161,
      RemoveMemberLoad = 162,
      AddSurfaceLoad = 170,
      UpdateSurfaceLoad = 171,
      RemoveSurfaceLoad = 172,
      /// <summary>
      /// Listed here between 172 and 180 but numbered 260 to 262; the order of enum members has no
      /// effect, only the assigned value counts.
      /// </summary>
      AddAreaLoad = 260,
      UpdateAreaLoad = 261,
      RemoveAreaLoad = 262,
      AddMemberPointLoad = 263,
      UpdateMemberPointLoad = 264,
      RemoveMemberPointLoad = 265,
      AddNodeSupport = 180,
      UpdateNodeSupport = 181,
      RemoveNodeSupport = 182,
      AddSurfaceEdgeSupport = 190,
      UpdateSurfaceEdgeSupport = 191,
      RemoveSurfaceEdgeSupport = 192,
      AddLoadCase = 200,
      UpdateLoadCase = 201,
      RemoveLoadCase = 202,
      AddLoadCombination = 210,
      UpdateLoadCombination = 211,
      RemoveLoadCombination = 212,
      AddBlock = 220,
      UpdateBlock = 221,
      RemoveBlock = 222,
      /// <summary>
      /// From 230 on the numbering is consecutive instead of stepping by ten: 230 to 234 are single
      /// settings and view cases, then 240 to 258 follow without gaps.
      /// </summary>
      SetModelSettings = 230,
      SetSurfaceMeshOverride = 231,
      AddSavedView = 232,
      RemoveSavedView = 233,
      SetHomeView = 234,
      AddTag = 240,
      UpdateTag = 241,
      RemoveTag = 242,
      AddTagAttachment = 243,
      RemoveTagAttachment = 244,
      AddBlockDefinition = 245,
      UpdateBlockDefinition = 246,
      RemoveBlockDefinition = 247,
      AddBlockInstance = 248,
      UpdateBlockInstance = 249,
      RemoveBlockInstance = 250,
      AddClipPlane = 251,
      UpdateClipPlane = 252,
      RemoveClipPlane = 253,
      AddScenario = 254,
      UpdateScenario = 255,
      RemoveScenario = 256,
      /// <summary>
      /// No case uses 259, and 260 to 265 already belong to the area and member point loads, so the
      /// sub-model cases start again at 266.
      /// </summary>
      SetOverride = 257,
      RemoveOverride = 258,
      AddSubModel = 266,
      UpdateSubModel = 267,
      RemoveSubModel = 268,
      /// <summary>
      /// Load sets use 269, 270 and 271, with import and repin taking the places of add and update
      /// in the triple.
      /// </summary>
      ImportLoadSet = 269,
      RepinLoadSet = 270,
      RemoveLoadSet = 271,
      AddTakedownEdge = 272,
      UpdateTakedownEdge = 273,
      RemoveTakedownEdge = 274,
      AddSettlementLoad = 275,
      UpdateSettlementLoad = 276,
      RemoveSettlementLoad = 277,
      AddBoundaryTreatment = 278,
      UpdateBoundaryTreatment = 279,
      RemoveBoundaryTreatment = 280,
      AddTakedownBasis = 281,
      UpdateTakedownBasis = 282,
      RemoveTakedownBasis = 283,
      SetLineOffsetOverride = 284,
      SetSurfaceOffsetOverride = 285,
      RenameSubModel = 286,
      AddSubModelMembers = 287,
      RemoveSubModelMembers = 288,
      SetSurfaceOpenings = 289,
      AddRiser = 290,
      UpdateRiser = 291,
      RemoveRiser = 292,
      AddFraming = 293,
      UpdateFraming = 294,
      RemoveFraming = 295,
      AddGridline = 296,
      UpdateGridline = 297,
      RemoveGridline = 298,
      AddMass = 299,
      UpdateMass = 300,
      RemoveMass = 301,
      AddGridSeries = 302,
      UpdateGridSeries = 303,
      RemoveGridSeries = 304,
      AddReferenceDocument = 305,
      UpdateReferenceDocument = 306,
      RemoveReferenceDocument = 307,
      /// <summary>
      /// After 308 the numbers 309 to 315 are unused, and 320 to 329 are unused after 319; the
      /// compiler accepts two enum members with the same value, so a reused number would make two
      /// cases equal in the getters' equality tests.
      /// </summary>
      SetSurfaceOutline = 308,
      AddSurfaceLineLoad = 316,
      UpdateSurfaceLineLoad = 317,
      RemoveSurfaceLineLoad = 318,
      SetLineMemberName = 319,
      AddFreePointLoad = 330,
      UpdateFreePointLoad = 331,
      RemoveFreePointLoad = 332,
      AddFreeLineLoad = 333,
      UpdateFreeLineLoad = 334,
      /// <summary>
      /// 335 is the highest value; a new case needs a number that no entry above already uses.
      /// </summary>
      RemoveFreeLineLoad = 335,
    }

    /// <summary>
    /// Merges input into this existing instance instead of building a new one: fields the input
    /// carries are written over, and when the input holds a payload it takes the slot, replacing
    /// any payload already stored.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Hands this message to the stream, which reads the encoded fields into it through the
      // message's own field-parsing code; malformed input raises the library's
      // InvalidProtocolBufferException to the caller.
      input.ReadRawMessage(this);
    }

  }

}

#endregion Designer generated code
