/*
 * Mutable holder for two integer fields, X and Radius, both zero until assigned.
 */
namespace DataProviders {
internal sealed class Coordinates
{
    public int X;

    public int Radius;
}
}
