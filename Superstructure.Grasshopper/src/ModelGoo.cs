/*
 * Wraps either a loaded ModelVersion or, when none is held, the text of a file path or server URL
 * to open, and the goo is valid with either one. Only the file text is written to a saved
 * definition and read back from it, so a held version is not stored.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using Rhino.Geometry;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper;

/// <summary>Component data of one option of a model at one version.</summary>
public sealed class ModelGoo : SpecGoo<ModelVersion>
{
    public ModelGoo() { }
    public ModelGoo(ModelVersion v) : base(v) { }
    public ModelGoo(string file) => File = file;

    /// <summary>File path (.ssm, .gwa, .gwb or .xlsx) or server URL.</summary>
    public string? File { get; private set; }

    public override bool IsValid => Value is not null || !string.IsNullOrWhiteSpace(File);

    public override string TypeName => "Superstructure Model";
    public override string TypeDescription =>
        "One option of a model at one version, or a file or server URL to open";

    public override string ToString()
        => Value?.ToString() ?? (File is { } f ? $"File {f}" : "null");

    public override IGH_Goo Duplicate()
        => Value is null ? new ModelGoo(File!) : new ModelGoo(Value);

    /// <summary>
    /// A ModelVersion is stored through Assign, which yields no text. A string is trimmed into
    /// File, while blank text or any other source type fails. The method returns true whenever a
    /// version is held.
    /// </summary>
    public override bool CastFrom(object source)
    {
        var text = source switch
        {
            ModelVersion v => Assign(v),
            GH_String s => s.Value,
            string s => s,
            _ => null,
        };
        if (Value is not null) return true;
        if (string.IsNullOrWhiteSpace(text)) return false;
        File = text.Trim();
        return true;
    }

    /// <summary>
    /// Returns null so that the switch in CastFrom has no text to treat as a file.
    /// </summary>
    private string? Assign(ModelVersion version)
    {
        Value = version;
        return null;
    }

    public override bool Write(GH_IWriter writer)
    {
        if (File is not null) writer.SetString("file", File);
        return true;
    }

    public override bool Read(GH_IReader reader)
    {
        File = reader.ItemExists("file") ? reader.GetString("file") : null;
        return true;
    }
}
