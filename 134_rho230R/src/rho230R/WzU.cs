/*
 * Holds nine DEi values and one integer behind parameterless accessors. H calls A on every DEi
 * field and zeroes number, and each string accessor returns the K result of exactly one field.
 * Clone produces a field-by-field copy through MemberwiseClone.
 */
using System;
using r35wbwR.ewx;
using System.Data.Common;

namespace rho230R
{
    sealed class WzU : ICloneable
    {
        private DEi firstText = new DEi();
        private DEi secondText = new DEi();
        private DEi thirdText = new DEi();
        private DEi fourthText = new DEi();
        private int number = 0;
        private DEi fifthText = new DEi();
        private DEi sixthText = new DEi();
        private DEi seventhText = new DEi();
        private DEi eighthText = new DEi();
        private DEi ninthText = new DEi();

        /// <summary>
        /// Calls A on the existing instances rather than replacing them, in declaration order, so
        /// number is cleared between fourthText and fifthText.
        /// </summary>
        public void H()
        {
            firstText.A();
            secondText.A();
            thirdText.A();
            fourthText.A();
            number = 0;
            fifthText.A();
            sixthText.A();
            seventhText.A();
            eighthText.A();
            ninthText.A();
        }

        public String w()
        {
            String result = firstText.K();
            return result;
        }

        public String V()
        {
            String result = secondText.K();
            return result;
        }

        public String r()
        {
            String result = thirdText.K();
            return result;
        }

        public String N()
        {
            String result = fourthText.K();
            return result;
        }

        /// <summary>
        /// The only accessor not routed through a DEi; returns 0 on a new instance or after H,
        /// since nothing shown assigns number another value.
        /// </summary>
        public int s()
        {
            int result = number;
            return result;
        }

        public String o()
        {
            String result = fifthText.K();
            return result;
        }

        public String Hq()
        {
            String result = sixthText.K();
            return result;
        }

        public String HH()
        {
            String result = seventhText.K();
            return result;
        }

        public String HY()
        {
            String result = eighthText.K();
            return result;
        }

        public String Hw()
        {
            String result = ninthText.K();
            return result;
        }

        /// <summary>
        /// Shallow copy: number is duplicated by value, while each DEi field is copied as it
        /// stands, so if DEi is a class both objects refer to the same instances and a later H on
        /// either calls A on those shared instances.
        /// </summary>
        public Object Clone()
        {
            Object result = this.MemberwiseClone();
            return result;
        }

    }
}
