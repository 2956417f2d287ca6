/*
 * Single method yM taking a cuB and a string and returning a bool.
 */
namespace rxo220u
{
    internal interface ctV
    {
        bool yM(cuB input1, string input2);

    }
}
