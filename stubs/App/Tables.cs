// Stands in for the Superstructure app's property tables: material grades, catalogue families and
// unit tables, read from tables.json beside the program.
using System.Text.Json;
using System.Text.Json.Serialization;
using Belnoto.Loopback.V1;
using Belnoto.Model.V1;

namespace Superstructure.App;

public sealed class Tables
{
    public sealed record Grade(string Name, double E, double G, double Nu, double Rho, double F);
    public sealed record MaterialFamily(string Kind, string Name, string Strength, string Default, List<Grade> Grades);
    public sealed record Size(string Label, uint Variant, string Shape, double H, double B, double Tw, double Tf, double T, double R)
    {
        /// <summary>The size drawn as the sketched profile it stands for.</summary>
        [JsonIgnore]
        public Profile Profile => Shape switch
        {
            "i" => new Profile { IShape = new ProfileIShape { HeightMm = H, WidthMm = B, WebThicknessMm = Tw, FlangeThicknessMm = Tf, RootRadiusMm = R } },
            "channel" => new Profile { Channel = new ProfileChannel { HeightMm = H, WidthMm = B, WebThicknessMm = Tw, FlangeThicknessMm = Tf, RootRadiusMm = R } },
            "rhs" => new Profile { RectangularHollow = new ProfileRectangularHollow { HeightMm = H, WidthMm = B, ThicknessMm = T } },
            "chs" => new Profile { CircularHollow = new ProfileCircularHollow { DiameterMm = H, ThicknessMm = T } },
            _ => new Profile { Rectangle = new ProfileRectangle { HeightMm = H, WidthMm = B } },
        };
    }
    public sealed record Family(string Name, string Source, uint Catalog, uint Version, List<Size> Sizes);
    public sealed record Unit(int Quantity, string Name, string Canonical, string Default, List<UnitChoice> Options);
    public sealed record UnitChoice(string Label, double FromCanonical);

    public List<MaterialFamily> Materials { get; init; } = new();
    public List<Family> Catalogue { get; init; } = new();
    public List<Unit> Units { get; init; } = new();

    public static Tables Load(string path) =>
        JsonSerializer.Deserialize<Tables>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip })
        ?? throw new InvalidDataException(path + " holds no tables");

    public Size? SizeOf(ProfileCatalogue key) =>
        Catalogue.Where(f => f.Catalog == key.Catalog).SelectMany(f => f.Sizes).FirstOrDefault(s => s.Variant == key.Variant);

    static GradeProperties Wire(Grade g) => new()
    {
        YoungModulusMpa = g.E, ShearModulusMpa = g.G, PoissonRatio = g.Nu, DensityKgM3 = g.Rho, StrengthMpa = g.F,
    };

    static MaterialType Kind(string kind) => kind switch
    {
        "steel" => MaterialType.Steel, "concrete" => MaterialType.Concrete, "timber" => MaterialType.Timber,
        "masonry" => MaterialType.Masonry, _ => MaterialType.Unspecified,
    };

    public PropertyTablesResponse Response()
    {
        var r = new PropertyTablesResponse();
        foreach (var m in Materials)
        {
            var fam = new Belnoto.Loopback.V1.MaterialFamily { Kind = Kind(m.Kind), Name = m.Name, Strength = m.Strength };
            fam.Grades.AddRange(m.Grades.Select(g => new MaterialGrade { Name = g.Name, Properties = Wire(g) }));
            if (m.Grades.FirstOrDefault(g => g.Name == m.Default) is { } d) fam.FamilyDefault = Wire(d);
            r.Materials.Add(fam);
        }
        foreach (var f in Catalogue)
        {
            var fam = new CatalogueFamily { Name = f.Name, Source = f.Source };
            fam.Sizes.AddRange(f.Sizes.Select(s => new CatalogueSize { Label = s.Label,
                Key = new ProfileCatalogue { Catalog = f.Catalog, Variant = s.Variant, Version = f.Version } }));
            r.Catalogue.Add(fam);
        }
        foreach (var u in Units)
        {
            var t = new UnitTable { Quantity = (uint)u.Quantity, Name = u.Name, Canonical = u.Canonical, DefaultLabel = u.Default };
            t.Options.AddRange(u.Options.Select(o => new UnitOption { Label = o.Label, FromCanonical = o.FromCanonical }));
            r.Units.Add(t);
        }
        return r;
    }
}
