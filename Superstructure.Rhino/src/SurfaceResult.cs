/*
 * Holds one surface result: its field or line-face values, colours and meshes, outline and box,
 * and enough to rebuild the surface it belongs to. The meshes and the outline are built lazily on
 * first read and then cached. SurfaceResults keeps a process-wide table that holds results weakly
 * by reference. It traces a document object back to its result through the "superstructure.result"
 * user string. It also reads a fresh result from a results view, framing and colouring it before
 * it is held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Superstructure.Contracts;

namespace Superstructure.Rhino
{
    /// <summary>
    /// A surface result: its field, colours and drawing, and the surface it belongs to.
    /// </summary>
    public sealed class SurfaceResult
    {
        private Mesh _coloured;
        private Line[] _outline;

        public BoundingBox Box { get; set; } = BoundingBox.Empty;

        public SurfaceResult(ResultReference reference)
        {
            Reference = reference;
        }

        public ResultReference Reference { get; }

        public ModelVersion Version { get; set; }

        public SurfaceField Field { get; set; }

        public int[] Colours { get; set; }

        public Mesh Coloured
        {
            get
            {
                // The first read builds the mesh. If there is still nothing to build, it stays
                // null and the build is tried again on the next read.
                if (_coloured == null) BuildColoured();
                return _coloured;
            }
            set { _coloured = value; }
        }

        /// <summary>
        /// When set, this mesh is preferred over building one from Colours.
        /// </summary>
        public Lazy<Mesh> Kept { get; init; }

        public ColourMap Map { get; set; }

        public Line[] Outline
        {
            // Built from LineFace on first read and then cached. Without a line face it caches an
            // empty array; Frame overwrites it for a field.
            get { return _outline ?? (_outline = LineFace != null ? OutlineOf(LineFace) : Array.Empty<Line>()); }
            set { _outline = value; }
        }

        public static Line[] OutlineOf(LineFaceField field)
        {
            return RhinoGeometry.Lines(field.Positions, field.Outline);
        }

        public Brep Picked { get; set; }
        public Guid ObjectId { get; set; }
        public LineFaceField LineFace { get; set; }

        public SolidPiece Solid { get; set; }

        public int Ring { get; set; }

        public int Edge { get; set; }
        public bool NoValues { get; init; }

        /// <summary>
        /// Held hands back only results where this is true.
        /// </summary>
        public bool Live => Field != null || LineFace != null || NoValues;

        /// <summary>The undeformed section of the solid, for a result without values.</summary>
        public Mesh Plain()
        {
            // Only a no-values result with a solid gets a plain section, and a built mesh is
            // reused. A sweep with no faces yields null, so it is swept again on the next call.
            if (_plain != null || !NoValues || Solid == null) return _plain;
            var undeformed = SectionSweep.Undeformed(new[] { Solid }, RhinoGeometry.ActiveMetresPerUnit(), true, true);
            return _plain = undeformed.Faces.Length == 0 ? null : RhinoGeometry.BlockMesh(undeformed.Rest, undeformed.Faces, null, undeformed.Normals);
        }

        public IIsolineSource IsolineSource
        {
            // An explicitly set source wins, then Field, then LineFace.
            get { return _isolines ?? (IIsolineSource)Field ?? LineFace; }
            set { _isolines = value; }
        }

        private IIsolineSource _isolines;
        private Mesh _plain;

        public Brep Surface(double scale, Func<bool> stopped)
        {
            // The order is: picked geometry; the whole section of a no-values solid; one face of a
            // solid chosen by Ring and Edge; and last the model's surface member.
            if (Picked != null) return Picked;
            if (NoValues && Solid != null) return CrossSectionGeometry.Build(Solid, scale)?.ToBrep();
            if (Solid != null) return CrossSectionGeometry.FaceBrep(Solid, Ring, Edge, scale);
            // Without a version, or when the wait for the rows returns false, no surface is
            // produced.
            if (Version == null || !Waiting.For(Version.Rows.Ready, stopped)) return null;
            var ns = Version.Session.Namespace;
            // A member matches either by its AppId or by the hex id derived from the session
            // namespace and its key.
            var spec = Version.Rows.Elements.SurfaceMembers.FirstOrDefault(s => s.AppId == Reference.MemberId || Binding.DeriveHex(ns, s.Key) == Reference.MemberId);
            return spec == null ? null : RhinoGeometry.SurfaceBrep(spec, scale);
        }

        public void Frame()
        {
            // Without a field, the outline and box are left as they are.
            if (Field == null) return;
            Outline = RhinoGeometry.Lines(Field.RestPositions, Field.Outline);
            Box = RhinoGeometry.Box(Field.RestPositions);
        }

        public void BuildColoured()
        {
            if (_coloured != null) return;
            // Kept wins over Colours. Colours are used only with a field or line face, and Field
            // is tried before LineFace.
            if (Kept != null) _coloured = Kept.Value;
            else if (Colours != null)
            {
                if (Field != null) _coloured = RhinoGeometry.BlockMesh(Field.RestPositions, Field.Block.Faces, Colours, null);
                else if (LineFace != null) _coloured = RhinoGeometry.BlockMesh(LineFace.Positions, LineFace.Block.Faces, Colours, null);
            }
        }

        public ContourPart Part
        {
            get
            {
                var f = Field;
                // Field is tried first, so a result holding both gives the field's part.
                if (f != null) return new ContourPart(Reference.MemberId, f.RestPositions, f.Values, f.Block.Faces, f.Unit);
                var lines = LineFace;
                if (lines != null) return new ContourPart(Reference.MemberId, lines.Positions, lines.Values, lines.Block.Faces, lines.Unit);
                return null;
            }
        }

        public Mesh AnyMesh
        {
            get
            {
                // The fallback order is: coloured mesh, the plain section, then an uncoloured mesh
                // of the field or the line face.
                var kept = Coloured;
                if (kept != null) return kept;
                var undeformed = Plain();
                if (undeformed != null) return undeformed;
                var f = Field;
                if (f != null) return RhinoGeometry.BlockMesh(f.RestPositions, f.Block.Faces);
                var lines = LineFace;
                return lines == null ? null : RhinoGeometry.BlockMesh(lines.Positions, lines.Block.Faces);
            }
        }
    }

    /// <summary>
    /// Ties document objects to results: an object carrying a result reference is traced back to its
    /// result, and results are held weakly by their reference.
    /// </summary>
    public static class SurfaceResults
    {
        /// <summary>Results held weakly by reference; dead entries are swept as the table grows.</summary>
        private static readonly Dictionary<ResultReference, WeakReference<SurfaceResult>> HeldResults = new Dictionary<ResultReference, WeakReference<SurfaceResult>>();
        /// <summary>
        /// The table count that triggers the next sweep of dead entries.
        /// </summary>
        private static int _sweepAt = 1 << 12;

        public static void Hold(SurfaceResult result)
        {
            lock (HeldResults)
            {
                // Holding a reference again replaces its earlier entry.
                HeldResults[result.Reference] = new WeakReference<SurfaceResult>(result);
                if (HeldResults.Count < _sweepAt) return;
                foreach (var key in HeldResults.Where(kv => !kv.Value.TryGetTarget(out _)).Select(kv => kv.Key).ToList()) HeldResults.Remove(key);
                // The next sweep comes at twice the surviving entries, and never below 4096. For
                // example, if 3000 survive a sweep, the next one is at 6000; if 1000 survive, it
                // is at 4096.
                _sweepAt = Math.Max(1 << 12, 2 * HeldResults.Count);
            }
        }

        public static SurfaceResult Held(ResultReference reference)
        {
            // Returns null when the reference is unknown, its result has been collected, or the
            // result is not live.
            lock (HeldResults) return HeldResults.TryGetValue(reference, out var weak) && weak.TryGetTarget(out var result) && result.Live ? result : null;
        }

        /// <summary>Whether the object carries a result reference.</summary>
        public static bool IsBaked(RhinoObject obj)
        {
            return ResultReference.Parse(obj?.Attributes.GetUserString("superstructure.result")) != null;
        }

        /// <summary>
        /// A result traced back through the reference stamped on the object, with its live part taken
        /// from the given lookup, or from the held results where none is given.
        /// </summary>
        public static SurfaceResult FromObject(RhinoObject obj, Func<ResultReference, SurfaceResult> live = null)
        {
            if (obj == null) return null;
            var reference = ResultReference.Parse(obj.Attributes.GetUserString("superstructure.result"));
            if (reference == null) return null;
            Brep geometry;
            // Brep geometry is duplicated and extrusions and surfaces are converted, so the result
            // owns its own brep. Any other geometry gives null.
            switch (obj.Geometry)
            {
                case Brep brep: geometry = brep.DuplicateBrep(); break;
                case Extrusion e: geometry = e.ToBrep(); break;
                case Surface s: geometry = s.ToBrep(); break;
                default: geometry = null; break;
            }
            // The live part comes from the given lookup when one is passed, otherwise from the
            // held table. Without a match, the new result has only the reference, the geometry and
            // the object id.
            var held = (live ?? Held)(reference);
            // Reading held.Coloured here may build the held result's mesh. A held result's box is
            // taken as it is; the geometry's box is used only when nothing is held.
            return new SurfaceResult(reference)
            {
                Version = held?.Version,
                Field = held?.Field,
                LineFace = held?.LineFace,
                NoValues = held?.NoValues ?? false,
                Solid = held?.Solid,
                Ring = held?.Ring ?? 0,
                Edge = held?.Edge ?? 0,
                Colours = held?.Colours,
                Coloured = held?.Coloured,
                Map = held?.Map,
                Outline = held?.Outline ?? Array.Empty<Line>(),
                Box = held?.Box ?? geometry?.GetBoundingBox(true) ?? BoundingBox.Empty,
                Picked = geometry,
                ObjectId = obj.Id,
            };
        }

        /// <summary>
        /// A result read straight from the results view for the referenced member, then held.
        /// </summary>
        public static SurfaceResult Afresh(ResultReference reference, ModelVersion version, ResultsView results, double scale, ResultUnits units)
        {
            // References with a non-empty Part are not read here and give null.
            if (reference.Part.Length > 0) return null;
            var data = SurfaceFields.Read(results, reference.ArraysKey, reference.Quantity, units, out _);
            // The surface block must belong to the referenced member; otherwise nothing is read.
            var block = data?.Mesh.Surfaces.FirstOrDefault(b => b.Owner == reference.MemberId);
            if (data == null || block == null) return null;
            var field = SurfaceFields.Field(reference, data.Mesh, block, data.Field, data.Unit, scale);
            var legend = SurfaceFields.Colours(data);
            var result = new SurfaceResult(reference)
            {
                Version = version,
                Field = field,
                Colours = MeshBlocks.RhinoColours(legend, field.Values),
                Map = legend,
            };
            // Frame and BuildColoured run before Hold, so the held result already has its outline,
            // box and coloured mesh. BuildColoured depends on Colours having been set above.
            result.Frame();
            result.BuildColoured();
            Hold(result);
            return result;
        }
    }
}
