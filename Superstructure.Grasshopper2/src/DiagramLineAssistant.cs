using GrasshopperIO;
using Grasshopper2.Data;
using Grasshopper2.Display;
using Grasshopper2.Types.Assistant;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2;

/// <summary>
/// One force diagram line: a live value, written into the file as a key rather than its
/// contents.
/// </summary>
public sealed class DiagramLineAssistant : TypeAssistant<DiagramLine>
{
    public DiagramLineAssistant() : base("diagram line") { }

    public override DiagramLine Copy(DiagramLine instance) => instance;

    public override string DescribePrimary(Pear<DiagramLine> pear) => pear.Item?.ToString() ?? "Diagram line";

    /// <summary>
    /// Writes the line's key, nothing else.
    /// </summary>
    public override bool Write(IWriter writer, Name location, DiagramLine instance)
    {
        // Only a key is written, so the value reads back only while this session still holds the
        // line.
        writer.String(location, DiagramLines.Hold(instance));
        return true;
    }

    /// <summary>
    /// Reads that key back to its live line; fails where there is no key or no line is held
    /// under it any more.
    /// </summary>
    public override bool Read(IReader reader, Name location, out DiagramLine instance)
    {
        instance = null;
        // The location is checked before it is read, so a missing item fails quietly rather than
        // throwing.
        if (!reader.HasItem(location) || DiagramLines.Of(reader.String(location)) is not { } line)
            return false;
        instance = line;
        return true;
    }
}
