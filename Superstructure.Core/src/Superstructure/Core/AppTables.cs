using System.Text.Json;
using Grpc.Core;
using Grpc.Net.Client;
using Superstructure.Contracts;
using LoopbackService = Belnoto.Loopback.V1.LoopbackService;
using PropertyTablesRequest = Belnoto.Loopback.V1.PropertyTablesRequest;
using PropertyTablesResponse = Belnoto.Loopback.V1.PropertyTablesResponse;
using SectionPropertiesRequest = Belnoto.Loopback.V1.SectionPropertiesRequest;
using SectionPropertiesResponse = Belnoto.Loopback.V1.SectionPropertiesResponse;
using SectionInput = Belnoto.Loopback.V1.SectionInput;
using WireGradeProperties = Belnoto.Loopback.V1.GradeProperties;
using MaterialType = Belnoto.Model.V1.MaterialType;
using Profile = Belnoto.Model.V1.Profile;
using ProfileCatalogue = Belnoto.Model.V1.ProfileCatalogue;

namespace Superstructure.Core;

/// <summary>
/// Talks to the app's loopback servicer about its tables of materials, catalogue sections and units,
/// and about the properties of sections.
/// </summary>
public static class AppTables
{
    /// <summary>The tables are the same for the life of an app, so ask once per app.</summary>
    static readonly object Gate = new();
    /// <summary>
    /// Keyed by "pid:port", so a restarted app, with a new pid or port, gets its tables read again.
    /// Entries are never removed.
    /// </summary>
    static readonly Dictionary<string, PropertyTables> Kept = new();

    public static PropertyTables Tables(AppHandle app, TimeSpan timeout)
    {
        // No app running and none to start: Model starts one when something needs it.
        System.Text.Json.JsonElement? file = app.LivePortFile();
        if (file == null)
            return PropertyTables.Failed(
                "this file's Superstructure app is not running; Model starts it");

        var element = file.Value;
        // A port file with pid 4120 and port 50051 gives the key "4120:50051".
        string key = $"{element.GetProperty("pid").GetInt32()}:{element.GetProperty("port").GetInt32()}";
        // Only the lookup is locked. The call runs outside the lock, so two threads that both miss
        // will both ask the app, and the later write replaces the earlier.
        lock (Gate)
            if (Kept.TryGetValue(key, out var hit))
                return hit;

        var fresh = Call(element, timeout, "read the app's tables",
            (client, headers, deadline) => Decode(client.PropertyTables(new PropertyTablesRequest(),
                headers, deadline)),
            PropertyTables.Failed);

        // Never keep a failure: the app may still be coming up when the first call is made.
        if (fresh.Error == null)
            lock (Gate)
                Kept[key] = fresh;

        return fresh;
    }

    public static IReadOnlyList<SectionPropertiesResult> SectionProperties(AppHandle app,
        IReadOnlyList<SectionQuery> queries, TimeSpan timeout)
    {
        // An empty batch returns at once, without reading the port file or calling the app.
        if (queries.Count == 0)
            return Array.Empty<SectionPropertiesResult>();

        System.Text.Json.JsonElement? file = app.LivePortFile();
        if (file == null)
            return Answer("this file's Superstructure app is not running; Model starts it");

        return Call(file.Value, timeout, "calculate section properties",
            (client, headers, deadline) => Decode(
                client.SectionProperties(Encode(queries), headers, deadline), queries.Count),
            Answer);

        // Gives one failed result per query, so callers can still match results to queries by
        // position when nothing was answered.
        IReadOnlyList<SectionPropertiesResult> Answer(string why) =>
            queries.Select(_ => SectionPropertiesResult.Failed(why)).ToList();
    }

    /// <summary>
    /// The channel is disposed when this returns, so the lambda must finish decoding the response
    /// inside the call, as both callers do.
    /// </summary>
    static T Call<T>(System.Text.Json.JsonElement file, TimeSpan timeout, string what,
        Func<LoopbackService.LoopbackServiceClient, Metadata, DateTime?, T> call, Func<string, T> failed)
    {
        try
        {
            // A port file missing "port" or "token", or holding the wrong kind of value, throws
            // here and is reported through the last catch as the exception's message.
            int port = file.GetProperty("port").GetInt32();
            string token = file.GetProperty("token").GetString() ?? "";

            using var channel = GrpcChannel.ForAddress($"http://127.0.0.1:{port}");
            var client = new LoopbackService.LoopbackServiceClient(channel);
            var headers = new Metadata { { "x-belnoto-loopback-token", token } };
            // An infinite timeout sends no deadline. Any other timeout becomes an absolute UTC
            // time measured from now.
            DateTime? deadline = timeout == Timeout.InfiniteTimeSpan ? null : DateTime.UtcNow + timeout;
            return call(client, headers, deadline);
        }
        catch (RpcException e) when (e.StatusCode == StatusCode.Unimplemented)
        {
            // An app that has no such RPC.
            return failed($"this Superstructure build cannot {what}; update the app");
        }
        catch (RpcException e) when (e.StatusCode == StatusCode.DeadlineExceeded)
        {
            // A 30-second timeout reads "did not answer within 30 s".
            return failed($"the app did not answer within {timeout.TotalSeconds:0} s");
        }
        catch (RpcException e)
        {
            return failed($"{e.StatusCode}: {e.Status.Detail}");
        }
        catch (System.Exception e)
        {
            return failed(e.Message);
        }
    }

