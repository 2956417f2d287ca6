/*
 * Extends SMX and JO with three void methods, one of them taking seven mixed string, int and long
 * arguments.
 */
namespace rxo220u
{
    internal interface StB : SMX, JO
    {
        void IF(int input1, int input2, bool[] input3);
        void I(string input1, string input2, string input3, int input4, string input5, long input6, string input7);
        void WH(string input1, string input2, string input3, int input4);

    }
}
