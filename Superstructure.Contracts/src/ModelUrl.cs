using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Superstructure.Contracts;

/// <summary>A model by its web address, and how several components pointing different ways are kept straight.</summary>
public sealed record ModelUrl(string Host, string Path, string Model)
{
    /// <summary>The address a model component points at, as the address to read and write it by.</summary>
    public static ModelUrl? Parse(string? text, out string? error)
    {
        error = null;
        string t = text?.Trim() ?? "";
        // Only http and https are addresses here; anything else gives null with no error, so the
        // caller goes on to treat the text as a file path.
        if (!Uri.TryCreate(t, UriKind.Absolute, out var uri) || uri.Scheme != Uri.UriSchemeHttps && uri.Scheme != Uri.UriSchemeHttp) return null;
        string path = Uri.UnescapeDataString(uri.AbsolutePath).Trim('/');
        // A path ending in a slash names a folder, so no model name is taken from it.
        string name = path.Length == 0 || uri.AbsolutePath.EndsWith("/", StringComparison.Ordinal)
            ? "" : path[(path.LastIndexOf('/') + 1)..];
        // Strips the .ssm extension without regard to case: "tower.SSM" gives "tower".
        if (name.EndsWith(".ssm", StringComparison.OrdinalIgnoreCase)) name = name[..^4];
        // A nonnull error together with a null result marks the text as a malformed address rather
        // than a file; IsUrl and Open rely on this.
        if (name.Trim().Length == 0)
        {
            error = $"\"{t}\" names no model: give the model at the end, as in https://{uri.Host}/projects/tower.ssm.";
            return null;
        }
        // The host is lowercased so that addresses differing only in its case compare equal.
        return new ModelUrl(uri.Host.ToLowerInvariant(), path, name.Trim());
    }

    /// <summary>Where the model lives: the server's shared area by default, under this name.</summary>
    public ModelTarget Target => ModelTarget.SharedModel(string.Equals(Model, "default", StringComparison.Ordinal) ? null : Model);

    /// <summary>The address a model writes itself at, for a component that points at a server endpoint.</summary>
    public static string For(string? endpoint, string model)
    {
        string e = endpoint?.Trim() ?? "";
        // A bare "host:port" isn't an absolute URI until it has a scheme, so one is added only so
        // the host can be read out.
        if (e.Length > 0 && !e.Contains("://", StringComparison.Ordinal)) e = "grpc://" + e;
        // An endpoint that is blank or has no host falls back to localhost.
        string host = Uri.TryCreate(e, UriKind.Absolute, out var uri) && uri.Host.Length > 0 ? uri.Host.ToLowerInvariant() : "localhost";
        // The model is escaped, so a name with spaces or slashes stays a single path segment.
        return $"https://{host}/{Uri.EscapeDataString(model)}.ssm";
    }
}

/// <summary>Model components left out of this solve because another model won.</summary>
public sealed class OneModel
{
    /// <summary>The model this solve runs on, the first one offered: null until then.</summary>
    public ModelTarget? Target { get; private set; }
    /// <summary>The model a component points at: true when it is the first offered; otherwise false, and its label is noted as left out when it points at another model.</summary>
    public bool Offer(ModelTarget target, string label)
    {
        // The first model offered wins for the rest of this solve; every later offer returns
        // false.
        if (Target == null) { Target = target; return true; }
        // A component offering the winning model again isn't listed, and each label is listed only
        // once.
        if (!target.Equals(Target) && !_leftOut.Contains(label)) _leftOut.Add(label);
        return false;
    }
    /// <summary>The warning an input's results carry for the components it left out, null when it left out none.</summary>
    public string? Warning(string input) => _leftOut.Count == 0 ? null
        : $"{input}: a Model component opens one model; {string.Join(", ", _leftOut)} left out.";
    private readonly List<string> _leftOut = [];
}

/// <summary>The phrases the model components share.</summary>
public static class ModelFile
{
    /// <summary>What saving reports when the model was built here rather than opened from somewhere.</summary>
    public const string NoSource = "The model was not opened from a file or the server. Give a File to save it.";

    /// <summary>Whether a model component's text is a web address, well formed or not: the spelling a file-side warning uses to tell an address from a missing file.</summary>
    public static bool IsUrl(string? text) => ModelUrl.Parse(text, out var error) != null || error != null;

    /// <summary>The model a component's text names: null when the text is blank, and otherwise the model behind it, or null with the mistake standing in its place.</summary>
    public static ModelTarget? Open(string? text, out string? error)
    {
        error = null;
        // Quotes are stripped because a pasted path may be wrapped in them, with trimming on both
        // sides of the quotes.
        string t = text?.Trim().Trim('"').Trim() ?? "";
        if (t.Length == 0) return null;
        var address = ModelUrl.Parse(t, out error);
        if (address != null) return address.Target;
        // A null address with no error means the text isn't http or https, so it's checked next as
        // a file.
        if (error != null) return null;                                   // an address spelled wrong is named by ModelUrl.Parse itself
        if (!ModelTarget.FileExtensions.Any(x => t.EndsWith(x, StringComparison.OrdinalIgnoreCase)))
        {
            error = $"The app opens {string.Join(", ", ModelTarget.FileExtensions)} files; \"{Path.GetFileName(t)}\" is none of them.";
            return null;
        }
        return ModelTarget.File(t);
    }

