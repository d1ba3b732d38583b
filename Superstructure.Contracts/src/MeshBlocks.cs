namespace Superstructure.Contracts;

/// <summary>
/// Splits a mesh into per-owner face blocks plus a whole-mesh block; faces in every block index
/// that block's own vertex list, never the mesh's.
/// </summary>
public static class MeshBlocks
{
    /// <summary>
    /// Owners are ordered by ordinal comparison so block order does not depend on dictionary order;
    /// an owner with only quads or only triangles gets an empty list for the other kind.
    /// </summary>
    public static MeshView Layout(MeshView mesh)
    {
        // One scratch map shared by every build: each build resets the entries it set, so the map
        // is all -1 again before the next owner.
        var scratch = new int[mesh.VertexCount];
        Array.Fill(scratch, -1);
        var owners = mesh.QuadOwners.Keys.Union(mesh.TriangleOwners.Keys)
            .OrderBy(k => k, StringComparer.Ordinal).ToList();
        var surfaces = new List<MeshBlock>(owners.Count);
        foreach (var owner in owners)
        {
            mesh.QuadOwners.TryGetValue(owner, out var quads);
            mesh.TriangleOwners.TryGetValue(owner, out var tris);
            surfaces.Add(Build(owner, mesh, quads ?? Array.Empty<int>(), tris ?? Array.Empty<int>(), scratch));
        }
        // Null face lists mean every quad and triangle of the mesh, so this block covers the whole
        // mesh under an empty owner.
        var whole = Build("", mesh, null, null, scratch);
        var chains = OwnedChains(mesh);
        return mesh with
        {
            Surfaces = surfaces,
            Whole = whole,
            MemberChains = chains.Select(c => c.Vertices).ToList(),
            MemberChainOwners = chains.Select(c => c.Owner).ToList(),
        };
    }

    /// <summary>
    /// Standalone build with its own scratch map, for callers outside Layout.
    /// </summary>
    public static MeshBlock Build(string owner, MeshView mesh,
        IReadOnlyList<int>? quads, IReadOnlyList<int>? triangles)
    {
        var scratch = new int[mesh.VertexCount];
        Array.Fill(scratch, -1);
        return Build(owner, mesh, quads, triangles, scratch);
    }

    // ---- internals -------------------------------------------------
    private static MeshBlock Build(string owner, MeshView mesh,
        IReadOnlyList<int>? quads, IReadOnlyList<int>? triangles, int[] scratch)
    {
        var nVert = mesh.VertexCount;
        // With no index list the count comes from the flat arrays, four ints per quad and three
        // per triangle.
        int nQuad = quads?.Count ?? (mesh.Quads.Length / 4);
        int nTri = triangles?.Count ?? (mesh.Triangles.Length / 3);

        var vertices = new List<int>();
        // Maps a mesh vertex to its block-local index, appending it on first use, so local order
        // is first-seen order.
        int Vertex(int v)
        {
            var i = scratch[v];
            if (i < 0)
            {
                i = vertices.Count;
                scratch[v] = i;
                vertices.Add(v);
            }
            return i;
        }
        bool In(int v) => v >= 0 && v < nVert;

        // Sized for every face being kept; skipped faces leave slack that is trimmed after both
        // loops.
        var faces = new int[4 * (nQuad + nTri)];
        int f = 0;
        for (int i = 0; i < nQuad; i++)
        {
            var q = quads is null ? i : quads[i];
            var k = 4 * q;
            // Face indices past the array, or negative, are skipped rather than thrown on.
            if (q < 0 || k + 3 >= mesh.Quads.Length) continue;
            int a = mesh.Quads[k], b = mesh.Quads[k + 1], c = mesh.Quads[k + 2], d = mesh.Quads[k + 3];
            // A face with any corner outside the vertex range is dropped whole, so no partial face
            // is emitted.
            if (!(In(a) && In(b) && In(c) && In(d))) continue;
            faces[f++] = Vertex(a); faces[f++] = Vertex(b); faces[f++] = Vertex(c); faces[f++] = Vertex(d);
        }
        for (int i = 0; i < nTri; i++)
        {
            var t = triangles is null ? i : triangles[i];
            var k = 3 * t;
            if (t < 0 || k + 2 >= mesh.Triangles.Length) continue;
            int a = mesh.Triangles[k], b = mesh.Triangles[k + 1], c = mesh.Triangles[k + 2];
            if (!(In(a) && In(b) && In(c))) continue;
            faces[f++] = Vertex(a); faces[f++] = Vertex(b);
            // Triangles are stored as four ints with the last corner repeated, so every face is
            // four wide; c == d is how later code recognises a triangle.
            var cc = Vertex(c); faces[f++] = cc; faces[f++] = cc;
        }
        // Only touched entries are reset, so the cost follows the block size, not the mesh size.
        foreach (var v in vertices) scratch[v] = -1;          // restore for the next build
        if (f < faces.Length) Array.Resize(ref faces, f);

        return new MeshBlock(owner, vertices.ToArray(), faces);
    }

