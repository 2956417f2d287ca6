/*
 * Wraps nine ltP objects, each read through its own accessor that returns that object's H()
 * result, plus an integer read through j(). Calling t() runs G() on all nine objects and zeroes
 * the integer. Clone makes a shallow copy that shares the same nine objects.
 */
namespace ruo240C {
    internal sealed class ROd : System.ICloneable {
        private int number;
        /// <summary>
        /// G() runs on the objects in field order, and the integer is zeroed between the fourth and
        /// fifth calls.
        /// </summary>
        public void t() {
            firstValue.G();
            secondValue.G();
            thirdValue.G();
            this.fourthValue.G();
            number = 0;
            fifthValue.G();
            sixthValue.G();
            seventhValue.G();
            eighthValue.G();
            ninthValue.G();
        }

        public string D() {
            string d = firstValue.H();
            return d;
        }
        public string r() {
            string d = secondValue.H();
            return d;
        }
        public string S() {
            string d = thirdValue.H();
            return d;
        }
        public string b() {
            string d = this.fourthValue.H();
            return d;
        }
        public int j() {
            int d = number;
            return d;
        }
        public string q() {
            string d = fifthValue.H();
            return d;
        }
        public string H() {
            string d = sixthValue.H();
            return d;
        }
        public string n() {
            string d = seventhValue.H();
            return d;
        }
        public string x() {
            string d = eighthValue.H();
            return d;
        }
        public string m() {
            string d = ninthValue.H();
            return d;
        }
        /// <summary>
        /// MemberwiseClone copies the field references, not the ltP objects, so calling t() on
        /// either copy changes what both copies' accessors return.
        /// </summary>
        public object Clone() {
            object d = MemberwiseClone();
            return d;
        }

        /// <summary>
        /// Each field gets its own ltP instance when an ROd is constructed, so no two accessors
        /// read the same object.
        /// </summary>
        private ltP firstValue = new ltP();
        private ltP secondValue = new ltP();
        private ltP thirdValue = new ltP();
        private ltP fourthValue = new ltP();
        private ltP fifthValue = new ltP();
        private ltP sixthValue = new ltP();
        private ltP seventhValue = new ltP();
        private ltP eighthValue = new ltP();
        private ltP ninthValue = new ltP();
    }
}
