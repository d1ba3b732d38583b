/*
 * Shared plumbing for Grasshopper components that request analysis results from a session and
 * preview them in the viewport. AskingComponent remembers which session holds its wants and which
 * session's ask round it opened during the current solve. It opens a round on the first Want of a
 * solve and ends that round, or releases a stale registration, in AfterSolveInstance. AskAndWait
 * resolves a result case, sends the asks as one held batch and waits, asking once more if the
 * resolved case changed. DrawingComponent clears a ResultPreview before each solve, seals it
 * afterwards, and draws it from the viewport overrides.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace Superstructure.Grasshopper.Components
{
    internal static class Outputs
    {
        /// <summary>
        /// Puts every item on one branch at the path Grasshopper targets for this output, so a list
        /// output keeps the current iteration's tree path instead of being flattened.
        /// </summary>
        public static void List<T>(IGH_DataAccess da, int index, IEnumerable<T> items)
            where T : class, IGH_Goo
        {
            var tree = new GH_Structure<T>();
            tree.AppendRange(items, da.ParameterTargetPath(index));
            da.SetDataTree(index, tree);
        }

        /// <summary>
        /// Lazy projection; the GH_Number wrappers are only created when the sequence is
        /// enumerated, for example by List.
        /// </summary>
        public static IEnumerable<GH_Number> Numbers(IEnumerable<double> values) =>
            values.Select(v => new GH_Number(v));
    }

    public abstract class ResultComponent : GH_Component
    {
        protected ResultComponent(string name, string nickname, string description,
            string category, string subcategory) :
            base(name, nickname, description, category, subcategory)
        {
        }

        /// <summary>
        /// Deserialization goes through ResultsInput.ReadSavedInputs, which receives base.Read as a
        /// callback instead of base.Read being called here directly.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader) =>
            ResultsInput.ReadSavedInputs(this, reader, base.Read);
    }

    public abstract class AskingComponent : ResultComponent
    {
        protected AskingComponent(string name, string nickname, string description,
            string category, string subcategory) :
            base(name, nickname, description, category, subcategory)
        {
        }

        /// <summary>
        /// Session that currently holds this component's wants under _askedAs. It is released when
        /// the session or id changes, when a solve makes no ask, or when the component is removed.
        /// </summary>
        ISession _asked;
        Guid _askedAs;
        /// <summary>
        /// Session whose ask round was opened during the current solve; it is reset to null at the
        /// start of each solve.
        /// </summary>
        ISession _round;

        /// <summary>
        /// handle.Session is dereferenced, so it must not be null.
        /// </summary>
        protected void Want(ModelVersion handle, ResultWant want, string quantity = null,
            IReadOnlyList<string> members = null, ResultCaseAsk chosen = null)
        {
            var id = ComponentKeys.Id(this);
            // The old registration is released before the fields are overwritten, so a previous
            // session or id does not keep holding this component's wants.
            if (_asked != null && (_asked != handle.Session || _askedAs != id))
                _asked.Release(_askedAs);
            _asked = handle.Session;
            _askedAs = id;
            // BeginAsks runs once per session per solve. If a later Want in the same solve uses
            // another session, the earlier round is ended first.
            if (_round != handle.Session)
            {
                _round?.EndAsks(id);
                _round = handle.Session;
                _round.BeginAsks(id);
            }
            handle.Session.Want(handle, want, id, quantity, members, chosen);
        }

        protected override void BeforeSolveInstance()
        {
            // Clearing the round here lets the first Want of this solve open a fresh round.
            _round = null;
            base.BeforeSolveInstance();
        }

        protected override void AfterSolveInstance()
        {
            // A non-null round means Want ran during this solve, so the round is closed. Otherwise
            // no asks were made, and the registration from an earlier solve is released.
            if (_round != null)
                _round.EndAsks(_askedAs);
            else if (_asked != null)
            {
                _asked.Release(_askedAs);
                _asked = null;
            }
            _round = null;
            base.AfterSolveInstance();
        }

        protected ResultsView AskAndWait(ModelVersion handle, IGH_DataAccess da,
            int caseInput, Action<ResultCaseAsk> ask)
        {
            string item = null;
            // A negative caseInput means there is no case input. item then stays null, and Resolve
            // receives null.
            if (caseInput >= 0)
                da.GetData(caseInput, ref item);
            return AskAndWait(handle, view => Resolve(view, item), ask);
        }

        /// <summary>
        /// Tries the current results view first and waits for one only if no case resolves from it.
        /// After asking and waiting, it resolves again. If the case differs under ==, it asks once
        /// more and returns the second wait's view. Any wait returning null returns null.
        /// </summary>
        protected ResultsView AskAndWait(ModelVersion handle,
            Func<ResultsView, ResultCaseAsk> resolve, Action<ResultCaseAsk> ask)
        {
            var chosen = resolve(handle.Session.Results(handle, ComponentKeys.Id(this)));
            if (chosen == null)
            {
                var first = AppWait.Results(this, handle);
                if (first == null)
                    return null;
                // chosen can still be null here, and ask is then called with null.
                chosen = resolve(first);
            }
            AskTogether(handle, ask, chosen);
            var view = AppWait.Results(this, handle);
            if (view == null)
                return null;
            var now = resolve(view);
            // Only one re-ask is made; a case that changes again after it is not chased.
            if (now == chosen || now == null)
                return view;
            AskTogether(handle, ask, now);
            return AppWait.Results(this, handle);
        }

        /// <summary>
        /// Asks made by the callback are held and sent together. SendAsks is in finally, so the
        /// hold is lifted even if the callback throws.
        /// </summary>
        static void AskTogether(ModelVersion handle, Action<ResultCaseAsk> ask, ResultCaseAsk chosen)
        {
            handle.Session.HoldAsks();
            try { ask(chosen); }
            finally { handle.Session.SendAsks(); }
        }

        public static ResultCaseAsk Resolve(ResultsView view, string item)
        {
            var selection = ResultSelection.Resolve(view.Cases, item);
            // Null means the selection has neither a case nor an envelope, which AskAndWait treats
            // as unresolved.
            return selection.Case == null && !selection.Envelope
                ? null
                : ResultCaseAsk.Of(selection);
        }

        public override void RemovedFromDocument(GH_Document document)
        {
            _asked?.Release(_askedAs);
            _asked = null;
            base.RemovedFromDocument(document);
        }
    }

    /// <summary>
    /// Collects preview geometry during a solve, merges it in Seal, and draws it from the viewport
    /// callbacks.
    /// </summary>
    internal sealed class ResultPreview
    {
        /// <summary>
        /// Groups drawn in their own colour unless the component is selected.
        /// </summary>
        readonly List<Tint> _tinted = new();
        readonly List<global::Rhino.Geometry.Mesh> _shaded = new();
        readonly List<global::Rhino.Geometry.Mesh> _falseColour = new();
        readonly List<global::Rhino.Geometry.Line[]> _lineSets = new();
        readonly List<global::Rhino.Geometry.Line[]> _outlineSets = new();
        /// <summary>
        /// Deferred outline producers, evaluated only on the first selected wire draw after they
        /// were added.
        /// </summary>
        readonly List<Func<global::Rhino.Geometry.Line[]>> _outlineLater = new();

        global::Rhino.Geometry.Line[] _lines = Array.Empty<global::Rhino.Geometry.Line>();
        global::Rhino.Geometry.Line[] _outline = Array.Empty<global::Rhino.Geometry.Line>();

        /// <summary>
        /// Union of every box passed in with accepted geometry. Outline never grows it.
        /// </summary>
        global::Rhino.Geometry.BoundingBox _box = global::Rhino.Geometry.BoundingBox.Empty;
        public global::Rhino.Geometry.BoundingBox Box => _box;

        /// <summary>
        /// Draws mesh edges even when the global preview mesh edges setting is off.
        /// </summary>
        public bool AlwaysEdges;

        public void Clear()
        {
            _shaded.Clear();
            _tinted.Clear();
            _falseColour.Clear();
            _lineSets.Clear();
            _outlineSets.Clear();
            _outlineLater.Clear();
            _lines = Array.Empty<global::Rhino.Geometry.Line>();
            _outline = Array.Empty<global::Rhino.Geometry.Line>();
            _box = global::Rhino.Geometry.BoundingBox.Empty;
        }

        public void Tinted(IEnumerable<Tint> groups, global::Rhino.Geometry.BoundingBox box)
        {
            _tinted.AddRange(groups);
            // The box is unioned even when groups is empty.
            _box.Union(box);
        }

        public void Shaded(global::Rhino.Geometry.Mesh mesh, global::Rhino.Geometry.BoundingBox box) =>
            Add(_shaded, mesh, box);

        public void FalseColour(global::Rhino.Geometry.Mesh mesh, global::Rhino.Geometry.BoundingBox box) =>
            Add(_falseColour, mesh, box);

        public void Lines(global::Rhino.Geometry.Line[] lines, global::Rhino.Geometry.BoundingBox box)
        {
            // Empty arrays are dropped and do not grow the box.
            if (lines.Length == 0)
                return;
            _lineSets.Add(lines);
            _box.Union(box);
        }

        public void Outline(global::Rhino.Geometry.Line[] lines)
        {
            if (lines.Length != 0)
                _outlineSets.Add(lines);
        }

        public void Outline(Func<global::Rhino.Geometry.Line[]> lines) =>
            _outlineLater.Add(lines);

        /// <summary>
        /// Flattens the collected line sets and merges meshes so drawing needs fewer calls. A
        /// second Seal with no new Lines leaves _lines and _outline empty, because the sets were
        /// cleared. Tints and deferred outlines are not merged.
        /// </summary>
        public void Seal()
        {
            _lines = Joined(_lineSets);
            _outline = Joined(_outlineSets);
            _lineSets.Clear();
            _outlineSets.Clear();
            JoinInto(_shaded, normals: true);
            JoinInto(_falseColour, normals: false);
        }

        static void JoinInto(List<global::Rhino.Geometry.Mesh> meshes, bool normals)
        {
            // Zero or one mesh is kept as is. Normals are recomputed only for shaded meshes, and
            // only when the appended result has fewer normals than vertices.
            if (meshes.Count < 2) return;
            var joined = new global::Rhino.Geometry.Mesh();
            joined.Append(meshes);
            if (normals && joined.Normals.Count != joined.Vertices.Count)
                joined.Normals.ComputeNormals();
            meshes.Clear();
            meshes.Add(joined);
        }

        /// <summary>
        /// A single set is returned as the same array. For example, sets of 2, 0 and 4 lines give
        /// one array of 6.
        /// </summary>
        static global::Rhino.Geometry.Line[] Joined(List<global::Rhino.Geometry.Line[]> sets) =>
            sets.Count switch
            {
                0 => Array.Empty<global::Rhino.Geometry.Line>(),
                1 => sets[0],
                _ => sets.SelectMany(l => l).ToArray(),
            };

        void Add(List<global::Rhino.Geometry.Mesh> list, global::Rhino.Geometry.Mesh mesh, global::Rhino.Geometry.BoundingBox box)
        {
            // Meshes without faces are skipped and do not grow the box.
            if (mesh.Faces.Count == 0) return;
            list.Add(mesh);
            _box.Union(box);
        }

        public void DrawMeshes(IGH_PreviewArgs args, bool selected)
        {
            // When selected, the selected material replaces each tint colour as well.
            var ink = selected ? args.ShadeMaterial_Selected : args.ShadeMaterial;
            for (int i = 0; i < _shaded.Count; i++)
                args.Display.DrawMeshShaded(_shaded[i], ink);
            for (int i = 0; i < _tinted.Count; i++)
            {
                var material = _tinted[i].Fill;
                if (material != null)
                    args.Display.DrawMeshShaded(material,
                        selected ? ink : PreviewBatch.Material(_tinted[i].Colour, .12f));
            }
            for (int i = 0; i < _falseColour.Count; i++)
                args.Display.DrawMeshFalseColors(_falseColour[i]);
        }

        public void DrawWires(IGH_PreviewArgs args, bool selected)
        {
            var line = selected ? args.WireColour_Selected : args.WireColour;
            if (_lines.Length != 0)
                args.Display.DrawLines(_lines, line, args.DefaultCurveThickness);
            for (int i = 0; i < _tinted.Count; i++)
                if (_tinted[i].Lines.Length != 0)
                    args.Display.DrawLines(_tinted[i].Lines, selected ? line : PreviewBatch.Ink(_tinted[i].Colour), args.DefaultCurveThickness);
            // On the first selected draw, the deferred outlines run once, their lines are appended
            // to _outline, and the list is cleared.
            if (selected && _outlineLater.Count > 0)
            {
                _outline = _outlineLater.Aggregate<Func<global::Rhino.Geometry.Line[]>, IEnumerable<global::Rhino.Geometry.Line>>(_outline, (all, later) => all.Concat(later())).ToArray();
                _outlineLater.Clear();
            }
            if (selected && _outline.Length != 0)
                args.Display.DrawLines(_outline, line, args.DefaultCurveThickness);
            // Tinted fills never get edge wires; only shaded and false-colour meshes do.
            if (!AlwaysEdges && !global::Grasshopper.CentralSettings.PreviewMeshEdges)
                return;
            for (int i = 0; i < _shaded.Count; i++)
                args.Display.DrawMeshWires(_shaded[i], line);
            for (int i = 0; i < _falseColour.Count; i++)
                args.Display.DrawMeshWires(_falseColour[i], line);
        }

        internal sealed record Tint(Rgb Colour, global::Rhino.Geometry.Line[] Lines,
            global::Rhino.Geometry.Mesh Fill);
    }

    public abstract class DrawingComponent : AskingComponent
    {
        protected DrawingComponent(string name, string nickname, string description,
            string category, string subcategory) :
            base(name, nickname, description, category, subcategory)
        {
        }

        /// <summary>
        /// Filled during the solve, sealed in AfterSolveInstance, and read by the draw and clipping
        /// overrides.
        /// </summary>
        internal readonly ResultPreview Preview = new();

        protected override void BeforeSolveInstance()
        {
            // Cleared before the base call, so the preview starts empty for every solve.
            Preview.Clear();
            base.BeforeSolveInstance();
        }

        protected override void AfterSolveInstance()
        {
            // Sealing and cache sweeping happen before the base call, which ends or releases the
            // ask round.
            Preview.Seal();
            SweepCaches();
            base.AfterSolveInstance();
        }

        protected abstract void SweepCaches();

        /// <summary>
        /// The clipping box covers only geometry that was accepted into the preview.
        /// </summary>
        public override global::Rhino.Geometry.BoundingBox ClippingBox => Preview.Box;

        public override void DrawViewportMeshes(IGH_PreviewArgs args) =>
            Preview.DrawMeshes(args, Attributes.Selected);

        public override void DrawViewportWires(IGH_PreviewArgs args) =>
            Preview.DrawWires(args, Attributes.Selected);
    }

    internal sealed class SolveClock
    {
        /// <summary>
        /// Read once when the type is first used; timing is on only when the variable equals "1".
        /// </summary>
        static readonly bool On = Environment.GetEnvironmentVariable("BELNOTO_TIMING") == "1";

        readonly Stopwatch _watch = Stopwatch.StartNew();
        readonly List<string> _marks = new();

        /// <summary>
        /// Returns null when timing is off, so callers must null-check before Mark or Say.
        /// </summary>
        public static SolveClock Start() => On ? new SolveClock() : null;

        /// <summary>
        /// Each mark records the time since the previous mark and restarts the watch, for example
        /// "load 0.50 s".
        /// </summary>
        public void Mark(string what)
        {
            _marks.Add($"{what} {_watch.Elapsed.TotalSeconds:0.00} s");
            _watch.Restart();
        }

        /// <summary>
        /// Joins all marks into one remark, such as "Time: load 0.50 s, draw 0.10 s.".
        /// </summary>
        public void Say(GH_Component c) =>
            c.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark,
                "Time: " + string.Join(", ", _marks) + ".");
    }
}
