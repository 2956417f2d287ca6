/*
 * Single member ku returning a cQW, inherited by cQJ.
 */
namespace rxo220u
{
    internal interface cQY
    {
        cQW ku();

    }
}
