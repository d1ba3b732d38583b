namespace Superstructure.Contracts;

/// <summary>
/// A model to connect to (and to open): a local <c>.ssm</c> file, or a model hosted by the
/// shared server.
///
/// A shared server may host several models, so the target is the endpoint plus an optional
/// model: when the server hosts several, <see cref="Model"/> names the one to open
/// (<see cref="Branch"/> its <c>main</c> line unless told otherwise).
/// </summary>
public sealed record ModelTarget(string? Path, bool Shared, string? Endpoint = null,
	string? Model = null, string? Branch = null)
{
	/// <summary>A fresh blank model.</summary>
	public static readonly ModelTarget Blank = new(null, false);

	/// <summary>A local file (a live <c>.ssm</c>, or a snapshot <c>.gwa</c>/<c>.gwb</c>/<c>.xlsx</c>).</summary>
	public static ModelTarget File(string path) => new(path, false);

	/// <summary>Shared mode — <c>endpoint</c> when given, else the add-in's settings; <c>model</c> when
	/// the server hosts several; <c>branch</c> when not the model's <c>main</c>.</summary>
	public static ModelTarget SharedModel(string? model = null, string? branch = null, string? endpoint = null)
		=> new(null, true, endpoint, model, branch);

	/// <summary>Separate / "nothing": a fresh blank model in this process.</summary>
	public bool IsBlank => Path is null && !Shared;

	/// <summary>Extensions the file surface opens, in picker order (live first).</summary>
	public static readonly IReadOnlyList<string> FileExtensions = [".ssm", ".gwa", ".gwb", ".xlsx"];

	/// <summary>Only a live file can be overwritten by a pull; snapshots can only be re-exported.</summary>
	public bool Pullable => Shared || (Path is not null
		&& Path.EndsWith(".ssm", StringComparison.OrdinalIgnoreCase));

	/// <summary>
	/// Whether a connection state already shows this target.
	/// Working copy: judged by the server-reported source. Blank: connected with no file and not
	/// shared. Shared: same model, branch (or target) and endpoint. Local: the same file.
	/// </summary>
	public bool IsShownBy(ConnectionState s)
	{
		// A disconnected state never shows any target, blank included.
		if (!s.Connected) return false;
		// A working copy's own path and shared flags describe the copy, so only the reported
		// source can say what it came from.
		if (s.WorkingCopy) return IsSourceOf(s.Source);
		if (IsBlank) return !s.Shared && s.FilePath.Length == 0;
		if (Shared)
		{
			if (!s.Shared) return false;
			// An empty reported model and a null asked model both mean "default", so the default
			// model matches either way.
			if (!string.Equals(s.Model.Length > 0 ? s.Model : "default", Model ?? "default", StringComparison.Ordinal)) return false;
			// A reported target takes precedence over the branch; a null asked branch means
			// "main".
			if (!string.Equals(s.Target.Length > 0 ? s.Target : s.Branch, Branch ?? "main", StringComparison.Ordinal)) return false;
			// A null endpoint accepts any server; otherwise a trailing slash or letter case alone
			// never causes a mismatch.
			return Endpoint is null || string.Equals(
				s.Endpoint.TrimEnd('/'), Endpoint.TrimEnd('/'), StringComparison.OrdinalIgnoreCase);
		}
		// Reached only for local targets, so a shared state or one with no file never matches.
		if (s.Shared || s.FilePath.Length == 0) return false;
		// GetFullPath resolves relative segments so two spellings of one file compare equal; a
		// malformed path throws and counts as no match.
		try { return System.IO.Path.GetFullPath(s.FilePath)
			.Equals(System.IO.Path.GetFullPath(Path!), StringComparison.OrdinalIgnoreCase); }
		catch (Exception) { return false; }
	}

	/// <summary>
	/// Whether a server-reported source (<see cref="ConnectionState.Source"/>; may be null)
	/// is the target asked. For local targets it is the source FILE (the live <c>.ssm</c> or the
	/// snapshot); for shared ones it is model + branch (+ endpoint when given).
	/// </summary>
	public bool IsSourceOf(ModelTarget? source)
	{
		// A blank target accepts a missing source as well as a blank one.
		if (IsBlank) return source is null || source.IsBlank;
		if (source is null || source.Shared != Shared) return false;
		// Applied to local targets too, where a null branch on both sides reads as "main" and
		// passes.
		if (!string.Equals(source.Branch ?? "main", Branch ?? "main", StringComparison.Ordinal)) return false;
		if (Shared)
		{
			if (!string.Equals(source.Model ?? "default", Model ?? "default", StringComparison.Ordinal)) return false;
			return Endpoint is null || string.Equals(
				(source.Endpoint ?? "").TrimEnd('/'), Endpoint.TrimEnd('/'), StringComparison.OrdinalIgnoreCase);
		}
		// Path is non-null on both sides here, since neither is blank nor shared.
		try { return System.IO.Path.GetFullPath(source.Path!)
			.Equals(System.IO.Path.GetFullPath(Path!), StringComparison.OrdinalIgnoreCase); }
		catch (Exception) { return false; }
	}

	/// <summary>
	/// Examples: "a blank model", a file path, or "shared default model@dev on host".
	/// </summary>
	public override string ToString() => IsBlank
		? "a blank model"
		: (Path ?? ("shared " + (Model ?? "default model")
			+ (Branch is not null ? "@" + Branch : "")
			+ (Endpoint is not null ? " on " + Endpoint : "")));
}
