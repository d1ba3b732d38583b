using System.Collections.Generic;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Rhino.Geometry;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper2;

/// <summary>How an item presents itself on a member input that takes structure.</summary>
internal readonly record struct ItemShape(
    ShapeKind Kind,
    // The record the item reads as: a support's, a node's, or a member's.
    object Spec = null,
    string Why = null,
    bool Values = false,
    // What the item was carrying that this input does not read.
    IReadOnlyList<(string Value, string Reads)> Unread = null,
    // The one curve, for a line member or a load on a curve.
    global::Rhino.Geometry.Curve Curve = null,
    // The position, for a support, a node or a load on a point.
    Vec3d Point = default,
    // Which piece, for an item that yields one shape per piece.
    int Part = 0);
