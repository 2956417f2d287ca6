/*
 * Single method L taking two strings and returning a string.
 */
namespace rxo220u
{
    internal interface Y
    {
        string L(string input1, string input2);

    }
}
