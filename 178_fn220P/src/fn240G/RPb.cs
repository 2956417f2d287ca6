/*
 * Holds one DSA key as a native key handle together with the DSAParameters last imported or
 * exported, and moves between the two forms through REX calls. J turns parameters into a key blob,
 * using the FIPS 186-2 layout for a 512–1024-bit prime and the 186-3 layout up to 3072 bits, and
 * imports it. N instead creates a fresh key when no handle exists and reads its parameters back
 * through ExportParameters, which parses both layouts. fk and fW sign and verify with whatever key
 * the handle holds, so J or N must run first, and nonzero statuses end in CheckResult, which
 * throws ORS.
 */
using System;
using System.Security.Cryptography;
using System.Security;
using System.Runtime.ConstrainedExecution;

namespace fn240G
{
    internal sealed class RPb : ROg
    {
        /// <summary>
        /// Zero means no key: fk and fW throw on zero, and N uses it to decide whether to create a
        /// key.
        /// </summary>
        private IntPtr keyHandle = IntPtr.Zero;
        /// <summary>
        /// Set by J from the caller's input and overwritten by each export in N, so kk returns
        /// whichever of the two happened last.
        /// </summary>
        private DSAParameters dsaParameters = new DSAParameters();
        private static string algorithmName = "DSA";

        public void Ok(DSAParameters g)
        {
            this.J(g);
        }

        /// <summary>
        /// Releases the handle and drops every parameter array and the counter; fk and fW then
        /// throw until J or N runs again.
        /// </summary>
        public void kO()
        {
            //free the key handle
            if (keyHandle != IntPtr.Zero)
            {   
                REX.U(ref this.keyHandle);
                this.keyHandle = IntPtr.Zero;
            }

            dsaParameters.P = null;
            dsaParameters.Q = null;
            dsaParameters.G = null;
            dsaParameters.Y = null;
            dsaParameters.X = null;
            dsaParameters.J = null;
            dsaParameters.Seed = null;
            dsaParameters.Counter = 0;
        }

        public DSAParameters kk()
        {
            // DSAParameters is a struct, so this copies its fields, but the byte arrays inside are
            // still the ones held by this object.
            DSAParameters g = dsaParameters;
            return g;
        }

        public DSAParameters OW(int K)
        {
            // Passes true, so the export includes the private value X.
            DSAParameters g = this.N(K, true);
            return g;
        }

