namespace Superstructure.Contracts;

/// <summary>
/// A document's component identity: the namespace its entities share,
/// the document's handle (null when it cannot be tracked), and a resolver
/// for the currently targeted document's file path.
/// </summary>
public sealed class DocumentIdentity(Guid ns, object? document, Func<string?> filePath)
{
	/// <summary>This document's namespace.</summary>
	public Guid Namespace { get; } = ns;

	/// <summary>The bound document handle; null when it cannot be tracked.</summary>
	public object? Document { get; } = document;

	/// <summary>The targeted document right now; empty when there is none.</summary>
	public string FilePath => filePath() ?? "";
}
