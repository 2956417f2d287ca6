/*
 * Extends Wcl with tM, which takes an object array and returns an object.
 */
namespace rxo220u
{
    internal interface WcQ : Wcl
    {
        object tM(object[] inputArray);

    }
}
