/*
 * Keeps nine vIU parts plus an integer, returning each part as the string from its W() and the
 * integer as is. Reset applies t() to every part and zeroes the number. Clone makes a shallow
 * copy.
 */
using System;
using jwo230I;

namespace jwo230I
{
    internal sealed class PartsRecord : ICloneable
    { 
        private vIU _part1 = new vIU();
        private vIU _part2 = new vIU();
        private vIU _part3 = new vIU();
        private vIU _part4 = new vIU();
        private int _number;
        private vIU _part5 = new vIU();
        private vIU _part6 = new vIU();
        private vIU _part7 = new vIU();
        private vIU _part8 = new vIU();
        private vIU _part9 = new vIU();

        public void Reset()
        {
            // The part objects themselves are not replaced, only passed to t(), so any clone
            // sharing them is affected too.
            this._part1.t(); this._part2.t(); this._part3.t(); _part4.t(); _number = 0; _part5.t(); this._part6.t(); _part7.t(); this._part8.t(); _part9.t();
        }
        
        /// <summary>
        /// Each getter calls W() on every access and keeps no copy of the result.
        /// </summary>
        public string GetPart1()
        {
            var x = this._part1.W();
            return x;
        }

        public string GetPart2()
        {
            var x = this._part2.W();
            return x;
        }

        public string GetPart3()
        {
            var x = this._part3.W();
            return x;
        }

        public string GetPart4()
        {
            var x = _part4.W();
            return x;
        }

        public int GetNumber()
        {
            var x = _number;
            return x;
        }

        public string GetPart5()
        {
            var x = _part5.W();
            return x;
        }

        public string GetPart6()
        {
            var x = this._part6.W();
            return x;
        }

        public string GetPart7()
        {
            var x = _part7.W();
            return x;
        }

        public string GetPart8()
        { 
            var x = this._part8.W();
            return x;
        }

        public string GetPart9()
        { 
            var x = _part9.W();
            return x;
        }

        public object Clone()
        { 
            // MemberwiseClone copies _number by value but copies only the references to the nine
            // vIU parts, so both records share those objects.
            var x = MemberwiseClone();
            return x;
        }
    }
}
