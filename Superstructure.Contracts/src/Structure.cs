using System;
using System.Collections.Generic;

namespace Superstructure.Contracts;

/// <summary>A local frame: its origin, its x axis and its normal.</summary>
public sealed record Frame(Vec3d Origin, Vec3d XAxis, Vec3d Normal);

/// <summary>Conversion of a value between radians and the degrees it is sometimes stated in.</summary>
public static class Angles
{
    /// <summary>
    /// With degrees false the value passes through unchanged, as radians. For example, 180 in
    /// degrees gives π.
    /// </summary>
    public static double ToRadians(double value, bool degrees) => degrees ? value * Math.PI / 180.0 : value;

    public static double FromRadians(double radians, bool degrees) => degrees ? radians * 180.0 / Math.PI : radians;
}

/// <summary>Several items passed on together.</summary>
public sealed record PassMany(IReadOnlyList<object> Items);

/// <summary>
/// A field value that could not be taken, whole or in part; <see cref="Partial"/> carries what was
/// made of it.
/// </summary>
public sealed class FieldException : Exception
{
    public FieldException(string message) : base(message) { }

    /// <summary>
    /// Set when part of the input was usable; the caller can keep this value alongside the message.
    /// </summary>
    public object? Partial { get; init; }

    public bool Fault { get; init; }
}
