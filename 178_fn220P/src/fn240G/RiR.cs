/*
 * Holds nine RzS parts and an int counter. s calls g on each part in field order and zeroes the
 * counter between the fourth and fifth calls. The one-letter accessors forward to each part's A or
 * return the counter.
 */
using System;

namespace fn240G
{
    internal sealed class RiR : ICloneable
    {
        private int _counter;

        public void s()
        {
            _part1.g();
            _part2.g();
            _part3.g();
            _part4.g();
            _counter = 0;
            _part5.g();
            this._part6.g();
            _part7.g();
            this._part8.g();
            _part9.g();
        }
        public string w() => _part1.A();
        public string U() => _part2.A();
        public string x() => _part3.A();
        public string m() => _part4.A();
        public int c() => _counter;
        public string D() => _part5.A();
        public string J() => this._part6.A();
        public string p() => _part7.A();
        public string q() => this._part8.A();
        public string R() => _part9.A();
        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the clone shares the same nine RzS instances,
        /// and calling s on either object acts on the parts of both.
        /// </summary>
        public object Clone() => this.MemberwiseClone();
        private RzS _part1 = new RzS();
        private RzS _part2 = new RzS();
        private RzS _part3 = new RzS();
        private RzS _part4 = new RzS();
        private RzS _part5 = new RzS();
        private RzS _part6 = new RzS();
        private RzS _part7 = new RzS();
        private RzS _part8 = new RzS();
        private RzS _part9 = new RzS();
    }
}
