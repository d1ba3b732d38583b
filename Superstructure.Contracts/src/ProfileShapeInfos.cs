/*
 * Holds the fixed list of static profile shapes and builds one edit component per shape. D turns a
 * field key into its display name, nickname and description, while S and Optional assemble the
 * records that make up All; Of and OfProtoCase find a shape in All by enum value or by protocol
 * name. Table makes a PassThrough over ProfileSpec for one shape, with one field per dimension
 * built by Field, and With writes an edited value back into the spec. A dimension's position in
 * the shape's list is also its slot in ProfileSpec.Dimensions, so reordering a shape's dimensions
 * changes how stored profiles are read. TableOf hands out the components, built from All on first
 * use, and Describe and Words shape the message text.
 */
namespace Superstructure.Contracts;

/// <summary>
/// Every static profile shape, in order, with its dimensions and the component that edits it;
/// <see cref="Of"/> is how the others ask for one.
/// </summary>
public static class ProfileShapes
{
    /// <summary>One dimension by its field: its name, nickname, what it is for, whether it is required.</summary>
    private static ProfileDimension D(string field, bool required = true) =>
        field switch
        {
            "width_mm" => new ProfileDimension(field, "Width", "b", "Overall width, along local y", required),
            "height_mm" => new ProfileDimension(field, "Height", "h", "Overall height, along local z", required),
            "diameter_mm" => new ProfileDimension(field, "Diameter", "d", "Outside diameter", required),
            "thickness_mm" => new ProfileDimension(field, "Thickness", "t", "Wall thickness", required),
            "flange_thickness_mm" => new ProfileDimension(field, "Flange thickness", "tf", "Flange thickness", required),
            "web_thickness_mm" => new ProfileDimension(field, "Web thickness", "tw", "Web thickness", required),
            "root_radius_mm" => new ProfileDimension(field, "Root radius", "r", "Root fillet radius. 0 is a sharp corner", required),
            "inner_radius_mm" => new ProfileDimension(field, "Inner radius", "ri", "Inner corner radius. 0 keeps the outer corner radius", required),
            "toe_radius_mm" => new ProfileDimension(field, "Toe radius", "rt", "Toe radius. 0 is a sharp toe", required),
            "top_flange_width_mm" => new ProfileDimension(field, "Top flange width", "bt", "Width of the top flange", required),
            "bottom_flange_width_mm" => new ProfileDimension(field, "Bottom flange width", "bb", "Width of the bottom flange", required),
            "top_flange_thickness_mm" => new ProfileDimension(field, "Top flange thickness", "tft", "Thickness of the top flange", required),
            "bottom_flange_thickness_mm" => new ProfileDimension(field, "Bottom flange thickness", "tfb", "Thickness of the bottom flange", required),
            "lip_mm" => new ProfileDimension(field, "Lip", "c", "Length of the return lip", required),
            "top_lip_mm" => new ProfileDimension(field, "Top lip", "ct", "Length of the top return lip", required),
            "bottom_lip_mm" => new ProfileDimension(field, "Bottom lip", "cb", "Length of the bottom return lip", required),
            "top_width_mm" => new ProfileDimension(field, "Top width", "bt", "Width at the top (+z)", required),
            "bottom_width_mm" => new ProfileDimension(field, "Bottom width", "bb", "Width at the bottom (-z)", required),
            "flat_width_mm" => new ProfileDimension(field, "Flat width", "bf", "Straight part of the width, before the corners curve", required),
            "flat_height_mm" => new ProfileDimension(field, "Flat height", "hf", "Straight part of the height, before the corners curve", required),
            "back_to_back_mm" => new ProfileDimension(field, "Back to back", "s", "Clear gap between the two pieces", required),
            "orientation" => new ProfileDimension(field, "Orientation", "O", "Which way the two channels face", required) { Choices = ["Back to back", "Toes facing"] },
            _ => throw new ArgumentException("no name for the profile field " + field),
        };

