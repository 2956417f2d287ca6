/*
 * Reuses the Egc statement with its inherited d field set to "UPSERT" in both constructors, and
 * the scanner constructor passes straight to Egc. lG clones through an empty instance and Sy.
 */
using sx1653;


using EvdeFen.ODBCm.amazonS3;
using sx3082;

namespace sx230X
{
    public class Epx : Egc
    {
        public Epx(IU schema) : base(schema)
        {
            this.d = "UPSERT";
        }
        public Epx(ERs scanner, IU schema) : base(scanner, schema)
        {
            this.d = "UPSERT";
        }

        public override object lG()
        {
            Epx t = new Epx((IU)null);
            t.Sy(this);
            object e = t;
            return e;
        }
    }
}
