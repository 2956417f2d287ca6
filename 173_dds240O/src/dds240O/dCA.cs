using System.Diagnostics.CodeAnalysis;

namespace dds240O
{
    // -------------------------------------------------------------------------
    internal sealed class dCA 
    {
        public dCs F;

        // Polynomial hash stuff
        public dCn[] p; // Polynomial hash key: An array of 64-bit elements
        public dCn[] g; // Polynomial hash accumulators

        // UH Stuff
        public dCn[] K; // Inner-product hash key
        /// <summary>
        /// Holds 4 bytes per stream; IpHash XORs it into the low 32 bits of each result.
        /// </summary>
        public byte[] v; // Final key XOR mask table: An array of 32-bit elements
        
        // Other stuff
        public int O; // The number of message bytes processed so far
    
        /// <summary>
        /// wordSize is the stream count, 1 to 4. K holds four inner-product keys per stream.
        /// </summary>
        public dCA(int wordSize)
        {
            F = new dCs(wordSize);

            p = new dCn[wordSize];
            g = new dCn[wordSize];
            for (int i = 0; i < wordSize; i++)
            {
                p[i] = new dCn();
                g[i] = new dCn();
            }

            // UH Stuff
            K = new dCn[wordSize * 4];
            for (int i = 0; i < wordSize * 4; i++)
            {
                K[i] = new dCn();
            }


            v = new byte[wordSize * 4];
            O = 0;
        }

    } // class
}// Namespace
