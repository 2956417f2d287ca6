/*
 * Accumulates every row passed to ME in cmn; x, F and H start as empty strings.
 */
namespace dno200d {

    internal class ResultCollector : eAA, qj {

        public string x = "";
        public string F = "";
        public string H = "";

        public ResultCollector()
        {
        }

        public void ME(whK b)
        {
            this.cmn.Add(b);
        }
    }
}
