/*
 * Encrypts or decrypts whole length-prefixed packets with either ChaCha20-Poly1305 or AES-GCM,
 * chosen once in the constructor. Callers feed bytes to e, which waits for four header bytes and
 * sizes the packet as those 4 bytes, plus the length read from them, plus cipher.j()/8 trailing
 * bytes. e returns 0 until that many bytes are present, then hands the full packet to
 * TransformPacket. TransformPacket writes the header unchanged, then the transformed body, then,
 * when encrypting, the tag it produced. In ChaCha mode the header is also run through p, which
 * uses a second cipher keyed with lengthKey.
 */
using System;
using System.Security.Cryptography;

namespace ceo230G
{
    internal sealed class wZm : ICryptoTransform, IDisposable
    {
        YYc cipher = null;
        bool encrypting = false;
        /// <summary>
        /// packet is non-null only between the call to e that reads a header and the call that
        /// completes that packet; its length is the full packet size, which y() reports.
        /// </summary>
        byte[] packet = null;
        bool aeadMode = false;
        /// <summary>
        /// Set only in ChaCha mode and null for AES-GCM; e calls p only when aeadMode is set.
        /// </summary>
        Ykn lengthCipher = null;
        byte[] lengthKey = null;
        bool disposed = false;
        
        public wZm(byte[] key, byte[] iv, int tagsize, bool encrypt, bool aead)
        {
            try
            {
                aeadMode = aead;
                if (aead)
                {
                    if (YUH.ezm)
                    {
                        throw new wat("Chacha is not supported in FIPS compliance mode.");
                    }
                    cipher = YwI.j("CHACHA20-POLY1305");
                    cipher.A(true);
                    // Pal.D is called with offset 32 for lengthKey and offset 0 for the main key,
                    // each with count 32, so the two keys come from separate halves of a 64-byte
                    // input.
                    lengthKey = Pal.D(key, 32, 32);
                    key = Pal.D(key, 0, 32);
                    lengthCipher = new Ykn();
                }
                else
                {
                    cipher = YwI.j("aes-gcm");
                }
                cipher.tg(key);
                cipher.tP(iv);
                cipher.B(tagsize);
            }
            catch (CryptographicException)
            {
            }

            // The direction is recorded after the try block, so it is set whichever branch ran.
            encrypting = encrypt;
        }

        /// <summary>
        /// Each call runs R and h on lengthCipher with lengthKey and the per-packet blockcounter
        /// before processing the four header bytes at dptr, so a given header and counter always
        /// give the same result.
        /// </summary>
        public int p(byte[] data, int dptr, byte[] blockcounter, byte[] destination, int dd)
        {
            if (YUH.ezm)
            {
                throw new wat("Chacha is not supported in FIPS compliance mode.");
            }

            lengthCipher.R();
            lengthCipher.h(lengthKey, blockcounter, 0);
            byte[] temp = Pal.D(data, dptr, 4);
            lengthCipher.D(temp);

            int size;
            if (destination != null)
            {
                Pam.w(temp, 0, destination, dd, 4);
                size = 0;
            }
            else
            {
                // With no destination, the four processed bytes are read as the packet length; e
                // uses this to size a received packet when decrypting in ChaCha mode.
                size = Pal.I(temp, 0, 4);
            }

            return size;
        }

