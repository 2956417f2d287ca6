/*
 * Keeps nine TextSlot fields and an integer count for a session, exposing each slot through a
 * getter that returns its o() result and the count through CurrentCount. ResetAll calls n() on
 * every slot and zeroes count, and Clone makes a shallow copy.
 */
using System;

namespace App.Session {
    internal sealed class SessionState : ICloneable {

        private TextSlot firstText = new TextSlot();
        private TextSlot secondText = new TextSlot();
        private TextSlot thirdText = new TextSlot();
        private TextSlot fourthText = new TextSlot();
        /// <summary>
        /// Inside this class, only ResetAll assigns this field.
        /// </summary>
        private int count = 0;
        private TextSlot fifthText = new TextSlot();
        private TextSlot sixthText = new TextSlot();
        private TextSlot seventhText = new TextSlot();
        private TextSlot eighthText = new TextSlot();
        private TextSlot ninthText = new TextSlot();

        public void ResetAll() {
            firstText.n();
            secondText.n();
            thirdText.n();
            fourthText.n();
            count = 0;
            fifthText.n();
            sixthText.n();
            seventhText.n();
            eighthText.n();
            ninthText.n();
        }

        /// <summary>
        /// All nine text getters follow this shape and differ only in which slot they read.
        /// </summary>
        public string FirstText() {
            string result = firstText.o();
            
            return result;
        }

        public string SecondText() {
            string result = secondText.o();
            
            return result;
        }

        public string ThirdText() {
            string result = thirdText.o();
            
            return result;
        }

        public string FourthText() {
            string result = fourthText.o();
            
            return result;
        }

        public int CurrentCount() {
            int result = count;
            
            return result;
        }

        public string FifthText() {
            string result = fifthText.o();
            
            return result;
        }

        public string SixthText() {
            string result = sixthText.o();
            
            return result;
        }

        public string SeventhText() {
            string result = seventhText.o();
            
            return result;
        }

        public string EighthText() {
            string result = eighthText.o();
            
            return result;
        }

        public string NinthText() {
            string result = ninthText.o();
            
            return result;
        }

        /// <summary>
        /// MemberwiseClone copies field references, so clone and original share the same nine
        /// TextSlot objects while count is copied by value. ResetAll on either one calls n() on the
        /// shared slots but zeroes only its own count.
        /// </summary>
        public object Clone() {
            object result = this.MemberwiseClone();

            return result;
        }
    }
}