    /// <summary>Concatenate blocks whose faces index block-local vertices: shift the
    /// later faces by the vertices already emitted.</summary>
    public static MeshBlock Join(IReadOnlyList<MeshBlock> parts)
    {
        var vertices = new int[parts.Sum(p => p.Vertices.Length)];
        var faces = new int[parts.Sum(p => p.Faces.Length)];
        int vo = 0, fo = 0;
        foreach (var p in parts)
        {
            Array.Copy(p.Vertices, 0, vertices, vo, p.Vertices.Length);
            // Each part's local indices are shifted by the vertices already copied; e.g. a second
            // part's face 0 becomes 5 after a first part with 5 vertices.
            for (int i = 0; i < p.Faces.Length; i++) faces[fo + i] = p.Faces[i] + vo;
            vo += p.Vertices.Length;
            fo += p.Faces.Length;
        }
        return new MeshBlock("", vertices, faces);
    }

    /// <summary>World-space vertex positions for a block at a deflection scale:
    /// surface + amplification·U, in <paramref name="metresPerUnit"/>.</summary>
    public static float[] Positions(MeshView mesh, MeshBlock part, double metresPerUnit,
        float[]? displacementsM = null, double amplification = 1d)
    {
        var surface = mesh.PositionsM;
        // Displacements shorter than the mesh leave the remaining vertices undeformed instead of
        // failing.
        int nd = displacementsM is null ? 0 : displacementsM.Length / 3;
        var result = new float[3 * part.Vertices.Length];
        for (int i = 0; i < part.Vertices.Length; i++)
        {
            var v = part.Vertices[i];
            double x = surface[3 * v], y = surface[3 * v + 1], z = surface[3 * v + 2];
            if (v < nd)
            {
                x += displacementsM![3 * v] * amplification;
                y += displacementsM[3 * v + 1] * amplification;
                z += displacementsM[3 * v + 2] * amplification;
            }
            // Result is divided by metres per unit, e.g. 2.5 m at 0.001 gives 2500.
            result[3 * i] = (float)(x / metresPerUnit);
            result[3 * i + 1] = (float)(y / metresPerUnit);
            result[3 * i + 2] = (float)(z / metresPerUnit);
        }
        return result;
    }

    /// <summary>A per-vertex field sampled onto a block's vertex order.</summary>
    public static float[] Values(MeshBlock part, float[] field)
    {
        var result = new float[part.Vertices.Length];
        for (int i = 0; i < result.Length; i++)
        {
            var v = part.Vertices[i];
            // Vertices beyond the field get 0.
            result[i] = v < field.Length ? field[v] : 0;
        }
        return result;
    }

    /// <summary>Give an OPEN block thickness: a second copy pushed by the shell thickness
    /// along the (averaged) face normal, with a face ring along <paramref name="boundary"/>.
    /// A block without boundary edges gets no ring.</summary>
    public static (float[] Positions, int[] Faces) Thick(float[] positions, int[] faces, int[] boundary,
        double below, double above, Vec3d up)
    {
        // Output layout: n outer vertices, n inner vertices, then four vertices per rim edge.
        int n = positions.Length / 3;
        Vec3d At(int v) => new(positions[3 * v], positions[3 * v + 1], positions[3 * v + 2]);

        // smooth per-vertex normal: the area-weighted sum of its faces
        var normal = new Vec3d[n];
        var flat = Vec3d.Zero;
        for (int f = 0; f + 3 < faces.Length; f += 4)
        {
            int a = faces[f], b = faces[f + 1], c = faces[f + 2], d = faces[f + 3];
            // A triangle uses the cross of two edges; a quad uses the cross of its diagonals,
            // which is twice its area vector for a planar quad.
            var area = (c == d ? (At(b) - At(a)).Cross(At(c) - At(a))
                               : (At(c) - At(a)).Cross(At(d) - At(b)));
            flat += area;
            foreach (var v in c == d ? new[] { a, b, c } : new[] { a, b, c, d }) normal[v] += area;
        }

        // flip the normals when the summed face normal points against up
        double side = flat.Dot(up) < 0 ? -1 : 1;

        int rim = boundary.Length / 2;
        var positions2 = new float[3 * (2 * n + 4 * rim)];
        void Put(int i, Vec3d p) { positions2[3 * i] = (float)p.X; positions2[3 * i + 1] = (float)p.Y; positions2[3 * i + 2] = (float)p.Z; }
        Vec3d Out(int v) => new(positions2[3 * v], positions2[3 * v + 1], positions2[3 * v + 2]);
        // outer surface above the input, inner surface below it
        for (int i = 0; i < n; i++)
        {
            // A vertex with no usable normal is pushed along up.
            var v = normal[i].Length > 0 ? normal[i].Unit * side : up;
            Put(i, At(i) + v * above);
            Put(n + i, At(i) + v * below);
        }

        var faces2 = new int[2 * faces.Length + 4 * rim];
        // outer faces keep their orientation; the inner surface is the same faces
        // REVERSED, so it faces the other way
        for (int f = 0; f + 3 < faces.Length; f += 4)
        {
            Array.Copy(faces, f, faces2, f, 4);
            int a = faces[f], b = faces[f + 1], c = faces[f + 2], d = faces[f + 3];
            // Reversed winding for the inner copy; a triangle stays in repeated-last-corner form.
            int[] q = c == d ? new[] { n + a, n + c, n + b, n + b } : new[] { n + a, n + d, n + c, n + b };
            Array.Copy(q, 0, faces2, faces.Length + f, 4);
        }

        // the thickness ring: a strip outside→inside→inside→outside on each rim edge
        for (int k = 0; k < rim; k++)
        {
            int p = boundary[2 * k], r = boundary[2 * k + 1];
            int o = 2 * n + 4 * k;
            // Rim corners are copied from already placed outer and inner positions, so this loop
            // must run after the surfaces are written.
            Put(o, Out(p)); Put(o + 1, Out(r)); Put(o + 2, Out(n + r)); Put(o + 3, Out(n + p));
            for (int i = 0; i < 4; i++) faces2[2 * faces.Length + 4 * k + i] = o + i;
        }
        return (positions2, faces2);
    }

