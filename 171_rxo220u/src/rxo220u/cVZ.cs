/*
 * Seventeen members, mostly parameterless getters of other interface types such as XZ, XV and cVA.
 * cXR's JI returns this type.
 */
namespace rxo220u
{
    using System.Collections.Generic;

    internal interface cVZ
    {
        XZ Mv();
        XV Mu();
        JGp Mk();
        int MM();
        chp MJ();
        clc MF();
        JGB vM(string input);
        JMk Mc();
        cXd MB();
        cVA Mt();
        /// <summary>
        /// MP returns and vJ takes a HashSet of JMk, the only collection-typed pair here.
        /// </summary>
        HashSet<JMk> MP();
        void vJ(HashSet<JMk> input1);
        Gc vF(bool input);
        bool MQ();
        cXI Mg();
        cXR MX();
        bool MZ();

    }
}
