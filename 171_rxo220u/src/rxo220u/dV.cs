/*
 * Seven members over JMV and ints. Wa returns an Exception for an int, and WW returns an int
 * array.
 */
namespace rxo220u
{
    using System;

    internal interface dV
    {
        void WH(JMV input);
        void sy(JMV input1, JGp input2);
        void Ws();
        int[] WW();
        int Wy(int input);
        Exception Wa(int input);
        int WD();

    }
}
