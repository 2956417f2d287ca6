/*
 * Five void methods; t takes an int and a string, and the rest take one string.
 */
namespace rxo220u
{
    internal interface ctZ
    {
        void R(string input);
        void w(string input);
        void t(int input1, string input2);
        void M(string input);
        void U(string input);

    }
}
