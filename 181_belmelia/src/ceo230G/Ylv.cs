/*
 * Groups nine wdH objects and one integer behind accessor methods: each string getter returns D()
 * of one fixed wdH field, K returns the integer, and R resets all ten by calling v() on every wdH
 * and zeroing the integer.
 */
using System;

namespace ceo230G
{
    internal sealed class Ylv : ICloneable
    {
        private wdH _value1 = new wdH();

        private wdH _value2 = new wdH();

        private wdH _value3 = new wdH();

        private wdH _value4 = new wdH();

        private int _number;

        private wdH _value5 = new wdH();

        private wdH _value6 = new wdH();

        private wdH _value7 = new wdH();

        private wdH _value8 = new wdH();

        private wdH _value9 = new wdH();

        /// <summary>
        /// Resets the fields in declaration order; the wdH objects are reset in place rather than
        /// replaced, so a clone that shares them sees the same reset.
        /// </summary>
        public void R()
        {
            _value1.v();
            _value2.v();
            _value3.v();
            _value4.v();
            _number = 0;
            _value5.v();
            _value6.v();
            _value7.v();
            _value8.v();
            _value9.v();
        }

        public string B()
        {
            string str = _value1.D();
            return str;
        }

        public string j()
        {
            string str = _value2.D();
            return str;
        }

        public string D()
        {
            string str = _value3.D();
            return str;
        }

        public string u()
        {
            string str = _value4.D();
            return str;
        }

        public int K()
        {
            int num = _number;
            return num;
        }

        public string v()
        {
            string str = _value5.D();
            return str;
        }

        public string I()
        {
            string str = _value6.D();
            return str;
        }

        public string e()
        {
            string str = _value7.D();
            return str;
        }

        public string h()
        {
            string str = _value8.D();
            return str;
        }

        public string s()
        {
            string str = _value9.D();
            return str;
        }

        /// <summary>
        /// MemberwiseClone copies the wdH references, not the objects, so the original and the copy
        /// share all nine wdH instances; only _number is copied by value.
        /// </summary>
        public object Clone()
        {
            object obj = MemberwiseClone();
            return obj;
        }
    }
}
