/*
 * Six void methods. oW, sy and oD each end in a bool array, and WM takes a byte array, a string, a
 * long and an int.
 */
namespace rxo220u
{
    internal interface WYc
    {
        void oW(int input, bool[] inputArray);
        void tL(int input);
        void sy(string input1, int input2, int input3, string input4, bool[] inputArray);
        void oD(string[] inputArray, bool[] input);
        void oI(int input1, string[] input2);
        void WM(byte[] input1, string input2, long input3, int input4);

    }
}
