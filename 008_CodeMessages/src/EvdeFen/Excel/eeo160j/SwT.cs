/*
 * Statement node holding one query text. The tokenizer constructor consumes one token, requires
 * the QUERY keyword through b, and keeps the text from g(), which Sy returns; it does not call
 * SQl.V. The public statements-only constructor leaves the text null. yU uses that constructor and
 * then lets yE copy the base state and the text.
 */
using EvdeFen.Excel.eh2vyj1c_yaf;
using EvdeFen.Excel.rdymg18b_kuo;
using EvdeFen.Excel.ob9ix76k_sEC;
namespace EvdeFen.Excel.eeo160j
{
    internal class SwT : SOS
    {
        private string queryText;

        public SwT(SSw statements) : base(statements)
        {
        }

        public string Sy()
        {
            string result = queryText;
            return result;
        }

        public override void yN(eO visitor)
        {
        }

        public SwT(Scp tokenizer, SSw statements) : base(statements)
        {
            tokenizer.l();
            tokenizer.b("QUERY");
            queryText = tokenizer.g();
        }

        public override object yU()
        {
            SwT swT = new SwT((SSw)null);
            swT.yE(this);
            return swT;
        }

        protected override void yE(SOS source)
        {
            base.yE(source);
            SwT swT = (SwT)(object)source;
            queryText = swT.queryText;
        }
    }
}
