// Stands in for Grasshopper 1's data wrappers (Grasshopper.Kernel.Types): the goo interfaces and base classes
// plug-in types derive from.
using GH_IO.Serialization;
using Rhino;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types;

/// <summary>One item of data on a wire.</summary>
public interface IGH_Goo : GH_ISerializable
{
    bool IsValid { get; }
    string TypeName { get; }
    string TypeDescription { get; }
    IGH_Goo Duplicate();
    bool CastFrom(object source);
    bool CastTo<Q>(ref Q target);
    /// <summary>The plain value a script would see.</summary>
    object ScriptVariable();
    string ToString();
}

/// <summary>An item of data that is geometry: it can be boxed, moved and morphed.</summary>
public interface IGH_GeometricGoo : IGH_Goo
{
    BoundingBox Boundingbox { get; }
    BoundingBox GetBoundingBox(Transform xform);
    IGH_GeometricGoo Transform(Transform xform);
    IGH_GeometricGoo Morph(SpaceMorph xmorph);
    IGH_GeometricGoo DuplicateGeometry();
    Guid ReferenceID { get; set; }
    bool IsReferencedGeometry { get; }
    bool IsGeometryLoaded { get; }
    bool LoadGeometry(RhinoDoc doc);
}

/// <summary>The base of every goo holding a value of type T.</summary>
public abstract class GH_Goo<T> : IGH_Goo
{
    protected T m_value;

    protected GH_Goo() { m_value = default!; }
    protected GH_Goo(T internal_data) { m_value = internal_data; }

    public virtual T Value { get => m_value; set => m_value = value; }

    public abstract bool IsValid { get; }
    public abstract string TypeName { get; }
    public abstract string TypeDescription { get; }
    public abstract IGH_Goo Duplicate();
    public abstract override string ToString();

    /// <summary>Nothing is taken by default.</summary>
    public virtual bool CastFrom(object source) => false;

    /// <summary>The value itself, when it already is a Q.</summary>
    public virtual bool CastTo<Q>(ref Q target)
    {
        if (m_value is Q q) { target = q; return true; }
        return false;
    }

    public virtual object ScriptVariable() => m_value!;
    public virtual bool Write(GH_IWriter writer) => true;
    public virtual bool Read(GH_IReader reader) => true;
}

/// <summary>The base of every goo holding geometry of type T.</summary>
public abstract class GH_GeometricGoo<T> : GH_Goo<T>, IGH_GeometricGoo
{
    protected GH_GeometricGoo() { }
    protected GH_GeometricGoo(T internal_data) : base(internal_data) { }

    public abstract BoundingBox Boundingbox { get; }
    public abstract BoundingBox GetBoundingBox(Transform xform);
    public abstract IGH_GeometricGoo Transform(Transform xform);
    public abstract IGH_GeometricGoo Morph(SpaceMorph xmorph);
    public abstract IGH_GeometricGoo DuplicateGeometry();
    public override IGH_Goo Duplicate() => DuplicateGeometry();

    /// <summary>The Rhino object this geometry was taken from, if any.</summary>
    public virtual Guid ReferenceID { get; set; }
    public virtual bool IsReferencedGeometry => ReferenceID != Guid.Empty;
    public virtual bool IsGeometryLoaded => m_value is not null;
    public virtual bool LoadGeometry(RhinoDoc doc) => IsGeometryLoaded;

    public override string TypeDescription => TypeName;
}
