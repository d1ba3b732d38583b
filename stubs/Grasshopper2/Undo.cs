// Stand-in for Grasshopper 2's undo (Grasshopper2.Undo): records of what an edit changed, kept per
// document, undone and redone in order.
using Grasshopper2.Data;
using Grasshopper2.Parameters;

namespace Grasshopper2.Undo
{
    /// <summary>An edit's name: "Set File".</summary>
    public sealed record VerbNoun(string Verb, string Noun)
    {
        public override string ToString() => Verb + " " + Noun;
    }

    /// <summary>One change an edit made, that can be undone and redone.</summary>
    public interface IUndoAction
    {
        void Undo();
        void Redo();
    }

    public sealed class UndoRecord(VerbNoun name, IReadOnlyList<IUndoAction> actions)
    {
        public VerbNoun Name { get; } = name;
        public DateTime Created { get; } = DateTime.UtcNow;
        public IReadOnlyList<IUndoAction> Actions { get; } = actions;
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

        public bool Undo()
        {
            if (_undo.Count == 0) return false;
            var entry = _undo[^1];
            _undo.RemoveAt(_undo.Count - 1);
            foreach (var action in entry.Record.Actions.Reverse()) action.Undo();
            _redo.Add(entry);
            return true;
        }

        public bool Redo()
        {
            if (_redo.Count == 0) return false;
            var entry = _redo[^1];
            _redo.RemoveAt(_redo.Count - 1);
            foreach (var action in entry.Record.Actions) action.Redo();
            _undo.Add(entry);
            return true;
        }
    }
}

namespace Grasshopper2.Undo.Actions
{
    /// <summary>Keeps a parameter's persistent data as it was, to put it back on undo.</summary>
    public sealed class PersistentDataAction(IParameter parameter, Guid tag) : IUndoAction
    {
        private readonly ITree? _before = parameter.PersistentDataWeak;
        private ITree? _after;

        public Guid Tag { get; } = tag;

        public void Undo()
        {
            _after = parameter.PersistentDataWeak;
            parameter.PersistentDataWeak = _before;
            parameter.Expire();
        }

        public void Redo()
        {
            parameter.PersistentDataWeak = _after;
            parameter.Expire();
        }
    }
}
