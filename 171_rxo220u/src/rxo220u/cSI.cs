/*
 * vs returns a string, and Ig returns a string for two string arrays.
 */
namespace rxo220u
{
    internal interface cSI
    {
        string vs();
        string Ig(string[] input1, string[] input2);

    }
}
