/*
 * Defines the model's closed name sets: beam formulation, corner and framing rules, grid axes and
 * series, imposed-load category, joint zones, line member shape and type, load case and
 * combination kinds, material and mesh element type. Members pair a wire number with the
 * OriginalName text that Google.Protobuf uses in JSON. Renumbering a member or renaming that text
 * changes how stored or sent data reads back. Each set starts at Unspecified = 0, the proto3
 * default for a field never set, so code reading these must decide what an unset value means.
 */
using Google.Protobuf.Reflection;

namespace Belnoto.Model.V1;

/// <summary>
/// Unspecified is kept apart from both formulations, so a missing choice never silently reads as
/// EulerBernoulli.
/// </summary>
public enum BeamFormulation
{
    [OriginalName("BEAM_FORMULATION_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("BEAM_FORMULATION_EULER_BERNOULLI")] EulerBernoulli = 1,
    [OriginalName("BEAM_FORMULATION_TIMOSHENKO")] Timoshenko = 2,
}

public enum CornerKind
{
    [OriginalName("CORNER_KIND_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("CORNER_KIND_FILLET")] Fillet = 1,
    [OriginalName("CORNER_KIND_CHAMFER")] Chamfer = 2,
}

public enum FramingRule
{
    [OriginalName("FRAMING_RULE_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("FRAMING_RULE_COUNT")] Count = 1,
    [OriginalName("FRAMING_RULE_MAX_SPACING")] MaxSpacing = 2,
}

/// <summary>
/// Radius and Angle share one set with the Cartesian axes, so a consumer must handle all five named
/// values, not just X, Y and Z.
/// </summary>
public enum GridAxis
{
    [OriginalName("GRID_AXIS_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("GRID_AXIS_X")] X = 1,
    [OriginalName("GRID_AXIS_Y")] Y = 2,
    [OriginalName("GRID_AXIS_Z")] Z = 3,
    [OriginalName("GRID_AXIS_RADIUS")] Radius = 4,
    [OriginalName("GRID_AXIS_ANGLE")] Angle = 5,
}

public enum GridSeriesKind
{
    [OriginalName("GRID_SERIES_KIND_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("GRID_SERIES_KIND_PLAN")] Plan = 1,
    [OriginalName("GRID_SERIES_KIND_RADIAL")] Radial = 2,
}

/// <summary>
/// Numbers follow declaration order, not the alphabet: G2 is 9, after H at 8. A new category takes
/// the next free number, 19, wherever its name would sort.
/// </summary>
public enum ImposedCategory
{
    [OriginalName("IMPOSED_CATEGORY_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("IMPOSED_CATEGORY_A")] A = 1,
    [OriginalName("IMPOSED_CATEGORY_B")] B = 2,
    [OriginalName("IMPOSED_CATEGORY_C")] C = 3,
    [OriginalName("IMPOSED_CATEGORY_D")] D = 4,
    [OriginalName("IMPOSED_CATEGORY_E")] E = 5,
    [OriginalName("IMPOSED_CATEGORY_F")] F = 6,
    [OriginalName("IMPOSED_CATEGORY_G")] G = 7,
    [OriginalName("IMPOSED_CATEGORY_H")] H = 8,
    [OriginalName("IMPOSED_CATEGORY_G2")] G2 = 9,
    [OriginalName("IMPOSED_CATEGORY_I_ABG")] IAbg = 10,
    [OriginalName("IMPOSED_CATEGORY_I_CDF")] ICdf = 11,
    [OriginalName("IMPOSED_CATEGORY_I_E")] IE = 12,
    [OriginalName("IMPOSED_CATEGORY_K")] K = 13,
    [OriginalName("IMPOSED_CATEGORY_S1")] S1 = 14,
    [OriginalName("IMPOSED_CATEGORY_S2")] S2 = 15,
    [OriginalName("IMPOSED_CATEGORY_S3_CG")] S3Cg = 16,
    [OriginalName("IMPOSED_CATEGORY_S3_HK")] S3Hk = 17,
    [OriginalName("IMPOSED_CATEGORY_T")] T = 18,
}

/// <summary>
/// Off is 1, distinct from Unspecified at 0, so an explicitly disabled setting and one never sent
/// arrive as different values.
/// </summary>
public enum JointZones
{
    [OriginalName("JOINT_ZONES_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("JOINT_ZONES_OFF")] Off = 1,
    [OriginalName("JOINT_ZONES_ALL_ENDS")] AllEnds = 2,
    [OriginalName("JOINT_ZONES_EXCEPT_BEAMS_ALONG_SURFACE")] ExceptBeamsAlongSurface = 3,
    [OriginalName("JOINT_ZONES_COLUMNS_AND_BRACES")] ColumnsAndBraces = 4,
    [OriginalName("JOINT_ZONES_EXCEPT_IN_PLANE_MEMBERS")] ExceptInPlaneMembers = 5,
}

public enum LineMemberShape
{
    [OriginalName("LINE_MEMBER_SHAPE_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("LINE_MEMBER_SHAPE_STRAIGHT")] Straight = 1,
    [OriginalName("LINE_MEMBER_SHAPE_CIRCULAR_ARC")] CircularArc = 2,
}

public enum LineMemberType
{
    [OriginalName("LINE_MEMBER_TYPE_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("LINE_MEMBER_TYPE_BEAM")] Beam = 1,
    [OriginalName("LINE_MEMBER_TYPE_COLUMN")] Column = 2,
    [OriginalName("LINE_MEMBER_TYPE_BRACE")] Brace = 3,
    [OriginalName("LINE_MEMBER_TYPE_RIGID_LINK")] RigidLink = 4,
    [OriginalName("LINE_MEMBER_TYPE_DIAPHRAGM_LINK")] DiaphragmLink = 5,
}

/// <summary>
/// Values 1 to 9 are all distinct kinds; none is a flag, so they cannot be combined by OR.
/// </summary>
public enum LoadCaseKind
{
    [OriginalName("LOAD_CASE_KIND_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("LOAD_CASE_KIND_SELF_WEIGHT")] SelfWeight = 1,
    [OriginalName("LOAD_CASE_KIND_IMPOSED")] Imposed = 2,
    [OriginalName("LOAD_CASE_KIND_WIND")] Wind = 3,
    [OriginalName("LOAD_CASE_KIND_SEISMIC")] Seismic = 4,
    [OriginalName("LOAD_CASE_KIND_SNOW")] Snow = 5,
    [OriginalName("LOAD_CASE_KIND_TEMPERATURE")] Temperature = 6,
    [OriginalName("LOAD_CASE_KIND_PERMANENT")] Permanent = 7,
    [OriginalName("LOAD_CASE_KIND_ACCIDENTAL")] Accidental = 8,
    [OriginalName("LOAD_CASE_KIND_CONSTRUCTION")] Construction = 9,
}

/// <summary>
/// The broad Sls and Uls kinds (1, 2) and their finer forms (4 to 6 and 7 to 9) are separate values
/// with no numeric nesting. A test for "any SLS" must name 1, 4, 5 and 6 explicitly rather than
/// compare against Sls.
/// </summary>
public enum LoadCombinationKind
{
    [OriginalName("LOAD_COMBINATION_KIND_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("LOAD_COMBINATION_KIND_SLS")] Sls = 1,
    [OriginalName("LOAD_COMBINATION_KIND_ULS")] Uls = 2,
    [OriginalName("LOAD_COMBINATION_KIND_ACCIDENTAL")] Accidental = 3,
    [OriginalName("LOAD_COMBINATION_KIND_SLS_CHARACTERISTIC")] SlsCharacteristic = 4,
    [OriginalName("LOAD_COMBINATION_KIND_SLS_FREQUENT")] SlsFrequent = 5,
    [OriginalName("LOAD_COMBINATION_KIND_SLS_QUASI_PERMANENT")] SlsQuasiPermanent = 6,
    [OriginalName("LOAD_COMBINATION_KIND_ULS_EQU")] UlsEqu = 7,
    [OriginalName("LOAD_COMBINATION_KIND_ULS_STR")] UlsStr = 8,
    [OriginalName("LOAD_COMBINATION_KIND_ULS_GEO")] UlsGeo = 9,
}

public enum MaterialType
{
    [OriginalName("MATERIAL_TYPE_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("MATERIAL_TYPE_CONCRETE")] Concrete = 1,
    [OriginalName("MATERIAL_TYPE_STEEL")] Steel = 2,
    [OriginalName("MATERIAL_TYPE_TIMBER")] Timber = 3,
    [OriginalName("MATERIAL_TYPE_MASONRY")] Masonry = 4,
}

/// <summary>
/// Only two element choices exist beyond Unspecified; QuadDominant is 1 and TrianglesOnly is 2.
/// </summary>
public enum MeshElementType
{
    [OriginalName("MESH_ELEMENT_TYPE_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("MESH_ELEMENT_TYPE_QUAD_DOMINANT")] QuadDominant = 1,
    [OriginalName("MESH_ELEMENT_TYPE_TRIANGLES_ONLY")] TrianglesOnly = 2,
}
