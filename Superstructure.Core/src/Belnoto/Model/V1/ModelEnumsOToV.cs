/*
 * Protobuf enum types for the model schema, each linking a C# member to its wire name through
 * OriginalName. Google.Protobuf reflection and its JSON formatter use that name, so
 * ViewModeKind.Results is written as "VIEW_MODE_KIND_RESULTS". Every enum starts with Unspecified
 * at zero, the proto3 default. Binary messages carry only the integers, so C# member names can be
 * renamed, but existing numbers must stay fixed and must not be reused.
 */
using Google.Protobuf.Reflection;

namespace Belnoto.Model.V1;

public enum OutlineShape
{
    /// <summary>
    /// Zero is the proto3 default, so a message whose shape was never set reads back as
    /// Unspecified, not Ellipse; code that needs an ellipse must check for the value 1 explicitly.
    /// </summary>
    [OriginalName("OUTLINE_SHAPE_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("OUTLINE_SHAPE_ELLIPSE")] Ellipse = 1,
}

public enum ProjectionKind
{
    [OriginalName("PROJECTION_KIND_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("PROJECTION_KIND_PERSPECTIVE")] Perspective = 1,
    [OriginalName("PROJECTION_KIND_ORTHOGRAPHIC")] Orthographic = 2,
}

public enum QuadShearScheme
{
    [OriginalName("QUAD_SHEAR_SCHEME_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("QUAD_SHEAR_SCHEME_MITC9")] Mitc9 = 1,
    /// <summary>
    /// The integer is what goes on the wire, not the digit in the name: Mitc8 is sent as 2 and
    /// Mitc9 as 1. Reordering these declarations changes nothing, while renumbering them changes
    /// what stored messages mean.
    /// </summary>
    [OriginalName("QUAD_SHEAR_SCHEME_MITC8")] Mitc8 = 2,
}

/// <summary>
/// Declared values stop at Yz = 3, but C# lets a field of this type hold any integer, such as 7, so
/// a switch over it needs a default branch.
/// </summary>
public enum ReferencePlane
{
    [OriginalName("REFERENCE_PLANE_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("REFERENCE_PLANE_XY")] Xy = 1,
    [OriginalName("REFERENCE_PLANE_XZ")] Xz = 2,
    [OriginalName("REFERENCE_PLANE_YZ")] Yz = 3,
}

public enum ReferencePoint
{
    [OriginalName("REFERENCE_POINT_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("REFERENCE_POINT_CENTROID")] Centroid = 1,
    [OriginalName("REFERENCE_POINT_TOP")] Top = 2,
    [OriginalName("REFERENCE_POINT_BOTTOM")] Bottom = 3,
    [OriginalName("REFERENCE_POINT_LEFT")] Left = 4,
    [OriginalName("REFERENCE_POINT_RIGHT")] Right = 5,
}

public enum ReferenceSource
{
    [OriginalName("REFERENCE_SOURCE_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("REFERENCE_SOURCE_DXF")] Dxf = 1,
    [OriginalName("REFERENCE_SOURCE_RASTER")] Raster = 2,
    [OriginalName("REFERENCE_SOURCE_PDF")] Pdf = 3,
    [OriginalName("REFERENCE_SOURCE_IFC")] Ifc = 4,
    [OriginalName("REFERENCE_SOURCE_SPECKLE")] Speckle = 5,
    [OriginalName("REFERENCE_SOURCE_MODEL")] Model = 6,
}

public enum ResultFieldKind
{
    [OriginalName("RESULT_FIELD_KIND_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("RESULT_FIELD_KIND_DISPLACEMENT")] Displacement = 1,
    [OriginalName("RESULT_FIELD_KIND_VON_MISES")] VonMises = 2,
}

public enum SectionCategory
{
    [OriginalName("SECTION_CATEGORY_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("SECTION_CATEGORY_BEAM")] Beam = 1,
    [OriginalName("SECTION_CATEGORY_COLUMN")] Column = 2,
    [OriginalName("SECTION_CATEGORY_BRACE")] Brace = 3,
    [OriginalName("SECTION_CATEGORY_WALL")] Wall = 4,
    [OriginalName("SECTION_CATEGORY_SLAB")] Slab = 5,
    [OriginalName("SECTION_CATEGORY_PLATE")] Plate = 6,
}

public enum ShellFormulation
{
    [OriginalName("SHELL_FORMULATION_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("SHELL_FORMULATION_BENDING_ONLY")] BendingOnly = 1,
    /// <summary>
    /// JSON matches enum values by the OriginalName string, so editing the attribute text, not the
    /// C# member name, is what stops existing JSON documents from parsing.
    /// </summary>
    [OriginalName("SHELL_FORMULATION_FLAT_SHELL_HAND_ROLLED")] FlatShellHandRolled = 2,
    [OriginalName("SHELL_FORMULATION_INTRINSIC_SHELL_NGSOLVE")] IntrinsicShellNgsolve = 3,
}

public enum SurfaceElementOrder
{
    [OriginalName("SURFACE_ELEMENT_ORDER_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("SURFACE_ELEMENT_ORDER_LINEAR")] Linear = 1,
    [OriginalName("SURFACE_ELEMENT_ORDER_QUADRATIC")] Quadratic = 2,
}

public enum SurfaceMemberType
{
    [OriginalName("SURFACE_MEMBER_TYPE_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("SURFACE_MEMBER_TYPE_SLAB")] Slab = 1,
    [OriginalName("SURFACE_MEMBER_TYPE_WALL")] Wall = 2,
    [OriginalName("SURFACE_MEMBER_TYPE_PLATE")] Plate = 3,
    [OriginalName("SURFACE_MEMBER_TYPE_DEEP_BEAM")] DeepBeam = 4,
}

public enum TagCategory
{
    [OriginalName("TAG_CATEGORY_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("TAG_CATEGORY_ACTION_TYPE")] ActionType = 1,
    [OriginalName("TAG_CATEGORY_LIMIT_STATE")] LimitState = 2,
    [OriginalName("TAG_CATEGORY_SCENARIO_ASSIGNMENT")] ScenarioAssignment = 3,
    [OriginalName("TAG_CATEGORY_STRUCTURAL_ROLE")] StructuralRole = 4,
    [OriginalName("TAG_CATEGORY_CUSTOM")] Custom = 5,
}

public enum TriangleMethod
{
    [OriginalName("TRIANGLE_METHOD_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("TRIANGLE_METHOD_MITC3_PLUS")] Mitc3Plus = 1,
    [OriginalName("TRIANGLE_METHOD_DSG3")] Dsg3 = 2,
}

/// <summary>
/// Numbered 1 to 5 with no gaps, so a new mode would take 6.
/// </summary>
public enum ViewModeKind
{
    [OriginalName("VIEW_MODE_KIND_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("VIEW_MODE_KIND_FE")] Fe = 1,
    [OriginalName("VIEW_MODE_KIND_TECHNICAL")] Technical = 2,
    [OriginalName("VIEW_MODE_KIND_DESIGN")] Design = 3,
    [OriginalName("VIEW_MODE_KIND_RESULTS")] Results = 4,
    [OriginalName("VIEW_MODE_KIND_RENDER")] Render = 5,
}
