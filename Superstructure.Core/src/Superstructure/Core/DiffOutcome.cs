using System;
using System.Collections.Generic;
using Belnoto.Model.V1;
using Belnoto.Loopback.V1;

namespace Superstructure.Core;

/// <summary>
/// The change pipeline's outcome of one file read: either a refusal, or the commands to send with
/// their counts, the placements staged with them, and the binding cache committed once the sends
/// are settled.
/// </summary>
internal sealed class DiffOutcome
{
    public string? Refusal { get; set; }
    public List<Command> Commands { get; } = new();
    public List<string> Warnings { get; } = new();

    /// <summary>
    /// The placements staged with the commands.
    /// </summary>
    public DefinitionRules Rules { get; } = new() { SnapToleranceMm = -1 };
    public int Added { get; set; }
    public int Updated { get; set; }
    public int Removed { get; set; }
    public List<(string Define, string Instance)> Unclaimed { get; } = new();

    /// <summary>
    /// The seen-but-unclaimed objects by grade.
    /// </summary>
    public Dictionary<string, (string Define, string Instance, string Origin)> Removing { get; } = new(StringComparer.Ordinal);

    /// <summary>
    /// The binding cache this diff commits on success.
    /// </summary>
    public BindingCache Next { get; set; } = new();

    /// <summary>
    /// The settlement bound before a send and run against its echo; a diff without one carries
    /// nothing to settle.
    /// </summary>
    internal Action<SubmitToBranchDone, Mirror>? Settling { get; set; }

    /// <summary>
    /// The app's echo the outcome was settled with: what the settlement reads; an empty echo when
    /// nothing was sent.
    /// </summary>
    internal SubmitToBranchDone Echo { get; private set; } = new();

    /// <summary>Whether there is anything to send: commands or staged placements.</summary>
    public bool Sends => Commands.Count > 0 || Rules.Places.Count > 0;

    /// <summary>
    /// Runs the bound settlement over one echo and drops it, so each outcome is settled at most
    /// once.
    /// </summary>
    public void Settle(SubmitToBranchDone done, Mirror mirror)
    {
        // Clearing before invoking means a settlement that throws, or that calls back in, is still
        // never run twice.
        var settle = Settling;
        Settling = null;
        // Nothing sent settles on an empty echo.
        Echo = done ??= new();
        settle?.Invoke(done, mirror);
    }
}
