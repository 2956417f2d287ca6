/*
 * Six void methods. F and sJ both begin with a byte array and three strings; F then takes two ints
 * and sJ a bool.
 */
namespace rxo220u
{
    internal interface WfO
    {
        void F(byte[] input1, string input2, string input3, string input4, int input5, int input6);
        void sJ(byte[] input1, string input2, string input3, string input4, bool input5);
        void WZ(string input1, int input2, string input3, int input4);
        void oF(int input1, string input2);
        void PJ(string input);
        void Hu(int input1, string input2, string input3);

    }
}
