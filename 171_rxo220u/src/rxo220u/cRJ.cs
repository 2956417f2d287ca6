/*
 * Delegate taking an Af and a cOY and returning a bool.
 */
namespace rxo220u
{
    internal delegate bool cRJ(Af arg, cOY state);
}
