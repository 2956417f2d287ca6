/*
 * Holds nine ResettableText slots plus a count. Each Read method returns one slot's L() result,
 * ClearAll calls E() on every slot and zeroes the count, and Clone makes a shallow copy. No slot
 * is read or changed by another slot's method.
 */
using System;

namespace ApiScript.Translation
{
    internal sealed class TextSlotBank : ICloneable
    {
        private int count;
        /// <summary>
        /// Calls E() on all nine slots in field order and sets count to zero between the fourth and
        /// fifth slots, and nothing in this class depends on where that assignment sits.
        /// </summary>
        public void ClearAll()
        {
            firstText.E();
            secondText.E();
            thirdText.E();
            fourthText.E();
            count = 0;
            fifthText.E();
            sixthText.E();
            seventhText.E();
            eighthText.E();
            ninthText.E();
        }

        public string ReadFirstText()
        {
            string c = firstText.L();
            return c;
        }

        public string ReadSecondText()
        {
            string c = secondText.L();
            return c;
        }

        public string ReadThirdText()
        {
            string c = thirdText.L();
            return c;
        }

        public string ReadFourthText()
        {
            string c = fourthText.L();
            return c;
        }

        /// <summary>
        /// Returns count, which starts at zero and which ClearAll sets back to zero.
        /// </summary>
        public int GetCount()
        {
            int c = count;
            return c;
        }

        public string ReadFifthText()
        {
            string c = fifthText.L();
            return c;
        }

        public string ReadSixthText()
        {
            string c = sixthText.L();
            return c;
        }

        public string ReadSeventhText()
        {
            string c = seventhText.L();
            return c;
        }

        public string ReadEighthText()
        {
            string c = eighthText.L();
            return c;
        }

        public string ReadNinthText()
        {
            string c = ninthText.L();
            return c;
        }

        /// <summary>
        /// MemberwiseClone copies each field's value into a new instance without running the field
        /// initializers, so the clone gets no fresh ResettableText from them.
        /// </summary>
        public object Clone()
        {
            object c = MemberwiseClone();
            return c;
        }

        /// <summary>
        /// Each slot comes from its field initializer when a TextSlotBank is constructed, and
        /// ReadFirstText through ReadNinthText each read one of these in the same order.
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
