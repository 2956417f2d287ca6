/*
 * Holds nine MRD parts and an integer, and exposes each part's O() result through its own
 * accessor. C() calls q() on every part and zeroes the integer, and Clone() makes a field-by-field
 * copy.
 */
using System;
using EvdeFen.ODBCm.ApacheHBase;

namespace fendavel{
    internal sealed class EMR:ICloneable
    {
    private int number;
    private MRD part1=new MRD();
    private MRD part2=new MRD();
    private MRD part3=new MRD();
    private MRD part4=new MRD();
    private MRD part5=new MRD();
    private MRD part6=new MRD();
    private MRD part7=new MRD();
    private MRD part8=new MRD();
    private MRD part9=new MRD();

        /// <summary>
        /// Calls q() on the parts in order from part1 to part9, with number zeroed between part4
        /// and part5.
        /// </summary>
        public void C()
        {
         part1.q();
         part2.q();
         part3.q();
         part4.q();
        number=0;
         part5.q();
         part6.q();
         part7.q();
         part8.q();
         part9.q();
        }

        /// <summary>
        /// Each string accessor maps to one part by position: l to part1, O to part2, B to part3, U
        /// to part4, H to part5, p to part6, i to part7, T to part8, and yC to part9.
        /// </summary>
        public string l()
        {
        string b=part1.O();
        return b;
        }
        public string O()
        {
        string b=part2.O();
        return b;
        }
        public string B()
        {
        string b=part3.O();
        return b;
        }
        public string U()
        {
        string b=part4.O();
        return b;
        }
        /// <summary>
        /// Returns number, which C() sets to 0.
        /// </summary>
        public int q()
        {
        int b=number;
        return b;
        }
        public string H()
        {
        string b=part5.O();
        return b;
        }
        public string p()
        {
        string b=part6.O();
        return b;
        }
        public string i()
        {
        string b=part7.O();
        return b;
        }
        public string T()
        {
        string b=part8.O();
        return b;
        }
        public string yC()
        {
        string b=part9.O();
        return b;
        }
        public Object Clone()
        {
        // MemberwiseClone copies each field as it is, so the copy shares any reference-typed parts
        // with this instance.
        Object b=this.MemberwiseClone();
        return b;
        }

}
}
