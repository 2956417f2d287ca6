/*
 * Builds its text from an mT made from this instance and its current Index.
 */
namespace JiraConnector {
    internal class CounterView : Hw {
        /// <summary>
        /// Read on each ToString call, so changes show in later text.
        /// </summary>
        internal int Index = 1;
        internal CounterView() {
        }
        public override string ToString() {
            mT a = new mT((Hw)this, Index);
            string b = a.ToString();
            return b;
        }
    }
}
