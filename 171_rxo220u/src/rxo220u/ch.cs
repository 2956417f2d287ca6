/*
 * Eight void methods. k and M take no arguments, g takes an int and a string, and the rest take
 * one string.
 */
namespace rxo220u
{
    internal interface ch
    {
        void F(string input);
        void k();
        void c(string input);
        void g(int input1, string input2);
        void B(string input);
        void t(string input);
        void M();
        void P(string input);

    }
}
