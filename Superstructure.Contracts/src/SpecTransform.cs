namespace Superstructure.Contracts;

/// <summary>
/// Moves the spec types by an <see cref="Affine"/>, or through an arbitrary
/// point map, one overload per kind.
/// </summary>
/// <remarks>
/// A rigid motion and a reflection both keep every local face plane, so a
/// spec carried by one just has to turn with it. A general point map only
/// moves the points.
/// </remarks>
public static class SpecTransform
{
    /// <summary>The vertices mapped through the affine, the local axes turned with them.</summary>
    public static MemberSpec Apply(MemberSpec m, Affine x)
    {
        // The start local Z is carried as a direction, so translation has no effect on it. A
        // zero-length result means the affine collapsed it; the old roll angle is then kept below.
        Vec3d axis = x.Direction(LineGeometry.StartLocalZ(m)).Unit;
        // Only a reflection changes handedness; the Y offset and the left/right reference point
        // below are mirrored just in that case.
        bool flips = x.Determinant < 0;

        return m with
        {
            Key = "",
            At = null,
            AppId = null,
            Vertices = [.. m.Vertices.Select(x.Point)],

            // Once the local Z is carried over, the roll measured against the
            // source axes no longer applies.
            LocalZ = axis.Length > 0 ? axis : null,
            AngleRad = axis.Length > 0 ? 0 : m.AngleRad,

            OffsetM = flips ? m.OffsetM with { Y = -m.OffsetM.Y } : m.OffsetM,
            ReferencePoint = flips ? MirroredReferencePoint(m.ReferencePoint) : m.ReferencePoint,
        };
    }

    /// <summary>
    /// The node a point references once a group turns over. Reflecting across YZ
    /// mirrors the section, so the flange that was on the left sits on the
    /// right; the other points don't move.
    /// </summary>
    public static ReferencePointKind MirroredReferencePoint(ReferencePointKind point) => point switch
    {
        ReferencePointKind.Left => ReferencePointKind.Right,
        ReferencePointKind.Right => ReferencePointKind.Left,
        _ => point,
    };

    /// <summary>Every vertex of every ring, mapped through the affine.</summary>
    public static SurfaceSpec Apply(SurfaceSpec s, Affine x)
    {
        // All rings, the outer one and every opening, are reversed together so their relative
        // winding is preserved.
        bool flips = x.Determinant < 0;

        // Every ring marches in the same sense, so a reflection reverses all.
        List<Vec3d> Turn(IEnumerable<Vec3d> ring)
        {
            var moved = ring.Select(x.Point).ToList();
            if (flips)
            {
                moved.Reverse();
            }
            return moved;
        }

        var vertices = Turn(s.Vertices);

        return s with
        {
            // A surface written on this ring would join some other one.
            Key = "",
            At = null,
            AppId = null,
            Vertices = vertices,
            Openings = [.. s.Openings.Select(Turn)],

            // Authored as an angle past the first edge, so it turns too.
            SpanAngleRad = SpanAngle(s, vertices, x),
        };
    }

    /// <summary>
    /// The span direction turned and measured again on the moved ring. Without
    /// a span direction, or an angle on the moved ring, the authored angle stands.
    /// </summary>
    static double SpanAngle(SurfaceSpec s, IReadOnlyList<Vec3d> moved, Affine x)
    {
        double fallback = s.SpanAngleRad;
        // Each failing step falls back to the authored angle: a surface with no span direction, or
        // a turned direction that gives no angle on the moved ring. Settled chooses between the
        // authored and the measured angle.
        return SurfaceAxes.SpanDirection(s) is not { } span ? fallback :
            SurfaceAxes.AngleOf(moved, x.Direction(span)) is not { } angle ? fallback :
            SurfaceAxes.Settled(fallback, angle);
    }

