using System;
namespace App.Buffers
{
    #pragma warning disable

    internal sealed class ResettableValues:
    ICloneable
    {
        private int counter;

        /// <summary>
        /// Calls g on the fields in declaration order, zeroing the counter between the fourth and
        /// fifth; afterwards GetCounter returns 0.
        /// </summary>
        public void Reset()
        {
            this.firstText.g();
            this.secondText.g();
            this.thirdText.g();
            this.fourthText.g();
            this.counter = 0;
            this.fifthText.g();
            this.sixthText.g();
            this.seventhText.g();
            this.eighthText.g();
            this.ninthText.g();
        }

        public string GetFirstText()
        {
            string c;
            c = this.firstText.I();
            return c;
        }

        public string GetSecondText()
        {
            string c;
            c = this.secondText.I();
            return c;
        }
        
        public string GetThirdText()
        {
            string c;
            c = this.thirdText.I();
            return c;
        }

        public string GetFourthText()
        {
            string c;
            c = this.fourthText.I();
            return c;
        }

        /// <summary>
        /// The counter is 0 from construction and after each Reset.
        /// </summary>
        public int GetCounter()
        {
            int c;
            c = counter;
            return c;
        }

        public string GetFifthText()
        {
            string c;
            c = this.fifthText.I();
            return c;
        }

        public string GetSixthText()
        {
            string c;
            c = this.sixthText.I();
            return c;
        }
        
        public string GetSeventhText()
        {
            string c;
            c = this.seventhText.I();
            return c;
        }

        public string GetEighthText()
        {
            string c;
            c = this.eighthText.I();
            return c;
        }
        
        public string GetNinthText()
        {
            string c;
            c = this.ninthText.I();
            return c;
        }

        /// <summary>
        /// MemberwiseClone copies the field references and the counter value without running field
        /// initializers, so a Reset on either copy calls g on the shared ResettableText objects but
        /// zeroes only its own counter.
        /// </summary>
        public Object Clone()
        {
            Object c;
            c = this.MemberwiseClone();
            return c;
        }

        /// <summary>
        /// These initializers run for each constructed instance, so every new object gets nine
        /// separate ResettableText objects, while clones reuse their source's.
        /// </summary>
        private ResettableText firstText = new ResettableText();
        private ResettableText secondText = new ResettableText();
        private ResettableText thirdText = new ResettableText();
        private ResettableText fourthText = new ResettableText();
        private ResettableText fifthText = new ResettableText();
        private ResettableText sixthText = new ResettableText();
        private ResettableText seventhText = new ResettableText();
        private ResettableText eighthText = new ResettableText();
        private ResettableText ninthText = new ResettableText();
    }
}
