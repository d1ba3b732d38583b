using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.GUI.Gradient;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Undo.Actions;
using System.Drawing;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>
/// One gradient component per built-in colour scheme, each with that scheme's own fixed id.
/// </summary>
public abstract class SchemeGradient : GH_GradientControl
{
    private readonly ColourScheme _scheme;
    private System.Drawing.Bitmap _icon;

    protected SchemeGradient(string scheme, string about)
    {
        // A misspelt scheme name fails when the component is constructed, not when it is drawn.
        _scheme = ColourSchemes.Named(scheme) ?? throw new ArgumentException($"No built-in colour scheme named {scheme}", nameof(scheme));
        Name = $"{_scheme.Name} gradient";
        NickName = _scheme.Name;
        Description = $"{_scheme.Name} colour scheme of the app, as a gradient. {about}";
        Category = "Superstructure";
        SubCategory = Ribbon.Group("Display");
        Gradient = ColoursInput.GradientOf(_scheme);
    }

    /// <summary>
    /// The id comes from the scheme, so each subclass keeps its own fixed id, and saved files find
    /// the same component again.
    /// </summary>
    public override Guid ComponentGuid => _scheme.Component;

    public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;
    /// <summary>
    /// The swatch is drawn only once, the first time it is asked for.
    /// </summary>
    protected override System.Drawing.Bitmap Icon => _icon ?? (_icon = ColoursInput.Swatch(_scheme));
}

/// <summary>The app's default.</summary>
public sealed class ViridisGradient : SchemeGradient
{
    public ViridisGradient() : base("Viridis", "Dark purple through teal to yellow; the app's default for displacements and stresses.") { }
}

public sealed class BlueRedGradient : SchemeGradient
{
    public BlueRedGradient() : base("Blue-red", "Blue through near-white to red.") { }
}

public sealed class RainbowGradient : SchemeGradient
{
    public RainbowGradient() : base("Rainbow", "Classic finite element rainbow.") { }
}

/// <summary>A colour map on the black body radiator locus, dark to pale.</summary>
public sealed class ThermalGradient : SchemeGradient
{
    public ThermalGradient() : base("Thermal", "Black body, dark to pale; for magnitudes.") { }
}

public sealed class VividGradient : SchemeGradient
{
    public VividGradient() : base("Vivid", "Seven saturated hues.") { }
}

public sealed class MutedGradient : SchemeGradient
{
    public MutedGradient() : base("Muted", "Four dusty tones.") { }
}

public sealed class TerrainGradient : SchemeGradient
{
    public TerrainGradient() : base("Terrain", "Greens through pale yellow to ochre.") { }
}

public sealed class OceanGradient : SchemeGradient
{
    public OceanGradient() : base("Ocean", "Pale cyan to deep purple.") { }
}

/// <summary>One hue; only the value varies.</summary>
public sealed class PrimaryGradient : SchemeGradient
{
    public PrimaryGradient() : base("Primary", "One colour, light to dark, on the app's primary blue.") { }
}

public sealed class SignedGradient : SchemeGradient
{
    public SignedGradient() : base("Signed", "Orange below zero, blue above, neutral at zero.") { }
}

public sealed class UtilisationGradient : SchemeGradient
{
    public UtilisationGradient() : base("Utilisation", "Yellow, orange, green to 99 %, red from 100 %.") { }
}

public sealed class ConcreteDesignGradient : SchemeGradient
{
    public ConcreteDesignGradient() : base("Concrete design", "Concrete verdict bands: oversized, normal, heavy, fails.") { }
}

internal static class ColoursInput
{
    /// <summary>
    /// Adds one optional colour-list input at the end of the component and returns its index.
    /// </summary>
    public static int Add(GH_Component component)
    {
        var inputs = component.Params;
        inputs.RegisterInputParam(new Param_Colour
        {
            Name = "Colours", NickName = "Cl",
            Description = "Gradient from a gradient component; other colours are spaced evenly, low to high. Default: the app's scheme.",
            Access = GH_ParamAccess.list,
            Optional = true,
        });
        return component.Params.Input.Count - 1;
    }