    /// <summary>
    /// The point mapped through the affine; the plane re-taken from its mapped
    /// axes, and left as it was when they no longer make one.
    /// </summary>
    public static SupportSpec Apply(SupportSpec s, Affine x)
    {
        SupportSpec at = s with
        {
            Key = "",
            At = null,
            Point = x.Point(s.Point),
        };

        // A support without a plane has no axes to turn; only its point moves.
        if (s.Plane == null)
        {
            return at;
        }

        // Only X and Z are carried over. From rebuilds the plane from them, so Y follows from the
        // mapped pair and is not mapped on its own.
        var (xAxis, _, zAxis) = SupportPlanes.Axes(s.Plane);
        try
        {
            return at with
            {
                Plane = SupportPlanes.From(x.Direction(xAxis), x.Direction(zAxis)),
            };
        }
        catch (FieldException)
        {
            // From throws when the mapped axes no longer span a plane, for example when the affine
            // collapses them. The support then keeps its old plane at the new point.
            return at;
        }
    }

    /// <summary>The vertex, mapped through the affine.</summary>
    public static NodeSpec Apply(NodeSpec n, Affine x) =>
        n with { Key = "", At = null, Point = x.Point(n.Point) };

    /// <summary>The surface, turned as any surface is turned.</summary>
    public static EdgeSupportSpec Apply(EdgeSupportSpec e, Affine x)
    {
        // The ring > 0 check below keeps the modulo from dividing by zero on an empty ring; an
        // empty ring keeps its index.
        int ring = e.Surface.Vertices.Count;
        // A reflection reverses the ring, so the same edge is found under the
        // index the reversed order gives it.
        bool flips = x.Determinant < 0 && ring > 0;
        // A reflection reverses the ring, so vertex j sits at ring-1-j. Edge i runs from vertex i
        // to i+1, and in the reversed ring it runs from ring-2-i to ring-1-i, which gives it index
        // ring-2-i. With 4 vertices, edge 0 becomes 2 and edge 2 becomes 0. Edge 3, the closing
        // edge, comes out as -1, and C# % keeps the sign, so the second "+ ring) % ring" folds it
        // back to 3.
        int turned = flips ? ((ring - 2 - e.EdgeIndex) % ring + ring) % ring : e.EdgeIndex;
        return e with { Key = "", At = null, Surface = Apply(e.Surface, x), EdgeIndex = turned };
    }

    /// <summary>The surface, turned as any surface is turned.</summary>
    public static ElasticFoundationSpec Apply(ElasticFoundationSpec f, Affine x) =>
        f with { Key = "", Surface = Apply(f.Surface, x) };

    /// <summary>The member as the map leaves it.</summary>
    public static MemberSpec Morph(MemberSpec m, Func<Vec3d, Vec3d> f) => m with
    {
        Key = "",
        At = null,
        AppId = null,
        Vertices = [.. m.Vertices.Select(f)],
    };

    /// <summary>Every vertex of every ring, through the map.</summary>
    public static SurfaceSpec Morph(SurfaceSpec s, Func<Vec3d, Vec3d> f) => s with
    {
        Key = "",
        At = null,
        AppId = null,
        Vertices = [.. s.Vertices.Select(f)],
        Openings = [.. s.Openings.Select(o => (IReadOnlyList<Vec3d>)o.Select(f).ToList())],
    };

    /// <summary>The point, through the map.</summary>
    public static SupportSpec Morph(SupportSpec s, Func<Vec3d, Vec3d> f) =>
        s with { Key = "", At = null, Point = f(s.Point) };

    /// <summary>The point, through the map.</summary>
    public static NodeSpec Morph(NodeSpec n, Func<Vec3d, Vec3d> f) =>
        n with { Key = "", At = null, Point = f(n.Point) };

    /// <summary>The surface, through the map.</summary>
    public static EdgeSupportSpec Morph(EdgeSupportSpec e, Func<Vec3d, Vec3d> f) =>
        e with { Key = "", At = null, Surface = Morph(e.Surface, f) };

