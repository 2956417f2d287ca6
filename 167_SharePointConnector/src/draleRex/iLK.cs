/*
 * Holds a set of string, flag and count settings: getters read them back, and every setter except
 * w(string) sets changed to true. String values live in inB holders created per field, and Clone
 * returns a shallow copy.
 */
using System;
namespace draleRex
{
    internal sealed class iLK : System.ICloneable
    {
        private inB valueOne = new inB();
        private inB valueTwo = new inB();
        private inB valueThree = new inB();
        private bool changed;
        private bool optionOne;
        private inB valueFour = new inB();
        private bool optionTwo;
        private bool optionThree;
        private bool optionFour;
        private bool optionFive;
        /// <summary>
        /// Only H(bool) raises optionFiveSet, so it separates a value set through H from one set
        /// directly through l(bool) or left at its default.
        /// </summary>
        private bool optionFiveSet;
        private inB valueSeven = new inB();
        private inB valueFive = new inB();
        private int countOne;
        private inB valueEight = new inB();
        private int countTwo;
        private inB valueSix = new inB();

        /// <summary>
        /// The constructor sets the non-string fields to their starting values; the string holders
        /// are already created by their initializers.
        /// </summary>
        public iLK()
        {
            changed = true;
            optionOne = false;
            countOne = 0;
            optionTwo = false;
            optionThree = false;
            // optionFour is the only flag that starts true.
            optionFour = true;
            optionFive = false;
            countTwo = 0;
            optionFiveSet = false;
        }

        public string F()
        {
            return valueOne.J();
        }

        public string l()
        {
            return valueTwo.J();
        }

        public string J()
        {
            return this.valueThree.J();
        }

        public bool H()
        {
            return optionOne;
        }

        public int e()
        {
            return countOne;
        }

        public string S()
        {
            return valueFour.J();
        }

        public bool o()
        {
            return optionTwo;
        }

        public string t()
        {
            return this.valueFive.J();
        }

        public bool w()
        {
            return optionThree;
        }

        public bool A()
        {
            return optionFour;
        }

        public bool i()
        {
            return optionFive;
        }

        public void o(string value)
        {
            changed = true;
            valueOne.p(value);
        }

        public void m(string value)
        {
            changed = true;
            valueTwo.p(value);
        }

        public void X(string value)
        {
            changed = true;
            this.valueThree.p(value);
        }

        public void d(bool value)
        {
            changed = true;
            optionOne = value;
        }

        public void e(int value)
        {
            changed = true;
            countOne = value;
        }

        public void C(string value)
        {
            changed = true;
            valueFour.p(value);
        }

        public void J(bool value)
        {
            changed = true;
            optionTwo = value;
        }

        public void w(string value)
        {
            // changed follows the length that q returns: an empty string sets it true, while for
            // example "abc" (length 3) sets it false, unlike the other setters.
            changed = (q(value) == 0);
            this.valueFive.p(value);
        }

        public void A(bool value)
        {
            changed = true;
            optionThree = value;
        }

        public void l(bool value)
        {
            changed = true;
            optionFive = value;
        }

        public void H(bool value)
        {
            // The flag is raised before l runs, so optionFive and changed are then updated exactly
            // as in a direct l call.
            optionFiveSet = true;
            l(value);
        }

        public void b(bool value)
        {
            changed = true;
            optionFour = value;
        }

        public void V(int value)
        {
            changed = true;
            countTwo = value;
        }

        public void N(string value)
        {
            changed = true;
            this.valueSix.p(value);
        }

        public int q(string value)
        {
            int length = value.Length;
            return length;
        }

        public Object Clone()
        {
            // MemberwiseClone copies the bools and ints but shares each inB holder with the
            // original, so the copy and the original point at the same holders.
            object copy = MemberwiseClone();
            return copy;
        }
    }
}