        public void J(DSAParameters iDsaParameters)
        {
            UInt32 ret = 0;
            // The caller's struct is stored first and Rgb.ly works on the stored copy; every later
            // read of P, Q, Seed and X uses that stored value.
            this.dsaParameters = iDsaParameters;
            Rgb.ly(ref this.dsaParameters);

            IntPtr ghandle = IntPtr.Zero;
            byte[] apszAlgIdPs;
            string iFlag;

            //free the key handle
            if (keyHandle != IntPtr.Zero)
            {
                REX.U(ref this.keyHandle);
                this.keyHandle = IntPtr.Zero;
            }
                
            //open the key storage provider
            ret = REX.U(out ghandle, REX.e, 0);
            // CheckResult throws for any nonzero status, so execution only continues with an open
            // provider handle.
            if (ret != 0)
                CheckResult(ret);

            //construct the key BLOB
            ARw blobWriter = new ARw();

            //check the key length
            int iKeySize = this.dsaParameters.P.Length * 8;
            // Size comes from P's byte length: a 128-byte P gives 1024 and takes the 186-2 layout,
            // a 256-byte P gives 2048 and takes the 186-3 layout, and anything under 512 or over
            // 3072 bits throws.
            if (iKeySize >= 512 && iKeySize <= 1024)
            {
                //FIPS 186-2 key blob (up to 1024 bits)
                if (this.dsaParameters.X != null && this.dsaParameters.X.Length > 0)
                {
                    //public+private 
                    apszAlgIdPs = RED.erm;
                    // iFlag names the blob type passed to the import; ExportParameters uses the
                    // same pair, RED.eru when private data is wanted and RED.erv otherwise.
                    iFlag = RED.eru;
                }
                else
                {
                    //public-only
                    apszAlgIdPs = RED.erl;
                    iFlag = RED.erv;
                }
                //magic constant
                blobWriter.e(apszAlgIdPs);
                //key length
                blobWriter.e(ARH.Ht(iKeySize / 8, 4));

                //write seed
                if (this.dsaParameters.Seed != null && this.dsaParameters.Seed.Length > 0)
                {
                    //counter
                    blobWriter.e(ARH.He(this.dsaParameters.Counter, 4));
                    //seed
                    blobWriter.e(this.dsaParameters.Seed);
                }
                else
                {
                    // If no seed is available, write a counter of 0xFFFFFFFF.
                    blobWriter.e(new byte[] { 255, 255, 255, 255 });
                    // Fill the seed with 0xFF.
                    for (int j = 0; j < this.dsaParameters.Q.Length; j++)
                    {
                        // Q.Length bytes of 0xFF stand in for the seed so the blob keeps its fixed
                        // shape; ExportParameters drops the seed again when the counter reads back
                        // as -1.
                        blobWriter.t(255);
                    }
                }

                //write DSA paramters - Q P G and Y
                blobWriter.e(this.dsaParameters.Q);
                // Q, P, G, Y is the order ExportParameters reads back; its 186-2 parse takes 20
                // bytes each for seed, Q and X, so this layout expects Q and Seed of that size.
                blobWriter.e(this.dsaParameters.P);
                blobWriter.e(this.dsaParameters.G);
                blobWriter.e(this.dsaParameters.Y);

                // If we are writing out the private key.
                if (apszAlgIdPs == RED.erm)
                {
                    // The test above compares array references, which holds because apszAlgIdPs
                    // was assigned RED.erm itself; X goes last, after Y.
                    blobWriter.e(this.dsaParameters.X);
                }
            }
            else if (iKeySize > 1024 && iKeySize <= 3072)
            {
                //FIPS 186-3 key blob (up to 3072 bits)
                if (this.dsaParameters.X != null && this.dsaParameters.X.Length > 0)
                {
                    //public+private
                    apszAlgIdPs = RED.k;
                    iFlag = RED.eru;
                }
                else
                {
                    //public-only
                    apszAlgIdPs = RED.v;
                    iFlag = RED.erv;
                }

                //magic constant
                blobWriter.e(apszAlgIdPs);
                //bit length
                blobWriter.e(ARH.Ht(iKeySize / 8, 4));
                //always 1
                blobWriter.e(ARH.Ht(1L, 4));
                //always 1
                blobWriter.e(ARH.Ht(1L, 4));

                //write seed
                if (this.dsaParameters.Seed != null && this.dsaParameters.Seed.Length > 0)
                {
                    //seed length
                    blobWriter.e(ARH.Ht(this.dsaParameters.Seed.Length, 4));
                    //group size ( == q len)
                    blobWriter.e(ARH.Ht(this.dsaParameters.Q.Length, 4));
                    //counter
                    blobWriter.e(ARH.He(this.dsaParameters.Counter, 4));
                    //seed
                    blobWriter.e(this.dsaParameters.Seed);
                }
                else
                {
                    //seed length
                    blobWriter.e(ARH.Ht(this.dsaParameters.Q.Length, 4));
                    //group size (== q len)
                    blobWriter.e(ARH.Ht(this.dsaParameters.Q.Length, 4));
                    //counter of 0xFFFFFFFF
                    blobWriter.e(new byte[] { 255, 255, 255, 255 });
                    //seed filled with 0xFF
                    for (int j = 0; j < this.dsaParameters.Q.Length; j++)
                    {
                        // Without a seed the seed-length field was written as Q.Length, so exactly
                        // that many 0xFF bytes follow the all-0xFF counter and the lengths the
                        // parser reads match the bytes present.
                        blobWriter.t(255);
                    }
                }

                //write DSA parameters - Q P G and Y
                blobWriter.e(this.dsaParameters.Q);
                blobWriter.e(this.dsaParameters.P);
                blobWriter.e(this.dsaParameters.G);
                blobWriter.e(this.dsaParameters.Y);

                if (apszAlgIdPs == RED.k)
                {
                    blobWriter.e(this.dsaParameters.X);
                }
            }
            else
            {
                // Reached for a P shorter than 64 bytes or longer than 384 bytes.
                throw new ORS("Inner Error: Unsupported key size");
            }

            try
            {
                // Imports the assembled blob into this.keyHandle through the provider opened
                // above; the finally releases the provider handle whether or not the import
                // succeeds, while the key handle stays with the object.
                ret = REX.c(ghandle, IntPtr.Zero, iFlag, IntPtr.Zero, out this.keyHandle, blobWriter.N(), blobWriter.m(), 0);
                if (ret != 0)
                {
                    CheckResult(ret);
                }
            }
            finally
            {
                REX.U(ref ghandle);
            }
        }

