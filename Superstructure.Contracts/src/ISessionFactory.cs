namespace Superstructure.Contracts;


/// <summary>Factory for sessions; the host picks the implementation.</summary>
public interface ISessionFactory
{
    /// <summary>Create a session bound to an explicit document.</summary>
    ISession Create(Guid ns, string clientName, uint clientBuild, DocumentIdentity document);

    /// <summary>One connect attempt.</summary>
    Task<ConnectionState> Reach(DocumentIdentity document, uint clientBuild,
                          CancellationToken cancel, Action<string>? status = null);

    /// <summary>List a server's models, without owning a session.</summary>
    ServerModelList ListServerModels(DocumentIdentity document, string endpoint, TimeSpan timeout);

    /// <summary>Read the document's property tables, without owning a session.</summary>
    PropertyTables PropertyTables(DocumentIdentity document, TimeSpan timeout);

    /// <summary>Query section properties, without owning a session.</summary>
    IReadOnlyList<SectionPropertiesResult> SectionProperties(
        DocumentIdentity document,
        IReadOnlyList<SectionQuery> queries,
        TimeSpan timeout);

    // ---- first install: host-owned, not per-session ----

    /// <summary>Whether the host may block on a first-install question.</summary>
    bool AskOnLoad(uint clientBuild, bool headless);

    /// <summary>The per-app setup's state.</summary>
    FirstInstallState FirstInstall { get; }

    /// <summary>The setup's state changed.</summary>
    event Action FirstInstallChanged;

    /// <summary>The first-install size, or null when unknown.</summary>
    long? FirstInstallSize();

    /// <summary>Start the setup. `say` reports failure lines.</summary>
    void StartFirstInstall(Action<string> say);

    /// <summary>Record "do not ask again".</summary>
    void DeclineFirstInstall();
}