    /// <summary>The surface, through the map.</summary>
    public static ElasticFoundationSpec Morph(ElasticFoundationSpec e, Func<Vec3d, Vec3d> f) =>
        e with { Key = "", Surface = Morph(e.Surface, f) };

    /// <summary>
    /// The base carried by the affine, and the extrusion turned with it. The
    /// base is ordered to run antiparallel to the extrusion; a reflection turns
    /// the extrusion against it, so the ring is reversed to keep that.
    /// </summary>
    public static Prism Apply(Prism p, Affine x)
    {
        var basePoints = p.Base.Select(x.Point).ToList();
        // A negative determinant means the extrusion now points to the other side of the base.
        // Reversing the base keeps it antiparallel, as Prism expects.
        if (x.Determinant < 0)
        {
            basePoints.Reverse();
        }
        return p with { Base = basePoints, Extrusion = x.Direction(p.Extrusion) };
    }

    /// <summary>Base and extrusion through the map.</summary>
    /// <remarks>
    /// The extrusion is read along the generator through the first base point.
    /// </remarks>
    public static Prism Morph(Prism p, Func<Vec3d, Vec3d> f)
    {
        var basePoints = p.Base.Select(f).ToList();
        // A general map has no linear part, so the extrusion is found by mapping the top of the
        // generator through the first base point and subtracting the mapped base point. An empty
        // base has no such point, and the extrusion is left as it was.
        Vec3d extrusion = p.Base.Count > 0
            ? f(p.Base[0] + p.Extrusion) - basePoints[0]
            : p.Extrusion;
        return p with { Base = basePoints, Extrusion = extrusion };
    }

    /// <summary>The vertices carried by the affine, the triangles kept.</summary>
    /// <remarks>A reflection turns every face inside out, so the triangles are
    /// written round the other way to keep the normals outward.</remarks>
    public static SolidMesh Apply(SolidMesh s, Affine x) => Morph(s, x.Point, x.Determinant < 0);

    /// <summary>Vertices through the map, triangles kept.</summary>
    public static SolidMesh Morph(SolidMesh s, Func<Vec3d, Vec3d> f) => Morph(s, f, false);

    /// <summary>
    /// Morph on a general map passes false, since there is no determinant to tell whether the map
    /// turns faces inside out.
    /// </summary>
    static SolidMesh Morph(SolidMesh s, Func<Vec3d, Vec3d> f, bool reverse)
    {
        var indices = s.Triangles.ToList();
        if (reverse)
        {
            // Only whole triples are rewound; trailing indices that do not form a triangle are
            // left untouched. Swapping the second and third index reverses the winding but keeps
            // the first vertex.
            for (int i = 0; i + 2 < indices.Count; i += 3)
            {
                (indices[i + 1], indices[i + 2]) = (indices[i + 2], indices[i + 1]);
            }
        }
        // Only the vertices move. The triangle indices still refer to the same positions, because
        // Select keeps order and count.
        return new SolidMesh([.. s.Vertices.Select(f)], indices);
    }

    /// <summary>Every dimension carried by the affine, the shape intact.</summary>
    public static VoidCutterSpec Apply(VoidCutterSpec v, Affine x) => Moved(
        v,
        v.Solid is { } p ? Apply(p, x) : null,
        [.. v.Stack.Select(p => Apply(p, x))],
        v.Mesh is { } m ? Apply(m, x) : null);

    /// <summary>Every dimension through the map.</summary>
    public static VoidCutterSpec Morph(VoidCutterSpec v, Func<Vec3d, Vec3d> f) => Moved(
        v,
        v.Solid is { } p ? Morph(p, f) : null,
        [.. v.Stack.Select(p => Morph(p, f))],
        v.Mesh is { } m ? Morph(m, f) : null);

    /// <summary>
    /// PrismIds is cleared along with the key, because the ids belong to the prisms of the source
    /// part and not to the moved copy.
    /// </summary>
    static VoidCutterSpec Moved(VoidCutterSpec v, Prism? solid, IReadOnlyList<Prism> stack, SolidMesh? mesh) =>
        v with { Key = "", At = null, Solid = solid, Stack = stack, Mesh = mesh, PrismIds = null };