        /// <summary>
        /// Returns the number of bytes consumed: 0 while the whole packet is not yet present,
        /// otherwise the packet size. key is the per-packet value passed on to p and
        /// TransformPacket, not the constructor key.
        /// </summary>
        public int e(byte[] key, byte[] data, int dptr, int dcount, byte[] dd, int ddi)
        {
            if (packet == null && dcount < 4)
            {
                return 0;
            }

            if (packet == null && dcount >= 4)
            {
                if (aeadMode && !encrypting)
                {
                    // Here the length field arrives processed, so p with a null destination gives
                    // the plain length; for example, a length of 32 with cipher.j() returning 128
                    // gives 4 + 32 + 16 = 52.
                    packet = new byte[4 + p(data, dptr, key, null, 0) + cipher.j() / 8];
                }
                else
                {
                    packet = new byte[4 + Pal.I(data, dptr, 4) + cipher.j() / 8];
                }
            }

            int length;
            // Until dcount reaches the packet size, no data is kept, only the size of packet, so a
            // later call must pass data starting at the same header.
            if (dcount >= packet.Length)
            {
                try
                {
                    // Outside ChaCha mode, the body between the header and the trailing bytes must
                    // be a multiple of 16; a 52-byte packet with 16 trailing bytes leaves 32 and
                    // passes, while 50 leaves 30 and fails. This throw sits inside the try, so
                    // callers receive it wrapped as code 1015.
                    if (!aeadMode && (y() - 4 - cipher.j() / 8) % 16 != 0)
                    {
                        throw new wat(1014, "Invalid packet.");
                    }
                    // Chacha AEAD encrypts in place.
                    if (aeadMode && encrypting)
                    {
                        // This overwrites the caller's four header bytes at dptr before they go
                        // into packet, so TransformPacket receives and emits the processed header.
                        p(data, dptr, key, data, dptr);
                    }
                    Pam.w(data, dptr, packet, 0, packet.Length);
                    TransformPacket(key, packet, dd, ddi);
                }
                catch (Exception ex)
                {
                    string action = (encrypting ? "encryption" : "decryption");
                    string error = "Packet " + action + " failed: " + wat.y(ex);
                    throw new wat(1015, error);
                }
                int size = packet.Length;
                // Clearing packet makes the next call read a fresh header.
                packet = null;
                length = size;
            }
            else
            {
                length = 0;
            }

            return length;
        }

        void TransformPacket(byte[] key, byte[] data, byte[] buffer, int offset)
        {
            // buffer needs room for data.Length bytes from offset. When decrypting, the last
            // tagsize bytes of data go to cipher.D and are not written out.
            int lengthOfNonHeaderData = data.Length;
            byte[] ad = new byte[4];
            Pam.w(data, 0, ad, 0, ad.Length);

            Pam.w(data, 0, buffer, offset, 4);
            offset += 4;
            int tagsize = cipher.j() / 8;

            YYI transform = null;
            if (encrypting)
            {
                cipher.Q(ad);
                // The per-packet key argument goes to tP, the same call the constructor used for
                // iv.
                cipher.tP(key);
                transform = (YYI)cipher.CreateEncryptor();
            }
            else
            {
                cipher.Q(ad);
                cipher.tP(key);
                byte[] tag = new byte[tagsize];
                Pam.w(data, lengthOfNonHeaderData - tagsize, tag, 0, tagsize);
                cipher.D(tag);
                transform = (YYI)cipher.CreateDecryptor();
            }

            // The body runs from index 4 up to, but not including, the trailing tagsize bytes; a
            // 52-byte packet with 16 tag bytes gives 32 body bytes.
            byte[] transformed = transform.TransformFinalBlock(data, 4, lengthOfNonHeaderData - 4 - tagsize);

            Pam.w(transformed, 0, buffer, offset, transformed.Length);
            if (encrypting)
            {
                byte[] ctag = transform.xb();
                Pam.w(ctag, 0, buffer, offset + transformed.Length, ctag.Length);
            }
            
            wSv.Ag(key);
        }
        
        public int y()
        {
            int size = (packet == null ? 0 : packet.Length);
            return size;
        }
        
        public bool u()
        {
            return true;
        }
        
        public bool O()
        {
            return true;
        }
        
        public int v()
        {
            return 16;
        }
        
        public int R()
        {
            return 16;
        }
        
        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) { return 0; }
        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount) { return null; }

        /// <summary>
        /// These ICryptoTransform properties forward to u, O, v and R, which report a reusable,
        /// multi-block transform with 16-byte input and output blocks.
        /// </summary>
        public bool CanReuseTransform { get { return u(); } }
        public bool CanTransformMultipleBlocks { get { return this.O(); } }
        public int InputBlockSize { get { return v(); } }
        public int OutputBlockSize { get { return R(); } }

        void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
            }
        }

        ~wZm()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
