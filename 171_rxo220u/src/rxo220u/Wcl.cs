/*
 * ss takes an int and a string, and HH takes two strings and a string array; Skl has the same
 * shapes.
 */
namespace rxo220u
{
    internal interface Wcl
    {
        void ss(int input1, string input2);
        void HH(string input1, string input2, string[] input3);

    }
}
