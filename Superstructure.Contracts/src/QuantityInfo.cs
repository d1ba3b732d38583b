/*
 * Declares an immutable positional record holding a quantity's name, key, family, result kind and
 * alias strings.
 */
namespace Superstructure.Contracts;

public sealed record QuantityInfo(string Name, string Key, string Family, ResultKind Own, string[] Aliases);
