/*
 * Eight void methods. The first six share cS's shapes in order, and W takes bytes, three strings
 * and a bool array, the same shape as one of cd's s overloads.
 */
namespace rxo220u
{
    internal interface cX
    {
        void B(int input1, string input2);
        void F(string input1, int input2, string input3);
        void t(byte[] input1, bool input2);
        void P(int input1, string input2);
        void Q(int input1, string input2);
        void u();
        void W(byte[] input1, string input2, string input3, string input4, bool[] inputArray);
        void J(string input);

    }
}
