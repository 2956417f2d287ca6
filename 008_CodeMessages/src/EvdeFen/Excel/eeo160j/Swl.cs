/*
 * Column entry backed by a SwD operator expression, optionally named, with the name used as both
 * name and alias. yK and yz delegate to the expression, giving false and SQc.C() when it is null
 * or its yK is false. Equals(string) returns false for every input. SW is true when e() is
 * non-null. yU rebuilds the entry from H() and the same expression object, then calls yK(this) on
 * the new entry.
 */
using EvdeFen.Excel.eh2vyj1c_yaf;
using EvdeFen.Excel.rdymg18b_kuo;
using EvdeFen.Excel.ob9ix76k_sEC;
namespace EvdeFen.Excel.eeo160j
{
    internal sealed class Swl : SOY, SGB
    {
        private readonly SwD expression;

        public Swl(SwD expression) : base((string)null, (string)null)
        {
            this.expression = expression;
        }

        public Swl(string name, SwD expression) : base(name, name)
        {
            this.expression = expression;
        }

        public override SOV SB()
        {
            SOV result = expression;
            return result;
        }

        public override bool Equals(string other)
        {
            bool result = false;
            return result;
        }

        public override bool yK()
        {
            bool result = expression != null && expression.yK();
            return result;
        }

        public override SQc yz()
        {
            if (yK())
            {
                return expression.yz();
            }
            return SQc.C();
        }

        public override object yU()
        {
            Swl swl = new Swl(this.H(), expression);
            swl.yK(this);
            return swl;
        }

        public override bool SW()
        {
            bool result;
            if (e() != null)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }
    }
}
