/*
 * Two parameterless members: y returns a string array and n a bool.
 */
namespace rxo220u
{
    internal interface Wke
    {
        string[] y();
        bool n();

    }
}
