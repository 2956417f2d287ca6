/*
 * Holds nine GOi values and one integer, each exposed through its own accessor, where string
 * accessors return the matching GOi's q(). q() resets the record in place, calling R() on every
 * GOi and zeroing the integer, and Clone() makes a shallow copy.
 */
namespace owo240q {
    using System;
    
    internal sealed class NfL : ICloneable {
        private GOi text1 = new GOi();
        private GOi text2 = new GOi();
        private GOi text3 = new GOi();
        private GOi text4 = new GOi();
        private int number;
        private GOi text5 = new GOi();
        private GOi text6 = new GOi();
        private GOi text7 = new GOi();
        private GOi text8 = new GOi();
        private GOi text9 = new GOi();
        
        public NfL() {
        }
        
        /// <summary>
        /// Resets the existing GOi instances rather than replacing them, so any clone made earlier
        /// still refers to these same objects.
        /// </summary>
        public void q() {
            this.text1.R();
            this.text2.R();
            this.text3.R();
            this.text4.R();
            this.number = 0;
            this.text5.R();
            this.text6.R();
            this.text7.R();
            this.text8.R();
            this.text9.R();
        }
        
        /// <summary>
        /// Each string accessor reads its field's value at call time; nothing is cached here.
        /// </summary>
        public string w() {
            string b = this.text1.q();
            return b;
        }
        
        public string R() {
            string b = this.text2.q();
            return b;
        }
        
        public string m() {
            string b = this.text3.q();
            return b;
        }
        
        public string J() {
            string b = this.text4.q();
            return b;
        }
        
        public int c() {
            int b = this.number;
            return b;
        }
        
        public string f() {
            string b = this.text5.q();
            return b;
        }
        
        public string a() {
            string b = this.text6.q();
            return b;
        }
        
        public string Y() {
            string b = this.text7.q();
            return b;
        }
        
        public string G() {
            string b = this.text8.q();
            return b;
        }
        
        public string D() {
            string b = this.text9.q();
            return b;
        }
        
        public object Clone() {
            // MemberwiseClone copies number by value but copies only references to the nine GOi
            // objects, so the copy and this instance share them.
            object b = this.MemberwiseClone();
            return b;
        }
    }
}
