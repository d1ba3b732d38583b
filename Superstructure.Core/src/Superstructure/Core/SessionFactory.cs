/*
 * Puts session creation, server model and property-table lookups, first-install control and
 * connection setup behind ISessionFactory. Lookups find the document's app from its namespace
 * through DocumentApps.For. Reach opens a short-lived session of its own.
 */
using Superstructure.Contracts;
namespace Superstructure.Core;
public sealed class SessionFactory : ISessionFactory
{
    public ISession Create(Guid ns, string clientName, uint clientBuild, DocumentIdentity document) =>
        new Session(ns, clientName, clientBuild, document);
    public ServerModelList ListServerModels(DocumentIdentity document, string endpoint, TimeSpan timeout) =>
        ServerModels.List(DocumentApps.For(document.Namespace), endpoint, timeout);
    public PropertyTables PropertyTables(DocumentIdentity document, TimeSpan timeout) =>
        AppTables.Tables(DocumentApps.For(document.Namespace), timeout);
    public IReadOnlyList<SectionPropertiesResult> SectionProperties(
        DocumentIdentity document, IReadOnlyList<SectionQuery> queries, TimeSpan timeout) =>
        AppTables.SectionProperties(DocumentApps.For(document.Namespace), queries, timeout);
    public bool AskOnLoad(uint clientBuild, bool headless) => LoadInstall.Ask(clientBuild, headless);
    public FirstInstallState FirstInstall => FirstInstallRule.Now;
    public event Action? FirstInstallChanged
    {
        // Null handlers are ignored. Handlers are held by the shared AppInstall.Shared, so one
        // added here keeps being called until it is removed.
        add { if (value != null) AppInstall.Shared.Watch(value); }
        remove { if (value != null) AppInstall.Shared.Leave(value); }
    }
    public long? FirstInstallSize() => FirstInstallRule.DownloadSize(AppPlatform.Current);
    public void StartFirstInstall(Action<string> say) => LoadInstall.Follow(AppInstall.Shared, say);
    public void DeclineFirstInstall() => AppInstall.Shared.Decline();
    public async Task<ConnectionState> Reach(
        DocumentIdentity document, uint clientBuild, CancellationToken cancel,
        Action<string>? status = null)
    {
        // This document already reaches its own app. Nothing for this one to do.
        if (DocumentApps.For(document.Namespace).LivePortFile().HasValue)
            return new ConnectionState(true, "", 0, "", false, null, null);
        // The using declarations dispose watch before session, so polling stops before the session
        // goes away. This holds even when Reach throws.
        using var session = new Session(document.Namespace, "Grasshopper", clientBuild, document);
        // Poll the state every 200 ms rather than hooking the event, and pass on the
        // message while the connection is on its way.
        using var watch = new Timer(_ =>
        {
            var s = session.State;
            // The timer fires at once and then every 200 ms on a thread-pool thread, so status may
            // run off the caller's thread. A message is passed on only while OnItsWay is true and
            // Error is set.
            if (s is { OnItsWay: true, Error: { } e }) status?.Invoke(e);
        }, null, 0, 200);
        return await session.Reach(cancel).ConfigureAwait(false);
    }
}
