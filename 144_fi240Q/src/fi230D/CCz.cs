/*
 * Wraps nine sVR objects and an int counter. Each string getter returns T() of one fixed sVR, and
 * k calls H() on all nine while zeroing the counter partway through. Clone makes a shallow copy.
 */
namespace fi230D
{
    internal sealed class CCz : System.ICloneable
    {
        private int number;
        public void k()
        {
            // The order matters: if any H call throws, the later fields are skipped, and number is
            // reset only after the first four calls succeed.
            first.H(); second.H(); third.H(); fourth.H(); number = 0; fifth.H(); sixth.H(); seventh.H(); eighth.H(); ninth.H();
        }
        public string C()
        {
            string b = first.T(); return b;
        }
        public string G()
        {
            string b = second.T(); return b;
        }
        public string a()
        {
            string b = third.T(); return b;
        }
        public string Q()
        {
            string b = fourth.T(); return b;
        }
        public int R()
        {
            int b = number; return b;
        }
        public string V()
        {
            string b = fifth.T(); return b;
        }
        public string J()
        {
            string b = sixth.T(); return b;
        }
        public string O()
        {
            string b = seventh.T(); return b;
        }
        public string Y()
        {
            string b = eighth.T(); return b;
        }
        public string U()
        {
            string b = ninth.T(); return b;
        }
        public object Clone()
        {
            // MemberwiseClone copies number by value but copies only the references to the nine
            // sVR objects. The clone and the original therefore share those instances.
            object b = this.MemberwiseClone(); return b;
        }
        private sVR first = new sVR();
        private sVR second = new sVR();
        private sVR third = new sVR();
        private sVR fourth = new sVR();
        private sVR fifth = new sVR();
        private sVR sixth = new sVR();
        private sVR seventh = new sVR();
        private sVR eighth = new sVR();
        private sVR ninth = new sVR();
    }
}
