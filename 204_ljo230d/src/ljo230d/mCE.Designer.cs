using System;

namespace ljo230d {
    internal sealed class mCE : ICloneable {
        private SNl firstValue = new SNl();
        private SNl secondValue = new SNl();
        private SNl thirdValue = new SNl();
        private SNl fourthValue = new SNl();
        private int number;
        private SNl fifthValue = new SNl();
        private SNl sixthValue = new SNl();
        private SNl seventhValue = new SNl();
        private SNl eighthValue = new SNl();
        private SNl ninthValue = new SNl();

        public void B() {
            firstValue.i(); secondValue.i(); thirdValue.i(); fourthValue.i(); number = 0;
            fifthValue.i(); sixthValue.i(); seventhValue.i(); eighthValue.i(); ninthValue.i();
        }

        public string L() { string s = firstValue.c(); return s; }
        public string U() { string s = secondValue.c(); return s; }
        public string c() { string s = thirdValue.c(); return s; }
        public string r() { string s = fourthValue.c(); return s; }
        public int m() { int i = number; return i; }
        public string N() { string s = fifthValue.c(); return s; }
        public string H() { string s = sixthValue.c(); return s; }
        public string P() { string s = seventhValue.c(); return s; }
        public string J() { string s = eighthValue.c(); return s; }
        public string Y() { string s = ninthValue.c(); return s; }

        public object Clone() { return MemberwiseClone(); }
    }
}
