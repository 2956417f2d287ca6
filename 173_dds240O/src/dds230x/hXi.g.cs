using System;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Security.Principal;
namespace dds230x {
    internal sealed class hXi : ICloneable
    {
        private Dck firstValue = new Dck();

        private Dck secondValue = new Dck();

        private Dck thirdValue = new Dck();

        private Dck fourthValue = new Dck();

        private Dck fifthValue = new Dck();

        private Dck sixthValue = new Dck();

        private int count;

        private Dck seventhValue = new Dck();

        private Dck eighthValue = new Dck();

        private Dck ninthValue = new Dck();

        public void u()
        {
            Dck first = firstValue;
            first.r();
            Dck second = secondValue;
            second.r();
            Dck third = thirdValue;
            third.r();
            Dck fourth = fourthValue;
            fourth.r();
            count = 0;
            Dck fifth = fifthValue;
            fifth.r();
            Dck sixth = sixthValue;
            sixth.r();
            Dck seventh = seventhValue;
            seventh.r();
            Dck eighth = eighthValue;
            eighth.r();
            Dck ninth = ninthValue;
            ninth.r();
            return;
        }

        public string F()
        {
            Dck buffer = firstValue;
            string result = buffer.b();
            return result;
        }

        public string A()
        {
            Dck buffer = secondValue;
            string result = buffer.b();
            return result;
        }

        public string i()
        {
            Dck buffer = thirdValue;
            string result = buffer.b();
            return result;
        }

        public string l()
        {
            Dck buffer = fourthValue;
            string result = buffer.b();
            return result;
        }

        public int o()
        {
            int result = count;
            return result;
        }

        public string Q()
        {
            Dck buffer = fifthValue;
            string result = buffer.b();
            return result;
        }

        public string y()
        {
            Dck buffer = sixthValue;
            string result = buffer.b();
            return result;
        }

        public string H()
        {
            Dck buffer = seventhValue;
            string result = buffer.b();
            return result;
        }

        public string n()
        {
            Dck buffer = eighthValue;
            string result = buffer.b();
            return result;
        }

        public string k()
        {
            Dck buffer = ninthValue;
            string result = buffer.b();
            return result;
        }

        public object Clone()
        {
            object result = MemberwiseClone();
            return result;
        }
    }
}
