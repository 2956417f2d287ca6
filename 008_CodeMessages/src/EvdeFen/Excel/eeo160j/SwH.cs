/*
 * Statement node that consumes one token, keeps the text returned by the tokenizer's g(), and then
 * passes itself and the tokenizer to SQl.V. l returns that text. yU clones by creating an instance
 * with a null statement set and letting yE copy the base state and the text. yN does nothing.
 */
using EvdeFen.Excel.eh2vyj1c_yaf;
using EvdeFen.Excel.rdymg18b_kuo;
using EvdeFen.Excel.ob9ix76k_sEC;
namespace EvdeFen.Excel.eeo160j
{
    internal class SwH : SOS
    {
        private string text;

        public SwH(Scp tokenizer, SSw statements) : base(statements)
        {
            tokenizer.l();
            text = tokenizer.g();
            SQl.V(this, tokenizer);
        }

        private SwH(SSw statements) : base(statements)
        {
        }

        public override void yN(eO visitor)
        {
        }

        public string l()
        {
            string result = text;
            return result;
        }

        public override object yU()
        {
            SwH swH = new SwH((SSw)null);
            swH.yE(this);
            return swH;
        }

        protected override void yE(SOS source)
        {
            base.yE(source);
            SwH swH = (SwH)(object)source;
            text = swH.text;
        }
    }
}
