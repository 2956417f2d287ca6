/*
 * Narrows a search over REc values to the odd offsets that survive a sieve. A bit array marks
 * excluded odd numbers: in the static SmallPrimes table bit i stands for 2i+1, and in a range
 * sieve it stands for start + 2i + 1. The private constructor sieves the small odd numbers once.
 * The range constructor walks SmallPrimes and marks every prime-th bit from a computed first bit.
 * FindProbablePrime then passes only the unmarked offsets to the candidate's H check.
 */
using System;
namespace fn240G
{
    internal sealed class PrimeSieve
    {
        /// <summary>
        /// One bit per odd number, 64 per long; a set bit means that number is excluded.
        /// </summary>
        private long[] bits;

        private int size;

        /// <summary>
        /// Builds the static table of small odd primes over 9600 bits. Bit 0, the number 1, is
        /// marked first. For each unmarked index, with prime 2*index+1, marking starts at bit index
        /// + prime, which is the number 3*prime. For 3 that is bit 4, the number 9, and each step
        /// of prime bits adds 2*prime, giving 15, 21 and so on.
        /// </summary>
        private PrimeSieve()
        {
            size = 9600;
            bits = new long[WordIndex(size - 1) + 1];
            this.MarkComposite(0);
            int index = 1;
            int prime = 3;
            for(; ; )
            {
                MarkMultiples(size, index + prime, prime);
                index = this.NextCandidate(size, index + 1);
                prime = 2 * index + 1;
                // Stops once NextCandidate finds no more unmarked bits or the prime reaches size.
                if(index > 0 && prime < size)
                {
                    continue;
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Sieves size odd numbers after start. For each small prime, offset is prime minus the
        /// value read from remainder after the K call. An even offset is bumped by prime so that it
        /// is odd, and marking begins at bit (offset-1)/2. E.g. prime 7 with a read value of 3
        /// gives offset 4, which is even, so it becomes 11 and marking starts at bit 5, then every
        /// seventh bit.
        /// </summary>
        internal PrimeSieve(REc start, int size)
        {
            bits = new long[WordIndex(size - 1) + 1];
            this.size = size;
            int offset = 0;
            int index = SmallPrimes.NextCandidate(SmallPrimes.size, offset);
            int prime = index * 2 + 1;
            RPg remainder = new RPg();
            RPg scratch = new RPg();
            for(; ; )
            {
                remainder.m(start.X);
                remainder.K(prime, scratch);
                offset = remainder.T[remainder.esl];
                offset = prime - offset;
                if(offset % 2 == 0)
                {
                    offset += prime;
                }
                MarkMultiples(size, (offset
                    - 1) / 2, prime);
                // Walks the whole SmallPrimes table, not just primes below size; the loop ends
                // when NextCandidate returns -1.
                index = SmallPrimes.NextCandidate(SmallPrimes.size, index + 1);
                prime = index * 2 + 1;
                if(index > 0)
                {
                    continue;
                }
                else
                {
                    break;
                }
            }
        }

        private static int WordIndex(int bit)
        {
            int word = Rgb.s(bit, 6);
            return word;
        }

        /// <summary>
        /// Only the low six bits of the index choose the bit within a word, so bit 70 maps to mask
        /// 1L &lt;&lt; 6.
        /// </summary>
        private static long BitMask(int bit)
        {
            long mask = 1L << (bit & 63);
            return mask;
        }

        private bool IsComposite(int bit)
        {
            int word = WordIndex(bit);
            bool composite = !((bits[word] & BitMask(bit)) == 0);
            return composite;
        }

        private void MarkComposite(int bit)
        {
            int word = WordIndex(bit);
            bits[word] |= BitMask(bit);
        }

        /// <summary>
        /// Returns the first unmarked bit from start onward, or -1 when start is not below limit or
        /// the scan finds none.
        /// </summary>
        private int NextCandidate(int limit, int start)
        {
            int current;
            int result;
            if(!(start < limit))
            {
                result = -1;
            }
            else
            {
                current = start;
                for(; ; )
                {
                    if(!IsComposite(current))
                    {
                        result = current;
                        break;
                    }
                    current++;
                    if(current < limit - 1)
                    {
                        continue;
                    }
                    else
                    {
                        result = -1;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Marks start, start+step and so on while below limit; a start already at or past limit
        /// marks nothing.
        /// </summary>
        private void MarkMultiples(int limit, int start, int step)
        {
            while(start < limit)
            {
                MarkComposite(start);
                start += step;
            }
        }

        /// <summary>
        /// Walks the bits in order and builds start + offset for each clear bit, where offset =
        /// 2*bit + 1 counted across words, so bit 0 gives start+1 and bit 64 gives start+129.
        /// Returns the first candidate that H accepts with the given certainty and random source,
        /// or null once every bit has been tried.
        /// </summary>
        internal REc FindProbablePrime(REc start, int certainty, Random random)
        {
            int offset = 1;
            for(int word = 0; word < bits.Length; word++)
            {
                // Inverted so that unmarked bits read as 1 when tested.
                long candidates = ~bits[word];
                for(int bit = 0; bit < 64; bit++)
                {
                    if((candidates & 1) == 1)
                    {
                        REc candidate = start.g(REc.V(offset));
                        if(candidate.H(certainty, random))
                        {
                            return candidate;
                        }
                    }
                    candidates = Rgb.o(candidates, 1);
                    offset += 2;
                }
            }
            return null;
        }

        /// <summary>
        /// Built once when the class is first used, and shared by every range sieve.
        /// </summary>
        private static PrimeSieve SmallPrimes = new PrimeSieve();
    }
}
