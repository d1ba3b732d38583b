// Stands in for Rhino's Rhino.Geometry.Morphs namespace, which the plug-ins import but whose types they do not use.
namespace Rhino.Geometry.Morphs;

/// <summary>Keeps the namespace in the assembly; no morph of this namespace is called.</summary>
internal static class MorphsNamespace;
