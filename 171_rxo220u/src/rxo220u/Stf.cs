/*
 * Extends JO with seven void methods. Wy takes an int, a long, an int and a byte array, the same
 * shape as one of cd's s overloads.
 */
namespace rxo220u
{
    internal interface Stf : JO
    {
        void IB(string input1, int input2, string input3);
        void t(string input1, string input2, bool input3, long input4, string input5);
        void es(int input1, string input2);
        void cv(int input);
        void Wy(int input1, long input2, int input3, byte[] input4);
        void cu(int input);
        void eW(int input1, string input2);

    }
}
