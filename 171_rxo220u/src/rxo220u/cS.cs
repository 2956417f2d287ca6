/*
 * Extends JO. Its six methods match cX's first six shapes in order, with N overloaded and o also
 * having a parameterless form.
 */
namespace rxo220u
{
    internal interface cS : JO
    {
        void N(int input1, string input2);
        void N(string input1, int input2, string input3);
        void e(byte[] input1, bool input2);
        void o(int input1, string input2);
        void r(int input1, string input2);
        void o();

    }
}
