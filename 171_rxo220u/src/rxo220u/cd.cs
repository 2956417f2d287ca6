/*
 * Fourteen void methods with three overloaded names: u, k and s.
 */
namespace rxo220u
{
    internal interface cd
    {
        void u(int input1, string input2);
        void e(string input1, int input2, string input3);
        void k(int input, string input2);
        void v(int input);
        void M(int input1, string input2);
        void J(string input1, string input2);
        void o(int input1, string input2, string input3);
        void F(string input1, bool[] input2);
        void W(string input1, string input2, string input3, string input4, string input5, bool input6);
        /// <summary>
        /// This s form matches cX's W shape; the int-first s overload below matches Stf's Wy.
        /// </summary>
        void s(byte[] input1, string input2, string input3, string input4, bool[] inputArray);
        /// <summary>
        /// u and k each have a shorter form here: u with just the string, and k with just the int.
        /// </summary>
        void u(string input);
        void k(int input);
        void r(string input1, int input2, string input3);
        void s(int input1, long input2, int input3, byte[] input4);

    }
}
