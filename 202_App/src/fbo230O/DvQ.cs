/*
 * Wraps nine DuK objects and an int behind accessor methods, each string accessor returning r() of
 * one fixed field. h() resets the whole set by calling E() on every DuK and zeroing the int, and
 * Clone() gives a shallow copy.
 */
using System;

namespace fbo230O {
    sealed class DvQ : ICloneable {
        int number;

        /// <summary>
        /// Each field gets its own DuK instance at construction, so no two accessors read from the
        /// same object.
        /// </summary>
        DuK firstBuffer = new DuK(); DuK secondBuffer = new DuK(); DuK thirdBuffer = new DuK(); DuK fourthBuffer = new DuK(); DuK fifthBuffer = new DuK(); DuK sixthBuffer = new DuK(); DuK seventhBuffer = new DuK(); DuK eighthBuffer = new DuK(); DuK ninthBuffer = new DuK(); 

        /// <summary>
        /// No new DuK is allocated here, so a clone made earlier still points at these same nine
        /// objects.
        /// </summary>
        public void h() {
            this.firstBuffer.E();
            this.secondBuffer.E();
            this.thirdBuffer.E();
            this.fourthBuffer.E();
            this.number = 0;
            this.fifthBuffer.E();
            this.sixthBuffer.E();
            this.seventhBuffer.E();
            this.eighthBuffer.E();
            this.ninthBuffer.E();
        }

        public string i() {
            string a = this.firstBuffer.r();
            return a;
        }

        public string C() {
            string a = this.secondBuffer.r();
            return a;
        }

        public string F() {
            string a = this.thirdBuffer.r();
            return a;
        }

        public string P() {
            string a = this.fourthBuffer.r();
            return a;
        }

        public int T() {
            int a = this.number;
            return a;
        }

        public string s() {
            string a = this.fifthBuffer.r();
            return a;
        }

        public string U() {
            string a = this.sixthBuffer.r();
            return a;
        }

        public string j() {
            string a = this.seventhBuffer.r();
            return a;
        }

        public string n() {
            string a = this.eighthBuffer.r();
            return a;
        }

        public string A() {
            string a = this.ninthBuffer.r();
            return a;
        }

        /// <summary>
        /// MemberwiseClone copies number by value but copies only the references to the nine DuK
        /// fields, so original and clone share them.
        /// </summary>
        public object Clone()
        {
            object a = this.MemberwiseClone();
            return a;
        }
    }
}
