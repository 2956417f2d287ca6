/*
 * Eight members. to maps a string to an int, tr and tv map an int to a string, and HI returns an
 * object for three ints; Wc and WB are void.
 */
namespace rxo220u
{
    internal interface Wcd
    {
        int to(string input);
        string tr(int input);
        string tv(int input);
        int tu(int input);
        int tk(int input);
        object HI(int input1, int input2, int input3);
        void Wc(int input1, int input2, int input3, string input4);
        void WB(int input1, int input2, int input3, int input4);

    }
}
