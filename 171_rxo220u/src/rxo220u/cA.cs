/*
 * Eight void methods; r and v are each overloaded with a parameterless form.
 */
namespace rxo220u
{
    internal interface cA
    {
        void v(int input1, string input2);
        void a(string input);
        void N(string input);
        void e(string input);
        void o(string input);
        void r(string input);
        void r();
        void v();

    }
}
