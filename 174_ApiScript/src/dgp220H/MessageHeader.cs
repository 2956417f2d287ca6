namespace dgp220H {
    /// <summary>
    /// Holds four ints given at construction, each returned unchanged by its own getter.
    /// </summary>
    internal class MessageHeader {
        private int firstValue;
        private int secondValue;
        private int thirdValue;
        private int fourthValue;
        public MessageHeader(int b, int c, int d, int f) {
            firstValue = b;
            secondValue = c;
            thirdValue = d;
            fourthValue = f;
        }
        public int U() {
            return firstValue;
        }
        public int h() {
            return secondValue;
        }
        public int S() {
            return thirdValue;
        }
        public int v() {
            return fourthValue;
        }
    }
}
