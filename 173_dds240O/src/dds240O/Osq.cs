/*
 * Runs an inner operation and then reports what it produced. Mp passes this object to a.Of as the
 * zz callback, and Kp adds each OWV it receives to rows. Afterwards C writes an @affectedrows row,
 * and g writes one output row per collected record.
 */
using dds240O;

namespace dds240O
{
    internal class Osq : AU, zz
    {
        private readonly bool reportOneWhenEmpty;

        private AU inner;

        private LCd<OWV> rows;

        public void Mp(OOg a)
        {
            OWV b = LFU.g();
            jd.EE(a.eD(), b, false);
            b.rV("FromRecordsAffected", "true");
            a.Of(this.inner, b, (zz)this);
            // When reportOneWhenEmpty is set and no rows were collected, the reported count is 1
            // instead of 0.
            bool c = !this.reportOneWhenEmpty || this.rows.jD() != 0;

            if (!c)
            {
                Osq.C(a, 1);
            }
            else
            {
                Osq.C(a, this.rows.jD());
            }
            Osq.g(a, this.rows);
        }

        public static void g(OOg a, LCd<OWV> b)
        {
            using (Okz<OWV> c = b.a())
            {
                while (c.MoveNext())
                {
                    OWV d = c.Current;
                    Osj.Y(d, a.eM());
                    a.ej();
                }
            }
        }

        public static void C(OOg a, int b)
        {
            OWV e = a.eM();
            e.rV("@affectedrows", string.Concat(b));
            a.ej();
        }

        public string MO()
        {
            string text = null;
            return text;
        }

        public void Kp(OWV a)
        {
            this.rows.Add(a);
        }
    }
}
