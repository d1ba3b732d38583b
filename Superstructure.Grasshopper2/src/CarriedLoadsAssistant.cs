using GrasshopperIO;
using Superstructure.Contracts;
using Superstructure.Grasshopper2.Spike;
using System.Text.Json;

namespace Superstructure.Grasshopper2;

/// Reads and writes the CarriedLoads bag as one string item: a JSON
/// array holding each load's spec JSON. An item that is missing,
/// malformed or holds anything but a load reads as nothing.
public sealed class CarriedLoadsAssistant : SpecAssistant<CarriedLoads>
{
    public CarriedLoadsAssistant() : base("loads") { }

    public override bool Write(IWriter writer, Name location, CarriedLoads instance)
    {
        // Each load goes in as its own spec JSON string, so the stored item is an array of
        // strings, not of objects.
        writer.String(location, JsonSerializer.Serialize(instance.Items.Select(SpecJson.Write).ToArray()));
        return true;
    }

    public override bool Read(IReader reader, Name location, out CarriedLoads? instance)
    {
        instance = null;
        if (!reader.HasItem(location))
        {
            return false;
        }
        string[]? items;
        try
        {
            // Malformed JSON reads as no value rather than throwing.
            items = JsonSerializer.Deserialize<string[]>(reader.String(location));
        }
        catch (JsonException)
        {
            return false;
        }
        var loads = items?.Select(t => (object)SpecJson.Read(t)).ToList();
        // One item of any type other than the six load specs rejects the whole bag, so no partial
        // list is returned.
        if (loads is null || loads.Any(l => l is not
            (LineLoadSpec or MemberPointLoadSpec or PointLoadSpec or SettlementSpec or AreaLoadSpec or SurfaceLoadSpec)))
        {
            return false;
        }
        instance = new CarriedLoads(loads);
        return true;
    }
}
