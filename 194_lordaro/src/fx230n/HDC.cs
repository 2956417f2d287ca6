/*
 * Holds nine bit fields and an integer count behind read-only getters, where each string getter
 * returns its field's x() result. Clone copies the holder, and Reset calls e() on all nine fields
 * and sets count back to zero.
 */
using System;

namespace fx230n
{
    sealed internal class HDC: ICloneable
    {
        private bit firstBits = new bit();
        public string GetFirst() { string d = firstBits.x(); return d; }
        private bit secondBits = new bit();
        public string GetSecond() { string d = secondBits.x(); return d; }
        private bit thirdBits = new bit();
        public string GetThird() { string d = thirdBits.x(); return d; }
        private bit fourthBits = new bit();
        public string GetFourth() { string d = fourthBits.x(); return d; }
        /// <summary>
        /// Starts at zero and is set to zero again by Reset.
        /// </summary>
        int count = 0;
        public int GetCount() { int d = count; return d; }
        private bit fifthBits = new bit();
        public string GetFifth() { string d = this.fifthBits.x(); return d; }
        private bit sixthBits = new bit();
        public string GetSixth() { string d = sixthBits.x(); return d; }
        private bit seventhBits = new bit();
        public string GetSeventh() { string d = seventhBits.x(); return d; }
        private bit eighthBits = new bit();
        public string GetEighth() { string d = eighthBits.x(); return d; }
        private bit ninthBits = new bit();
        public string GetNinth() { string d = ninthBits.x(); return d; }
        /// <summary>
        /// MemberwiseClone copies each field's value as it stands and does not call Clone or a
        /// constructor on the nine bit fields.
        /// </summary>
        public Object Clone() { Object d = this.MemberwiseClone(); return d; }
        /// <summary>
        /// Calls e() on the nine fields in declaration order, with count cleared between the fourth
        /// and fifth.
        /// </summary>
        public void Reset()
        {
            firstBits.e();
            secondBits.e();
            thirdBits.e();
            fourthBits.e();
            count = 0;
            this.fifthBits.e();
            sixthBits.e();
            seventhBits.e();
            eighthBits.e();
            ninthBits.e();
        }
    }
}
