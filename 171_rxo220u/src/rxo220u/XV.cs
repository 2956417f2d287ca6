/*
 * Extends Xl and XQ with thirty-five members, mostly parameterless getters of other interface
 * types. WW is overloaded as an int-returning two-argument form and a void three-string form.
 */
namespace rxo220u
{
    using System;

    internal interface XV : Xl, XQ
    {
        dd Iy();
        dd Ia();
        eW IN();
        dQ DP(bool input);
        Il Ie();
        /// <summary>
        /// DJ here and Dt below repeat Xl's signatures exactly, so one implementing method
        /// satisfies both interfaces.
        /// </summary>
        string DJ(string input);
        bool Ws(string input1, bool input2);
        int WW(string input1, int input2);
        object DQ(JOt input1);
        /// <summary>
        /// WD, WI, WH and Wy each take a JOt plus a second argument of their own return type; Ws
        /// and WW above do the same with a string first argument.
        /// </summary>
        string WD(JOt input1, string input2);
        string[] WI(JOt input1, string[] input2);
        bool WH(JOt input1, bool input2);
        int Wy(JOt input1, int input2);
        bool Dg(string input);
        string Io();
        JGQ Ir();
        /// <summary>
        /// Iv and Iu share one signature, both returning Gc with no arguments.
        /// </summary>
        Gc Iv();
        Gc Iu();
        eI Dt(JXk input);
        JYt Ik();
        JcQ IM();
        Of IJ();
        JXV IF();
        Mc Ic();
        object DX(Type input);
        void g(string input1, int input2, string input3, string input4);
        void IB();
        void WW(string input1, string input2, string input3);
        clp<string, OY> DZ(JXk input);
        Od It();
        uint IP();
        tB IQ();
        void Ig();
        eS IX();
        JQl<string> IL(string input);

    }
}
