/*
 * Single member kv returning a JQl of cdB.
 */
namespace rxo220u
{
    internal interface clZ
    {
        JQl<cdB> kv();

    }
}
