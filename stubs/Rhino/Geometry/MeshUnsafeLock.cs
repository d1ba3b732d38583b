// Stands in for Rhino's unsafe mesh lock (Rhino.Geometry.MeshUnsafeLock and Mesh.GetUnsafeLock), which the
// Rhino3dm package lacks: raw arrays of the mesh's vertices, faces, normals and colours, written back on Dispose.
using System.Drawing;
using System.Runtime.InteropServices;

namespace Rhino.Geometry;

/// <summary>
/// Native copies of a mesh's lists, each as long as the list's count when first asked for and filled from it.
/// With a writable lock, every array handed out is written back into the mesh when the lock is disposed.
/// </summary>
public sealed unsafe class MeshUnsafeLock : IDisposable
{
    private readonly Mesh _mesh;
    private readonly bool _writable;
    private Point3f* _vertices; private int _vertexCount;
    private MeshFace* _faces; private int _faceCount;
    private Vector3f* _normals; private int _normalCount;
    private int* _colours; private int _colourCount;

    internal MeshUnsafeLock(Mesh mesh, bool writable)
    {
        _mesh = mesh;
        _writable = writable;
    }

    public Point3f* VertexPoint3fArray(out int length)
    {
        if (_vertices == null)
        {
            _vertexCount = _mesh.Vertices.Count;
            _vertices = Alloc<Point3f>(_vertexCount);
            for (var i = 0; i < _vertexCount; i++) _vertices[i] = _mesh.Vertices[i];
        }
        length = _vertexCount;
        return _vertices;
    }

    public MeshFace* FacesArray(out int length)
    {
        if (_faces == null)
        {
            _faceCount = _mesh.Faces.Count;
            _faces = Alloc<MeshFace>(_faceCount);
            for (var i = 0; i < _faceCount; i++) _faces[i] = _mesh.Faces[i];
        }
        length = _faceCount;
        return _faces;
    }

    public Vector3f* NormalVector3fArray(out int length)
    {
        if (_normals == null)
        {
            _normalCount = _mesh.Normals.Count;
            _normals = Alloc<Vector3f>(_normalCount);
            for (var i = 0; i < _normalCount; i++) _normals[i] = _mesh.Normals[i];
        }
        length = _normalCount;
        return _normals;
    }

    /// <summary>Vertex colours, one packed int per vertex: red in the low byte, then green, then blue.</summary>
    public int* VertexColorsArray(out int length)
    {
        if (_colours == null)
        {
            _colourCount = _mesh.VertexColors.Count;
            _colours = Alloc<int>(_colourCount);
            for (var i = 0; i < _colourCount; i++)
            {
                var c = _mesh.VertexColors[i];
                _colours[i] = c.R | (c.G << 8) | (c.B << 16);
            }
        }
        length = _colourCount;
        return _colours;
    }

    public void Dispose()
    {
        if (_writable) WriteBack();
        Free(ref _vertices); Free(ref _faces); Free(ref _normals); Free(ref _colours);
    }

    private void WriteBack()
    {
        if (_vertices != null)
        {
            _mesh.Vertices.Clear();
            _mesh.Vertices.AddVertices(new ReadOnlySpan<Point3f>(_vertices, _vertexCount).ToArray());
        }
        if (_faces != null)
        {
            _mesh.Faces.Clear();
            _mesh.Faces.AddFaces(new ReadOnlySpan<MeshFace>(_faces, _faceCount).ToArray());
        }
        if (_normals != null)
            _mesh.Normals.SetNormals(new ReadOnlySpan<Vector3f>(_normals, _normalCount).ToArray());
        if (_colours != null)
        {
            var colours = new Color[_colourCount];
            for (var i = 0; i < colours.Length; i++)
            {
                var c = _colours[i];
                colours[i] = Color.FromArgb(255, c & 0xFF, (c >> 8) & 0xFF, (c >> 16) & 0xFF);
            }
            _mesh.VertexColors.SetColors(colours);
        }
    }

    private static T* Alloc<T>(int count) where T : unmanaged =>
        (T*)NativeMemory.AllocZeroed((nuint)Math.Max(1, count), (nuint)sizeof(T));

    private static void Free<T>(ref T* p) where T : unmanaged
    {
        if (p != null) NativeMemory.Free(p);
        p = null;
    }
}