        /// <summary>
        /// K only matters when no key exists yet; if J already imported one, that key is exported
        /// as is and K is ignored. H decides whether X is included.
        /// </summary>
        public DSAParameters N(int K, bool H)
        {
            // Need to create a new key meeting the requirements and return it.
            if (this.keyHandle == IntPtr.Zero)
            {
                this.CreateKey(K);
            }
            
            // The export replaces this.dsaParameters wholesale, so after N the stored parameters
            // describe the key, not the caller's input.
            this.ExportParameters(H, ref this.dsaParameters);
            DSAParameters result = this.dsaParameters;
            return result;
        }

        private void CreateKey(int B)
        {
            UInt32 ret = 0;

            IntPtr ghandle = IntPtr.Zero;    

            //free the key handle
            if (keyHandle != IntPtr.Zero)
            {
                // The old handle is released before the create call writes a new one into the same
                // field.
                REX.U(ref this.keyHandle);
            }
             
            try
            {
                //open the key storage provider
                ret = REX.U(out ghandle, REX.e, 0);
                if (ret != 0)
                    CheckResult(ret);

                string a = fn240G.RPb.algorithmName;

                //create a new DSA key
                ret = REX.U(ghandle, out this.keyHandle, a, null, 0, 0);
                if (ret != 0)
                    CheckResult(ret);

                //set the export policy
                byte[] iExportPolicy = BitConverter.GetBytes(REX.g);
                // Both property writes sit between creating the key and the generate call at the
                // end of the try; any failing step throws from CheckResult and the finally still
                // releases the provider handle.
                ret = REX.U(this.keyHandle, "Export Policy", iExportPolicy, iExportPolicy.Length, 0x80000000u);
                if (ret != 0)
                    CheckResult(ret);

                //set key length
                if (B > 0)
                {
                    // A B of zero or less skips this, leaving the length to the provider.
                    byte[] iLength = BitConverter.GetBytes(B);
                    ret = REX.U(this.keyHandle, "Length", iLength, iLength.Length, 0u);
                    if (ret != 0)
                        CheckResult(ret);
                }

                //generate key
                ret = REX.U(this.keyHandle, 0);
                if (ret != 0)
                {
                    CheckResult(ret);
                }
            }

            finally
            {
                REX.U(ref ghandle);
            }
        }

