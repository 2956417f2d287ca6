using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace fn240G
{
    internal sealed class RPA
    {
        /// <summary>
        /// Generate a DH key pair
        /// </summary>
        /// <param name="g">DH key BASE</param>
        /// <param name="p">DH key PRIME</param>
        /// <param name="keysize">key size in bits</param>
        /// <returns>private key and public key</returns>
        public static REc[] V(REc g, REc p, int keysize)
        {
            IntPtr hBCryptAlgorithmHandle = IntPtr.Zero;
            IntPtr hBCryptKeyHandle = IntPtr.Zero;
            
            // Bits are turned into bytes by integer division, so 1023 bits gives 127 bytes.
            int iKeySize = keysize / 8;

            // 512 bytes is 4096 bits, the largest size accepted here.
            if (iKeySize > 512) // > 4096 bits
            {
                throw (new ORS(1004, "The DH key size should less than or equal to 4096 bits."));
            }

            // Prime and generator are both padded to iKeySize bytes, because the parameter blob
            // gives them the same width.
            byte[] primeModulus = Rgb.kf(iKeySize, p.o());
            byte[] generator = Rgb.kf(iKeySize, g.o());

            // Any failure from here on goes through the finally block, so both handles are
            // released.
            int retCode = RED.R(out hBCryptAlgorithmHandle, RED.f, null, 0);
            if (retCode != 0)
            {
                throw new ORS(1003, "Cannot open Diffie Hellman algorithm provider.");
            }

            try
            {
                
                // Generate an ephemeral key pair.
                retCode = RED.t(hBCryptAlgorithmHandle, out hBCryptKeyHandle, iKeySize * 8, 0);
                if (retCode != 0)
                {
                    throw new ORS(1004, "Cannot generate Diffie Hellman key pair.");
                }

                //BCRYPT_DH_PARAMETER_HEADER
                //cbLength: The length of the DH parameter blob, in bytes. ( == 12 + p.Length + g.Length )
                //dwMagic: The magic number of the DH parameter header.
                //cbKeyLength: The length of the key, in bytes. (= p.Length)
                int blobLen = 12 + iKeySize * 2;
                // Header of three 32-bit fields, which are total length, magic and key length,
                // followed by the prime and the generator. For 1024 bits that is 12 + 128 * 2 =
                // 268 bytes.
                byte[] dhParams = new byte[blobLen];
                byte[] pLen_bytes = BitConverter.GetBytes(blobLen);
                byte[] kLen_bytes = BitConverter.GetBytes(iKeySize);
                int startIndex = 0;

                Array.Copy(pLen_bytes, 0, dhParams, startIndex, 4);
                startIndex += 4;

                Array.Copy(RED.e, 0, dhParams, startIndex, 4);
                startIndex += 4;

                Array.Copy(kLen_bytes, 0, dhParams, startIndex, 4);
                startIndex += 4;

                Array.Copy(primeModulus, 0, dhParams, startIndex, iKeySize);
                startIndex += iKeySize;

                Array.Copy(generator, 0, dhParams, startIndex, iKeySize);
                startIndex += iKeySize;

                // The parameters must be set after the key is created and before it is finalized
                // on the next call.
                retCode = RED.D(hBCryptKeyHandle,
                    RED.erw,
                    dhParams,
                    0);
                if (retCode != 0)
                {
                    throw new ORS(1004, "Cannot import Diffie Hellman parameters.");
                }

                retCode = RED.q(hBCryptKeyHandle, 0);
                if (retCode != 0)
                {
                    throw new ORS(1004, "Cannot generate Diffie Hellman key pair.");
                }
                int pcbResult = 0;

                //query the size of the exported key blob
                retCode = RED.b(hBCryptKeyHandle, IntPtr.Zero, RED.M, null, 0, out pcbResult, 0);
                if (retCode != 0)
                {
                    throw new ORS(1004, "Cannot generate Diffie Hellman key pair.");
                }

                byte[] pbOutput = new byte[pcbResult];
                retCode = RED.b(hBCryptKeyHandle,
                    IntPtr.Zero,
                    RED.M,
                    pbOutput,
                    pbOutput.Length,
                    out pcbResult,
                    0);
                if (retCode != 0)
                {
                    throw new ORS(1004, "Cannot generate Diffie Hellman key pair.");
                }

                // Export the blob and split.
                int iOffset = (int)ARH.lw(pbOutput, 4, 4);
                byte[] Y = new byte[iOffset];
                byte[] xTemp = new byte[iOffset];
                Array.Copy(pbOutput, 8 + 2 * iOffset, Y, 0, iOffset);
                Array.Copy(pbOutput, 8 + 3 * iOffset, xTemp, 0, iOffset);

                // The order is fixed: private key first, public key second.
                return new REc[] { new REc(1, xTemp), new REc(1, Y) };

            }

            finally
            {
                if (hBCryptAlgorithmHandle != IntPtr.Zero)
                {
                    RED.w(hBCryptAlgorithmHandle, 0);
                }

                if (hBCryptKeyHandle != IntPtr.Zero)
                {
                    RED.x(hBCryptKeyHandle);
                }
            }
        }

        public static byte[] N(REc pubKey, REc privKey, REc p, REc g)
        {
            // Two-party form without our own public key; that slot is later zero-filled.
            return RPA.V(pubKey, null, privKey, p, g);
        }

        public static byte[] V(REc pubKey, REc ownPubKey, REc privKey, REc p, REc g)
        {
            // Asks for the raw secret agreement, which Q turns into big-endian order.
            return Q(pubKey, ownPubKey, privKey, p, g, RED.ery, null, null, null);
        }

        /// <summary>
        /// Generate DH-agreed common key
        /// </summary>
        /// <param name="pubKey">DH key other party public key</param>
        /// <param name="ownPubKey">DH key own public key, may be null</param>
        /// <param name="privKey">DH key own private key</param>
        /// <param name="p">DH key PRIME</param>
        /// <param name="g">DH key BASE</param>
        /// <param name="dwAlgorithm">key derivation function</param>
        /// <param name="algid">algorithm id for the key derivation</param>
        /// <param name="party1">party U info for the key derivation</param>
        /// <param name="party2">party V info for the key derivation</param>
        /// <returns>DH agreed key</returns>
        public static byte[] Q(REc pubKey, REc ownPubKey, REc privKey, REc p, REc g, string dwAlgorithm, string algid, byte[] party1, byte[] party2)
        {
            IntPtr hBCryptAlgorithmHandle = IntPtr.Zero;
            IntPtr hBCryptSecretAHandle = IntPtr.Zero;
            IntPtr hBCryptSecretB1Handle = IntPtr.Zero;

            IntPtr hBCryptSecretB2Handle = IntPtr.Zero;
            IntPtr pbParty1 = IntPtr.Zero;
            IntPtr pbParty2 = IntPtr.Zero;
            IntPtr pbAlgId = IntPtr.Zero;
            GCHandle hBufferPin = new GCHandle();

            // Three buffers for the key derivation, in order: algorithm id, party U info, party V
            // info.
            RED.hq[] aBCryptBuffer = new RED.hq[3];

            byte[] dhPrivateKey = null;
            byte[] derivedSecret = null;
            uint outLength = 0;

            //open the service
            int retCode = RED.R(out hBCryptAlgorithmHandle, RED.f,  null ,0);
            if (retCode != 0)
            {
                throw new ORS(1003, "Cannot open Diffie Hellman algorithm provider.");
            }
            try
            {
                //round the key size, taken from the prime, to a multiple of 8 bytes
                byte[] g1 = p.o();
                // Rounds the prime length to the nearest multiple of 8 bytes, so 129 bytes gives
                // 128 and 132 bytes gives 136. Inputs longer than this are cut by the padding
                // helper.
                int iKeySize = g1.Length - (g1.Length % 8);
                iKeySize += (((g1.Length % 8) < 4) ? 0 : 8);
                if (iKeySize > 512) // > 4096 bits
                {
                    throw new ORS(1004, "The DH key size should less than or equal to 4096 bits.");
                }

                //perform padding for key bytes array - all keys should have the same number of bytes
                //1. other party's Public Key
                byte[] otherPartyPubKey = Rgb.kf(iKeySize, pubKey.o());

                //2. own Public Key, zero-filled when not given
                byte[] pubKeyPad;
                if (ownPubKey == null)
                {
                    // Zero-filled bytes stand in for our public key when the caller gives none.
                    pubKeyPad = new byte[iKeySize];
                }
                else
                {
                    pubKeyPad = Rgb.kf(iKeySize, ownPubKey.o());
                }

                //3. own Private Key
                byte[] privKeyPad = Rgb.kf(iKeySize, privKey.o());

                //4. Prime
                byte[] primePad = Rgb.kf(iKeySize, g1);

                //5. Generator
                byte[] generatorPad = Rgb.kf(iKeySize, g.o());

                // Build the other party's public key blob
                int iLength = 8 + iKeySize * 4;
                // Sized for the larger private blob, so both blobs are built in this one array.
                dhPrivateKey = new byte[iLength];

                //DH public blob magic
                byte[] dhPubMagic = RED.ero;

                //DH private blob magic
                byte[] dhPrivMagic = RED.h;

                //the length of the key in bytes
                byte[] iKeySize_arry = BitConverter.GetBytes(iKeySize);

                //public blob size: header plus prime, generator and public key
                int iOffset = 8 + iKeySize * 3;
                int iCurrIndex = 0;

                System.Array.Copy(dhPubMagic, 0, dhPrivateKey, iCurrIndex, 4);
                iCurrIndex += 4;
                System.Array.Copy(iKeySize_arry, 0, dhPrivateKey, iCurrIndex, 4);
                iCurrIndex += 4;
                System.Array.Copy(primePad, 0, dhPrivateKey, iCurrIndex, iKeySize);
                iCurrIndex += iKeySize;
                System.Array.Copy(generatorPad, 0, dhPrivateKey, iCurrIndex, iKeySize);
                iCurrIndex += iKeySize;
                System.Array.Copy(otherPartyPubKey, 0, dhPrivateKey, iCurrIndex, iKeySize);

                // Imports the other party's public key as the peer key, handle A.
                retCode =RED.P(hBCryptAlgorithmHandle,IntPtr.Zero,RED.erx,ref hBCryptSecretAHandle,dhPrivateKey,iOffset,0);
                if (retCode != 0)
                {
                    throw new ORS(1004, "Cannot import Diffie Hellman key pair. A");
                }

                //import our private key, note the the byte sequece are different from the above one
                iOffset = 8 + iKeySize * 4;
                iCurrIndex = 0;

                Array.Copy(dhPrivMagic, 0, dhPrivateKey, iCurrIndex, 4);
                iCurrIndex += 4;

                Array.Copy(iKeySize_arry, 0, dhPrivateKey, iCurrIndex, 4);
                iCurrIndex += 4;

                Array.Copy(primePad, 0, dhPrivateKey, iCurrIndex, iKeySize);
                iCurrIndex += iKeySize;

                Array.Copy(generatorPad, 0, dhPrivateKey, iCurrIndex, iKeySize);
                iCurrIndex += iKeySize;

                Array.Copy(pubKeyPad, 0, dhPrivateKey, iCurrIndex, iKeySize);
                iCurrIndex += iKeySize;

                Array.Copy(privKeyPad, 0, dhPrivateKey, iCurrIndex, iKeySize);

                retCode = RED.P(hBCryptAlgorithmHandle,IntPtr.Zero,RED.M, ref hBCryptSecretB1Handle,dhPrivateKey, iOffset, 0);

                if (retCode != 0)
                {
                    throw new ORS(1004, "Cannot import Diffie Hellman key pair.");
                }

                //clear the DH private key from memory
                Array.Clear(dhPrivateKey, 0, dhPrivateKey.Length);

                // Our private key is the first argument and the peer's public key the second.
                retCode = RED.Y(hBCryptSecretB1Handle, hBCryptSecretAHandle, ref hBCryptSecretB2Handle, 0);
                if (retCode != 0)
                {
                    throw new ORS(1005, "Cannot do Diffie Hellman key exchange.");
                }

                outLength = 0;
                derivedSecret = null;

                //setting the parameters object
                RED.hf parametersPointer = new RED.hf();

                // Fill the key derivation parameter list
                if (dwAlgorithm == RED.U)
                {
                    aBCryptBuffer[0].W = RED.erq;
                    // The length counts the terminating UTF-16 null, so "SHA1" gives 10 bytes.
                    aBCryptBuffer[0].G = (algid.Length + 1) * sizeof(char);
                    pbAlgId = System.Runtime.InteropServices.Marshal.StringToCoTaskMemUni(algid);
                    aBCryptBuffer[0].i = pbAlgId;

                    aBCryptBuffer[1].W = RED.err;
                    aBCryptBuffer[1].G = (party1 == null ? 0 : party1.Length);
                    // Empty or null party info leaves the pointer zero with a length of 0, and
                    // nothing is allocated.
                    if (party1 != null && (party1.Length > 0))
                    {
                        pbParty1 = System.Runtime.InteropServices.Marshal.AllocHGlobal(party1.Length);
                        System.Runtime.InteropServices.Marshal.Copy(party1, 0, pbParty1, party1.Length);
                    }
                    aBCryptBuffer[1].i = pbParty1;

                    aBCryptBuffer[2].W = RED.ers;
                    aBCryptBuffer[2].G = (party2 == null ? 0 : party2.Length);
                    if (party2 != null && (party2.Length > 0))
                    {
                        pbParty2 = System.Runtime.InteropServices.Marshal.AllocHGlobal(party2.Length);
                        System.Runtime.InteropServices.Marshal.Copy(party2, 0, pbParty2, party2.Length);
                    }
                    aBCryptBuffer[2].i = pbParty2;

                    parametersPointer.y = aBCryptBuffer.Length;
                    // Pins the array until the finally block, so the address stays valid during the
                    // calls below.
                    hBufferPin = GCHandle.Alloc(aBCryptBuffer, GCHandleType.Pinned);
                    parametersPointer.I = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(aBCryptBuffer, 0);
                    parametersPointer.X = 0;
                }

                // Query the length of data of secret agreement output from secret B handle
                retCode = RED.n(hBCryptSecretB2Handle, dwAlgorithm, ref parametersPointer, null, 0, out outLength, 0);
                if (retCode != 0)
                {
                    throw new ORS(1005, "Cannot derive Diffie Hellman key pair.");
                }

                // Get secret agreement output from secret B handle
                derivedSecret = new byte[outLength];
                retCode = RED.n(hBCryptSecretB2Handle, dwAlgorithm, ref parametersPointer, derivedSecret, outLength, out outLength, 0);
                if (retCode != 0)
                {
                    throw new ORS(1005, "Cannot derive Diffie Hellman key pair.");
                }

                // Reverse the byte order of the raw secret agreement output
                if (dwAlgorithm == RED.ery)
                {
                    // The provider gives the raw secret little-endian, so reversing it yields
                    // big-endian bytes.
                    Array.Reverse(derivedSecret, 0, derivedSecret.Length);
                }

                return derivedSecret;
            }
            finally
            {
                // Frees the unmanaged buffers and handles in reverse order of creation, whether
                // the method succeeded or failed.
                if (hBufferPin.IsAllocated)
                {
                    hBufferPin.Free();
                }
                if (pbAlgId != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pbAlgId);
                }
                if (pbParty2 != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(pbParty2);
                }
                if (pbParty1 != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(pbParty1);
                }
                if (hBCryptSecretB2Handle != IntPtr.Zero)
                {
                    RED.F(hBCryptSecretB2Handle);
                }
                if (hBCryptSecretAHandle != IntPtr.Zero)
                {
                    RED.x(hBCryptSecretAHandle);
                }
                if (hBCryptSecretB1Handle != IntPtr.Zero)
                {
                    RED.x(hBCryptSecretB1Handle);
                }
                if (hBCryptAlgorithmHandle != IntPtr.Zero)
                {
                    RED.w(hBCryptAlgorithmHandle, 0);
                }
            }
        }

    }
}
