/*
 * A note on a result, holding its level, title and text; the two factories fix the level as remark
 * or warning.
 */
namespace Superstructure.Contracts;

public sealed record ResultNote(ResultNoteLevel Level, string Title, string Text)
{
    public static ResultNote Remark(string title, string text) => new(ResultNoteLevel.Remark, title, text);
    public static ResultNote Warning(string title, string text) => new(ResultNoteLevel.Warning, title, text);
}