        private void ExportParameters(bool I, ref DSAParameters s)
        {
            UInt32 ret = 0;

            int pcbResult = 0; //pcbResult

            string iFlag = I ? RED.eru : RED.erv;

            // The first call passes a null buffer to learn the blob size in pcbResult; the second
            // fills a buffer of exactly that size.
            ret = REX.U(this.keyHandle, IntPtr.Zero, iFlag, IntPtr.Zero, null, 0, out pcbResult, 0);
            if (ret != 0)
                CheckResult(ret);

            byte[] iBlob = new byte[pcbResult];
            ret = REX.U(this.keyHandle,IntPtr.Zero,iFlag,IntPtr.Zero, iBlob, iBlob.Length, out pcbResult,0);
            if (ret != 0)
                CheckResult(ret);

            s = new DSAParameters();

            // Which DSA algorithm are we looking at?
            string iFlagResult = "";
            // off tracks the read position; the 4-byte magic at the start decides both the layout
            // and whether X follows Y.
            int off = 0;
            bool flag = false;

            //DSA Magics and DSA info
            if (ARw.e(iBlob, 0, RED.erl, off, 4))
            {
                //1. public key
                iFlagResult = RED.erv;
            }
            else if (ARw.e(iBlob, 0, RED.erm, off, 4))
            {
                //2. private key
                iFlagResult = RED.eru;
            }
            else if (ARw.e(iBlob, 0, RED.v, off, 4))
            {
                //public-only, FIPS186-3
                flag = true;
                iFlagResult = RED.erv;
            }
            else if (ARw.e(iBlob, 0, RED.k, off, 4))
            {
                //public+private, FIPS186-3
                flag = true;
                iFlagResult = RED.eru;
            }
            else
            {
                throw new ORS("Specified DSA keys are invalid.");
            }

            off += 4;
            if (!flag)
            {
                //valid bitlen
                int bitlen = (int)ARH.lw(iBlob, off, 4);
                // The value read holds P's length in bytes, as J writes iKeySize / 8, and sizes P,
                // G and Y below.
                off += 4;

                //read counter
                s.Counter= (int)ARH.li(iBlob, off, 4);
                off += 4;
                //read seed
                s.Seed = new byte[sizeof(int) * 5];
                // The 186-2 layout has no length fields for seed, Q or X, so each is taken as 20
                // bytes.
                System.Array.Copy(iBlob, off, s.Seed, 0, 20);
                off += 20;

                //read DSA params - Q,P,G,Y
                s.Q = new byte[sizeof(int) * 5];
                System.Array.Copy(iBlob, off, s.Q, 0, 20);
                off += 20;
                s.P = new byte[bitlen];
                System.Array.Copy(iBlob, off, s.P, 0, bitlen);
                off += bitlen;
                s.G = new byte[bitlen];
                System.Array.Copy(iBlob, off, s.G, 0, bitlen);
                off += bitlen;
                s.Y = new byte[bitlen];
                System.Array.Copy(iBlob, off, s.Y, 0, bitlen);
                off += bitlen;


                if (iFlagResult == RED.eru)
                {
                    //private length is the length of seed
                    s.X = new byte[sizeof(int) * 5];
                    System.Array.Copy(iBlob, off, s.X, 0, 20);
                }
            }
            else
            {
                //valid bitlen
                int bitlen = (int)ARH.lw(iBlob, off, 4);
                // Skips the length field together with the two 4-byte fields J writes as 1,
                // landing on the seed length at offset 16.
                off =off+ 12;

                //valid hash length
                int lhash = (int)ARH.lw(iBlob, off, 4);
                off += 4;

                //valid q length
                int lq = (int)ARH.lw(iBlob, off, 4);
                // Trace of the 186-3 header: magic 0–3, length 4–7, two 1s 8–15, seed length
                // 16–19, group size 20–23, counter 24–27, so the seed starts at 28.
                off += 4;

                //counter
                s.Counter = (int)ARH.li(iBlob, off, 4);
                off += 4;

                //seed
                s.Seed = new byte[lhash];
                System.Array.Copy(iBlob, off, s.Seed, 0, lhash);
                off += lhash;

                //read DSA params ie Q,P,G,Y
                s.Q = new byte[lq];
                System.Array.Copy(iBlob, off, s.Q, 0, lq);
                off += lq;
                s.P = new byte[bitlen];
                System.Array.Copy(iBlob, off, s.P, 0, bitlen);
                off += bitlen;
                s.G = new byte[bitlen];
                System.Array.Copy(iBlob, off, s.G, 0, bitlen);
                off += bitlen;
                s.Y = new byte[bitlen];
                System.Array.Copy(iBlob, off, s.Y, 0, bitlen);
                off += bitlen;

                if (iFlagResult == RED.eru)
                {
                    //private key
                    s.X = new byte[lq];
                    // X takes the group size lq, the same length as Q.
                    System.Array.Copy(iBlob, off, s.X, 0, lq);
                }
            }

            // A counter of -1 is the marker J writes when no seed is known, so it is reported as
            // Counter 0 with no Seed.
            if (s.Counter == -1)
            {
                s.Counter = 0;
                s.Seed = null;
            }
        }

