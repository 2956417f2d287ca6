using System;
using ruo26871vkm;

namespace ruo230f
{
    internal sealed class LKG : ICloneable
    {
        private eee firstValue= new eee();
        private eee secondValue= new eee();
        private eee thirdValue= new eee();
        private eee fourthValue= new eee();
        private eee fifthValue= new eee();
        private eee sixthValue= new eee();
        private eee seventhValue= new eee();
        private eee eighthValue= new eee();
        private eee ninthValue= new eee();
        /// <summary>
        /// Within this class only F writes number, setting it to 0, so x returns 0 from
        /// construction onward.
        /// </summary>
        int number;

        public void F()
        {
            firstValue.I();
            secondValue.I();
            thirdValue.I();
            fourthValue.I();
            number=0;
            fifthValue.I();
            sixthValue.I();
            seventhValue.I();
            eighthValue.I();
            ninthValue.I();
        }

        public string s()
        {
            string result = firstValue.M();
            return result;
        }

        public string R()
        {
            string result = secondValue.M();
            return result;
        }

        public string h()
        {
            string result = thirdValue.M();
            return result;
        }

        public string B()
        {
            string result = fourthValue.M();
            return result;
        }

        public int x()
        {
            int result = number;
            return result;
        }

        public string g()
        {
            string result = fifthValue.M();
            return result;
        }

        public string k()
        {
            string result = sixthValue.M();
            return result;
        }

        public string w()
        {
            string result = seventhValue.M();
            return result;
        }

        public string O()
        {
            string result = eighthValue.M();
            return result;
        }

        /// <summary>
        /// This M is LKG's own method and calls M on ninthValue, so it is not recursive.
        /// </summary>
        public string M()
        {
            string result = ninthValue.M();
            return result;
        }

        public Object Clone()
        {
            // MemberwiseClone copies field references, so calling F on the clone also reaches the
            // original's eee objects.
            Object result = MemberwiseClone();
            return result;
        }
    }
}
