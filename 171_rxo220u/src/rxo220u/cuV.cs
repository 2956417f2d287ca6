/*
 * Public interface in which FB returns an object and Ft a bool.
 */
namespace rxo220u
{
    public interface cuV
    {
        object FB();
        bool Ft();
    }
}
