/*
 * Maps a value to a display name. Listed primitive and Rhino types get fixed names, and a
 * ModelEntity takes its geometry's name. Other types use a name recorded through Name, or else the
 * runtime type name.
 */
using System.Collections.Concurrent;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Types.Assistant;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2;

/// <summary>Display names for values: common types first, then a recorded name, then the type's own name.</summary>
internal static class ValueNames
{
    /// <summary>
    /// Concurrent so registrations and lookups can happen from different threads; a later Name for
    /// the same type overwrites the earlier one.
    /// </summary>
    static readonly ConcurrentDictionary<Type, string> Records = new();

    /// <summary>
    /// Only the first character is upper-cased: "surface result" becomes "Surface result".
    /// </summary>
    public static void Name(Type type, string name) => Records[type] = char.ToUpperInvariant(name[0]) + name[1..];

    /// <summary>
    /// Cases are tested in order and the first match wins. Rhino's Extrusion derives from Surface,
    /// so listing it under Brep first makes an extrusion report "Brep".
    /// </summary>
    public static string Of(object value) => value switch
    {
        string => "Text",
        double or float => "Number",
        int or long => "Integer",
        bool => "Boolean",
        Point3d => "Point",
        Vector3d => "Vector",
        Plane => "Plane",
        Curve or Line or Polyline or Arc or Circle or Rectangle3d or Ellipse => "Curve",
        Brep or Extrusion or Box => "Brep",
        Surface => "Surface",
        Mesh => "Mesh",
        ModelVersion => "Superstructure Model",
        ModelEntity entity => Of(entity.Geometry),
        _ => Records.TryGetValue(value.GetType(), out string? name) ? name : value.GetType().Name,
    };
}