    /// <summary>The dimensions carried by the affine; the values are untouched.</summary>
    public static MassSpec Apply(MassSpec m, Affine x) =>
        Moved(m,
            [.. m.Prisms.Select(p => Apply(p, x))],
            m.Solids is null ? null : [.. m.Solids.Select(s => Apply(s, x))]);

    /// <summary>Every dimension through the map.</summary>
    public static MassSpec Morph(MassSpec m, Func<Vec3d, Vec3d> f) =>
        Moved(m,
            [.. m.Prisms.Select(p => Morph(p, f))],
            m.Solids is null ? null : [.. m.Solids.Select(s => Morph(s, f))]);

    /// <summary>
    /// PrismIds is dropped here for the same reason as on void cutters, so the moved mass does not
    /// point at the source prisms.
    /// </summary>
    static MassSpec Moved(MassSpec m, IReadOnlyList<Prism> prisms, IReadOnlyList<SolidMesh>? solids) =>
        m with { Key = "", At = null, Prisms = prisms, Solids = solids, PrismIds = null };

    /// <summary>The corner points, mapped through the affine.</summary>
    public static FramingSpec Apply(FramingSpec r, Affine x) =>
        r with { Key = "", At = null, Corners = [.. r.Corners.Select(x.Point)] };

    /// <summary>The corner points, mapped through the map.</summary>
    public static FramingSpec Morph(FramingSpec r, Func<Vec3d, Vec3d> f) =>
        r with { Key = "", At = null, Corners = [.. r.Corners.Select(f)] };

    /// <summary>
    /// A world-axis vector written into a sending affine's own frame: the
    /// mapped direction scaled to the original length, so the magnitude is
    /// untouched. A vector the affine collapses is kept as it was.
    /// </summary>
    public static Vec3d Force(Vec3d f, Affine x)
    {
        double length = f.Length;
        // A zero vector has no direction to turn; returning it early keeps Unit from being taken
        // on it.
        if (length == 0)
        {
            return f;
        }
        Vec3d dir = x.Direction(f);
        // The cutoff scales with the input length, so a short vector is not mistaken for a
        // collapsed one. When the affine maps the vector to (near) zero, the world vector is kept
        // rather than normalising noise.
        return dir.Length > 1e-15 * length ? dir.Unit * length : f;
    }

    /// <summary>
    /// A world-axis moment in the sending affine's own frame. A moment is an
    /// axial vector, so a reflection turns it as a direction and also flips
    /// its sign.
    /// </summary>
    public static Vec3d Moment(Vec3d m, Affine x) =>
        x.Determinant < 0 ? -Force(m, x) : Force(m, x);

    /// <summary>A world-axis direction written in the sending affine's frame, unit-preserved.</summary>
    static Vec3d Along(Vec3d d, Affine x)
    {
        Vec3d dir = x.Direction(d);
        // This cutoff is absolute, unlike the one in Force, because callers pass directions and
        // not magnitudes; a collapsed direction is kept as it was.
        return dir.Length > 1e-15 ? dir.Unit : d;
    }

    /// <summary>A frame-local force, its Y flipped on a reflection.</summary>
    static Vec3d LocalForce(Vec3d f, bool flips) =>
        flips ? f with { Y = -f.Y } : f;

    /// <summary>
    /// A mirror across the local Y negates Y as a polar component. A moment is axial and also flips
    /// its whole sign on a reflection, so the net result is (-X, Y, -Z).
    /// </summary>
    static Vec3d LocalMoment(Vec3d m, bool flips) =>
        flips ? new Vec3d(-m.X, m.Y, -m.Z) : m;

    static Vec3d LocalOffset(Vec3d o, bool flips) =>
        flips ? o with { Y = -o.Y } : o;

