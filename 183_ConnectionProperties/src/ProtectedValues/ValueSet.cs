/*
 * Holds nine Wvq fields and one integer, returning each Wvq field's A() result through its own
 * getter, calling E() on every field in Reset, and making shallow copies through Clone.
 */
using System;

namespace ProtectedValues
{
    sealed class ValueSet : ICloneable
    {
        /// <summary>
        /// Calls E() on all nine Wvq fields and sets number back to its starting value of 0.
        /// </summary>
        public void Reset()
        {
            this.first.E();
            this.second.E();
            this.third.E();
            this.fourth.E();
            this.number = 0;
            this.fifth.E();
            this.sixth.E();
            this.seventh.E();
            this.eighth.E();
            this.ninth.E();
        }

        /// <summary>
        /// Each string getter returns its own Wvq field's A() result unchanged, while GetNumber
        /// returns the integer field directly.
        /// </summary>
        public string GetFirst()
        {
            string A = this.first.A();
            return A;
        }
        public string GetSecond()
        {
            string A = this.second.A();
            return A;
        }
        public string GetThird()
        {
            return this.third.A();
        }
        public string GetFourth()
        {
            string A = this.fourth.A();
            return A;
        }
        public int GetNumber()
        {
            int A = this.number;
            return A;
        }
        public string GetFifth()
        {
            string A = this.fifth.A();
            return A;
        }
        public string GetSixth()
        {
            string A = this.sixth.A();
            return A;
        }
        public string GetSeventh()
        {
            string A = this.seventh.A();
            return A;
        }
        public string GetEighth()
        {
            string A = this.eighth.A();
            return A;
        }
        public string GetNinth()
        {
            string A = this.ninth.A();
            return A;
        }
        /// <summary>
        /// MemberwiseClone copies all ten fields shallowly, without running a constructor, any
        /// field initializer or any Wvq member.
        /// </summary>
        public object Clone()
        {
            object A = MemberwiseClone();
            return A;
        }

        #region MemberDeclarations

        /// <summary>
        /// Starts at 0, the same value Reset restores.
        /// </summary>
        int number = 0;
        Wvq first = new Wvq();
        Wvq second = new Wvq();
        Wvq third = new Wvq();
        Wvq fourth = new Wvq();
        Wvq fifth = new Wvq();
        Wvq sixth = new Wvq();
        Wvq seventh = new Wvq();
        Wvq eighth = new Wvq();
        Wvq ninth = new Wvq();

        #endregion
    }
}
