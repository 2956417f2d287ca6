/*
 * Single parameterless method L returning a string array.
 */
namespace rxo220u
{
    internal interface Z
    {
        string[] L();

    }
}
