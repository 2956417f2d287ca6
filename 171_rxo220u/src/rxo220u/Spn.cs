/*
 * Fifteen members whose parameter types follow, in the same order, the return types of SpM's
 * members after FQ: four ints, long, float, double, three ints, long, float, double, a byte array,
 * then a string with an Encoding.
 */
namespace rxo220u
{
    using System.Text;

    internal interface Spn
    {
        void JW(int input);
        void JD(int input);
        void JI(int input);
        void JH(int input);
        void Jy(long input);
        void Ja(float input);
        void JN(double input);
        void Je(int input);
        void Jo(int input);
        void Jr(int input);
        void Jv(long input);
        void Ju(float input);
        void Jk(double input);
        void JM(byte[] input);
        /// <summary>
        /// Nu is the only member here that returns a value.
        /// </summary>
        int Nu(string input1, Encoding input2);

    }
}
