using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Eto.Drawing;
using Grasshopper2.Components;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Parameters;
using Grasshopper2.Parameters.Standard;
using Grasshopper2.Types.Colour;
using Rhino;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2.Components;

/// <summary>What the plot components share: the three inputs after the quantity choice, the four
/// diagram outputs, and the same pins, legend, and member ids.</summary>
internal static class ContourParts
{
    /// <summary>Entries in the legend.</summary>
    public const int LegendCount = 11;

    /// <summary>The pins the components offer: points, displacements, forces, stresses, and the
    /// legend gradient.</summary>
    public static readonly Guid[] Pins = PinnedUnits
        .PinsFor([Quantity.Length, Quantity.Displacement, Quantity.Force, Quantity.Stress], geometry: true)
        .Append(DisplayGradientPin.Id)
        .ToArray();

    /// <summary>
    /// Adds inputs 3 to 5 after the model, case and quantity inputs; Range, Gradient and MemberIds
    /// read them by these same indices, so the order here is fixed.
    /// </summary>
    public static void AddRest(InputAdder inputs, ComponentText t)
    {
        var io = t.Inputs;
        inputs.AddInterval(io[3].Name, io[3].Nickname, io[3].Text, Access.Item, Requirement.MayBeMissing);
        var gradient = inputs.AddGradient(io[4].Name, io[4].Nickname, "Gradient for the plot. Default: the app's scheme.",
            Access.Item, Requirement.MayBeMissing);
        // Each built-in scheme becomes a preset on the gradient input, converted through Scheme.
        foreach (var scheme in ColourSchemes.Builtin)
            gradient.Presets.Add(scheme.Name, $"The app's {scheme.Name} colour scheme.", Scheme(scheme));
        inputs.AddGeneric(io[5].Name, io[5].Nickname, io[5].Text, Access.Twig, Requirement.MayBeMissing);
    }

    /// <summary>
    /// Outputs go in the order Set writes them: 0 diagram, 1 legend colours, 2 legend labels, 3
    /// unit. The diagram parameter is returned so the caller can keep hold of it.
    /// </summary>
    public static IParameter AddOutputs(OutputAdder outputs, ComponentText t)
    {
        var io = t.Outputs;
        var diagram = outputs.AddGeneric(io[0].Name, io[0].Nickname, io[0].Text, Access.Twig);
        outputs.AddColour(io[1].Name, io[1].Nickname, io[1].Text, Access.Twig);
        outputs.AddText(io[2].Name, io[2].Nickname, io[2].Text, Access.Twig);
        outputs.AddText(io[3].Name, io[3].Nickname, io[3].Text, Access.Item);
        return diagram;
    }

    /// <summary>The clamp interval's min and max as floats; <c>null</c> when it is unwired, invalid or empty.</summary>
    public static (float, float)? Range(IDataAccess access)
    {
        // A zero-length interval counts as no clamp, so 5 to 5 leaves the plot to find its own
        // range.
        return access.GetItem(3, out Interval range) && range.IsValid && range.Length > 0
            ? ((float)range.T0, (float)range.T1)
            : null;
    }

    /// <summary>The wired gradient's stops, else the pinned display gradient's; <c>null</c> to let the plot
    /// default to the app's scheme.</summary>
    public static IReadOnlyList<PaletteStop> Gradient(IDataAccess access)
    {
        // A wired gradient overrides the pinned one; only when neither is present does the result
        // become null.
        return !access.GetItem(4, out Gradient wired) || wired == null
            ? !access.GetItem(DisplayGradientPin.Id, out Gradient pinned) || pinned == null
                ? null
                : Stops(pinned)
            : Stops(wired);
    }

    /// <summary>The member ids of whatever is wired into <paramref name="index"/>, with a warning for each
    /// value that is not a member; with <paramref name="lines"/> curves and member specs count too (the line
    /// components take either).</summary>
    public static List<string> MemberIds(
        IDataAccess access, int index, ModelVersion handle, string name, IParameter input, Units units, bool lines = false
    )
    {
        // Warns once for each value that is not a member; a value that fails three times gives
        // three warnings.
        var ids = MemberIds(access, index, handle, input, units, lines, out var others);
        foreach (var other in others) access.AddWarning("Not a member", $"{name}: a {ValueNames.Of(other)} is not a member; left out.");
        return ids;
    }

