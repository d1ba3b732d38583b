namespace Superstructure.Contracts;

/// <summary>
/// One thing said about a case's loads.
/// </summary>
public sealed record LoadNotice(NoticeSeverity Severity, string Text, string? LoadId = null);

/// <summary>
/// What was said about one load case, under its name rather than its id.
/// </summary>
public sealed record CaseStanding(string CaseId, string CaseName, IReadOnlyList<LoadNotice> Notices);

/// <summary>
/// One thing said, with the case it was said about, ready to be read.
/// </summary>
public sealed record StandingLine(NoticeSeverity Severity, string Case, string Text);

/// <summary>
/// Everything said about the loads of the current state, against the tick it is about.
/// </summary>
public sealed record LoadStanding(string Tick, IReadOnlyList<CaseStanding> Cases)
{
    /// <summary>
    /// Nothing could be said.
    /// </summary>
    public static readonly LoadStanding Unknown = new("", []);

    /// <summary>
    /// A standing can be matched to the state it is about.
    /// </summary>
    public bool Known => Tick.Length > 0;

    /// <summary>
    /// What was said, errors first.
    /// </summary>
    public IReadOnlyList<StandingLine> Said
    {
        // A new list is built on every read, so callers can't change what a later read returns.
        get
        {
            // Errors and everything else go into separate lists, and the rest are appended at the
            // end. Order is kept within each group: case order first, then notice order within the
            // case.
            var errors = new List<StandingLine>();
            var rest = new List<StandingLine>();

            // A case with no notices adds nothing. If there are no cases at all, the list is
            // empty.
            foreach (var standing in Cases)
            {
                // Each line carries the case's name rather than its id, so two cases with the same
                // name read alike here.
                foreach (var notice in standing.Notices)
                {
                    (notice.Severity == NoticeSeverity.Error ? errors : rest).Add(new(notice.Severity, standing.CaseName, notice.Text));
                }
            }

            // The error list is reused as the result, so errors come first without sorting. Given
            // error A, warning B and error C, the order is A, C, B.
            errors.AddRange(rest);
            return errors;
        }
    }
}

/// <summary>
/// Where along a member the displayed results are taken.
/// </summary>
public readonly record struct MemberStation(double X, int Piece, double T, bool Right = false);
