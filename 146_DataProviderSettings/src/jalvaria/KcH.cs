/*
 * Forwards Pi and ra unchanged to a private KcD created with each instance and returns its
 * results.
 */
namespace jalvaria
{
    internal class KcH : ci
    {
        private KcD inner = new KcD();

        public override KHz<string> Pi()
        {
            KHz<string> result = this.inner.Pi();
            return result;
        }

        public override string ra(string text, YX context)
        {
            string result = this.inner.ra(text, context);
            return result;
        }
    }
}
