/*
 * Holds three independent string slots. The setters q, w and R write them, and the getters L, v
 * and h read them back in the same order. lp resets all three to null.
 */
namespace owo240q
{
    using ha = NBV;

    internal sealed class NBW : ha
    {
        private string firstValue;
        private string secondValue;
        private string thirdValue;

        public void lp()
        {
            firstValue = null;
            secondValue = null;
            thirdValue = null;
        }

        public void q(string value)
        {
            firstValue = value;
        }

        public void w(string value)
        {
            secondValue = value;
        }

        public void R(string value)
        {
            thirdValue = value;
        }

        public string L()
        {
            return firstValue;
        }

        public string v()
        {
            return secondValue;
        }

        public string h()
        {
            return thirdValue;
        }
    }
}
