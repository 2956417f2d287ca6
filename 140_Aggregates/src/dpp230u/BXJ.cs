/*
 * Stores nine UTO fields and one int, and exposes each through its own getter; the string getters
 * return their field's R result. p calls V on every UTO field and resets the int to 0, and Clone
 * makes a shallow copy.
 */
using System;

namespace dpp230u
{
    internal sealed class BXJ : ICloneable
    {
        public void p()
        {
            this.cxempmaint_name.V();
            this.EMPCATG.V();
            this.CMPNYADR.V();
            this.ADRSCODE.V();
            // EMPTY1AD is a plain int, so p writes 0 directly, matching its initializer, rather
            // than calling V.
            this.EMPTY1AD = 0;
            this.MSTREMPL.V();
            this.EMPTY2AD.V();
            this.CURNCYID.V();
            this.CMPNADCD.V();
            this.MSTCTRYC.V();
        }
        
        public string i()
        {
            string result = this.cxempmaint_name.R();
            return result;
        }
        
        public string X()
        {
            string result = this.EMPCATG.R();
            return result;
        }
        
        public string c()
        {
            string result = this.CMPNYADR.R();
            return result;
        }
        
        public string F()
        {
            string result = this.ADRSCODE.R();
            return result;
        }
        
        /// <summary>
        /// H is the only getter that reads its field directly instead of calling R.
        /// </summary>
        public int H()
        {
            int result = this.EMPTY1AD;
            return result;
        }
        
        public string q()
        {
            string result = this.MSTREMPL.R();
            return result;
        }
        
        public string s()
        {
            string result = this.EMPTY2AD.R();
            return result;
        }
        
        public string A()
        {
            string result = this.CURNCYID.R();
            return result;
        }
        
        public string m()
        {
            string result = this.CMPNADCD.R();
            return result;
        }
        
        public string R()
        {
            string result = this.MSTCTRYC.R();
            return result;
        }
        
        /// <summary>
        /// MemberwiseClone copies field references, so a clone shares its UTO objects with the
        /// original, while EMPTY1AD is copied by value.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Each UTO field is created here and never reassigned within this class, so p and the
        /// getters never meet null.
        /// </summary>
        UTO cxempmaint_name = new UTO();

        UTO EMPCATG = new UTO();

        UTO CMPNYADR = new UTO();

        UTO ADRSCODE = new UTO();

        int EMPTY1AD = 0;

        UTO MSTREMPL = new UTO();

        UTO EMPTY2AD = new UTO();

        UTO CURNCYID = new UTO();

        UTO CMPNADCD = new UTO();

        UTO MSTCTRYC = new UTO();
    }
}
