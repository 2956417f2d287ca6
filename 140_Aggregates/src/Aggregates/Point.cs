/*
 * Holds a mutable pair of integer coordinates in one reference-type object.
 */
namespace Aggregates {

/// <summary>
/// As a class, assigned references share one instance, so changing X or Y shows through every
/// reference.
/// </summary>
internal sealed class Point {
    public int X;
    public int Y;
}
}
