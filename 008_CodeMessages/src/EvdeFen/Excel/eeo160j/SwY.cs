/*
 * Statement node that consumes one token, stores the text from g(), and hands itself with the
 * tokenizer to SQl.V. A returns the stored text. yU creates a copy through the private
 * statements-only constructor and yE, which copies the base state and the text. The visitor hook
 * yN is empty.
 */
using EvdeFen.Excel.eh2vyj1c_yaf;
using EvdeFen.Excel.rdymg18b_kuo;
using EvdeFen.Excel.ob9ix76k_sEC;
namespace EvdeFen.Excel.eeo160j
{
    internal class SwY : SOS
    {
        private string text;

        public SwY(Scp tokenizer, SSw statements) : base(statements)
        {
            tokenizer.l();
            text = tokenizer.g();
            SQl.V(this, tokenizer);
        }

        private SwY(SSw statements) : base(statements)
        {
        }

        public string A()
        {
            string result = text;
            return result;
        }

        public override void yN(eO visitor)
        {
        }

        public override object yU()
        {
            SwY swY = new SwY((SSw)null);
            swY.yE(this);
            return swY;
        }

        protected override void yE(SOS source)
        {
            base.yE(source);
            SwY swY = (SwY)(object)source;
            text = swY.text;
        }
    }
}
