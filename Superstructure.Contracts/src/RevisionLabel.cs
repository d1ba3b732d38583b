namespace Superstructure.Contracts;


/// <summary>A revision label on the day band.</summary>
public enum RevisionLabel
{
    /// <summary>Circled 1, 2, 3, ... at the end of each committed stretch of work in one session of the program.</summary>
    Milestone = 0,

    /// <summary>Boxed letters A, B, C... at the start of each fresh launch of the program, the base for the next letter revision.</summary>
    Baseline,
}
