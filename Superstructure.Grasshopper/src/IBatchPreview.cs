using Grasshopper.Kernel.Types;

namespace Superstructure.Grasshopper;

/// <summary>A value that draws itself as part of a batch rather than
/// by itself.</summary>
public interface IBatchPreview { void AddTo(PreviewBatch.Builder batch); }

/// <summary>A parameter holding geometry.</summary>
public interface IHoldsGeometry
{
    /// <summary>The geometry not yet read.</summary>
    IGH_GeometricGoo Unread { get; }

    /// <summary>Whether this parameter takes and holds the given goo.</summary>
    bool Hold(IGH_GeometricGoo raw);
}