        /// <summary>
        /// Sign the hash-graph message given DSA private key
        /// </summary>
        /// <param name="iHash">the message hash</param>
        /// <param name="iAlgId">dummy algID for DSA</param>
        /// <param name="iKeySize">dummy keysize for DSA</param>
        /// <returns>DSA signature for the given message</returns>
        public byte[] fk(byte[] iHash, string iAlgId, int iKeySize)
        {
            byte[] buffer = null;
            UInt32 num = 0;
            int pcbResult = 0;

            if (this.keyHandle == IntPtr.Zero)
            {
                throw new ORS("Specified DSA keys are invalid.");
            }


            // Same two-call pattern: a null output buffer first to get the signature size, then
            // the real signing call. iAlgId and iKeySize are not used.
            num = REX.i(this.keyHandle, IntPtr.Zero, iHash, iHash.Length, null, 0, out pcbResult, 0);
            if (num != 0)
                CheckResult(num);

            buffer = new byte[pcbResult];
            num = REX.i(this.keyHandle, IntPtr.Zero, iHash, iHash.Length, buffer, buffer.Length, out pcbResult, 0);
            if (num != 0)
                CheckResult(num);

            byte[] iSignature = buffer;
            return iSignature;
        }

        /// <summary>
        /// validate the signed message using DSA signing
        /// </summary>
        /// <param name="iHash">hash-graph of the message</param>
        /// <param name="iSignedHash">DSA signature part of the message</param>
        /// <param name="iAlgId">dummy</param>
        /// <returns>TRUE if signature matched, False if failed</returns>
        public bool fW(byte[] iHash, byte[] iSignedHash, string iAlgId)
        {
            if (this.keyHandle == IntPtr.Zero)
            {
                throw new ORS("Specified DSA keys are invalid.");
            }

            UInt32 iRetcode;
            iRetcode = REX.y(this.keyHandle, System.IntPtr.Zero, iSignedHash, iSignedHash.Length, iHash, iHash.Length, 0);
            // Any nonzero status counts as a failed check, including errors unrelated to the
            // signature, so this method never reaches CheckResult.
            bool fVerified = iRetcode == 0;

            return fVerified;
        }

		private void CheckResult(UInt32 retCode)
        {
            // Callers already skip status 0, but this early return makes the method harmless for
            // it.
            if (retCode == 0u)
            {
				return;
            }

            if (retCode == 0x80090026u)
            {
                throw new ORS("Inner Error: The supplied handle is invalid.");
            }
			
            if (retCode == 0x80090028u)
            {
                throw new ORS("Inner Error: The buffer supplied to a function was too small.");
            }

            if (retCode == 0x80090029u)
            {
                throw new ORS("Inner Error: The requested operation is not supported.");
            }

            if (retCode == 0x80090027u)
            {
                throw new ORS("Inner Error: The parameter is incorrect.");
            }
            else
            {
                // Other statuses are shown as hex, for example 0x80090020u gives "Inner Error:
                // 0x80090020".
                throw new ORS("Inner Error: 0x" + Convert.ToString((long)retCode, 16));
            }
        }

    }
}
