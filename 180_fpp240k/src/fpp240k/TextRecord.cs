/*
 * Bundles nine string values, each read through its own OMp object, with one integer count. Reset
 * calls u on every OMp and zeroes the count, getters pass each OMp's A result straight out, and
 * Clone returns a shallow copy.
 */
using System;

namespace fpp240k
{
    internal sealed class TextRecord: ICloneable
    {
        /// <summary>
        /// Each OMp is created with the record, so getters and Reset never meet a null field.
        /// </summary>
        private OMp field1 = new OMp();
        private OMp field2 = new OMp();
        private OMp field3 = new OMp();
        private OMp field4 = new OMp();
        /// <summary>
        /// The only value held directly rather than through an OMp; Reset returns it to 0.
        /// </summary>
        private int number = 0;
        private OMp field5 = new OMp();
        private OMp field6 = new OMp();
        private OMp field7 = new OMp();
        private OMp field8 = new OMp();
        private OMp field9 = new OMp();
        public void Reset()
        {
            field1.u();
            field2.u();
            field3.u();
            field4.u();
            number = 0;
            field5.u();
            field6.u();
            field7.u();
            field8.u();
            field9.u();
        }
        public string GetField1()
        {
            String a = this.field1.A();
            return a;
        }
        public string GetField2()
        {
            String a = this.field2.A();
            return a;
        }
        public string GetField3()
        {
            String a = this.field3.A();
            return a;
        }
        public string GetField4()
        {
            String a = this.field4.A();
            return a;
        }
        public int GetNumber()
        {
            int a = this.number;
            return a;
        }
        public string GetField5()
        {
            String a = this.field5.A();
            return a;
        }
        public string GetField6()
        {
            String a = this.field6.A();
            return a;
        }
        public string GetField7()
        {
            String a = this.field7.A();
            return a;
        }
        public string GetField8()
        {
            String a = this.field8.A();
            return a;
        }
        public string GetField9()
        {
            String a = this.field9.A();
            return a;
        }
        public object Clone()
        {
            // MemberwiseClone copies shallowly: the clone shares these nine OMp instances, and
            // only number is copied by value.
            object a = this.MemberwiseClone();
            return a;
        }
    }
}