    /// <summary>A shape's info with its dimensions in order.</summary>
    private static ProfileShapeInfo S(ProfileShape shape, string name, string protoCase, string description, params ProfileDimension[] dims) =>
        new(shape, name, protoCase, description, dims);

    /// <summary>A dimension that may be left at zero.</summary>
    private static ProfileDimension Optional(string field) =>
        D(field, required: false);

    /// <summary>
    /// Every shape.
    /// </summary>
    public static readonly IReadOnlyList<ProfileShapeInfo> All =
    [
        S(ProfileShape.Rectangle, "Rectangle", "rectangle", "A solid rectangle.",
            D("width_mm"), D("height_mm")),
        S(ProfileShape.Circle, "Circle", "circle", "A solid circle.",
            D("diameter_mm")),
        S(ProfileShape.IShape, "I", "i_shape", "A symmetric I or H section (IPE, HE, UB, UC, W).",
            D("height_mm"), D("width_mm"), D("flange_thickness_mm"), D("web_thickness_mm"), Optional("root_radius_mm")),
        S(ProfileShape.CircularHollow, "CHS", "circular_hollow", "A circular hollow section.",
            D("diameter_mm"), D("thickness_mm")),
        S(ProfileShape.RectangularHollow, "RHS", "rectangular_hollow", "A rectangular hollow section with sharp corners.",
            D("width_mm"), D("height_mm"), D("thickness_mm")),
        S(ProfileShape.Channel, "Channel", "channel", "A channel (PFC, UPN).",
            D("height_mm"), D("width_mm"), D("web_thickness_mm"), D("flange_thickness_mm"), Optional("root_radius_mm")),
        S(ProfileShape.Angle, "Angle", "angle", "An angle, equal or unequal legs.",
            D("height_mm"), D("width_mm"), D("web_thickness_mm"), D("flange_thickness_mm"), Optional("root_radius_mm"), Optional("toe_radius_mm")),
        S(ProfileShape.Tee, "Tee", "tee", "A T section, the flange on top of the web.",
            D("height_mm"), D("width_mm"), D("flange_thickness_mm"), D("web_thickness_mm"), Optional("root_radius_mm")),
        S(ProfileShape.DoubleAngle, "Double angle", "double_angle", "Two angles back to back across a gap.",
            D("height_mm"), D("width_mm"), D("web_thickness_mm"), D("flange_thickness_mm"),
            Optional("back_to_back_mm"), Optional("root_radius_mm"), Optional("toe_radius_mm")),
        S(ProfileShape.DoubleChannel, "Double channel", "double_channel", "Two channels along local y, back to back or toes facing.",
            D("height_mm"), D("width_mm"), D("web_thickness_mm"), D("flange_thickness_mm"),
            Optional("back_to_back_mm"), Optional("root_radius_mm"), Optional("orientation")),
        S(ProfileShape.CShape, "C", "c_shape", "A cold-formed C with return lips (a purlin).",
            D("height_mm"), D("width_mm"), D("web_thickness_mm"), D("flange_thickness_mm"), Optional("lip_mm")),
        S(ProfileShape.ZShape, "Z", "z_shape", "A cold-formed Z with return lips.",
            D("height_mm"), D("top_flange_width_mm"), D("bottom_flange_width_mm"), D("thickness_mm"),
            Optional("top_lip_mm"), Optional("bottom_lip_mm")),
        S(ProfileShape.Cruciform, "Cruciform", "cruciform", "A plus-sign section.",
            D("height_mm"), D("width_mm"), D("flange_thickness_mm"), D("web_thickness_mm")),
        S(ProfileShape.Trapezoid, "Trapezoid", "trapezoid", "A solid isosceles trapezoid.",
            D("top_width_mm"), D("bottom_width_mm"), D("height_mm")),
        S(ProfileShape.Ellipse, "Ellipse", "ellipse", "A solid ellipse.",
            D("width_mm"), D("height_mm")),
        S(ProfileShape.EllipseHollow, "Elliptical hollow", "ellipse_hollow", "An elliptical hollow section.",
            D("width_mm"), D("height_mm"), D("thickness_mm")),
        S(ProfileShape.RoundedRectangle, "Rounded rectangle", "rounded_rectangle", "A rectangle with rounded corners.",
            D("width_mm"), D("height_mm"), D("flat_width_mm"), D("flat_height_mm")),
        S(ProfileShape.RoundedRectangularHollow, "Rounded RHS", "rounded_rectangular_hollow", "A rectangular hollow section with rounded corners.",
            D("width_mm"), D("height_mm"), D("flat_width_mm"), D("flat_height_mm"), D("thickness_mm"), Optional("inner_radius_mm")),
        S(ProfileShape.CustomI, "Custom I", "custom_i", "An I with its own top and bottom flanges (a plate girder).",
            D("height_mm"), D("top_flange_width_mm"), D("bottom_flange_width_mm"), D("top_flange_thickness_mm"), D("bottom_flange_thickness_mm"), D("web_thickness_mm")),
    ];

