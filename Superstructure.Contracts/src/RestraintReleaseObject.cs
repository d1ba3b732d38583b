/*
 * Exposes a restraint or release as six editable directions, three translations then three
 * rotations, each field reading Dofs[index].Shown and writing back through With(index,
 * Dof.From(v)); ToEdit decides whether a value read in can be edited here at all.
 */
namespace Superstructure.Contracts;

/// <summary>Restraint/release: the six directions of a support and a member's ends.</summary>
public static class RestraintReleaseObject
{
    /// <summary>
    /// Indices 0 to 5 match the Dofs positions and RestraintRelease.Names; translation springs are
    /// in force per length, rotation springs in moment per angle.
    /// </summary>
    public static readonly PassThrough<RestraintRelease> Table = new(
        name: "Restraint/release",
        nickname: Nicknames.Of("Restraint/release"),
        description: "Create or edit a restraint or release: six directions, each true, false or a spring. " +
            "A support is restrained where it is true, a member's end released.",
        create: () => RestraintRelease.None,
        fields:
        [
            Direction(0, "Movement along x", Quantity.ForcePerLength),
            Direction(1, "Movement along y", Quantity.ForcePerLength),
            Direction(2, "Movement along z", Quantity.ForcePerLength),
            Direction(3, "Rotation about x", Quantity.MomentPerAngle),
            Direction(4, "Rotation about y", Quantity.MomentPerAngle),
            Direction(5, "Rotation about z", Quantity.MomentPerAngle),
        ]);

    /// <summary>One direction: true, false or the stiffness of a spring.</summary>
    private static PassField<RestraintRelease> Direction(int index, string where, Quantity unit) => new(
        RestraintRelease.Names[index], RestraintRelease.Names[index],
        where + ": true restrains a support or releases a member's end, false leaves a support free or a member's end fixed, a number is the stiffness of a spring under a support. " +
        "Default: false", FieldKind.Generic,
        r => r.Dofs[index].Shown,
        (r, v) => r.With(index, Dof.From(v)))
    { Unit = unit };

    /// <summary>The record to edit, or <c>null</c> with the reason when there is none.</summary>
    public static RestraintRelease? ToEdit(RestraintRelease read, string typeName, out string? why)
    {
        // Cleared first so that a returned record always comes with no reason.
        why = null;
        if (read is null)
        {
            why = $"{Table.Name}: a {typeName} is neither a {Table.Name} nor a support.";
            return null;
        }
        // A record carrying a Word is a named release, as the message says, and has no six
        // directions, so it is refused rather than edited.
        if (read.Word is { } word)
        {
            why = $"{Table.Name}: \"{word}\" is a name, which a Support or a Line member's Release Start or End reads; it has no six directions to edit here.";
            return null;
        }
        return read;
    }
}