    internal static PropertyTables Decode(PropertyTablesResponse r)
    {
        // A non-empty error fails the whole table, and nothing else in the response is read.
        if (r.Error.Length > 0)
            return PropertyTables.Failed(r.Error);

        var materials = new List<MaterialGradeTable>();
        foreach (var m in r.Materials)
        {
            var kind = m.Kind switch
            {
                MaterialType.Steel => MaterialKind.Steel,
                MaterialType.Concrete => MaterialKind.Concrete,
                MaterialType.Timber => MaterialKind.Timber,
                MaterialType.Masonry => MaterialKind.Masonry,
                _ => (MaterialKind?)null,
            };
            // Material kinds this side does not know are dropped, and the rest of the table is
            // kept.
            if (kind == null)
                continue;

            materials.Add(new(kind.Value, m.Name, m.Strength,
                m.Grades.Select(g => new MaterialGrade(g.Name, Decode(g.Properties))).ToList(),
                Decode(m.FamilyDefault)));
        }

        var catalogue = r.Catalogue.Select(f => new CatalogueFamily(f.Name, f.Source,
            f.Sizes.Select(s => new CatalogueSize(s.Label, s.Key?.Catalog ?? 0, s.Key?.Variant ?? 0,
                s.Key?.Version ?? 0)).ToList())).ToList();

        var units = r.Units.Select(u => new UnitQuantity((int)u.Quantity, u.Name, u.Canonical,
            u.DefaultLabel,
            u.Options.Select(o => new UnitOption(o.Label, o.FromCanonical)).ToList())).ToList();

        return new PropertyTables(materials, catalogue, units, null);
    }

    /// <summary>
    /// Missing properties decode as all zeros rather than null.
    /// </summary>
    internal static GradeProperties Decode(WireGradeProperties p) => p == null
        ? new GradeProperties(0, 0, 0, 0, 0)
        : new GradeProperties(p.YoungModulusMpa, p.ShearModulusMpa, p.PoissonRatio, p.DensityKgM3,
            p.StrengthMpa);

    internal static SectionPropertiesRequest Encode(IReadOnlyList<SectionQuery> queries)
    {
        var request = new SectionPropertiesRequest();
        foreach (var q in queries)
        {
            var input = new SectionInput();
            // A catalogue number takes precedence over a profile, and a profile over a thickness.
            // A query with none of these still adds an empty input, so the sections keep the
            // queries' positions.
            if (q.Catalogue != null)
            {
                input.Profile = new Profile { Catalogue = new ProfileCatalogue
                {
                    Catalog = q.Catalogue.Catalog, Variant = q.Catalogue.Variant,
                    Version = q.Catalogue.Version,
                }};
            }
            else if (q.Profile != null)
            {
                // A section sketched in the plugin goes as its profile, not as a catalogue number.
                input.Profile = ProfileWire.ToProto(q.Profile);
            }
            else if (q.ThicknessMm > 0)
            {
                // The thickness a wall layer carries, for a material's own resolution.
                input.ThicknessMm = q.ThicknessMm;
            }
            request.Sections.Add(input);
        }
        return request;
    }

    internal static IReadOnlyList<SectionPropertiesResult> Decode(SectionPropertiesResponse r, int count)
    {
        // The answer keeps the request's order. A short answer is still one answer per section.
        var results = new List<SectionPropertiesResult>(count);
        // With 3 queries and 2 results, the third query gets the "no answer" failure. Results
        // beyond the count asked for are ignored.
        for (int i = 0; i < count; i++)
        {
            if (i >= r.Results.Count)
            {
                results.Add(SectionPropertiesResult.Failed("the app gave no answer for this section"));
                continue;
            }
            var x = r.Results[i];
            // A per-section error fails only that section. The outline is decoded only when the
            // app sent one with an outer boundary.
            results.Add(x.Error.Length > 0
                ? SectionPropertiesResult.Failed(x.Error)
                : new SectionPropertiesResult(x.AreaMm2, x.IyMm4, x.IzMm4, x.JMm4, x.AsyMm2,
                    x.AszMm2, x.ThicknessMm, null)
                  {
                      Outline = x.Outline is { Outer: not null }
                          ? CrossSectionLayout.Outline(x.Outline) : null,
                  });
        }
        return results;
    }
}
