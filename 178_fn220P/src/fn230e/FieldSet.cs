namespace fn230e {
    using System;

    /// <summary>
    /// Holds nine TJk values and an integer count; the getters expose each TJk through its D
    /// result, Reset calls Y on all nine and zeroes count, and Clone copies the whole set.
    /// </summary>
    internal sealed class FieldSet : System.ICloneable {
        
        /// <summary>
        /// Touches every field: the nine TJk values through Y, and count by direct assignment to 0,
        /// which is also its default before any Reset.
        /// </summary>
        public void Reset() {
            value1.Y();
            value2.Y();
            value3.Y();
            this.value4.Y();
            count = 0;
            value5.Y();
            value6.Y();
            value7.Y();
            value8.Y();
            value9.Y();
        }
        
        /// <summary>
        /// Each GetValueN returns D from its own field without caching, so it reflects that field's
        /// state at call time.
        /// </summary>
        public string GetValue1() {
            string result;
            result = value1.D();
            return result;
        }
        
        public string GetValue2() {
            string result;
            result = value2.D();
            return result;
        }
        
        public string GetValue3() {
            string result;
            result = value3.D();
            return result;
        }
        
        public string GetValue4() {
            string result;
            result = this.value4.D();
            return result;
        }
        
        /// <summary>
        /// Reads the count field directly; Reset sets it to 0.
        /// </summary>
        public int GetCount() {
            int result;
            result = count;
            return result;
        }
        
        public string GetValue5() {
            string result;
            result = value5.D();
            return result;
        }
        
        public string GetValue6() {
            string result;
            result = value6.D();
            return result;
        }
        
        public string GetValue7() {
            string result;
            result = value7.D();
            return result;
        }
        
        public string GetValue8() {
            string result;
            result = value8.D();
            return result;
        }
        
        public string GetValue9() {
            string result;
            result = value9.D();
            return result;
        }
        
        /// <summary>
        /// MemberwiseClone makes a shallow copy: count is copied, and if TJk is a reference type,
        /// the original and the clone share the same nine instances.
        /// </summary>
        public object Clone() {
            object result;
            result = this.MemberwiseClone();
            return result;
        }
        /// <summary>
        /// Each TJk is created with the instance, so the methods above call Y and D on it without
        /// null checks.
        /// </summary>
        TJk value1 = new TJk();
        
        TJk value2 = new TJk();
        
        TJk value3 = new TJk();
        
        TJk value4 = new TJk();

        int count;
        
        TJk value5 = new TJk();
        
        TJk value6 = new TJk();

        TJk value7 = new TJk();
        
        TJk value8 = new TJk();
        
        TJk value9 = new TJk();
    }
    }
