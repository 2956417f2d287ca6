/*
 * U takes five mixed arguments, and J takes an int and a string.
 */
namespace rxo220u
{
    internal interface SuW
    {
        void U(string input1, int input2, bool input3, bool input4, string input5);
        void J(int input1, string input2);

    }
}
