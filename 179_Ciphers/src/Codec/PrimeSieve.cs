/*
 * Builds a table of small odd primes once by trial division. It then sieves a window of at most
 * 32768 positions placed by two bounds and a step, and each small prime marks the positions it
 * rules out. NextPrime hands out values for unmarked positions in order, using index as its
 * cursor. When the window is used up, it moves the start bound past the window and refills, or
 * returns null once the end check fails.
 */
namespace Codec
{
    using System.Drawing;
    using System.Security.Cryptography;

    internal sealed class PrimeSieve
    {
        private bool[] sieve;
        private BitReader step;
        private int[] smallPrimes;
        private Block40.StateHolder bounds = new Block40.StateHolder();
        private int index;

        public PrimeSieve(BitReader start, BitReader end, BitReader step)
        {
            this.smallPrimes = new int[0xdaf];
            this.bounds.Ⴈ = start;
            this.bounds.Ⴀ = end;
            this.step = step;
            this.index = 0;
            this.InitSmallPrimes();
            this.FillSieve();
        }

        private void InitSmallPrimes()
        {
            int limit = 1;
            int count = 0;
            // Index 0 holds 1, so trial division starts at divisor 1. The number 2 is never stored
            // because only odd candidates are tried.
            this.smallPrimes[count++] = 1;
            for (int candidate = 3; candidate <= 0x7fcf; candidate += 2)
            {
                int divisor = 1;
                while (divisor < limit && candidate % this.smallPrimes[divisor] != 0)
                {
                    divisor++;
                }
                if (divisor == limit)
                {
                    this.smallPrimes[count] = candidate;
                    // Only indices 1 to 53 ever serve as divisors, and limit lags one behind
                    // count. For example, after 5 is stored limit is 2, so 7 is tested only
                    // against 3, while 9 fails because 9 % 3 == 0.
                    limit = (0x36 < count) ? 0x36 : count;
                    count++;
                }
            }
        }

        public BitReader NextPrime()
        {
            int position = this.index;
            while (position < this.sieve.Length && this.sieve[position])
            {
                position++;
            }
            this.index = position;
            if (this.index != this.sieve.Length)
            {
                this.index++;
                // The cursor is already past the returned position, so the next call resumes after
                // it.
                return this.bounds.Ⴈ.ႳႥ(this.step.ႳႰ(BitReader.ႳႭ(this.index - 1)));
            }
            this.bounds.Ⴈ = this.bounds.Ⴈ.ႳႥ(this.step.ႳႰ(BitReader.ႳႭ(this.sieve.Length)));
            if (this.bounds.Ⴈ.ႤႳ(this.bounds.Ⴀ) <= 0)
            {
                this.index = 0;
                this.FillSieve();
                return this.NextPrime();
            }
            return null;
        }

        private void FillSieve()
        {
            if (MelmeTro.core.j2cs.DotNetOutputStream.Ⴍ<object, object>(this.step, 0, '\u038E', 0x383))
            {
                throw new CryptographicException(MelmeTro.core.ConfigSetting.Ⴅ(0, 233233500, typeof(ResourceTable)));
            }
            int length = this.bounds.Ⴀ.ႳႨ(this.bounds.Ⴈ).ႳႤ(this.step).ႳႥ(BitReader.Ⴃ).ႤႷ();
            if (length >= 0x8000)
            {
                // Caps the window at 32768 entries, and the refills in NextPrime cover longer
                // ranges.
                length = 0x8000;
            }
            this.sieve = new bool[length];
            for (int i = 0; i < 0xdaf; i++)
            {
                BitReader inverse = this.step.ႨႳ(BitReader.ႳႭ(this.smallPrimes[i]));
                this.MarkMultiples(this.sieve, this.smallPrimes[i], this.bounds.Ⴈ, this.step, inverse.ႤႷ());
            }
        }

        static PrimeSieve()
        {
            PacketCodec.RegisterResourceResolver();
        }

        private void MarkMultiples(bool[] marks, int prime, BitReader start, BitReader step, int inverse)
        {
            if (inverse <= 0)
            {
                return;
            }
            BitReader remainder = start.ႳႼ(BitReader.ႳႭ(prime));
            // For example, prime 3 with remainder 1 and inverse 2 gives (3 - 1) * 2 % 3 = 1, so
            // positions 1, 4, 7 and so on are marked.
            int offset = (prime - remainder.ႤႷ()) * inverse % prime;
            if ((start.ႤႭ() + 0x1f) / 0x20 <= 1 && start.ႳႥ(step.ႳႰ(BitReader.ႳႭ(offset))).ႤႷ() == prime)
            {
                offset += prime;
            }
            while (offset < this.sieve.Length)
            {
                marks[offset] = true;
                offset += prime;
            }
        }

        internal static int ComputeOffset(ref Point point, int key1, short key2)
        {
            if (((key2 ^ key1) - 0x30) == 0)
            {
                return point.Y;
            }
            return 15;
        }
    }
}