    /// <summary>
    /// What input <paramref name="index"/> gives, or null for nothing fed in. A single wired
    /// gradient control is read from its own gradient; other colours are spaced evenly.
    /// </summary>
    public static IReadOnlyList<PaletteStop> Read(GH_Component component, IGH_DataAccess da, int index)
    {
        var src = component.Params.Input[index];
        // Only one wire straight from a gradient control is read this way. Then its true grips are
        // used, not the sampled colours it outputs. Two or more sources fall through to the even
        // spacing.
        if (src.SourceCount == 1 && src.Sources[0].Attributes?.GetTopLevel?.DocObject
            is GH_GradientControl { Gradient: { } gradient })
            return StopsOf(gradient);

        var colours = new List<Color>();
        // A failed read and an empty list both count as nothing fed, and the caller uses its
        // default scheme.
        if (!da.GetDataList(index, colours) || colours.Count == 0)
            return null;   // not fed
        return ColourSchemes.EvenlySpaced(colours.Select(c => Rgb.FromArgb(c.ToArgb())).ToList());
    }

    /// <summary>
    /// A gradient's stops in [0,1]. A non-linear gradient is sampled at 256 points; a linear one
    /// gives its grips, each with its left and right colour.
    /// </summary>
    public static IReadOnlyList<PaletteStop> StopsOf(GH_Gradient gradient)
    {
        // 256 samples at t = i/255 cover both ends exactly: i = 0 gives 0 and i = 255 gives 1.
        if (!gradient.Linear)
            return Enumerable.Range(0, 256)
                .Select(i => { double t = i / 255d; return ColourSchemes.Stop((float)t, Rgb.FromArgb(gradient.ColourAt(t).ToArgb())); })
                .ToList();
        // Left and right colours are kept separately so that a hard step at a grip survives.
        var grips = new List<(double o, Rgb left, Rgb right)>();
        for (int i = 0; i < gradient.GripCount; i++)
        {
            var g = gradient.get_Grip(i);
            grips.Add((g.Parameter, Rgb.FromArgb(g.ColourLeft.ToArgb()), Rgb.FromArgb(g.ColourRight.ToArgb())));
        }
        return ColourSchemes.FromGrips(grips);
    }

    /// <summary>
    /// The linear gradient for <paramref name="scheme"/>, one grip per stop of the scheme.
    /// </summary>
    public static GH_Gradient GradientOf(ColourScheme scheme)
    {
        var stops = ColourSchemes.GradientStops(scheme);
        return new GH_Gradient(stops.Select(s => s.T), stops.Select(s => Color.FromArgb(Rgb.Of(s).ToArgb())))
        {
            // It is linear so that each grip's stop is reproduced exactly, and StopsOf reads it
            // back as grips, not as samples.
            Linear = true,
        };
    }

    /// <summary>
    /// A colour map's legend as WinForms colours and labels.
    /// </summary>
    public static (List<Color> colours, List<string> labels) Legend(ColourMap map, int count, string unit)
    {
        var entries = map.Legend(count, unit);
        return (entries.Select(e => Color.FromArgb(e.Colour.ToArgb())).ToList(),
                entries.Select(e => e.Label).ToList());
    }

    /// <summary>
    /// A 24x24 icon of the scheme's gradient, one column per pixel, in a grey frame.
    /// </summary>
    public static Bitmap Swatch(ColourScheme scheme)
    {
        var stops = ColourSchemes.GradientStops(scheme);
        var bmp = new Bitmap(24, 24);
        using var g = Graphics.FromImage(bmp);
        const int left = 2;
        const int width = 20;
        for (int x = left; x < left + width; x++)
        {
            // Dividing by width - 1 puts the first column at 0 and the last at 1. With a width of
            // 20, column x = 11 is at 9/19 ≈ 0.47.
            using var pen = new Pen(Color.FromArgb(ColourSchemes.Eval(stops, (x - left) / (float)(width - 1)).ToArgb()));
            g.DrawLine(pen, x, 4, x, 19);
        }
        // The frame is one pixel outside the coloured columns 2–21 and rows 4–19, so it does not
        // cover them.
        g.DrawRectangle(Pens.DimGray, 1, 3, 21, 16);
        return bmp;
    }
}
