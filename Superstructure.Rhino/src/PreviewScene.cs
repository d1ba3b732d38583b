using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Superstructure.Contracts;

namespace Superstructure.Rhino;

/// <summary>
/// Lazy assembly of one viewport's geometry.
/// Meshes and line sets are collected per part and joined by <see cref="Seal"/>;
/// outline families can also be added as deferred sources through <see cref="AddOutline(Func{Line[]})"/>.
/// </summary>
public sealed class PreviewScene
{
    private readonly List<Tint> _tinted = new();
    private readonly List<Mesh> _shaded = new();
    private readonly List<Mesh> _falseColour = new();
    private readonly List<Line[]> _lineSets = new();
    private readonly List<Line[]> _outlineSets = new();
    private readonly List<Func<Line[]>> _outlineLater = new();
    private Line[] _lines = [];
    private Line[] _outline = [];
    private BoundingBox _box = BoundingBox.Empty;

    /// <param name="Colour">Colour to draw the group in.</param>
    /// <param name="Lines">Lines to stroke in Colour.</param>
    /// <param name="Fill">Optional mesh drawn with the group.</param>
    public sealed record Tint(Rgb Colour, Line[] Lines, Mesh? Fill);

    /// <summary>Line sets joined by <see cref="Seal"/>.</summary>
    public Line[] Lines => _lines;

    /// <summary>
    /// Outline-classified lines; deferred sources are evaluated and appended on the first read after they were added.
    /// </summary>
    public Line[] Outline
    {
        get
        {
            // Pending sources are appended after whatever _outline already holds, each run exactly
            // once, then dropped. Three sets already sealed plus two pending give five sets in one
            // array.
            if (_outlineLater.Count > 0)
            {
                _outline = _outlineLater
                    .Aggregate(_outline.AsEnumerable(), (all, later) => all.Concat(later()))
                    .ToArray();
                _outlineLater.Clear();
            }
            return _outline;
        }
    }

    public BoundingBox Box => _box;

    public IReadOnlyList<Tint> Tinted => _tinted;

    /// <summary>
    /// Part solids in Shaded mode - one mesh per added part till <see cref="Seal"/> joins them.
    /// </summary>
    public IReadOnlyList<Mesh> ShadedMeshes => _shaded;

    public IReadOnlyList<Mesh> FalseColourMeshes => _falseColour;

    public void Clear()
    {
        _shaded.Clear();
        _tinted.Clear();
        _falseColour.Clear();
        _lineSets.Clear();
        _outlineSets.Clear();
        // Pending deferred sources are discarded without being evaluated.
        _outlineLater.Clear();
        _lines = [];
        _outline = [];
        _box = BoundingBox.Empty;
    }

    public void AddTinted(IEnumerable<Tint> groups, BoundingBox box)
    {
        _tinted.AddRange(groups);
        // _box is a mutable struct field, so Union widens it in place. The first union into Empty
        // yields the given box.
        _box.Union(box);
    }

    public void AddShaded(Mesh mesh, BoundingBox box) => Add(_shaded, mesh, box);

    public void AddFalseColour(Mesh mesh, BoundingBox box) => Add(_falseColour, mesh, box);

    public void AddLines(Line[] lines, BoundingBox box)
    {
        if (lines.Length == 0)
        {
            return;
        }
        _lineSets.Add(lines);
        _box.Union(box);
    }

    /// <summary>
    /// Outline-classified lines for the silhouette pass; joined by <see cref="Seal"/>.
    /// </summary>
    public void AddOutline(Line[] lines)
    {
        // Outline lines never widen Box. Only tinted, mesh and line additions do.
        if (lines.Length != 0)
        {
            _outlineSets.Add(lines);
        }
    }

    /// <summary>
    /// Deferred outline source, only evaluated when <see cref="Outline"/> is next read.
    /// </summary>
    public void AddOutline(Func<Line[]> lines)
    {
        _outlineLater.Add(lines);
    }

    /// <summary>
    /// Joins the line and outline sets, and the shaded and false-colour meshes.
    /// </summary>
    public void Seal()
    {
        // With a single set, the caller's array is kept as it is, not copied, so later edits to
        // that array show through Lines and Outline.
        if (_lines.Length != 0)
        {
            _lineSets.Insert(0, _lines);
        }
        if (_outline.Length != 0)
        {
            _outlineSets.Insert(0, _outline);
        }
        _lines = Joined(_lineSets);
        _outline = Joined(_outlineSets);
        _lineSets.Clear();
        _outlineSets.Clear();
        // Only shaded meshes get normals. False-colour meshes are joined as they are.
        JoinInto(_shaded, normals: true);
        JoinInto(_falseColour, normals: false);
    }

    // A one-element set is already joined.
    private static void JoinInto(List<Mesh> meshes, bool normals)
    {
        if (meshes.Count < 2)
        {
            return;
        }

        Mesh joined = new();
        joined.Append(meshes);
        // Normals are recomputed only when the appended meshes did not bring one normal per
        // vertex.
        if (normals && joined.Normals.Count != joined.Vertices.Count)
        {
            joined.Normals.ComputeNormals();
        }
        // The parts are replaced by the single joined mesh, so ShadedMeshes and FalseColourMeshes
        // hold one entry after sealing.
        meshes.Clear();
        meshes.Add(joined);
    }

    // One set is handed over as it is.
    private static Line[] Joined(List<Line[]> sets) => sets.Count switch
    {
        0 => [],
        1 => sets[0],
        _ => sets.SelectMany(l => l).ToArray()
    };

    private void Add(List<Mesh> list, Mesh mesh, BoundingBox box)
    {
        // A mesh without faces is skipped, and its box does not widen the extents.
        if (mesh.Faces.Count == 0)
        {
            return;
        }
        list.Add(mesh);
        _box.Union(box);
    }
}
