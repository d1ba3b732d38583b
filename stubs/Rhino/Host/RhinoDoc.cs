// Stands in for Rhino's document (Rhino.RhinoDoc) with its object and layer tables and document objects
// (Rhino.DocObjects.RhinoObject, ObjRef). Everything added lives in a Rhino3dm File3dm, which can be written out
// and read back as a .3dm file.
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.FileIO;
using Rhino.Geometry;

namespace Rhino
{
    public sealed class RhinoDoc
    {
        public RhinoDoc() : this(new File3dm()) { }

        public RhinoDoc(File3dm file)
        {
            File = file;
            Objects = new ObjectTable(file);
            Layers = new LayerTable(file);
            // Rhino's documents always have a current layer: a new one starts with its layer "Default".
            if (file.AllLayers.Count == 0) Layers.CurrentLayerIndex = file.AllLayers.AddDefaultLayer("Default", System.Drawing.Color.Black);
        }

        /// <summary>The document Rhino has open: one from the start, in metres; a host or a test may open another.</summary>
        public static RhinoDoc? ActiveDoc { get; set; } = new() { ModelUnitSystem = UnitSystem.Meters };

        /// <summary>The model the document's objects and layers live in.</summary>
        private File3dm File { get; }

        public UnitSystem ModelUnitSystem
        {
            get => File.Settings.ModelUnitSystem;
            set => File.Settings.ModelUnitSystem = value;
        }

        public ObjectTable Objects { get; }
        public LayerTable Layers { get; }

        /// <summary>Fresh attributes on the document's current layer.</summary>
        public ObjectAttributes CreateDefaultAttributes() => new() { LayerIndex = Layers.CurrentLayerIndex };

        /// <summary>Writes the document as a .3dm file.</summary>
        public bool Write3dmFile(string path) => File.Write(path, 8);
    }
}

namespace Rhino.DocObjects
{
    /// <summary>An object in a document: its id, attributes and geometry.</summary>
    public class RhinoObject(Guid id, ObjectAttributes attributes, GeometryBase geometry)
    {
        public Guid Id { get; } = id;
        public ObjectAttributes Attributes { get; } = attributes;
        public GeometryBase Geometry { get; } = geometry;
    }

    /// <summary>A reference to a picked object.</summary>
    public sealed class ObjRef(RhinoObject rhinoObject)
    {
        public RhinoObject? Object() => rhinoObject;
    }
}

namespace Rhino.DocObjects.Tables
{
    /// <summary>The document's objects, kept in its File3dm. Each Add gives the new object's id, or Guid.Empty.</summary>
    public sealed class ObjectTable(File3dm file)
    {
        public Guid Add(GeometryBase geometry, ObjectAttributes? attributes) =>
            geometry == null ? Guid.Empty : file.Objects.Add(geometry, attributes ?? new ObjectAttributes());
        public Guid AddBrep(Brep brep, ObjectAttributes? attributes) =>
            brep == null ? Guid.Empty : file.Objects.AddBrep(brep, attributes ?? new ObjectAttributes());
        public Guid AddCurve(Curve curve, ObjectAttributes? attributes) =>
            curve == null ? Guid.Empty : file.Objects.AddCurve(curve, attributes ?? new ObjectAttributes());
        public Guid AddExtrusion(Extrusion extrusion, ObjectAttributes? attributes) =>
            extrusion == null ? Guid.Empty : file.Objects.AddExtrusion(extrusion, attributes ?? new ObjectAttributes());
        public Guid AddMesh(Mesh mesh, ObjectAttributes? attributes) =>
            mesh == null ? Guid.Empty : file.Objects.AddMesh(mesh, attributes ?? new ObjectAttributes());
        public Guid AddTextDot(TextDot dot, ObjectAttributes? attributes) =>
            dot == null ? Guid.Empty : file.Objects.AddTextDot(dot, attributes ?? new ObjectAttributes());
        public Guid AddText(Display.Text3d text3d, ObjectAttributes? attributes) =>
            text3d == null ? Guid.Empty
            : file.Objects.AddText(text3d.Text, text3d.TextPlane, text3d.Height, "Arial", false, false,
                attributes ?? new ObjectAttributes());

        public RhinoObject? FindId(Guid id) =>
            file.Objects.FindId(id) is { } o ? new RhinoObject(o.Id, o.Attributes, o.Geometry) : null;
    }

    /// <summary>The document's layers, kept in its File3dm.</summary>
    public sealed class LayerTable(File3dm file) : IEnumerable<Layer>
    {
        public Layer this[int index] => file.AllLayers.FindIndex(index);

        /// <summary>The layer new objects go on: a new document's "Default", else the first layer read.</summary>
        public int CurrentLayerIndex { get; internal set; }

        /// <summary>Adds the layer and gives its index.</summary>
        public int Add(Layer layer)
        {
            if (layer.Id == Guid.Empty) layer.Id = Guid.NewGuid();
            file.AllLayers.Add(layer);
            return file.AllLayers.FindId(layer.Id)?.Index ?? file.AllLayers.Count - 1;
        }

        public IEnumerator<Layer> GetEnumerator() => file.AllLayers.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
