namespace Superstructure.Grasshopper;

/// <summary>A value whose preview can be expired.</summary>
public interface IPreviewBatched
{
    /// <summary>Marks the preview as out of date.</summary>
    void ExpirePreview();
}

/// <summary>A value that may or may not take geometry.</summary>
public interface ITakesGeometry { bool TakesGeometry { get; set; } }
