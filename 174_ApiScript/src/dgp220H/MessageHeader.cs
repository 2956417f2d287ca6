/*
 * Stores four integers in constructor order and returns them through getters: U gives the first, h
 * the second, S the third and v the fourth. No member here changes them after construction.
 */
namespace dgp220H {
    internal class MessageHeader {
        private int messageLength;
        private int requestId;
        private int responseId;
        private int opCode;
        public MessageHeader(int b, int c, int d, int f) {
            messageLength = b;
            requestId = c;
            responseId = d;
            opCode = f;
        }
        public int U() {
            return messageLength;
        }
        public int h() {
            return requestId;
        }
        public int S() {
            return responseId;
        }
        public int v() {
            return opCode;
        }
    }
}
