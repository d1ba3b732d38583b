using System;
using System.Collections.Generic;
using System.Linq;
using Superstructure.Contracts;

namespace Superstructure.Core;

// Gravity compiled onto the loading's cases, and the cache picture after
// it, so a demand that drops gravity restores every matching case's own
// factor at once instead of leaving some of them on the demand's.
internal sealed class GravityCases
{
  public bool Any { get; private set; }
  // Gravity's factor for each case it names, by uuid.
  private readonly Dictionary<string, double> _factors = new(StringComparer.Ordinal);
  // The cases this demand itself writes.
  public List<LoadCaseSpec> Cases { get; } = new();
  // The model's own cases this demand restates.
  public HashSet<string> OfModel { get; } = new(StringComparer.Ordinal);
  // Each weighed or remembered case's factor before this demand: the
  // cache's remembered one where it has one, the model's otherwise.
  public Dictionary<string, double> Before { get; } = new(StringComparer.Ordinal);

  // A case carries the model's own weight only when the solver reads
  // that kind as one—anything else leaves Gravity's create behind a
  // load that will not open.
  private static bool CarriesSelfWeight(LoadCaseKind kind) =>
    kind is LoadCaseKind.SelfWeight or LoadCaseKind.Permanent;

  // The factor, left unset where it is the kind's own default.
  private static LoadCaseSpec WithFactor(LoadCaseSpec c, double factor) => c with
  {
    SelfWeightFactor = factor != LoadCases.DefaultSelfWeight(c.Kind) ? factor : null,
  };

  // Gravity's factor for a case it names; any other case's own
  // self-weight is withheld.
  public LoadCaseSpec Weigh(LoadCaseSpec c, string hex) =>
    _factors.TryGetValue(hex, out var factor) ? WithFactor(c, factor)
      : c.SelfWeight == 0 ? c : WithFactor(c, 0);

  private void Restate(string hex, Belnoto.Model.V1.LoadCase row, double factor)
  {
    Cases.Add(WithFactor(Wire.CaseSpec(hex, row), factor));
    OfModel.Add(hex);
  }

  public static GravityCases Resolve(
    IReadOnlyList<GravitySpec> gravity, IReadOnlyList<LoadCaseSpec> said,
    BindingCache cache, Mirror mirror, Func<string, string> uuidOf,
    Inheritance? inherited, List<string> warnings)
  {
    var g = new GravityCases();
    // Gravity naming a case that cannot carry self-weight is warned about and dropped before
    // anything is weighed.
    var asked = gravity.Where(x =>
    {
      if (x.Case is { } named && !CarriesSelfWeight(named.Kind))
      {
        warnings.Add($"Gravity in \"{named.Name}\": its kind is {Choices.LoadCaseKind.Plain(named.Kind)}, and only a self-weight or a permanent case carries the structure's own weight; left out.");
        return false;
      }
      return true;
    }).ToList();
    if (asked.Count == 0 && cache.Gravity.Count == 0)
      return g;
    // Gravity off with a picture still on: the remembered cases the
    // demand does not name go back to the factor they held before
    // gravity touched them—the opened folder's own where `inherited`
    // knows it, the cache's otherwise.
    if (asked.Count == 0)
    {
      // Keys become uuids here so they compare with the cache's uuid keys.
      var said0 = said.Select(c => uuidOf(c.Key)).ToHashSet(StringComparer.Ordinal);
      foreach (var (k, after0) in cache.Gravity.OrderBy(kv => kv.Key, StringComparer.Ordinal))
      {
        if (said0.Contains(k) || !mirror.Cases.TryGetValue(k, out var row0)) continue;
        // The opened folder's factor wins over the cache's; a case gone from the mirror is
        // skipped.
        g.Restate(k, row0, inherited?.Case(k)?.SelfWeight ?? after0);
      }
      return g;
    }
    g.Any = true;
    var made = new HashSet<string>(StringComparer.Ordinal);
    foreach (var c in asked.Select(x => x.Case).OfType<LoadCaseSpec>().Concat(said))
      if (!EntityKey.IsId(c.Key))
        made.Add(uuidOf(c.Key));
    // A case is unclaimed when this demand does not create it and the cache has not bound it to an
    // entity.
    bool unclaimed(string hex) => !made.Contains(hex) && !cache.LastEntities.ContainsKey(hex);
    // Gravity without a case reuses the first unclaimed dead case; only when none exists is a new
    // "Self weight" case made.
    var existing = mirror.Cases.Where(kv => unclaimed(kv.Key) && Wire.CaseKindOf(kv.Value.Kind) == LoadCaseKind.Permanent).Select(kv => kv.Key).FirstOrDefault();
    var roles = new Dictionary<string, LoadCaseSpec>(StringComparer.Ordinal);
    foreach (var item in asked)
    {
      // Null means the existing model case is weighed, so nothing new is added to Cases.
      var named = item.Case ?? (existing is null ? LoadCases.SelfWeightByName("Self weight") : null);
      var uuid = named is not null
        ? uuidOf(named.Key)
        : existing!;
      // TryAdd keeps a case from being written twice when several Gravity items name it.
      if (named is not null && roles.TryAdd(uuid, named))
        g.Cases.Add(named);
      if (g._factors.ContainsKey(uuid))
        warnings.Add(
          $"Gravity is given more than once for \"{named?.Name ?? mirror.Cases[uuid].Name}\"; the last is used.");
      // Later items overwrite earlier ones, matching the warning's "last is used".
      g._factors[uuid] = item.Factor;
    }
    foreach (var c in said)
      roles.TryAdd(uuidOf(c.Key), c);
    // A case the demand names outside Gravity gives up its own
    // self-weight factor.
    foreach (var (k, c) in roles)
      if (!g._factors.ContainsKey(k) && !EntityKey.IsId(c.Key) &&
        c.SelfWeightFactor is { } named && named != 0)
        warnings.Add($"Load case \"{c.Name}\": with Gravity in the model, self-weight is only what Gravity gives; its self-weight factor is left out.");
    // Every unclaimed model case that gravity weighs, or the cache
    // remembers, is remembered as it stood before, and restated unless
    // the demand names it itself.
    foreach (var (k, row) in mirror.Cases)
    {
      if (!unclaimed(k)) continue;
      var remembered = cache.Gravity.TryGetValue(k, out var after);
      double? weighed = g._factors.TryGetValue(k, out var gravityFactor) ? gravityFactor
        : row.SelfWeightFactor == 0 ? null : 0;
      if (weighed is null && !remembered) continue;
      // The cache's remembered factor wins, so repeated demands keep the value from before
      // gravity, not gravity's own.
      g.Before[k] = remembered ? after : row.SelfWeightFactor;
      if (weighed is { } a &&
        !roles.ContainsKey(k))
        g.Restate(k, row, a);
    }
    return g;
  }
}
