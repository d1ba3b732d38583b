namespace Superstructure.Contracts;

/// <summary>
/// Which definition an application wants for a new document. Touchstone builds it with the
/// Hello-named ICore because that is what a new, empty branch gets automatically; an
/// application that versions definitions never does, so a new click carrying the wrong
/// definition has to be refused rather than adopted and put away again.
/// </summary>
public static class DefinitionNaming
{
    /// <summary>
    /// Whether a document cut from <paramref name="helloName"/> does not already carry the
    /// definition the application wants.
    ///
    /// A branch taken out of the "current" version is never Hello-named: a Simulation branch
    /// carries its version's own definition, so its name is a Hello name with the version
    /// appended, and an Architecture branch holds a fully-formed model whose production-issue
    /// guard cannot be reproduced by hand. Judging that ModelVersion clone by its not being
    /// <paramref name="helloName"/> is what replaced an applicable <em>production branch's</em>
    /// model with a fresh definition — which a per-tick branch then carried forward into the
    /// very next run. The tick, not the document's name, is the identity of a taken version in
    /// every application; <see cref="ConnectionState.BranchTaken"/> is that — a version whose
    /// branch is the editable copy, whichever axis the application versions definitions along.
    /// </summary>
    public static bool NeedsFreshHello(string helloName, string documentName, ConnectionState state) =>
        documentName.Length > 0 && documentName != helloName && !state.BranchTaken;
}
