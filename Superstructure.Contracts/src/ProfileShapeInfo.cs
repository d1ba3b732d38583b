namespace Superstructure.Contracts;

/// <summary>
/// One static shape and what every profile made from it has to say: its name, its protocol-case name, what
/// it is for, and its dimensions in order.
/// </summary>
public sealed record ProfileShapeInfo(ProfileShape Shape,
                                      string Name,
                                      string ProtoCase,
                                      string Description,
                                      IReadOnlyList<ProfileDimension> Dimensions);
