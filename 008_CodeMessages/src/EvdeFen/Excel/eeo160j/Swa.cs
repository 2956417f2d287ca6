/*
 * Statement node built by consuming one token, keeping the tokenizer's g() text and then calling
 * SQl.V with itself and the tokenizer. Sy returns the text. Cloning goes through yU, which creates
 * an instance with a null statement set, and yE, which copies the base state and the text.
 */
using EvdeFen.Excel.eh2vyj1c_yaf;
using EvdeFen.Excel.rdymg18b_kuo;
using EvdeFen.Excel.ob9ix76k_sEC;
namespace EvdeFen.Excel.eeo160j
{
    internal class Swa : SOS
    {
        private string text;

        public Swa(Scp tokenizer, SSw statements) : base(statements)
        {
            tokenizer.l();
            text = tokenizer.g();
            SQl.V(this, tokenizer);
        }

        private Swa(SSw statements) : base(statements)
        {
        }

        public override void yN(eO visitor)
        {
        }

        public string Sy()
        {
            string result = text;
            return result;
        }

        public override object yU()
        {
            Swa swa = new Swa((SSw)null);
            swa.yE(this);
            return swa;
        }

        protected override void yE(SOS source)
        {
            base.yE(source);
            Swa swa = (Swa)(object)source;
            text = swa.text;
        }
    }
}