    /// <summary>The boundary edges of a quad-dominant block — edges used by exactly one
    /// face — as pairs of the block's local vertices.</summary>
    public static int[] Boundary(MeshBlock block)
    {
        var f = block.Faces;
        // edge -> number of faces using it (undirected)
        var uses = new Dictionary<long, int>();
        void Visit(Action<int, int> pair)
        {
            for (int i = 0; i + 3 < f.Length; i += 4)
            {
                // Triangles contribute three edges, so the repeated corner does not add a
                // zero-length edge.
                bool triangle = f[i + 2] == f[i + 3];
                int corners = triangle ? 3 : 4;
                for (int k = 0; k < corners; k++) pair(f[i + k], f[i + (k + 1) % corners]);
            }
        }
        Visit((a, b) => uses[Key(a, b)] = uses.TryGetValue(Key(a, b), out var n) ? n + 1 : 1);

        var result = new List<int>();
        // Edges with equal ends are skipped; each boundary edge keeps the direction its one face
        // gave it.
        Visit((a, b) => { if (a != b && uses[Key(a, b)] == 1) { result.Add(a); result.Add(b); } });
        return result.ToArray();
    }
    /// <summary>
    /// Order-independent key: the smaller index in the high 32 bits, the larger in the low.
    /// </summary>
    internal static long Key(int a, int b) => a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;

    /// <summary>Colour a block's vertices with a band's colour map, as the Rhino loader's
    /// 0x00BBGGRR ints.</summary>
    public static int[] RhinoColours(ColourMap map, float[] values)
    {
        var lut = map.Lut();
        for (int i = 0; i < lut.Length; i++) lut[i] = ToRhino(lut[i]);
        var colors = new int[values.Length];
        for (int i = 0; i < values.Length; i++) colors[i] = lut[map.LutIndex(values[i])];
        return colors;
    }

    /// <summary>
    /// Swaps the red and blue bytes and drops alpha; e.g. 0xFF112233 becomes 0x00332211.
    /// </summary>
    public static int ToRhino(int argb) => ((argb & 0xFF) << 16) | (argb & 0x00FF00) | ((argb >> 16) & 0xFF);

    // ---- chains ----------------------------------------------------

    /// <summary>The model's member chains: one per edge owner, its edges joined in order
    /// into a polyline without repeating a shared joint.</summary>
    public static IReadOnlyList<int[]> MemberChains(MeshView mesh) =>
        OwnedChains(mesh).Select(c => c.Vertices).ToList();

    /// <summary>
    /// One chain per edge owner, in ordinal owner order; an owner with fewer than two valid
    /// vertices yields nothing.
    /// </summary>
    public static List<(string Owner, int[] Vertices)> OwnedChains(MeshView mesh)
    {
        int n = mesh.VertexCount;
        var p = mesh.PositionsM;
        // a joint is shared when the vertices are the same or sit at the same position
        bool Same(int a, int b) =>
            a == b || (p[3 * a] == p[3 * b] && p[3 * a + 1] == p[3 * b + 1] && p[3 * a + 2] == p[3 * b + 2]);
        var owners = new List<(string Owner, int[] Vertices)>();
        var run = new List<int>();
        var edges = mesh.EdgeOwners.OrderBy(kv => kv.Key, StringComparer.Ordinal);
        foreach (var (id, edgeIndices) in edges)
        {
            run.Clear();
            foreach (var e in edgeIndices)
            {
                if (e < 0 || 2 * e + 1 >= mesh.Edges.Length) continue;
                int a = mesh.Edges[2 * e], b = mesh.Edges[2 * e + 1];
                if (a < 0 || a >= n || b < 0 || b >= n) continue;
                // The start of an edge is added only when it does not continue the previous edge,
                // so chains rely on the owner's edges being listed end to start.
                if (run.Count == 0 || !Same(run[^1], a)) run.Add(a);
                run.Add(b);
            }
            if (run.Count >= 2) owners.Add((id, run.ToArray()));
        }
        return owners;
    }
}
