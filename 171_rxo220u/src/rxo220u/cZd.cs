/*
 * Five void methods; f takes an int and a string, and the others take a string.
 */
namespace rxo220u
{
    internal interface cZd
    {
        void H(string input);
        void J(string input);
        void f(int input1, string input2);
        void t(string input);
        void L(string input);

    }
}
