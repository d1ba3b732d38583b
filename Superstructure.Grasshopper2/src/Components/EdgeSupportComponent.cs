/*
 * Builds an edge support from a surface member. The first input gives the part, either as a
 * SurfaceSpec or as surface geometry converted with the pinned units. The second input gives an
 * edge index and the third a restraint word, and Supports.Edge combines all three into one support
 * on output 0, keyed by where that output lands. A missing part or a failed conversion ends the
 * run quietly, a non-surface raises an error, and an edge that Supports.Edge rejects gives a
 * warning and no output.
 */
using System.Collections.Generic;
using GrasshopperIO;
using Grasshopper2.Components;
using Grasshopper2.Doc;
using Grasshopper2.Parameters;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper2.Components

{



/// <summary>

/// Gives a part a support along an edge: an edge support, out of a part that

/// may be drawn as any kind of surface.

/// </summary>

[IoId("1fb8770c-25e5-4e07-9f09-7fc41ae2c4c6")]

public sealed class EdgeSupportComponent : Component, IPinCushion

{



public EdgeSupportComponent()

: base(Places.Nomen("Edge support",

"Create a support along one edge of a surface member.", "Members", null)) { }



public EdgeSupportComponent(IReader reader) : base(reader) { }



protected override global::Grasshopper2.UI.Icon.IIcon IconInternal => Icons.Get("edge_pin_support") ?? base.IconInternal;



protected override void AddInputs(InputAdder inputs)

{

var names = Supports.EdgeInputs;

var nicknames = Supports.EdgeNicknames;

var plain = Supports.EdgeTexts;



inputs.AddGeneric(names[0], nicknames[0], plain[0], Access.Item, Requirement.Needed);

inputs.AddInteger(names[1], nicknames[1], plain[1], Access.Item, Requirement.Optional).Set(0);



var fixity = new RestraintParameter(true);

inputs.Add(fixity, Requirement.Optional);

fixity.Set(Choices.EdgeFixity.NameOf(SupportFixity.Pinned));

}



protected override void AddOutputs(OutputAdder outputs)

=> outputs.AddGeneric("Support", "Sp", "Edge support.", Access.Item);



protected override void Process(IDataAccess access)

{

  // An empty input or a null item ends the run with no message.
  if (!access.GetIPear(0, out var pear) || pear.Item is not { } carried)

{

return;

}

var surface = carried as SurfaceSpec;

// Surface geometry is converted with the pinned length scale and tolerance; a failed conversion
// returns quietly instead of reaching the error below.
if (surface is null && SurfaceMembers.IsSurface(carried))
  {
    var units = PinnedUnits.Read(access, Document);
    surface = SurfaceMembers.Of(carried, pear.Meta, units.MetresPerUnit,
      units.ToleranceM, out _, out _);
    if (surface is null)
    {
      return;
    }
  }

if (surface is null)

{


access.AddError("Not a surface member", $"{Supports.EdgeInputs[0]}: a {ModelEntity.Plain(carried).GetType().Name} is not a surface member.");


return;

}



if (!access.GetItem(1, out int edge))

{

// An unread edge index falls back to the first edge, as the input's default does.
edge = 0;

}
access.GetIPear (2, out var fixityPear);

var (fixity, release) = Supports.Read(SupportValues.Given(fixityPear), true, Supports.EdgeInputs[2], out string? fixityWarning);

if (fixityWarning is not null)

{

access.AddWarning(Supports.EdgeInputs[2], fixityWarning);

}


// The key is built from this component's InstanceId, the branch and item index of output 0, and
// the kind "edgesupport".
var support = Supports.Edge(ComponentKeys.For(access, InstanceId, "edgesupport"), surface, edge, fixity, out string? warning, release);

if (support is null)

{

access.AddWarning("No such edge", warning!);

return;

}



access.SetItem(0, support);

}



/// <summary>Tagged with the geometry pins.</summary>

public IEnumerable<Guid> SupportedPins => PinnedUnits.Geometry;



}

}
