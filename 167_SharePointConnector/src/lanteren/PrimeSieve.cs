/*
 * Builds bitmap sieves over odd offsets and uses them to search upward from a start value for a
 * probable prime. A shared Default sieve, built once, marks odd composites, so its clear bits are
 * odd primes. A per-start sieve takes each of those primes and marks a stride of its own bits from
 * a position computed from start. FindProbablePrime then tests only the bits left clear.
 */
using System;

namespace lanteren {
internal sealed class PrimeSieve {
    private long[] bits;

    private int limit;


    /// <summary>
    /// Bit i stands for 2i+1, and bit 0 (the number 1) is set first. For a clear i, p = 2i+1 marks
    /// from index i+p = 3i+1, which stands for 3p, and then every p-th bit. For example, p = 3
    /// marks bits 4, 7 and 10, which stand for 9, 15 and 21.
    /// </summary>
    private PrimeSieve() {
        limit = 9600;
        bits = new long[WordIndex(limit - 1) + 1];
        Set(0);
        int index = 1;
        int prime = 3;
        bool more;
        do {
            MarkMultiples(limit, index + prime, prime);
            index = NextClear(limit, index + 1);
            prime = 2 * index + 1;
            more = index > 0 && prime < limit;
        }
        while (more);
    }

    /// <summary>
    /// Bit i pairs with offset 2i+1 from start in FindProbablePrime.
    /// </summary>
    internal PrimeSieve(Osv start, int size) {
        bits = new long[WordIndex(size - 1) + 1];
        limit = size;
        int offset = 0;
        int index = Default.NextClear(Default.limit, offset);
        int prime = index * 2 + 1;
        OWK value = new OWK();
        OWK work = new OWK();
        bool more;
        do {
            value.B(start.A);
            value.r(prime, work);
            offset = value.a[value.i];
            // With r read from value.a[value.i], the distance is prime - r, plus prime when that
            // is even. Example: prime 3 and r 1 give 2, which becomes 5, so bit 2 and every third
            // bit after it are marked.
            offset = prime - offset;
            if (offset % 2 == 0) {
                offset += prime;
            }

            MarkMultiples(size, (offset - 1) / 2, prime);
            index = Default.NextClear(Default.limit, index + 1);
            prime = index * 2 + 1;
            more = index > 0;
        }
        while (more);
    }

    private static int WordIndex(int index) {
        int word = nJA.T(index, 6);
        return word;
    }

    private static long BitMask(int index) {
        // The low six bits pick the bit within a 64-bit word.
        long mask = 1L << (index & 63);
        return mask;
    }

    private bool IsSet(int index) {
        int word = WordIndex(index);
        bool set = !((bits[word] & BitMask(index)) == 0L);
        return set;
    }

    private void Set(int index) {
        int word = WordIndex(index);
        bits[word] |= BitMask(index);
    }

    private int NextClear(int size, int start) {
        if (start >= size) {
            return -1;
        }

        int index = start;
        do {
            if (!IsSet(index)) {
                return index;
            }

            index++;
        }
        while (index < size - 1);
        return -1;
    }

    private void MarkMultiples(int size, int start, int step) {
        while (start < size) {
            Set(start);
            start += step;
        }
    }

    /// <summary>
    /// Bit b of word w pairs with offset 2(64w+b)+1. The first candidate passing
    /// candidate.j(certainty, random) is returned; if none passes, the result is null.
    /// </summary>
    internal Osv FindProbablePrime(Osv start, int certainty, System.Random random) {
        int offset = 1;
        for (int word = 0; word < bits.Length; word++) {
            long free = ~bits[word];
            for (int bit = 0; bit < 64; bit++) {
                if ((free & 1L) == 1L) {
                    Osv candidate = start.r(Osv.j(offset));
                    if (candidate.j(certainty, random)) {
                        return candidate;
                    }
                }

                free = nJA.d(free, 1);
                offset += 2;
            }
        }

        return null;
    }

    private static PrimeSieve Default = new PrimeSieve();
}
}
