/*
 * Returns a double in [0, 1) from a newly built System.Random. Calls without a seed seed it from
 * IFD.P(). RAND(seed) uses the given integer, so equal seeds give equal values.
 */
using System;
using ue240u;

namespace ue240u
{
    internal class RandFunction : Clr
    {
        // RAND([seed])
        public RandFunction() : base("RAND", 8, 0, 1)
        {
        }

        public override object Sh(CNH a, object[] b)
        {
            n(b);
            object value;
            if (b.Length == 0)
            {
                value = NextRandom();
            }
            else
            {
                int num = Clr.K.SJ(b[0], 0);
                value = RandomFromSeed(num);
            }

            return value;
        }

        public override bool wM()
        {
            return false;
        }

        private double NextRandom()
        {
            return RandomFromSeed(IFD.P());
        }

        private double RandomFromSeed(long seed)
        {
            // The long seed is narrowed to int before it reaches the Random constructor.
            Random random = new Random((int)seed);
            double value = random.NextDouble();
            return value;
        }
    }
}
