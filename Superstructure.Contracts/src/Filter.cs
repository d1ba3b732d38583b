/*
 * Declares immutable records: an input holding gridlines, untyped loads and a tolerance, and a
 * result pairing boolean flags with text notes.
 */
using System;
using System.Collections.Generic;

namespace Superstructure.Contracts;

public sealed record FilterModel(
    IReadOnlyList<GridlineSpec> Gridlines,
    IReadOnlyList<object> Loads,
    double ToleranceM)
{
    /// <summary>
    /// Shared empty instance whose tolerance is copied from SettingsSpec.Default once, when this
    /// type is initialized.
    /// </summary>
    public static readonly FilterModel Empty = new(
        Array.Empty<GridlineSpec>(),
        Array.Empty<object>(),
        SettingsSpec.Default.ToleranceM);
}

public sealed record FilterOutcome(IReadOnlyList<bool> Selected, IReadOnlyList<string> Notes);
