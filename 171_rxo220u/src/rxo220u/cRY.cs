/*
 * Delegate taking a cOY and returning nothing.
 */
namespace rxo220u
{
    internal delegate void cRY(cOY state);
}