    /// <summary>The resolution behind the warning form, returning the ignored values rather than warning.</summary>
    public static List<string> MemberIds(
        IDataAccess access, int index, ModelVersion handle, IParameter input, Units units, bool lines, out List<object> others
    )
    {
        others = [];
        // Returns null, not an empty list, when nothing is wired, so an empty twig and an unwired
        // input mean the same thing downstream.
        if (!access.GetTwig(index, out Twig<object> wired) || wired == null || wired.ItemCount <= 0) return null;
        IEnumerable<object> items = wired.Items;
        // Geometry goes back through the input's arrivals so that each shape gets a key from where
        // it came from. Plain member values skip this path. Curves count only for the line
        // components, and a MemberSpec is never treated as a curve.
        if (items.Any(x => x != null && (SurfaceMembers.IsSurface(x) || (x is SubD) || (lines && x is not MemberSpec && MemberValues.AsCurve(x) != null))))
        {
            var arrivals = SourceTrees.Arrived(input, access.GetITree(index, out var merged) ? merged : null).ToList();
            if (arrivals is { Count: > 0 }) items = arrivals.SelectMany(a =>
            {
                // each item becomes one member per part; a spec without a key takes the arrival's.
                var shapes = MemberShapes.Many(a.Item, a.Meta, units.MetresPerUnit, units.ToleranceM);
                var found = new List<object>();
                foreach (var shape in shapes)
                {
                    // Part 0 keeps the arrival as it is; any other part has its own key, so
                    // several parts of one item never share a key.
                    var arrived = shape.Part > 0 ? a.At with { Part = shape.Part } : a.At;
                    if (shape.Spec is SurfaceSpec surface) found.Add(surface with { Key = surface.Key.Length > 0 ? surface.Key : arrived.Key("surface") });
                    else if (lines && shape.Spec is MemberSpec member) found.Add(member with { Key = member.Key.Length > 0 ? member.Key : arrived.Key("member") });
                }
                // When an arrival yields no usable shape, its raw value passes on, so
                // ResultMembers can report it as not being a member.
                return found.Count > 0 ? found : [a.Item];
            });
        }
        // Distinct, because one member can arrive through several wired values.
        return ResultMembers.Ids(items, handle.Session.Namespace, out others).Distinct().ToList();
    }

    /// <summary>The built surfaces, the legend's colours and labels, and its unit, on the four outputs.</summary>
    public static void Set(IDataAccess access, ContourPlot plot, Dictionary<string, MetaData> metas)
    {
        var results = plot.Results.ToArray();
        access.SetTwig(0, results, results.Select(r => ContourDrawing.Of(metas, r.Reference.MemberId)).ToArray());
        // With no colour map, only the diagram is set, and the legend and unit outputs stay empty.
        if (plot.Colours is not { } colours) return;
        // Gives 11 legend entries. With a 0 to 10 range they fall at 0, 1, …, 10.
        var legend = colours.Map.Legend(LegendCount, colours.LegendUnit);
        access.SetTwig(1, legend.Select(e => Colour.FromGdi(System.Drawing.Color.FromArgb(e.Colour.ToArgb()))).ToArray());
        access.SetTwig(2, legend.Select(e => e.Label).ToArray());
        access.SetItem(3, (object)colours.Unit);
    }

    /// <summary>A scheme's stops as a Grasshopper gradient: the gradient parameter's presets.</summary>
    public static Gradient Scheme(ColourScheme scheme)
    {
        var stops = ColourSchemes.GradientStops(scheme);
        return new GripGradient(Progression.Prism, Space3.Rgb,
            stops.Select(s => (double)s.T),
            stops.Select(s => Eto.Drawing.Color.FromArgb(Rgb.Of(s).ToArgb())));
    }

    /// <summary>256 evenly spaced steps along a Grasshopper gradient, as the palette components take.</summary>
    internal static IReadOnlyList<PaletteStop> Stops(Gradient gradient)
    {
        // Samples over the gradient's own domain rather than 0 to 1, and normalises t back to 0 to
        // 1. For a domain of 2 to 4, step 128 reads the colour at about 3.004 and stores t of
        // about 0.502.
        var (lo, hi) = gradient.ApparentDomain;
        return Enumerable.Range(0, 256).Select(i =>
        {
            var t = i / 255.0;
            var color = gradient.ColourAt(lo + t * (hi - lo));
            return ColourSchemes.Stop((float)t, Rgb.FromArgb(color.ToArgb()));
        }).ToList();
    }
}
