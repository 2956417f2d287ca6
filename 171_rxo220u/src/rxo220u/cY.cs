/*
 * Extends JZ. Its six methods match cQ's first six shapes in order, with y overloaded for a single
 * string.
 */
namespace rxo220u
{
    internal interface cY : JZ
    {
        void D(string input1, int input2, string input3);
        void I(string input1, int input2, bool[] inputArray);
        void H(string input1, byte[] input2, bool input3);
        void y(string input1, int input2, string input3);
        void a(string input1, int input2, string input3);
        void y(string input);

    }
}
