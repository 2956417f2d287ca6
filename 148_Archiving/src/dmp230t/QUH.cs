/*
 * Wraps nine QzR objects and one integer behind read-only getters. Each string getter returns K()
 * of its own QzR, and K() returns the integer. j() calls C() on all nine objects and sets the
 * integer to 0, while Clone gives a shallow copy.
 */
namespace dmp230t
{
    using System;
    
    internal sealed class QUH : ICloneable
    {
        /// <summary>
        /// In the shown code only j() writes this field, and it writes 0.
        /// </summary>
        private int number;
        
        /// <summary>
        /// Each QzR is created with the instance and never replaced in this class, so the getters
        /// never read a null field.
        /// </summary>
        private QzR buffer1 = new QzR();
        private QzR buffer2 = new QzR();
        private QzR buffer3 = new QzR();
        private QzR buffer4 = new QzR();
        private QzR buffer5 = new QzR();
        private QzR buffer6 = new QzR();
        private QzR buffer7 = new QzR();
        private QzR buffer8 = new QzR();
        private QzR buffer9 = new QzR();
        
        public QUH()
        {
        }
        
        public void j()
        {
            this.buffer1.C();
            this.buffer2.C();
            this.buffer3.C();
            this.buffer4.C();
            this.number = 0;
            this.buffer5.C();
            this.buffer6.C();
            this.buffer7.C();
            this.buffer8.C();
            this.buffer9.C();
        }
        
        public string g()
        {
            string result = this.buffer1.K();
            return result;
        }
        
        public string I()
        {
            string result = this.buffer2.K();
            return result;
        }
        
        public string L()
        {
            string result = this.buffer3.K();
            return result;
        }
        
        public string u()
        {
            string result = this.buffer4.K();
            return result;
        }
        
        public int K()
        {
            int result = this.number;
            return result;
        }
        
        public string F()
        {
            string result = this.buffer5.K();
            return result;
        }
        
        public string y()
        {
            string result = this.buffer6.K();
            return result;
        }
        
        public string x()
        {
            string result = this.buffer7.K();
            return result;
        }
        
        public string D()
        {
            string result = this.buffer8.K();
            return result;
        }
        
        public string n()
        {
            string result = this.buffer9.K();
            return result;
        }
        
        /// <summary>
        /// MemberwiseClone copies field references, so the clone and the original share the same
        /// nine QzR objects, while the integer is copied by value and j() on one copy leaves the
        /// other's integer unchanged.
        /// </summary>
        public object Clone()
        {
            object result = base.MemberwiseClone();
            return result;
        }
    }
}
