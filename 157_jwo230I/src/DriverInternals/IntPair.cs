/*
 * Holds two mutable int fields together as one object.
 */
namespace DriverInternals
{
/// <summary>
/// As a class, every holder of a reference sees writes to these fields.
/// </summary>
internal sealed class IntPair
{
    public int First;

    public int Second;
}
}
