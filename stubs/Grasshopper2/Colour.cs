// Stand-in for Grasshopper 2's colour types (Grasshopper2.Types.Colour): a colour value and gradients
// that give a colour anywhere along their domain.
namespace Grasshopper2.Types.Colour;

/// <summary>A colour with channels from 0 to 1.</summary>
public readonly record struct Colour(float R, float G, float B, float A)
{
    public static Colour FromRgb(double r, double g, double b, double a = 1) =>
        new(Clamp(r), Clamp(g), Clamp(b), Clamp(a));

    public static Colour FromGdi(System.Drawing.Color colour) =>
        new(colour.R / 255f, colour.G / 255f, colour.B / 255f, colour.A / 255f);

    private static float Clamp(double x) => (float)Math.Clamp(x, 0, 1);
}

public enum Progression { Prism }

public enum Space3 { Rgb }

/// <summary>A colour for every parameter along a domain.</summary>
public abstract class Gradient
{
    /// <summary>The span of parameters the gradient is drawn over.</summary>
    public abstract (double Min, double Max) ApparentDomain { get; }

    public abstract Eto.Drawing.Color ColourAt(double parameter);
}

/// <summary>A gradient through colours held at grips, blended in between.</summary>
public sealed class GripGradient : Gradient
{
    private readonly (double T, Eto.Drawing.Color Colour)[] _grips;

    public GripGradient(Progression progression, Space3 space, IEnumerable<double> parameters, IEnumerable<Eto.Drawing.Color> colours)
    {
        // Grips are blended in RGB, the one space and progression the plug-in asks for.
        _grips = parameters.Zip(colours).Select(p => (p.First, p.Second)).OrderBy(g => g.Item1).ToArray();
        if (_grips.Length == 0)
            throw new ArgumentException("A gradient needs at least one grip.", nameof(parameters));
    }

    public IReadOnlyList<(double T, Eto.Drawing.Color Colour)> Grips => _grips;

    public override (double Min, double Max) ApparentDomain => (_grips[0].T, _grips[^1].T);

    public override Eto.Drawing.Color ColourAt(double parameter)
    {
        if (parameter <= _grips[0].T) return _grips[0].Colour;
        if (parameter >= _grips[^1].T) return _grips[^1].Colour;
        var i = 1;
        while (_grips[i].T < parameter) i++;
        var (t0, c0) = _grips[i - 1];
        var (t1, c1) = _grips[i];
        var f = (float)(t1 > t0 ? (parameter - t0) / (t1 - t0) : 0);
        return new Eto.Drawing.Color(c0.R + (c1.R - c0.R) * f, c0.G + (c1.G - c0.G) * f,
            c0.B + (c1.B - c0.B) * f, c0.A + (c1.A - c0.A) * f);
    }
}