    /// <summary>A member-frame line moves with its axes, not with a world point.</summary>
    static Vec3d LineForce(Vec3d f, LoadAxes axes, Affine x) =>
        axes == LoadAxes.Local ? LocalForce(f, x.Determinant < 0) : Force(f, x);

    /// <summary>A member-frame line moment moves with its axes, not with a world point.</summary>
    static Vec3d LineMoment(Vec3d m, LoadAxes axes, Affine x) =>
        axes == LoadAxes.Local ? LocalMoment(m, x.Determinant < 0) : Moment(m, x);

    /// <summary>
    /// Turn a load's own frame without moving its support.
    /// </summary>
    /// <remarks>
    /// World-axis vectors are turned by the affine; frame-local vectors and
    /// offsets follow the local Y, which flips only on a reflection.
    /// </remarks>
    public static object Turn(object load, Affine x)
    {
        // Turn changes only the vectors and offsets. The caller maps the points, members and
        // surfaces, which is why the typed Apply overloads call Turn first and then replace the
        // geometry.
        bool flips = x.Determinant < 0;
        return load switch
        {
            PointLoadSpec p => p with
            {
                Force = Force(p.Force, x),
                Moment = Moment(p.Moment, x),
            },
            LineLoadSpec l => l with
            {
                Force = LineForce(l.Force, l.Axes, x),
                ForceEnd = l.ForceEnd is { } fe ? LineForce(fe, l.Axes, x) : null,
                Moment = l.Moment is { } m ? LineMoment(m, l.Axes, x) : null,
                MomentEnd = l.MomentEnd is { } me ? LineMoment(me, l.Axes, x) : null,
                OffsetM = LocalOffset(l.OffsetM, flips),
            },
            SurfaceLineLoadSpec l => l with
            {
                Force = LineForce(l.Force, l.Axes, x),
                ForceEnd = l.ForceEnd is { } fe ? LineForce(fe, l.Axes, x) : null,
            },
            MemberPointLoadSpec p => p with
            {
                Force = Force(p.Force, x),
                Moment = Moment(p.Moment, x),
                OffsetM = LocalOffset(p.OffsetM, flips),
            },
            AreaLoadSpec l => l with
            {
                Direction = Along(l.Direction, x),
                SpanDirection = l.Span == AreaSpan.OneWay ? Along(l.SpanDirection, x) : l.SpanDirection,
                InPlane = Force(l.InPlane, x),
            },
            SurfaceLoadSpec l => l with
            {
                InPlane = Force(l.InPlane, x),
            },
            SettlementSpec s => s with
            {
                DisplacementM = Force(s.DisplacementM, x),
                RotationRad = Moment(s.RotationRad, x),  // a rotation is an axial vector too
            },
            _ => load,
        };
    }

    /// <summary>
    /// The load carried by the affine — force and moment vectors turned with
    /// it; the point, if any, mapped through the affine.
    /// </summary>
    public static PointLoadSpec Apply(PointLoadSpec l, Affine x) =>
        (PointLoadSpec)Turn(l, x) with
        {
            Key = "",
            At = null,
            Origin = null,
            Point = l.Point is { } p ? x.Point(p) : null,
            More = l.More?.Select(x.Point).ToList(),
            Whole = null,
        };

    /// <summary>The member carried by the affine; the polyline mapped through it.</summary>
    public static LineLoadSpec Apply(LineLoadSpec l, Affine x) =>
        (LineLoadSpec)Turn(l, x) with
        {
            Key = "",
            At = null,
            Origin = null,
            Member = l.Member is { } m ? Apply(m, x) : null,
            Polyline = l.Polyline?.Select(x.Point).ToList(),
        };

    /// <summary>The surface line mapped; its axes and magnitudes are kept.</summary>
    public static SurfaceLineLoadSpec Apply(SurfaceLineLoadSpec l, Affine x) =>
        (SurfaceLineLoadSpec)Turn(l, x) with
        {
            Key = "",
            At = null,
            Origin = null,
            Polyline = l.Polyline.Select(x.Point).ToList(),
        };

