// Stand-in for Grasshopper 2's undo (Grasshopper2.Undo): the records of a document's edits, kept on its
// undo stack (nothing here undoes, so its redo stack stays empty).
using Grasshopper2.Parameters;

namespace Grasshopper2.Undo
{
    /// <summary>An edit's name: "Set File".</summary>
    public sealed record VerbNoun(string Verb, string Noun)
    {
        public override string ToString() => Verb + " " + Noun;
    }

    /// <summary>One change an edit made.</summary>
    public interface IUndoAction;

    public sealed class UndoRecord
    {
        public DateTime Created { get; } = DateTime.UtcNow;
    }

    public sealed class UndoEntry(UndoRecord record)
    {
        public UndoRecord Record { get; } = record;
    }

    /// <summary>A document's undo and redo stacks.</summary>
    public sealed class UndoServer
    {
        private readonly List<UndoEntry> _undo = [];
        private readonly List<UndoEntry> _redo = [];

        /// <summary>The undo entries, oldest first.</summary>
        public IEnumerable<UndoEntry> CentralUndoSequence => _undo;
        /// <summary>The redo entries, the next one to redo first.</summary>
        public IEnumerable<UndoEntry> CentralRedoSequence => Enumerable.Reverse(_redo);
        public UndoEntry? FirstRedo => _redo.Count > 0 ? _redo[^1] : null;

        /// <summary>Records an edit: the redo stack is cleared.</summary>
        public void Add(UndoRecord record)
        {
            _undo.Add(new UndoEntry(record));
            _redo.Clear();
        }
    }
}

namespace Grasshopper2.Undo.Actions
{
    /// <summary>A change to a parameter's persistent data.</summary>
    public sealed class PersistentDataAction : IUndoAction
    {
        public PersistentDataAction(IParameter parameter, Guid tag) { }
    }
}
