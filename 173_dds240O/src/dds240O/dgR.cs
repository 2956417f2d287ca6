/*
 * Holds nine WLk parts and an integer counter. Each string accessor returns one part's R() result,
 * and R() returns the counter. g() calls h() on all nine parts in declaration order and zeroes the
 * counter between the fourth and fifth calls. Clone copies the holder field by field.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Data.Common;
using System.Security.Permissions;
using System.Diagnostics.CodeAnalysis;

namespace dds240O
{
    internal sealed class dgR : ICloneable
    {
        private int number;

        public void g()
        {
            firstPart.h();
            secondPart.h();
            thirdPart.h();
            fourthPart.h();
            // The counter is cleared after the first four parts and before the last five, so an
            // exception thrown by one of the first four h() calls leaves it unchanged.
            number = 0;
            fifthPart.h();
            sixthPart.h();
            seventhPart.h();
            eighthPart.h();
            ninthPart.h();
        }

        public string o()
        {
            string b = firstPart.R();
            return b;
        }

        public string m()
        {
            string b = secondPart.R();
            return b;
        }

        public string F()
        {
            string b = thirdPart.R();
            return b;
        }

        public string a()
        {
            string b = fourthPart.R();
            return b;
        }

        public int R()
        {
            int b = number;
            return b;
        }

        public string v()
        {
            string b = fifthPart.R();
            return b;
        }

        public string T()
        {
            string b = sixthPart.R();
            return b;
        }

        public string U()
        {
            string b = seventhPart.R();
            return b;
        }

        public string x()
        {
            string b = eighthPart.R();
            return b;
        }

        public string i()
        {
            string b = ninthPart.R();
            return b;
        }

        /// <summary>
        /// MemberwiseClone copies all nine part fields and the counter as they are. If WLk is a
        /// reference type, the original and the copy share the same part objects.
        /// </summary>
        public object Clone()
        {
            object b = MemberwiseClone();
            return b;
        }

        /// <summary>
        /// Every part is created when the holder is constructed, and no member reassigns these
        /// fields, so g() and the accessors use them without null checks.
        /// </summary>
        private WLk firstPart = new WLk();

        private WLk secondPart = new WLk();

        private WLk thirdPart = new WLk();

        private WLk fourthPart = new WLk();

        private WLk fifthPart = new WLk();

        private WLk sixthPart = new WLk();

        private WLk seventhPart = new WLk();

        private WLk eighthPart = new WLk();

        private WLk ninthPart = new WLk();
    }
}
