/*
 * Extends dd. WL returns a string and WI takes an object; XV's DP returns this type.
 */
namespace rxo220u
{
    internal interface dQ : dd
    {
        cut sX();
        Xf sZ();
        string WL();
        void WI(object input);

    }
}