    /// <summary>The info for a shape, or null when the shape is not one of these (a curve or catalogue profile).</summary>
    public static ProfileShapeInfo Of(ProfileShape shape) =>
        All.FirstOrDefault(s => s.Shape == shape);

    /// <summary>The shape a protocol-case name names; null when nothing names it.</summary>
    public static ProfileShapeInfo OfProtoCase(string protoCase) =>
        All.FirstOrDefault(s => s.ProtoCase == protoCase);

    /// <summary>
    /// The profile component for a shape: its dimensions in order, each in section lengths with the tag its
    /// field is marked with and what it is for.
    /// </summary>
    public static PassThrough<ProfileSpec> Table(ProfileShapeInfo info)
    {
        // Each field captures its position i, which is both its place on the component and the
        // index it reads and writes in ProfileSpec.Dimensions.
        PassField<ProfileSpec>[] fields =
            [.. info.Dimensions.Select((d, i) => Field(info, d, i))];
        // The article depends only on whether the name starts with a vowel letter, so "I" and
        // "Ellipse" get "an", while "RHS" and "Rectangle" get "a".
        string article = "AEIOU".Contains(char.ToUpperInvariant(info.Name[0])) ? "an" : "a";

        // The description lowercases the first letter of the shape's own description, so "A solid
        // circle." becomes "Create or edit a profile: a solid circle." A new profile starts with
        // every dimension at zero, which Complete then reports for each required one.
        return new PassThrough<ProfileSpec>(
            "Profile", Nicknames.Of("Profile"),
            $"Create or edit a profile: {char.ToLowerInvariant(info.Description[0])}{info.Description[1..]}",
            () => new ProfileSpec(info.Shape, new double[info.Dimensions.Count]),
            fields)
        {
            ComponentName = info.Name,
            ComponentNickname = info.Name,

            Invalid = p => p.Shape != info.Shape
                ? $"Profile: a {Describe(p.Shape)} profile is not {article} {info.Name} profile; edit it with its own component."
                : null,

            Complete = p =>
            {
                // A required dimension counts as missing when the array is too short to reach its
                // index or its value is not above zero; writing the test as "not greater than
                // zero" also catches NaN. Optional dimensions are never listed. For a Rectangle
                // holding [200, 0], only "Height" is returned.
                var missing = info.Dimensions.Where(
                                      (d, i) => d.Required && (i >= p.Dimensions.Count || !(p.Dimensions[i] > 0)))
                                  .Select(d => d.Name)
                                  .ToList();

                return missing.Count == 0
                    ? null
                    : $"{char.ToUpperInvariant(article[0])}{article[1..]} {info.Name} profile needs {Words(missing)}.";
            },
        };
    }

    /// <summary>Every shape's component, built once.</summary>
    private static readonly Lazy<IReadOnlyDictionary<ProfileShape, PassThrough<ProfileSpec>>> Tables =
        new(() => All.ToDictionary(s => s.Shape, Table));

