// Stands in for Grasshopper 1's built-in parameters (Grasshopper.Kernel.Parameters): text, numbers, integers,
// booleans, vectors, points, planes, curves, breps, meshes, colours, domains, geometry and generic data.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters;

static class Tags
{
    public static GH_InstanceDescription Of(string name, string nickname, string description, string subcategory = "Primitive") =>
        new(name, nickname, description, "Params", subcategory);
}

public class Param_String : GH_PersistentParam<GH_String>
{
    public Param_String() : base(Tags.Of("Text", "Txt", "Contains a collection of text fragments")) { }
    public override Guid ComponentGuid => new("994f8c8d-cc3b-4667-a4fb-6a3f7995902c");
}

public class Param_Number : GH_PersistentParam<GH_Number>
{
    public Param_Number() : base(Tags.Of("Number", "Num", "Contains a collection of floating point numbers")) { }
    public override Guid ComponentGuid => new("80030e85-61b7-461e-b28f-42a24f6e0549");

    /// <summary>Whether the numbers are angles.</summary>
    public bool AngleParameter { get; set; }

    /// <summary>Whether angles are given in degrees; the component reading them converts.</summary>
    public bool UseDegrees { get; set; }
}

public class Param_Integer : GH_PersistentParam<GH_Integer>
{
    public Param_Integer() : base(Tags.Of("Integer", "Int", "Contains a collection of integer numbers")) { }
    public override Guid ComponentGuid => new("9f0597bf-6869-415f-bc2f-5ba3a2b3bacb");
}

public class Param_Boolean : GH_PersistentParam<GH_Boolean>
{
    public Param_Boolean() : base(Tags.Of("Boolean", "Bool", "Contains a collection of boolean values")) { }
    public override Guid ComponentGuid => new("6cb183f0-5af2-4f80-b530-dfbe92642e8a");
}

public class Param_Colour : GH_PersistentParam<GH_Colour>
{
    public Param_Colour() : base(Tags.Of("Colour", "Col", "Contains a collection of RGB colours")) { }
    public override Guid ComponentGuid => new("975fb4bc-68bf-46fb-b9d3-619682b62daa");
}

public class Param_Interval : GH_PersistentParam<GH_Interval>
{
    public Param_Interval() : base(Tags.Of("Domain", "Dom", "Contains a collection of numeric domains")) { }
    public override Guid ComponentGuid => new("b2f896f8-8e2a-4150-9d60-57d84e4a55cb");
}

public class Param_Vector : GH_PersistentGeometryParam<GH_Vector>
{
    public Param_Vector() : base(Tags.Of("Vector", "Vec", "Contains a collection of three-dimensional vectors", "Geometry")) { }
    public override Guid ComponentGuid => new("61ac37d5-a809-4f0e-8102-23ce1ebd273a");
}

public class Param_Point : GH_PersistentGeometryParam<GH_Point>
{
    public Param_Point() : base(Tags.Of("Point", "Pt", "Contains a collection of three-dimensional points", "Geometry")) { }
    public override Guid ComponentGuid => new("3ed6102a-a612-42d3-ab42-f0a19ea18f1d");
}

public class Param_Plane : GH_PersistentGeometryParam<GH_Plane>
{
    public Param_Plane() : base(Tags.Of("Plane", "Pln", "Contains a collection of three-dimensional axis-systems", "Geometry")) { }
    public override Guid ComponentGuid => new("5a26b5cd-92ec-40ce-bf82-9467864bca35");
}

public class Param_Curve : GH_PersistentGeometryParam<GH_Curve>
{
    public Param_Curve() : base(Tags.Of("Curve", "Crv", "Contains a collection of generic curves", "Geometry")) { }
    public override Guid ComponentGuid => new("859381ff-158b-4cb7-830c-4c76c6c532b7");
}

public class Param_Brep : GH_PersistentGeometryParam<GH_Brep>
{
    public Param_Brep() : base(Tags.Of("Brep", "Brep", "Contains a collection of Breps (Boundary REPresentations)", "Geometry")) { }
    public override Guid ComponentGuid => new("ac200254-1425-4a09-875a-7d98d1f50085");
}

public class Param_Mesh : GH_PersistentGeometryParam<GH_Mesh>
{
    public Param_Mesh() : base(Tags.Of("Mesh", "Mesh", "Contains a collection of polygon meshes", "Geometry")) { }
    public override Guid ComponentGuid => new("68bfbc88-2291-4ccc-95eb-c8577421cc4b");
}

/// <summary>Any geometry.</summary>
public class Param_Geometry : GH_Param<IGH_GeometricGoo>
{
    /// <summary>
    /// In this stub it derives straight from GH_Param, so it keeps no persistent data and an
    /// unwired one collects nothing. Grasshopper's geometry parameter can hold set geometry like
    /// the other persistent parameters.
    /// </summary>
    public Param_Geometry() : base(Tags.Of("Geometry", "Geo", "Contains a collection of generic geometry", "Geometry"), GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new("914f5bc8-0f29-44bd-80e8-7e01e8a63a4a");
}

/// <summary>Any data.</summary>
public class Param_GenericObject : GH_PersistentParam<IGH_Goo>
{
    public Param_GenericObject() : base(Tags.Of("Generic Data", "Data", "Contains a collection of generic data")) { }
    public override Guid ComponentGuid => new("36aa8c01-8c68-4f3c-888e-e32e889e911f");

    public bool Hidden { get; set; }
    public bool IsPreviewCapable => true;
}