    /// <summary>What a model is called when the reports name it.</summary>
    public static string Name(ModelTarget source) => source.Path != null ? Path.GetFileNameWithoutExtension(source.Path)
        : source.Shared ? source.Model ?? "the server's default model" : "a blank model";

    /// <summary>What the Saved output reports, by the place the text is stored.</summary>
    public static string SavedTo(ModelTarget source, string option) =>
        $"Saved to {Name(source)} as the option {option}. It becomes part of the model when someone merges it in the app.";

    /// <summary>What the Saved output reports when the model becomes a file.</summary>
    public static string SavedAs(string path) => "Saved as " + path + ".";
}

/// <summary>A straight prism a member gets read as: a cross-section's corners and the way from them to the other end.</summary>
/// <param name="Base">The cross-section's corners, from either end.</param>
/// <param name="Extrusion">From the base to the other end; its length is the member's length, its direction the way it runs.</param>
public sealed record Prism(IReadOnlyList<Vec3d> Base, Vec3d Extrusion)
{
    /// <summary>True when the base is whole ellipses, so its corners approximate one and the member becomes one.</summary>
    public bool Ellipse { get; init; }

    public override string ToString() => $"{(Ellipse ? "Round" : $"{Base.Count}-cornered")} prism, {Extrusion.Length:0.###} m";

    //- From a solid --------------------

    /// <summary>The prism a solid's faces make: two rings with equal corners, one the other moved, and a side face per corner; based at the lower ring, the most vertical pair winning; null when none.</summary>
    public static Prism? OfFaces(IReadOnlyList<List<Vec3d>> rings, double toleranceM)
    {
        // Collinear corners are removed first so that rings with extra points along an edge still
        // have matching counts.
        rings = rings.Select(r => Straight(r, toleranceM)).ToList();
        Prism? best = null;
        double bestRatio = -1;
        for (int i = 0; i < rings.Count; i++)
        for (int j = i + 1; j < rings.Count; j++)
        {
            var a = rings[i]; var b = rings[j];
            int n = a.Count;
            // A prism has exactly n+2 faces: two rings of n corners and n sides. Any other face
            // count rules out this pair.
            if (b.Count != n || rings.Count != n + 2) continue;
            var shift = Translate(a, b, toleranceM);
            if (shift == null) continue;
            (List<Vec3d>, List<Vec3d>, Vec3d) ends;
            // The lower ring becomes the base, with the extrusion pointing up from it; the
            // tolerance lets rings at nearly equal heights keep their order.
            if (a.Average(p => p.Z) <= b.Average(p => p.Z) + toleranceM)
                ends = (a, b, shift.Value);
            else
                ends = (b, a, -shift.Value);
            var (from, to, d) = ends;
            if (d.Length <= toleranceM) continue;
            double ratio = Math.Abs(d.Z) / d.Length;                 // a vertical column before a horizontal beam
            // A ratio has to beat the best so far by more than 1e-9 to win, so ties keep the pair
            // found first.
            if (ratio <= bestRatio + 1e-9) continue;
            best = new Prism(from, d);
            bestRatio = ratio;
        }
        return best;
    }

    /// <summary>The same ring without corners that lie in a straight line with their neighbours. A ring is never brought below three corners.</summary>
    public static List<Vec3d> Straight(List<Vec3d> ring, double tol)
    {
        var r = new List<Vec3d>(ring);
        bool removed = true;
        while (removed)
        {
            removed = false;
            // Each pass stops once three corners are left; after a removal, k is stepped back so
            // the corner that moved into slot k is tested again.
            for (int k = 0; r.Count > 3 && k < r.Count; k++)
            {
                var prev = r[(k + r.Count - 1) % r.Count];
                var side = r[(k + 1) % r.Count] - prev;
                // With neighbours that coincide there is no line to measure against, so the corner
                // is kept.
                if (side.Length <= tol) continue;
                var dev = r[k] - prev;
                dev = dev.Cross(side);                               // over the side's length, the corner's distance from the line between its neighbours
                if (dev.Length / side.Length <= tol) { r.RemoveAt(k--); removed = true; }
            }
        }
        return r;
    }

    /// <summary>The shift that moves the first ring onto the second, corner by corner from any start in either direction, or null.</summary>
    private static Vec3d? Translate(List<Vec3d> a, List<Vec3d> b, double tol)
    {
        int n = a.Count;
        // Tries every start in b and both directions of travel, so a ring listed the other way
        // round or from another corner still matches.
        for (int offset = 0; offset < n; offset++)
        foreach (int step in new[] { 1, -1 })
        {
            var shift = b[offset] - a[0];
            bool close = true;
            for (int k = 1; k < n && close; k++)
                close = (b[((offset + step * k) % n + n) % n] - a[k] - shift).Length <= tol;
            if (close) return shift;
        }
        return null;
    }
}