    /// <summary>One shape's component.</summary>
    public static PassThrough<ProfileSpec> TableOf(ProfileShape shape) => Tables.Value[shape];

    /// <summary>One dimension as a field, shown in metres and kept in millimetres.</summary>
    private static PassField<ProfileSpec> Field(ProfileShapeInfo info, ProfileDimension d, int i)
    {
        // A choice is stored in the same dimension array as its index in Choices, with no
        // millimetre scaling. The getter clamps the number before truncating it, so for
        // orientation 0 reads "Back to back", while 1 or anything larger reads "Toes facing", and
        // a negative value reads the first word.
        var choices = d.Choices;

        // A dimension with fixed words is a pick rather than a number.
        if (choices is not null)
            return new PassField<ProfileSpec>(
                d.Name, d.Nickname, d.Description, FieldKind.Choice,
                p => i < p.Dimensions.Count
                    ? choices[(int)Math.Clamp(p.Dimensions[i], 0, choices.Count - 1)]
                    : null,
                (p, v) => With(info, p, i, choices.ToList().IndexOf(FieldValues.Pick(v, choices))))
            { Choices = choices };

        // Number fields are shown in metres but kept in millimetres: a stored 300 reads as 0.3. A
        // dimension beyond the end of a shorter array reads as null instead of failing.
        return new PassField<ProfileSpec>(
            d.Name, d.Nickname, d.Description, FieldKind.Number,
            p => i < p.Dimensions.Count ? p.Dimensions[i] / 1000 : null,
            (p, v) =>
            {
                // The entered value is scaled to millimetres before checking, so an entry of 0.3
                // becomes 300.
                double m = FieldValues.Number(v) * 1000;

                // Rejects non-finite and negative values, and zero for required dimensions.
                // Optional dimensions accept zero, which by their descriptions means, for example,
                // a sharp corner or no lip. The message states whichever rule the field has to
                // keep.
                if (!double.IsFinite(m) || m < 0 || d.Required && m == 0)
                    throw new FieldException(d.Required ? "must be more than zero." : "must not be less than zero.");

                // The millimetre value is what gets stored, so With receives 300 for an entry of
                // 0.3.
                return With(info, p, i, m);
            })
        { Unit = Quantity.SectionLength };
    }

    /// <summary>One dimension of a profile with a new value, padding the ones it has never been given, in millimetres.</summary>
    private static ProfileSpec With(ProfileShapeInfo info, ProfileSpec p, int i, double value)
    {
        // Works on a fresh array, so the incoming spec's dimensions are not changed and the
        // returned record does not share an array with it.
        var dims = p.Dimensions.ToArray();

        // Brings the array to exactly the shape's dimension count: a short one is padded with
        // zeros for the dimensions never given, and a longer one is cut. For example, a Tee spec
        // holding three values grows to five, with the last two at zero, before the write.
        if (dims.Length != info.Dimensions.Count)
            Array.Resize(ref dims, info.Dimensions.Count);

        // i always falls inside the resized array, because every field's index comes from
        // enumerating the same info.Dimensions.
        dims[i] = value;
        // The result is a copy made with "with", so the shape and any other members of the spec
        // are carried over unchanged.
        return p with { Dimensions = dims };
    }

    /// <summary>A shape's name as messages show it.</summary>
    public static string Describe(ProfileShape shape) => shape switch
    {
        ProfileShape.Perimeter => "From curve",
        ProfileShape.Catalogue => "catalogue",
        _ => Of(shape).Name,
    };

    /// <summary>Missing fields, named, as a clause: one is "Width", two is "Width and Height", three is "Width, Height and Depth".</summary>
    private static string Words(IReadOnlyList<string> names) =>
        names.Count == 1
            ? names[0]
            : string.Join(", ", names.Take(names.Count - 1)) + " and " + names[^1];
}
