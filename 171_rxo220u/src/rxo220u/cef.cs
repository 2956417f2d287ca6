/*
 * Thirty-six members built around cOA. There are four parameterless cOA getters, string lookups,
 * and families that take a string or an fV followed by one to three cOA values, with a uh in the
 * longer forms.
 */
namespace rxo220u
{
    internal interface cef
    {
        cOA JQ();
        cOA Jg();
        cOA JX();
        int kF(string input);
        string kc(string input);
        string ay(string input1, int input2);
        void aa(string input1, string input2);
        void IL(string input1, string input2, int input3);
        void kB(string input);
        cOA JZ();
        void FL();
        void aN(string input1, string input2);
        string kt(string input);
        void kP(string input);
        /// <summary>
        /// ae and ao share the string-plus-cOA shape, as do Is/IW, sZ/WL and J/F at three, four and
        /// five arguments. Callers select among them by name, not by signature.
        /// </summary>
        void ae(string input1, cOA input2);
        void Is(string input1, cOA input2, uh input3);
        void sZ(string input1, cOA input2, uh input3, cOA input4);
        void J(string input1, cOA input2, uh input3, cOA input4, cOA input5);
        void kQ(string input);
        void ao(string input1, cOA input2);
        void IW(string input1, cOA input2, uh input3);
        void WL(string input1, cOA input2, uh input3, cOA input4);
        void F(string input1, cOA input2, uh input3, cOA input4, cOA input5);
        /// <summary>
        /// ar returns a cOA array for a string and one cOA; ID adds a second cOA.
        /// </summary>
        cOA[] ar(string input1, cOA input2);
        cOA[] ID(string input1, cOA input2, cOA input3);
        object kg(string input);
        /// <summary>
        /// kP, ae, Is, sZ, ar, ID and au each have an overload whose string first argument is
        /// replaced by an fV.
        /// </summary>
        void kP(fV input);
        void ae(fV input1, cOA input2);
        void Is(fV input1, cOA input2, uh input3);
        void sZ(fV input1, cOA input2, uh input3, cOA input4);
        cOA[] ar(fV input1, cOA input2);
        cOA[] ID(fV input1, cOA input2, cOA input3);
        /// <summary>
        /// kX and kg both return an object for a string, and av takes a string and an object.
        /// </summary>
        object kX(string input);
        void av(string input1, object input2);
        /// <summary>
        /// au is the only member returning a cOp, the enumerable of cOA.
        /// </summary>
        cOp au(fV input1, cOA input2);
        cOp au(string input1, cOA input2);

    }
}
