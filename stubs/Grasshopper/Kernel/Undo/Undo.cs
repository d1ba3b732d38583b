// Stands in for Grasshopper 1's undo (Grasshopper.Kernel.Undo): records of actions a document can take back,
// the actions the plug-in records, and the document's undo server and utility.
using GH_IO.Serialization;

namespace Grasshopper.Kernel.Undo
{
    public interface IGH_UndoAction
    {
        void Undo(GH_Document doc);
    }

    /// <summary>One undo step: its actions, taken back last first.</summary>
    public sealed class GH_UndoRecord(string name)
    {
        public string Name { get; } = name;
        public Guid Guid { get; } = Guid.NewGuid();
        public List<IGH_UndoAction> Actions { get; } = new();
        public void AddAction(IGH_UndoAction action) => Actions.Add(action);

        internal void Undo(GH_Document doc)
        {
            for (int i = Actions.Count - 1; i >= 0; i--) Actions[i].Undo(doc);
        }
    }

    /// <summary>A document's undo records.</summary>
    public sealed class GH_UndoServer(GH_Document document)
    {
        readonly List<GH_UndoRecord> _undo = new();
        readonly List<GH_UndoRecord> _redo = new();

        public List<Guid> UndoGuids => _undo.Select(r => r.Guid).ToList();
        public List<Guid> RedoGuids => _redo.Select(r => r.Guid).ToList();

        public void PushUndoRecord(GH_UndoRecord record)
        {
            _undo.Add(record);
            _redo.Clear();
        }

        /// <summary>Joins the last count records into one, named as the first of them.</summary>
        public bool MergeRecords(int count)
        {
            if (count < 2 || _undo.Count < count) return false;
            var merged = _undo.Skip(_undo.Count - count).ToList();
            _undo.RemoveRange(_undo.Count - count, count);
            var record = new GH_UndoRecord(merged[0].Name);
            foreach (var r in merged) record.Actions.AddRange(r.Actions);
            _undo.Add(record);
            return true;
        }

        /// <summary>Takes back the last record.</summary>
        public void Undo()
        {
            if (_undo.Count == 0) return;
            var record = _undo[^1];
            _undo.RemoveAt(_undo.Count - 1);
            record.Undo(document);
            _redo.Add(record);
            document.NewSolution(false);
        }
    }

    /// <summary>Shortcuts that record one undo step.</summary>
    public sealed class GH_UndoUtil(GH_Document document)
    {
        /// <summary>Records the object's present state as one step; undo reads it back.</summary>
        public Guid RecordGenericObjectEvent(string name, IGH_DocumentObject obj)
        {
            var record = new GH_UndoRecord(name);
            record.AddAction(new Actions.GH_GenericObjectAction(obj));
            document.UndoServer.PushUndoRecord(record);
            return record.Guid;
        }
    }
}

namespace Grasshopper.Kernel.Undo.Actions
{
    /// <summary>An object added: undo removes it.</summary>
    public sealed class GH_AddObjectAction(IGH_DocumentObject obj) : IGH_UndoAction
    {
        public void Undo(GH_Document doc) => doc.RemoveObject(obj, false);
    }

    /// <summary>A parameter's wires as they were: undo puts them back.</summary>
    public sealed class GH_WireAction : IGH_UndoAction
    {
        readonly IGH_Param _param;
        readonly List<IGH_Param> _sources;

        public GH_WireAction(IGH_Param param)
        {
            _param = param;
            _sources = param.Sources.ToList();
        }

        public void Undo(GH_Document doc)
        {
            _param.RemoveAllSources();
            foreach (var source in _sources) _param.AddSource(source);
        }
    }

    /// <summary>An object's state as written: undo reads it back.</summary>
    public sealed class GH_GenericObjectAction : IGH_UndoAction
    {
        readonly IGH_DocumentObject _obj;
        readonly GH_Chunk _state = new("State");

        public GH_GenericObjectAction(IGH_DocumentObject obj)
        {
            _obj = obj;
            obj.Write(_state);
        }

        public void Undo(GH_Document doc) => _obj.Read(_state);
    }
}
