namespace OfxStatements {
    /**
     * Class ObjectPair, inherits PairBase
     */
    internal class ObjectPair : PairBase {
        /**
         * Constructor ObjectPair
         * @param aa object - Input a
         * @param ab object - Input b
         */
        public ObjectPair (object aa, object ab) : base(aa, ab) {
        }
    }
}
