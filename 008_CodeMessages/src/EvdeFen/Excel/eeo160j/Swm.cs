/*
 * Swc subclass whose constructors set the verb text C to "INSERT" after either base constructor
 * has run, so m reports INSERT; all parsing is inherited.
 */
using EvdeFen.Excel.eh2vyj1c_yaf;
using EvdeFen.Excel.rdymg18b_kuo;
using EvdeFen.Excel.ob9ix76k_sEC;
namespace EvdeFen.Excel.eeo160j
{
    internal class Swm : Swc
    {
        public Swm(SSw statements) : base(statements)
        {
            C = "INSERT";
        }

        public Swm(Scp tokenizer, SSw statements) : base(tokenizer, statements)
        {
            C = "INSERT";
        }
    }
}
