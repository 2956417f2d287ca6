namespace SalesforceConnector {
    /// <summary>
    /// Holds nine string-valued slots plus an integer counter, each read through its own getter,
    /// while Reset and Clone act on all of them together.
    /// </summary>
    internal sealed class SessionState : System.ICloneable {
        private int counter;
        /// <summary>
        /// Calls V on all nine slots in field order and sets counter back to zero.
        /// </summary>
        public void Reset() {
            firstSlot.V();
            secondSlot.V();
            thirdSlot.V();
            fourthSlot.V();
            counter = 0;
            fifthSlot.V();
            sixthSlot.V();
            seventhSlot.V();
            eighthSlot.V();
            ninthSlot.V();
        }

        /// <summary>
        /// Each Get...Value method returns what H gives for its own slot, with no check or
        /// conversion; this one reads firstSlot.
        /// </summary>
        public string GetFirstValue() {
            string b = firstSlot.H();

            return b;
        }

        public string GetSecondValue() {
            string b = secondSlot.H();

            return b;
        }

        public string GetThirdValue() {
            string b = thirdSlot.H();

            return b;
        }

        public string GetFourthValue() {
            string b = fourthSlot.H();

            return b;
        }

        /// <summary>
        /// Returns the plain counter field, which Reset sets to zero.
        /// </summary>
        public int GetCounter() {
            int b = counter;

            return b;
        }

        public string GetFifthValue() {
            string b = fifthSlot.H();

            return b;
        }

        public string GetSixthValue() {
            string b = sixthSlot.H();

            return b;
        }

        public string GetSeventhValue() {
            string b = seventhSlot.H();

            return b;
        }

        public string GetEighthValue() {
            string b = eighthSlot.H();

            return b;
        }

        public string GetNinthValue() {
            string b = ninthSlot.H();

            return b;
        }

        /// <summary>
        /// MemberwiseClone copies each field as it stands, so counter is duplicated, and if
        /// ValueSlot is a class both objects refer to the same nine slots.
        /// </summary>
        public object Clone() {
            object b = MemberwiseClone();

            return b;
        }

        /// <summary>
        /// Every slot is created with the object, so the getters never meet a null field.
        /// </summary>
        private ValueSlot firstSlot = new ValueSlot();
        private ValueSlot secondSlot = new ValueSlot();
        private ValueSlot thirdSlot = new ValueSlot();
        private ValueSlot fourthSlot = new ValueSlot();
        private ValueSlot fifthSlot = new ValueSlot();
        private ValueSlot sixthSlot = new ValueSlot();
        private ValueSlot seventhSlot = new ValueSlot();
        private ValueSlot eighthSlot = new ValueSlot();
        private ValueSlot ninthSlot = new ValueSlot();
    }
}
