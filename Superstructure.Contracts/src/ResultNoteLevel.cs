namespace Superstructure.Contracts;


/// <summary>A result note's severity.</summary>
public enum ResultNoteLevel
{
    /// <summary>
    /// Remark is zero and ranks below Warning and Error in declared order.
    /// </summary>
    Remark = 0,
    Warning,
    Error,
}
