/*
 * Statement node that consumes one token and takes the k of the token from r() as blz, with a new
 * SQG over it in h. It then keeps the text from g() and passes itself to SQl.V. d returns that
 * text. yU clones through a statements-free instance and yE, and yN does nothing.
 */
using EvdeFen.Excel.eh2vyj1c_yaf;
using EvdeFen.Excel.rdymg18b_kuo;
using EvdeFen.Excel.ob9ix76k_sEC;
namespace EvdeFen.Excel.eeo160j
{
    internal class SwV : SOS
    {
        private string text;

        public SwV(Scp tokenizer, SSw statements) : base(statements)
        {
            tokenizer.l();
            blz = tokenizer.r().k;
            h = new SQG(blz);
            text = tokenizer.g();
            SQl.V(this, tokenizer);
        }

        private SwV(SSw statements) : base(statements)
        {
        }

        public string d()
        {
            string result = text;
            return result;
        }

        public override object yU()
        {
            SwV swV = new SwV((SSw)null);
            swV.yE(this);
            return swV;
        }

        protected override void yE(SOS source)
        {
            base.yE(source);
            SwV swV = (SwV)(object)source;
            text = swV.text;
        }

        public override void yN(eO visitor)
        {
        }
    }
}
