/*
 * Defines two small double constants, each 1e-9, for the partial BindingDiff class.
 */
namespace Superstructure.Core;

internal static partial class BindingDiff
{
    const double NoLength = 1e-9;

    const double Unmoved = 1e-9;
}
