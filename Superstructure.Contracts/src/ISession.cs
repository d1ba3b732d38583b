namespace Superstructure.Contracts;


/// <summary>A connection to one launched app.</summary>
public interface ISession : IDisposable
{
    /// <summary>This client's namespace id.</summary>
    Guid Namespace { get; }

    /// <summary>Connection state.</summary>
    ConnectionState State { get; }

    /// <summary>In-memory definition name; "" = resolve from the server.</summary>
    string DefinitionName { get; set; }

    /// <summary>Block up to `timeout` for the outcome.</summary>
    ConnectionState Connect(TimeSpan timeout, bool mayLaunch = true);

    /// <summary>Async connect that respects cancellation.</summary>
    Task<ConnectionState> Reach(CancellationToken cancel, bool mayLaunch = true);

    /// <summary>Apply options and block until the app confirms or times out.</summary>
    IReadOnlyList<OptionOutcome> Recompute(Guid component,
        IReadOnlyList<OptionRequest> options,
        RecomputeOptions settings,
        TimeSpan ackTimeout);

    /// <summary>Close the link.</summary>
    void Abandon();

    // ---- hidden session ----

    /// <summary>Every version, oldest first.</summary>
    IReadOnlyList<ModelVersion> Versions { get; }

    /// <summary>The branches, oldest first.</summary>
    IReadOnlyList<string> Branches { get; }

    /// <summary>Remove branches by name; returns the ones it removed.</summary>
    IReadOnlyList<string> RemoveBranches(IReadOnlyList<string> branches);

    /// <summary>A version's results.</summary>
    ResultsView Results(ModelVersion version);

    /// <summary>Same, on behalf of an asker.</summary>
    ResultsView Results(ModelVersion version, Guid asker);

    /// <summary>This version's results landed since the asker last looked.</summary>
    Task<string> ResultsReady(ModelVersion version, Guid asker);

    /// <summary>This version's standing is settled.</summary>
    Task<string> StandingReady(ModelVersion version);

    /// <summary>A version's load standing.</summary>
    LoadStanding Standing(ModelVersion version);

    /// <summary>Ask for results on a version.</summary>
    void Want(ModelVersion version, ResultWant want, Guid asker,
              string? quantity = null, IReadOnlyList<string>? members = null,
              ResultCaseAsk? chosen = null);

    /// <summary>Open a window over several requests made by different parts; coalesced by `SendAsks`.</summary>
    void BeginAsks(Guid asker);

    /// <summary>Pause the send until `SendAsks`.</summary>
    void HoldAsks();

    /// <summary>Send what the window merged.</summary>
    void SendAsks();

    /// <summary>The app finished opening.</summary>
    void TellSettled();

    /// <summary>Close a window; every window must, including one the merge found nothing new for.</summary>
    void EndAsks(Guid asker);

    /// <summary>Give up the requests a namespace made and end its watching.</summary>
    void Release(Guid asker);

    /// <summary>Have the app open a model.</summary>
    Task<string> OpenModel(ModelTarget target);

    /// <summary>Show the app's window.</summary>
    Task<string> ShowWindow();

    /// <summary>Fetch a server's newest version without opening it, or its named unit's when `unit` is given.</summary>
    Task<LatestReport> Latest(ModelTarget source, string? unit = null);

    /// <summary>Save the current model back to the open version's file.</summary>
    Task<SaveReport> Save(ModelVersion version, string? name = null);

    /// <summary>Save the open version to a new file, leaving the recorded one intact.</summary>
    Task<SaveReport> SaveAs(ModelVersion version, string path);

    /// <summary>The version the app has in focus.</summary>
    Task<VersionInfoReport> VersionInfo();

    /// <summary>Obtain an older point of a unit onto its head, as a new version.</summary>
    Task<RetrieveReport> Retrieve(ModelVersion from, RetrieveAsk ask);

    /// <summary>Tell the app this link's owner is gone so it may exit.</summary>
    void LetAppGo();

    /// <summary>Sessions co-present on the namespace.</summary>
    IReadOnlyList<string> Presence { get; }

    /// <summary>A version's generated investigations.</summary>
    GeneratedView Generated(ModelVersion version, string ownerKey);

    /// <summary>The update offer.</summary>
    UpdateInfo Update { get; }

    /// <summary>Check for one.</summary>
    UpdateInfo CheckForUpdate(TimeSpan timeout);

    /// <summary>Ask for a restart. Returns "" or a reason when declined.</summary>
    string RestartToUpdate(TimeSpan timeout);

    /// <summary>Dismiss the offer.</summary>
    string KeepCurrent();

    /// <summary>The cached data, as one blob.</summary>
    string ExportCache();

    /// <summary>Load a blob.</summary>
    void ImportCache(string blob);

    // ---- events ----

    /// <summary>Results arrived.</summary>
    event Action ResultsArrived;

    /// <summary>The hidden app went away.</summary>
    event Action Disconnected;

    /// <summary>The open model changed.</summary>
    event Action ModelChanged;

    /// <summary>The app reports it finished starting.</summary>
    event Action AppStarted;

    /// <summary>The presence changed.</summary>
    event Action PresenceChanged;

    /// <summary>The update offer changed.</summary>
    event Action UpdateChanged;
}
