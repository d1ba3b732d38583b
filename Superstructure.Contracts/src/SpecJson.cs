/*
 * Converts specification objects to and from a JSON envelope that holds the runtime type's simple
 * name beside the serialized body. Write checks the name against a fixed registry, then writes the
 * envelope by hand, serializing the body with shared options. Read parses the envelope, resolves
 * the name through the same registry, and deserializes the body into that type. It returns null
 * for blank text, unknown names, a missing body or serializer errors. Same tries Equals first and
 * then compares the written text. Any MemberSpec passes through a private converter that maps it
 * onto a carrier record with named, defaulted parameters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Superstructure.Contracts;

/// <summary>The self-describing JSON wire format for the specification objects: <c>{ "Type":
/// "MemberSpec", "Spec": { ... } }</c>. Only the specification types listed here are written
/// or read.</summary>
public static class SpecJson
{
    /// <summary>
    /// Spec stays a raw JsonElement so the body can be deserialized only after Type has been
    /// resolved to a CLR type.
    /// </summary>
    private sealed record Envelope(string Type, JsonElement Spec);

    /// <summary>
    /// Keyed by simple name, so ToDictionary throws during type initialization if two listed types
    /// share a name.
    /// </summary>
    private static readonly Dictionary<string, Type> Types = new[]
        {
            typeof(MemberSpec),
            typeof(SurfaceSpec),
            typeof(NodeSpec),
            typeof(SupportSpec),
            typeof(EdgeSupportSpec),
            typeof(ElasticFoundationSpec),
            typeof(Releases),
            typeof(MemberReleases),
            typeof(RestraintRelease),
            typeof(MemberDetails),
            typeof(SectionSpec),
            typeof(ProfileSpec),
            typeof(MaterialSpec),
            typeof(MaterialPropertiesSpec),
            typeof(SectionDetailsSpec),
            typeof(LoadCaseSpec),
            typeof(CombinationSpec),
            typeof(PointLoadSpec),
            typeof(LineLoadSpec),
            typeof(SurfaceLineLoadSpec),
            typeof(MemberPointLoadSpec),
            typeof(AreaLoadSpec),
            typeof(SurfaceLoadSpec),
            typeof(SettlementSpec),
            typeof(GravitySpec),
            typeof(LoadDetails),
            typeof(VoidCutterSpec),
            typeof(GridSeriesSpec),
            typeof(GridlineSpec),
            typeof(FramingDetails),
            typeof(MassDetails),
            typeof(MassSpec),
            typeof(FramingSpec),
            typeof(SettingsSpec),
            typeof(BlockSpec),
        }.ToDictionary(t => t.Name);

    /// <summary>
    /// Shared by Write and Read so enums travel as strings both ways and null properties are
    /// dropped on output; the converter applies wherever a MemberSpec appears, nested ones
    /// included.
    /// </summary>
    private static readonly JsonSerializerOptions Options = new()
    {
        Converters = { new JsonStringEnumConverter(), new MemberSpecConverter() },
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
    };

    /// The file's own spelling of this specification.
    public static string Write(object spec)
    {
        Type type = spec.GetType();
        // Only the simple name is checked, not the namespace.
        if (!Types.ContainsKey(type.Name))
            throw new ArgumentException($"{type.Name} is not a Superstructure object");

        // The buffer grows past 512 bytes as needed.
        var buffer = new System.Buffers.ArrayBufferWriter<byte>(initialCapacity: 512);
        using (var writer = new Utf8JsonWriter(buffer))
        {
            writer.WriteStartObject();
            writer.WriteString("Type", type.Name);
            writer.WritePropertyName("Spec");
            // Passing the runtime type, not object, makes the serializer use the concrete type's
            // contract and the MemberSpec converter.
            JsonSerializer.Serialize(writer, spec, type, Options);
            writer.WriteEndObject();
        }
        // The using block disposes the writer first, which flushes it; reading WrittenSpan before
        // that could miss output.
        return System.Text.Encoding.UTF8.GetString(buffer.WrittenSpan);
    }

    /// Equal specs are the same; otherwise specs denoting the same object compare equal
    /// through their canonical form.
    public static bool Same(object a, object b) => a.Equals(b) || Write(a) == Write(b);

    /// Null when the text is not a recognised spec, rather than an exception at the caller's
    /// boundary.
    public static object? Read(string text)
    {
        // Blank input returns null without invoking the parser.
        if (string.IsNullOrWhiteSpace(text)) return null;
        try
        {
            var envelope = JsonSerializer.Deserialize<Envelope>(text, Options);
            // A missing "Spec" property leaves the default JsonElement, whose kind is Undefined; a
            // JSON null body passes this check.
            if (envelope?.Type is null || envelope.Spec.ValueKind == JsonValueKind.Undefined
                || !Types.TryGetValue(envelope.Type, out Type? type))
                return null;
            return envelope.Spec.Deserialize(type, Options);
        }
        catch (JsonException)
        {
            // Malformed JSON or a body that does not fit the resolved type ends here.
            return null;
        }
        catch (NotSupportedException)
        {
            // Raised when the serializer cannot handle the resolved type, for example when it has
            // no usable constructor.
            return null;
        }
    }

    /// Keyed-argument construction for the member spec through a carrier record.
    private sealed class MemberSpecConverter : JsonConverter<MemberSpec>
    {
        /// <summary>
        /// Reads into Fields and copies the values onto a MemberSpec, so the JSON property names
        /// follow the carrier's parameter names.
        /// </summary>
        public override MemberSpec? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // The file stores named parameters; absent optionals are null.
            Fields? f = JsonSerializer.Deserialize<Fields>(ref reader, options);
            // A JSON null token yields a null carrier and so a null spec.
            if (f is null) return null;
            // Absent releases become Releases.None and an absent SectionAuto becomes false,
            // matching what Write omits.
            return new MemberSpec(f.Key, f.Vertices, f.Shape, f.Kind, f.Section)
            {
                LocalZ = f.LocalZ,
                AngleRad = f.AngleRad,
                ReleasesA = f.ReleasesA ?? Releases.None,
                ReleasesB = f.ReleasesB ?? Releases.None,
                Name = f.Name,
                At = f.At,
                AppId = f.AppId,
                TypeAuto = f.TypeAuto,
                OffsetM = f.OffsetM,
                ReferencePoint = f.ReferencePoint,
                Stability = f.Stability,
                SpanMode = f.SpanMode,
                PrecamberM = f.PrecamberM,
                SectionAuto = f.SectionAuto ?? false,
            };
        }

        public override void Write(Utf8JsonWriter writer, MemberSpec value, JsonSerializerOptions options)
        {
            // Mirrors Read field for field, so a written member reads back to the same values.
            var f = new Fields(value.Key, value.Vertices, value.Shape, value.Kind, value.Section)
            {
                LocalZ = value.LocalZ,
                AngleRad = value.AngleRad,
                ReleasesA = value.ReleasesA,
                ReleasesB = value.ReleasesB,
                Name = value.Name,
                At = value.At,
                AppId = value.AppId,
                TypeAuto = value.TypeAuto,
                OffsetM = value.OffsetM,
                ReferencePoint = value.ReferencePoint,
                Stability = value.Stability,
                SpanMode = value.SpanMode,
                PrecamberM = value.PrecamberM,

                // Null at the default, so it is left out of the written spec.
                SectionAuto = value.SectionAuto ? true : null,
            };
            // Fields is not a MemberSpec, so this call does not re-enter this converter.
            JsonSerializer.Serialize(writer, f, options);
        }

        /// <summary>
        /// Missing optional properties take the defaults declared here when the carrier is
        /// constructed from JSON.
        /// </summary>
        private sealed record Fields(
            string Key,
            IReadOnlyList<Vec3d> Vertices,
            MemberShape Shape,
            MemberKind Kind,
            SectionSpec Section,
            Vec3d? LocalZ = null,
            double AngleRad = 0d,
            Releases? ReleasesA = null,
            Releases? ReleasesB = null,
            string? Name = null,
            Arrival? At = null,
            string? AppId = null,
            bool TypeAuto = false,
            Vec3d OffsetM = default,
            ReferencePointKind ReferencePoint = ReferencePointKind.Centroid,
            StabilityChoice Stability = StabilityChoice.Auto,
            SpanModeChoice SpanMode = SpanModeChoice.Auto,
            double PrecamberM = 0,
            bool? SectionAuto = null);
    }
}
