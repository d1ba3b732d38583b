using System.Text;

namespace Superstructure.Contracts;

/// <summary>
/// The text form a computed value is named in to other applications: its branch, version, member, case or
/// envelope side, quantity and, for a line member, the part.
/// </summary>
public sealed record ResultReference(string Branch,
                                     string Tick,
                                     string MemberId,
                                     string Case,
                                     string CaseName,
                                     string Side,
                                     string Quantity)
{
    public string Part { get; init; } = "";
    public const string UserTextKey = "superstructure.result";
    public const string Max = "max";
    public const string Min = "min";
    public const string Worst = "worst";
    private const string Head = "superstructure-result/1?";

    /// <summary>
    /// An envelope is marked by a non-empty side; its case may then be empty.
    /// </summary>
    public bool IsEnvelope => Side.Length > 0;

    /// <summary>The key the value's arrays are read under: the envelope's key for its side, else the case's.</summary>
    public string ArraysKey =>
        Side switch
        {
            Max => "envelope:max",
            Min => "envelope:min",
            Worst => "envelope:worst",
            _ => Case,
        };

    public string Text
    {
        get
        {
            StringBuilder s = new(Head);
            void Add(string key, string value)
            {
                // Skips the separator only for the first field, right after the head's question
                // mark.
                if (s[^1] != '?') s.Append('&');
                s.Append(key).Append('=').Append(Uri.EscapeDataString(value));
            }
            Add("branch", Branch);
            Add("tick", Tick);
            Add("member", MemberId);
            Add("case", Case);
            Add("caseName", CaseName);
            Add("side", Side);
            Add("quantity", Quantity);
            // Part is written only when set, so surface references carry no part field.
            if (Part.Length > 0) Add("part", Part);
            return s.ToString();
        }
    }

    /// <summary>Reads the text form back; null where the text is not one or lacks a field it needs.</summary>
    public static ResultReference? Parse(string text)
    {
        if (text == null || !text.StartsWith(Head, StringComparison.Ordinal)) return null;
        Dictionary<string, string> fields = new(StringComparer.Ordinal);
        string Get(string key) => fields.TryGetValue(key, out string v) ? v : "";
        foreach (string pair in text[Head.Length..].Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int cut = pair.IndexOf('=');
            // A pair with no '=' or an empty key makes the whole text unreadable rather than being
            // skipped.
            if (cut <= 0) return null;
            // A later duplicate key overwrites an earlier one.
            try { fields[pair[..cut]] = Uri.UnescapeDataString(pair[(cut + 1)..]); }
            catch (UriFormatException) { return null; }
        }
        // The side is empty or one of the envelope's. A reference needs its branch, version, member and
        // quantity, and a case unless it names an envelope.
        string side = Get("side");
        // Any other side would make ArraysKey fall back to the case, so it is refused here.
        if (side is not ("" or Max or Min or Worst)) return null;
        ResultReference reference = new(Get("branch"), Get("tick"), Get("member"), Get("case"), Get("caseName"),
            side, Get("quantity")) { Part = Get("part") };
        return reference.Branch.Length > 0 && reference.Tick.Length > 0 && reference.MemberId.Length > 0
            && reference.Quantity.Length > 0 && (reference.Case.Length > 0 || reference.IsEnvelope)
            ? reference : null;
    }

    public override string ToString()
    {
        static string Short(string hex) => hex.Length <= 8 ? hex : hex[..8];
        string identity = IsEnvelope ? "envelope " + Side : CaseName.Length > 0 ? CaseName : Short(Case);
        return Part.Length > 0
            ? $"{ResultQuantities.NameOf(Quantity)}, {identity}, line member {Short(MemberId)} {(Part.Contains('.') ? "face" : "piece")} {Part}, version {Short(Tick)}"
            : $"{ResultQuantities.NameOf(Quantity)}, {identity}, surface member {Short(MemberId)}, version {Short(Tick)}";
    }
}
