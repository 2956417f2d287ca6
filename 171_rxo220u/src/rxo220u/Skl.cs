/*
 * Two void methods, taking an int and a string, and two strings plus a string array; Wcl declares
 * the same shapes.
 */
namespace rxo220u
{
    internal interface Skl
    {
        void et(int input1, string input2);
        void HW(string input1, string input2, string[] input3);

    }
}