    /// <summary>The member carried by the affine; the point mapped along it.</summary>
    public static MemberPointLoadSpec Apply(MemberPointLoadSpec l, Affine x) =>
        (MemberPointLoadSpec)Turn(l, x) with
        {
            Key = "",
            At = null,
            Origin = null,
            Member = l.Member is { } m ? Apply(m, x) : null,
        };

    /// <summary>The surface carried by the affine; the polygon mapped through it.</summary>
    public static AreaLoadSpec Apply(AreaLoadSpec l, Affine x) =>
        (AreaLoadSpec)Turn(l, x) with
        {
            Key = "",
            At = null,
            Origin = null,
            Surface = l.Surface is { } s ? Apply(s, x) : null,
            Polygon = l.Polygon.Select(x.Point).ToList(),
        };

    /// <summary>The surface carried; its magnitudes and axes are unchanged.</summary>
    public static SurfaceLoadSpec Apply(SurfaceLoadSpec l, Affine x) =>
        (SurfaceLoadSpec)Turn(l, x) with
        {
            Key = "",
            At = null,
            Origin = null,
            Surface = l.Surface is { } s ? Apply(s, x) : null,
        };

    /// <summary>
    /// The imposed translation turned; rotations are axial vectors and turn by
    /// the determinant too.
    /// </summary>
    public static SettlementSpec Apply(SettlementSpec l, Affine x) =>
        (SettlementSpec)Turn(l, x) with
        {
            Key = "",
            At = null,
            Origin = null,
            Point = l.Point is { } p ? x.Point(p) : null,
            More = l.More?.Select(x.Point).ToList(),
            Whole = null,
        };

    /// <summary>Every force and moment carried by the affine.</summary>
    public static object Apply(object load, Affine x) => load switch
    {
        PointLoadSpec l => Apply(l, x),
        LineLoadSpec l => Apply(l, x),
        SurfaceLineLoadSpec l => Apply(l, x),
        MemberPointLoadSpec l => Apply(l, x),
        AreaLoadSpec l => Apply(l, x),
        SurfaceLoadSpec l => Apply(l, x),
        SettlementSpec l => Apply(l, x),
        _ => load,
    };

    /// <summary>The load's geometry through an arbitrary point map.</summary>
    public static object Morph(object load, Func<Vec3d, Vec3d> f) => load switch
    {
        PointLoadSpec l => l with
        {
            Key = "",
            At = null,
            Origin = null,
            Point = l.Point is { } p ? f(p) : null,
            More = l.More?.Select(f).ToList(),
            Whole = null,
        },
        LineLoadSpec l => l with
        {
            Key = "",
            At = null,
            Origin = null,
            Member = l.Member is { } m ? Morph(m, f) : null,
            Polyline = l.Polyline?.Select(f).ToList(),
        },
        SurfaceLineLoadSpec l => l with
        {
            Key = "",
            At = null,
            Origin = null,
            Polyline = l.Polyline.Select(f).ToList(),
        },
        MemberPointLoadSpec l => l with
        {
            Key = "",
            At = null,
            Origin = null,
            Member = l.Member is { } m ? Morph(m, f) : null,
        },
        AreaLoadSpec l => l with
        {
            Key = "",
            At = null,
            Origin = null,
            Surface = l.Surface is { } s ? Morph(s, f) : null,
            Polygon = l.Polygon.Select(f).ToList(),
        },
        SurfaceLoadSpec l => l with
        {
            Key = "",
            At = null,
            Origin = null,
            Surface = l.Surface is { } s ? Morph(s, f) : null,
        },
        SettlementSpec l => l with
        {
            Key = "",
            At = null,
            Origin = null,
            Point = l.Point is { } p ? f(p) : null,
            More = l.More?.Select(f).ToList(),
            Whole = null,
        },
        _ => load,
    };
}
