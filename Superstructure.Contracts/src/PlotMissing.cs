namespace Superstructure.Contracts;

/// <summary>Why a plot source could not be given. <see cref="Warning"/> is
/// <see langword="false"/> while the data is still to come with the next
/// solve, <see langword="true"/> when the request itself names nothing known.</summary>
public sealed record PlotMissing(string Why, bool Warning);
