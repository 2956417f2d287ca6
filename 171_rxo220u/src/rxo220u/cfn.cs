/*
 * Thirteen members. l is overloaded for one or two strings, f/q pair an int, and d, q and h are
 * the only members returning values.
 */
namespace rxo220u
{
    internal interface cfn
    {
        void l(string input1, string input2);
        void e(string input1, string input2);
        void M();
        void b(int input1, string input2);
        bool d();
        void f(int input);
        int q();
        void H(string input);
        void x(string input);
        void l(string input);
        /// <summary>
        /// u takes a byte array followed by two ints.
        /// </summary>
        void u(byte[] input1, int input2, int input3);
        void B(bool input);
        string h();

    }
}
