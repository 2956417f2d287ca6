/*
 * Holds nine Yll instances and an int counter. A calls c on each Yll in field order and resets the
 * counter between the fourth and fifth. Each string getter returns E from one Yll, and F returns
 * the counter.
 */
namespace fu230w {
    internal sealed class wZE : System.ICloneable {
        private int number;
        public void A() {
            text1.c();
            text2.c();
            text3.c();
            text4.c();
            // This is the only write to number, and an int field starts at zero, so F returns zero
            // before and after A.
            number = 0;
            text5.c();
            text6.c();
            text7.c();
            text8.c();
            text9.c();
        }
        public string c() {
            string value = text1.E();
            return value;
        }
        public string x() {
            string value = text2.E();
            return value;
        }
        public string y() {
            string value = text3.E();
            return value;
        }
        public string r() {
            string value = text4.E();
            return value;
        }
        public int F() {
            int value = number;
            return value;
        }
        public string I() {
            string value = text5.E();
            return value;
        }
        public string u() {
            string value = text6.E();
            return value;
        }
        public string k() {
            string value = text7.E();
            return value;
        }
        public string d() {
            string value = text8.E();
            return value;
        }
        public string w() {
            string value = text9.E();
            return value;
        }
        public object Clone() {
            // MemberwiseClone makes a shallow copy. The clone shares the same nine Yll objects
            // with the original, so A on either affects both, while number is copied by value.
            object value = MemberwiseClone();
            return value;
        }
        /// <summary>
        /// Getters map in order: c, x, y and r read text1 to text4, and I, u, k, d and w read text5
        /// to text9.
        /// </summary>
        private Yll text1 = new Yll();
        private Yll text2 = new Yll();
        private Yll text3 = new Yll();
        private Yll text4 = new Yll();
        private Yll text5 = new Yll();
        private Yll text6 = new Yll();
        private Yll text7 = new Yll();
        private Yll text8 = new Yll();
        private Yll text9 = new Yll();
    }
}
