/*
 * Four members each taking a string; rX returns a long and the other three return ints.
 */
namespace rxo220u
{
    internal interface cQW
    {
        int rg(string input);
        long rX(string input);
        int rZ(string input);
        int vL(string input);

    }
}
