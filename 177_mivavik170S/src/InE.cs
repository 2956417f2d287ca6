/*
 * Signs, verifies and derives keys for EdDSA over Ed25519 and Ed448, using static methods that
 * read and fill byte arrays the caller supplies. Each signer first hashes the seed and clamps the
 * low half into the secret scalar. It then hashes the high half with the message to get a nonce,
 * writes R into the start of the signature, and hashes R, the public key and the message into a
 * challenge that completes S. The ctx and ph variants put a fixed prefix table, an encoded context
 * length and the context in front of both hashes, and the ph variants absorb a 64-byte message
 * digest instead of the message. Verifiers check lengths and cheap byte rules first, rebuild the
 * challenge in the signer's order and return false rather than throw for a bad signature. The pair
 * checker and the seed-to-key helper pick Ed25519 or Ed448 by array length.
 */
using System;
using System.Security.Cryptography;
using mivavik170S;

namespace mivavik170S
{
    /// <summary>EdDSA signatures on Ed25519 and Ed448 (RFC 8032)</summary>
    /// <remarks>Public keys and seeds are byte[32] for Ed25519 and byte[57] for Ed448</remarks>
    internal sealed class InE
    {
        /// <summary>
        /// Messages for the CryptographicException thrown on malformed input; bri covers a seed or
        /// key of the wrong length in the signers and key derivation, while brj is used only by
        /// verifiers, which take no seed.
        /// </summary>
        public static string bri = "Bad key parameter length";
        public static string brj = "Bad public key parameter length";
        public static string u = "Bad secret key parameter length";
        /// <summary>
        /// Used both for the Ed25519 signers' lower bound of 64 and for the exact 64 or 114 byte
        /// checks of the verifiers and the Ed448 signers.
        /// </summary>
        public static string P = "Bad signature parameter length";
        /// <summary>
        /// Thrown when prehashed input is supplied but count isn't exactly 64.
        /// </summary>
        public static string K = "Bad message hash length";
        /// <summary>
        /// Thrown for a context over 255 bytes, and by the Ed25519ctx pair also for an empty one.
        /// </summary>
        public static string e = "Bad context parameter length";
        public static string brk = "Invalid secret key";

        //=========================== Ed25519

        private static byte[] ed25519CtxPrefix=new byte[] {
            83, 105, 103, 69, 100, 50, 53, 53, 49, 57, 32, 110, 111, 32, 69, 100, 50, 53, 53, 49, 57, 32,
            99, 111, 108, 108, 105, 115, 105, 111, 110, 115, 0 };

        /// <summary>
        /// Takes the place of the previous table in the ph signer and verifier; the two tables are
        /// identical apart from their last element.
        /// </summary>
        private static byte[] ed25519PhPrefix=new byte[] {
            83, 105, 103, 69, 100, 50, 53, 53, 49, 57, 32, 110, 111, 32, 69, 100, 50, 53, 53, 49, 57, 32,
            99, 111, 108, 108, 105, 115, 105, 111, 110, 115, 1 };

        /// <summary>Ed25519 signature of message[offset..offset+count) with the public key and seed; R and S are written into signature</summary>
        public static void I(byte[] message, int offset, int count, byte[] publicKey, byte[] seed, byte[] signature)
        {
            // A null seed or key fails here with NullReferenceException on .Length before anything
            // is hashed.
            if(seed.Length!=32 || publicKey.Length!=32)
                throw new CryptographicException(bri);

            // Only a lower bound, so a longer buffer is accepted; the challenge hash below reads
            // just its first 32 bytes.
            if(signature.Length<64)
                throw new CryptographicException(P); // signature
            var point=new Inm();
            var sha=ITq.M("SHA512");
            // The 64-byte digest is split in two: bytes 0..31 become the secret scalar after
            // clamping, and bytes 32..63 go into the nonce hash.
            var expanded=sha.ComputeHash(seed,0,seed.Length);
            // Clearing the three low bits of byte 0 makes the scalar a multiple of 8, and byte 31
            // is forced to the pattern 01xxxxxx, so 0xFF becomes 0x7F and 0x00 becomes 0x40.
            expanded[0]&=0xF8;  // clamp a
            expanded[31]&=0x3F;
            expanded[31]|=0x40;

            // r = H(prefix,M)
            sha.Initialize();
            // Initialize discards the seed digest's state first. The nonce input is then only the
            // secret upper half plus the message, with no random source involved.
            sha.TransformBlock(expanded,32,32,expanded,32);
            sha.TransformFinalBlock(message,offset,count);
            // The same nonce array is used for the point that becomes R and is later passed again
            // as the last argument of Ink.Y.
            var nonce=ITq.Q(sha);
            Ink.K(nonce);
            Ink.fY(ref point,nonce);

            // Write R into sig.R
            Ink.u(signature,point);

            // k = H(R,A,M)
            sha.Initialize();
            // Reads signature bytes 0..31, which hold R after the step above; running this hash
            // earlier would absorb whatever the caller's buffer held.
            sha.TransformBlock(signature,0,32,signature,0);
            // The key is hashed as passed and isn't compared with the seed here; a(publicKey,
            // seed, true) performs that comparison.
            sha.TransformBlock(publicKey,0,32,publicKey,0);
            sha.TransformFinalBlock(message,offset,count);
            var challenge=ITq.Q(sha);
            Ink.K(challenge);

            // Offset 32 places the second part right after R; expanded still carries the clamped
            // scalar in its first 32 bytes.
            Ink.Y(signature,32,challenge,expanded,nonce);
        }

        /// <summary>Derive the Ed25519 public key from a 32-byte seed</summary>
        public static void Y(byte[] seed, byte[] publicKey)
        {
            var point= new Inm();
            // Uses the same expansion and clamping as the signers, so a seed yields the key they
            // expect next to it.
            if(publicKey.Length!=32 || seed.Length!=32)
                throw new CryptographicException(bri);
            var sha=ITq.M("SHA512");
            var expanded=sha.ComputeHash(seed,0,seed.Length);
            expanded[0]&=0xF8;
            expanded[31]&=0x3F;
            expanded[31]|=0x40;
            // clamped secret scalar
            Ink.fY(ref point,expanded);
            // publicKey must already be 32 bytes; it is filled in place and nothing is returned.
            Ink.u(publicKey,point);
        }

        /// <summary>Generate an Ed25519 key pair: a random seed and its public key</summary>
        public static void S(byte[] publicKey, byte[] seed)
        {
            // Both arrays are outputs and must be pre-sized; the seed's previous contents are
            // overwritten with random bytes.
            if(seed.Length!=32 || publicKey.Length!=32)
                throw new CryptographicException(bri);
            var rng=ITq.t("RNG");
            rng.GetBytes(seed);
            // Y re-checks both lengths, so the key is derived from exactly the seed just filled.
            InE.Y(seed,publicKey);
        }

        /// <summary>Ed25519ctx signature of message[offset..offset+count) with a non-empty context, the public key and seed</summary>
        public static void v(byte[] message, int offset, int count, byte[] context, byte[] publicKey, byte[] seed, byte[] signature)
        {
            if(seed.Length!=32 || publicKey.Length!=32)
                throw new CryptographicException(bri);

            // Unlike C and the Ed448 methods, an empty context is rejected: lengths 1..255 pass,
            // and 0 or 256 throws.
            if(context.Length==0 || context.Length>255)
                throw new CryptographicException(e); // context

            if(signature.Length<64)
                throw new CryptographicException(P); // signature
            Inm point= new Inm();
            var sha=ITq.M("SHA512");
            // Hashing the whole array is the same as hashing seed[0..32), since the length was
            // checked above.
            var expanded= sha.ComputeHash(seed);
            expanded[0]&=0xF8;  // clamp a
            expanded[31]&=0x3F;
            expanded[31]|=0x40;

            // r~H(DOM2(0,ctx),prefix,M)
            sha.Initialize();
            // Both hashes here start with the prefix table, the encoded length and the context, in
            // that order; R checks the signature by hashing the same sequence.
            sha.TransformBlock(ed25519CtxPrefix,0,ed25519CtxPrefix.Length,ed25519CtxPrefix,0);
            // Computed once and reused in the challenge hash below.
            var ctxLen=IPX.Y(context.Length);
            sha.TransformBlock(ctxLen,0,ctxLen.Length,ctxLen,0);
            sha.TransformBlock(context,0,context.Length,context,0);
            sha.TransformBlock(expanded,32,32,expanded,32);
            sha.TransformFinalBlock(message,offset,count);
            var nonce=ITq.Q(sha);
            Ink.K(nonce);
            Ink.fY(ref point,nonce);

            // Write R into sig.R
            Ink.u(signature,point);
            
            // k~H(DOM2(0,ctx),R,A,M)
            sha.Initialize();
            sha.TransformBlock(ed25519CtxPrefix,0,ed25519CtxPrefix.Length,ed25519CtxPrefix,0);
            sha.TransformBlock(ctxLen,0,ctxLen.Length,ctxLen,0);
            sha.TransformBlock(context,0,context.Length,context,0);
            sha.TransformBlock(signature,0,32,signature,0);
            sha.TransformBlock(publicKey,0,32,publicKey,0);
            sha.TransformFinalBlock(message,offset,count);
            var challenge=ITq.Q(sha);
            Ink.K(challenge);

            Ink.Y(signature,32,challenge,expanded,nonce);
        }

        /// <summary>Ed25519ph signature: the message is hashed with SHA-512 first unless prehashed is set, in which case it must be the 64-byte hash</summary>
        public static void C(byte[] message, int offset, int count, bool prehashed, byte[] context, byte[] publicKey, byte[] seed, byte[] signature)
        {
            if(seed.Length!=32 || publicKey.Length!=32)
                throw new CryptographicException(bri);

            // An empty context is allowed here, so any length from 0 to 255 passes.
            if(context.Length>255)
                throw new CryptographicException(e); // context

            if(signature.Length<64)
                throw new CryptographicException(P); // signature
            var point= new Inm();
            var sha=ITq.M("SHA512");

            byte[] msgHash;
            if(prehashed) {
                // With prehashed set, the 64 bytes at offset are used directly as the digest;
                // count 63 or 65 throws with K.
                if(count!=64)
                    throw new CryptographicException(K);
                msgHash=new byte[64];
                Array.Copy(message,offset,msgHash,0,64);
            } else {
                // Otherwise the message range is digested first, and the object is reset so it can
                // hash the seed next.
                msgHash=sha.ComputeHash(message,offset,count);
                sha.Initialize();
            }

            // From here on only msgHash stands for the message. A signature made with
            // prehashed=false therefore verifies with prehashed=true given the SHA-512 digest of
            // the same bytes.
            var expanded= sha.ComputeHash(seed,0,seed.Length);
            expanded[0]&=0xF8;  // clamp a
            expanded[31]&=0x3F;
            expanded[31]|=0x40;

            // r~H(DOM2(1,ctx),prefix,PH(M))
            sha.Initialize();
            // The ph prefix table marks these hashes apart from those of v, even for the same
            // context.
            sha.TransformBlock(ed25519PhPrefix,0,ed25519PhPrefix.Length,ed25519PhPrefix,0);

            var ctxLen=IPX.Y(context.Length);
            sha.TransformBlock(ctxLen,0,ctxLen.Length,ctxLen,0);
            sha.TransformBlock(context,0,context.Length,context,0);
            sha.TransformBlock(expanded,32,32,expanded,32);
            sha.TransformFinalBlock(msgHash,0,msgHash.Length);
            var nonce=ITq.Q(sha);
            Ink.K(nonce);
            Ink.fY(ref point,nonce);

            // Write R into sig.R
            Ink.u(signature,point);
            
            // k~H(DOM2(1,ctx),R,A,PH(M))
            sha.Initialize();
            sha.TransformBlock(ed25519PhPrefix,0,ed25519PhPrefix.Length,ed25519PhPrefix,0);
            sha.TransformBlock(ctxLen,0,ctxLen.Length,ctxLen,0);
            sha.TransformBlock(context,0,context.Length,context,0);
            sha.TransformBlock(signature,0,32,signature,0);
            sha.TransformBlock(publicKey,0,32,publicKey,0);
            sha.TransformFinalBlock(msgHash,0,msgHash.Length);
            var challenge=ITq.Q(sha);
            Ink.K(challenge);

            Ink.Y(signature,32,challenge,expanded,nonce);
        }

        /// <summary>Verify an Ed25519 signature of message[offset..offset+count) against the public key</summary>
        public static bool a(byte[] message, int offset, int count, byte[] publicKey, byte[] signature)
        {
            // Lengths must match exactly, unlike the signers; wrong lengths throw, while a
            // well-formed but invalid signature returns false.
            if(publicKey.Length!=32)
                throw new CryptographicException(brj);
            
            if(signature.Length!=64)
                throw new CryptographicException(P);

            var keyPoint=new Inm();
            Inl result= new Inl();
            var sha=ITq.M("SHA512");

            // Rejects before hashing when any of the top three bits of the last S byte is set, so
            // 0x1F passes and 0x20 fails. Short-circuit order means Ink.ff runs on the key only
            // after that byte check passes.
            if( (signature[63]&0xE0)!=0 || !Ink.ff(ref keyPoint,publicKey) )
                return false;

            // S is copied out of the second half of the signature; R stays in place for hashing
            // and comparison.
            var sigS=new byte[32];
            Array.Copy(signature,32,sigS,0,32);

            // The hash object is new, so no Initialize is needed; R, key and message go in the
            // same order as the signer's challenge hash.
            sha.TransformBlock(signature,0,32,signature,0);
            sha.TransformBlock(publicKey,0,32,publicKey,0);
            sha.TransformFinalBlock(message,offset,count);
            var challenge=ITq.Q(sha);
            Ink.K(challenge);

            // Ink.t takes the challenge, the key point and S, and the 32 bytes Ink.o fills from
            // its result are compared with R below.
            Ink.t(ref result,challenge,keyPoint,sigS);
            var check=new byte[32];
            Ink.o(check,result);

            // The first differing byte returns false, so true requires all 32 bytes to equal R.
            for(var idx=0;idx<32;idx++)
                if(check[idx]!=signature[idx])
                    return false;
            return true;
        }

        /// <summary>Verify an Ed25519ctx signature of message[offset..offset+count) with a non-empty context against the public key</summary>
        public static bool R(byte[] message, int offset, int count, byte[] context, byte[] publicKey, byte[] signature)
        {
            if(publicKey.Length!=32)
                throw new CryptographicException(brj);
            
            if(signature.Length!=64)
                throw new CryptographicException(P);

            // Same 1..255 rule as v, so a context accepted by one is accepted by the other.
            if(context.Length==0 || context.Length>255)
                throw new CryptographicException(e); // context

            var keyPoint=new Inm();
            Inl result= new Inl();
            var sha=ITq.M("SHA512");

            if( (signature[63]&0xE0)!=0 || !Ink.ff(ref keyPoint,publicKey) )
                return false;

            var sigS=new byte[32];
            Array.Copy(signature,32,sigS,0,32);

            var ctxLen=IPX.Y(context.Length);
            sha.TransformBlock(ed25519CtxPrefix,0,ed25519CtxPrefix.Length,ed25519CtxPrefix,0);
            sha.TransformBlock(ctxLen,0,ctxLen.Length,ctxLen,0);
            sha.TransformBlock(context,0,context.Length,context,0);
            sha.TransformBlock(signature,0,32,signature,0); // R
            sha.TransformBlock(publicKey,0,32,publicKey,0); // Public key
            sha.TransformFinalBlock(message,offset,count);
            var challenge=ITq.Q(sha);
            Ink.K(challenge);

            Ink.t(ref result,challenge,keyPoint,sigS);
            var check=new byte[32];
            Ink.o(check,result);

            for(var idx=0;idx<32;idx++)
                if(check[idx]!=signature[idx])
                    return false;
            return true;
        }

        /// <summary>Verify an Ed25519ph signature: the message is hashed with SHA-512 first unless prehashed is set</summary>
        public static bool F(byte[] message, int offset, int count, bool prehashed, byte[] context, byte[] publicKey, byte[] signature)
        {
            if(publicKey.Length!=32)
                throw new CryptographicException(brj);
            
            if(signature.Length!=64)
                throw new CryptographicException(P);

            if(context.Length>255)
                throw new CryptographicException(e); // context

            var keyPoint=new Inm();
            Inl result= new Inl();

            // These checks come before any hashing, so a rejected signature costs no message
            // digest.
            if( (signature[63]&0xE0)!=0 || !Ink.ff(ref keyPoint,publicKey) )
                return false;

            var sha=ITq.M("SHA512");

            byte[] msgHash;
            if(prehashed) {
                // Same 64-byte rule as C; a wrong count throws instead of returning false.
                if(count!=64)
                    throw new CryptographicException(K);
                msgHash=new byte[64];
                Array.Copy(message,offset,msgHash,0,64);
            } else {
                msgHash=sha.ComputeHash(message,offset,count);
                sha.Initialize();
            }
            
            var sigS=new byte[32];
            Array.Copy(signature,32,sigS,0,32);

            var ctxLen=IPX.Y(context.Length);
            // Mirrors the challenge hash in C, so prefix, length, context, R, key and digest must
            // stay in this order.
            sha.TransformBlock(ed25519PhPrefix,0,ed25519PhPrefix.Length,ed25519PhPrefix,0);
            sha.TransformBlock(ctxLen,0,ctxLen.Length,ctxLen,0);
            sha.TransformBlock(context,0,context.Length,context,0);
            sha.TransformBlock(signature,0,32,signature,0); // R
            sha.TransformBlock(publicKey,0,32,publicKey,0); // Public key
            sha.TransformFinalBlock(msgHash,0,msgHash.Length);
            var challenge=ITq.Q(sha);
            Ink.K(challenge);

            Ink.t(ref result,challenge,keyPoint,sigS);
            var check=new byte[32];
            Ink.o(check,result);

            for(var idx=0;idx<32;idx++)
                if(check[idx]!=signature[idx])
                    return false;
            return true;
        }


        //=========================== Ed448

        private static byte[] ed448Prefix=new byte[] {
                83, 105, 103, 69, 100, 52, 52, 56, 0 };
        /// <summary>
        /// The ph counterpart of the previous table; the two differ only in their last element.
        /// </summary>
        private static byte[] ed448PhPrefix=new byte[] {
                83, 105, 103, 69, 100, 52, 52, 56, 1 };
        private static byte[] derivePkLabel=new byte[] {
                100, 101, 114, 105, 118, 101, 112, 107 };
        private static byte[] signNonceLabel=new byte[] {
                115, 105, 103, 110, 111, 110, 99, 101 };

        /// <summary>Ed448 signature of message[offset..offset+count) with the context, public key and seed</summary>
        public static void m(byte[] message, int offset, int count, byte[] context, byte[] publicKey, byte[] seed, byte[] signature)
        {
            // Ed448 seeds and keys are 57 bytes and signatures exactly 114, with R in bytes 0..56
            // and S in 57..113.
            if(seed.Length!=57 || publicKey.Length!=57)
                throw new CryptographicException(bri);

            if(context.Length>255)
                throw new CryptographicException(e); // context

            if(signature.Length!=114)
                throw new CryptographicException(P);

            var point=new Inz();

            // One IHH object serves all three hashes; each reuse calls Initialize and then h(912)
            // again before absorbing anything.
            IHH shake=new IHH();
            shake.h(912);
            // Bytes 0..56 become the scalar after clamping and bytes 57..113 feed the nonce hash,
            // so the output must be at least 114 bytes long.
            var expanded=shake.ComputeHash(seed,0,57);
            // Clears the two low bits of byte 0 and sets the top bit of byte 55, so a byte 0 of
            // 0xFF becomes 0xFC and a byte 55 of 0x00 becomes 0x80.
            expanded[0]&=0xFC;
            expanded[55]|=0x80;
            var scalar=new uint[14];
            // Fourteen 32-bit words hold 448 bits; scalar is kept for the final step that produces
            // S.
            Ink.Yi(ref scalar,expanded);

            shake.Initialize();
            shake.h(912);
            // Unlike plain Ed25519, every Ed448 hash carries prefix, length and context, even when
            // the context is empty.
            shake.TransformBlock(ed448Prefix,0,ed448Prefix.Length,ed448Prefix,0);

            var ctxLen=IPX.Y(context.Length);
            shake.TransformBlock(ctxLen,0,ctxLen.Length,ctxLen,0);
            shake.TransformBlock(context,0,context.Length,context,0);
            shake.TransformBlock(expanded,57,57,expanded,57);
            shake.TransformFinalBlock(message,offset,count);

            var nonceHash=ITq.Q(shake);
            var nonce=new uint[14];
            // nonce feeds the point written as R by Ink.Yh and Ink.fb. It is later passed by ref
            // to Ink.R, and the words it holds afterwards are what becomes S.
            Ink.KW(ref nonce,nonceHash,nonceHash.Length);
            Ink.Yh(point,nonce);
            Ink.fb(signature,point);

            shake.Initialize();
            shake.h(912);
            shake.TransformBlock(ed448Prefix,0,ed448Prefix.Length,ed448Prefix,0);
            shake.TransformBlock(ctxLen,0,ctxLen.Length,ctxLen,0);
            shake.TransformBlock(context,0,context.Length,context,0);
            // Reads R from signature bytes 0..56, so this must follow the call above that fills
            // them.
            shake.TransformBlock(signature,0,57,signature,0);
            shake.TransformBlock(publicKey,0,57,publicKey,0);
            shake.TransformFinalBlock(message,offset,count);

            var challengeHash=ITq.Q(shake);
            var challenge=new uint[14];
            Ink.KW(ref challenge,challengeHash,challengeHash.Length);
            // The challenge, scalar and nonce go to Ink.R in 14-word form; its result, left in
            // nonce, is what Ink.KV turns into 56 bytes below.
            Ink.R(ref nonce,14,challenge,14,scalar,14,-1);

            var sigS=new byte[56];
            Ink.KV(ref sigS,nonce,56);
            // S takes signature bytes 57..112 and the last byte is set to zero; the verifiers
            // reject any signature whose byte 113 isn't zero.
            Array.Copy(sigS,0,signature,57,56);
            signature[113]=0x00;
        }

        /// <summary>Ed448ph signature: the message is hashed with a 512-bit SHAKE256 first unless prehashed is set, in which case it must be the 64-byte hash</summary>
        public static void Q(byte[] message, int offset, int count, bool prehashed, byte[] context, byte[] publicKey, byte[] seed, byte[] signature)
        {
            if(seed.Length!=57 || publicKey.Length!=57)
                throw new CryptographicException(bri);
            
            if(context.Length>255)
                throw new CryptographicException(e); // context

            if(signature.Length!=114)
                throw new CryptographicException(P);

            var point=new Inz();
            IHH shake=new IHH();
            byte[] inputHash;
            // Prehashed input must be 64 bytes and is copied as is; otherwise the message is
            // digested after h(512).
            if(prehashed) {
                if(count!=64)
                    throw new CryptographicException(K);
                inputHash=new byte[64];
                Array.Copy(message,offset,inputHash,0,64);
            } else {
                shake.h(512);
                inputHash=shake.ComputeHash(message,offset,count);
            }
            // Initialize and h(912) run after either branch, so the seed hash is set up the same
            // way whichever path was taken.
            shake.Initialize();

            shake.h(912);
            var expanded=shake.ComputeHash(seed,0,57);
            expanded[0]&=0xFC;
            expanded[55]|=0x80;
            var scalar=new uint[14];
            Ink.Yi(ref scalar,expanded);
            
            shake.Initialize();
            shake.h(912);
            // The ph prefix table and inputHash take the place of ed448Prefix and the message;
            // everything else matches m.
            shake.TransformBlock(ed448PhPrefix,0,ed448PhPrefix.Length,ed448PhPrefix,0);
            var ctxLen=IPX.Y(context.Length);
            shake.TransformBlock(ctxLen,0,ctxLen.Length,ctxLen,0);
            shake.TransformBlock(context,0,context.Length,context,0);
            shake.TransformBlock(expanded,57,57,expanded,57);
            shake.TransformFinalBlock(inputHash,0,inputHash.Length);

            var nonceHash=ITq.Q(shake);
            var nonce=new uint[14];
            Ink.KW(ref nonce,nonceHash,nonceHash.Length);
            Ink.Yh(point,nonce);
            Ink.fb(signature,point);

            shake.Initialize();
            shake.h(912);
            shake.TransformBlock(ed448PhPrefix,0,ed448PhPrefix.Length,ed448PhPrefix,0);
            shake.TransformBlock(ctxLen,0,ctxLen.Length,ctxLen,0);
            shake.TransformBlock(context,0,context.Length,context,0);
            shake.TransformBlock(signature,0,57,signature,0);
            shake.TransformBlock(publicKey,0,57,publicKey,0);
            shake.TransformFinalBlock(inputHash,0,inputHash.Length);

            var challengeHash=ITq.Q(shake);
            var challenge=new uint[14];
            Ink.KW(ref challenge,challengeHash,challengeHash.Length);
            Ink.R(ref nonce,14,challenge,14,scalar,14,-1);

            var sigS=new byte[56];
            Ink.KV(ref sigS,nonce,56);
            Array.Copy(sigS,0,signature,57,56);
            // The same final zero byte as m, which N requires.
            signature[113]=0x00;
        }

        /// <summary>Verify an Ed448 signature of message[offset..offset+count) with the context against the public key</summary>
        public static bool d(byte[] message, int offset, int count, byte[] context, byte[] publicKey, byte[] signature)
        {
            if(publicKey.Length!=57)
                throw new CryptographicException(brj);
                
            if(signature.Length!=114)
                throw new CryptographicException(P);

            if(context.Length>255)
                throw new CryptographicException(e); // context

            var left=new IUs();
            IUs keyProjective=new IUs();
            IUs right=new IUs();
            IUI keyNegated=new IUI();
            var sigPoint=new Inz();
            var keyPoint=new Inz();

            // Returns false before any hashing when byte 113 isn't zero or either Ink.fV call
            // returns false.
            if(signature[113]!=0 || !Ink.fV(ref sigPoint,publicKey) || !Ink.fV(ref keyPoint,signature))
                return false;

            var sigSBytes=new byte[57];
            var sigS=new uint[14];
            // The 57 bytes at 57..113 include the zero byte checked above, and a zero return from
            // Ink.Yi on them rejects the signature.
            Array.Copy(signature,57,sigSBytes,0,57);
            if(Ink.Yi(ref sigS,sigSBytes)==0 )
                return false;

            var shake=new IHH();
            shake.h(912);
            // The challenge input order matches m's second hash: prefix, length, context, R, key,
            // message.
            shake.TransformBlock(ed448Prefix,0,ed448Prefix.Length,ed448Prefix,0);

            var ctxLen=IPX.Y(context.Length);
            shake.TransformBlock(ctxLen,0,ctxLen.Length,ctxLen,0);
            shake.TransformBlock(context,0,context.Length,context,0);
            shake.TransformBlock(signature,0,57,signature,0);
            shake.TransformBlock(publicKey,0,57,publicKey,0);
            shake.TransformFinalBlock(message,offset,count);

            var challengeHash=ITq.Q(shake);
            var challenge=new uint[14];
            Ink.KW(ref challenge,challengeHash,challengeHash.Length);
            var sigR=new uint[14];
            Ink.Yi(ref sigR,signature);
            // The following Ink calls combine S, the challenge and both decoded points into left
            // and right. Both pass through Ink.hM, and the result of Ink.Yk on them is the
            // verdict.
            Ink.KQ(ref right,sigS,448);
            Ink.YN(ref left,sigPoint);
            Ink.YR(ref left,challenge);
            Ink.YN(ref keyProjective,keyPoint);
            Ink.Yf(ref keyNegated,keyProjective);
            Ink.ft(ref left,keyNegated);
            Ink.hM(right);
            Ink.hM(left);
            return Ink.Yk(left,right);
        }

        /// <summary>Verify an Ed448ph signature: the message is hashed with a 512-bit SHAKE256 first unless prehashed is set</summary>
        public static bool N(byte[] message, int offset, int count, bool prehashed, byte[] context, byte[] publicKey, byte[] signature)
        {
            if(publicKey.Length!=57)
                throw new CryptographicException(brj);
                
            if(signature.Length!=114)
                throw new CryptographicException(P);

            if(context.Length>255)
                throw new CryptographicException(e); // context

            var left=new IUs();
            IUs keyProjective=new IUs();
            IUs right=new IUs();
            IUI keyNegated=new IUI();
            var sigPoint=new Inz();
            var keyPoint=new Inz();

            // Same byte and decoding checks as d, made before the message is digested.
            if(signature[113]!=0 || !Ink.fV(ref sigPoint,publicKey) || !Ink.fV(ref keyPoint,signature) )
                return false;

            var sigSBytes=new byte[57];
            var sigS=new uint[14];
            Array.Copy(signature,57,sigSBytes,0,57);
            if(Ink.Yi(ref sigS,sigSBytes)==0 )
                return false;

            var shake=new IHH();
            byte[] inputHash;
            if(prehashed) {
                if(count!=64)
                    throw new CryptographicException(K);

                inputHash=new byte[64];
                Array.Copy(message,offset,inputHash,0,64);
            } else {
                // As in Q, the 512 setting applies only to the digest path; the Initialize after
                // the branch resets the object for either path.
                shake.h(512);
                inputHash=shake.ComputeHash(message,offset,count);
            }
            shake.Initialize();

            shake.h(912);
            // Must match Q's challenge hash exactly, with inputHash standing for the message.
            shake.TransformBlock(ed448PhPrefix,0,ed448PhPrefix.Length,ed448PhPrefix,0);
            var ctxLen=IPX.Y(context.Length);
            shake.TransformBlock(ctxLen,0,ctxLen.Length,ctxLen,0);
            shake.TransformBlock(context,0,context.Length,context,0);
            shake.TransformBlock(signature,0,57,signature,0);
            shake.TransformBlock(publicKey,0,57,publicKey,0);
            shake.TransformFinalBlock(inputHash,0,inputHash.Length);

            var challengeHash=ITq.Q(shake);
            var challenge=new uint[14];
            Ink.KW(ref challenge,challengeHash,challengeHash.Length);
            var sigR=new uint[14];
            Ink.Yi(ref sigR,signature);
            Ink.KQ(ref right,sigS,448);
            Ink.YN(ref left,sigPoint);
            Ink.YR(ref left,challenge);
            Ink.YN(ref keyProjective,keyPoint);
            Ink.Yf(ref keyNegated,keyProjective);
            Ink.ft(ref left,keyNegated);
            Ink.hM(right);
            Ink.hM(left);
            return Ink.Yk(left,right);
        }

        /// <summary>Derive the Ed448 public key from a 57-byte seed</summary>
        public static void h(byte[] seed, byte[] publicKey)
        {
            // Uses the same expansion and clamping as m and Q, so the key filled here is the one
            // they take alongside the seed.
            if(publicKey.Length!=57 || seed.Length!=57)
                throw new CryptographicException(bri);
            var point=new Inz();
            var scalar=new uint[14];

            var hEd448=new IHH();
            hEd448.h(912);
            var expanded=hEd448.ComputeHash(seed,0,57);
            expanded[0]&=0xFC;
            expanded[55]|=0x80;
            // clamped secret scalar
            Ink.Yi(ref scalar,expanded);
            // Only the clamped scalar is used; bytes 57..113 of expanded play no part in the key.
            Ink.Yh(point,scalar);
            Ink.fb(publicKey,point);
        }

        /// <summary>Generate an Ed448 key pair: a random seed and its public key</summary>
        public static void o(byte[] publicKey, byte[] seed)
        {
            // Both arrays are outputs that must be pre-sized to 57; the seed is overwritten with
            // random bytes and h re-checks the lengths.
            if(seed.Length!=57 || publicKey.Length!=57)
                throw new CryptographicException(bri);

            var rng=ITq.t("RNG");
            rng.GetBytes(seed);
            InE.h(seed,publicKey);
        }

        //==============================================

        /// <summary>Check the key lengths and, if requested, that the public key belongs to the seed</summary>
        public static bool a(byte[] publicKey, byte[] seed, bool checkPair)
        {
            // An empty array counts as absent, like null. Both absent gives false, a lone 32-byte
            // seed gives true, key 32 with seed 57 gives false, and both at 57 give true when
            // checkPair is false.
            var ok=true;
            var hasPublic=(publicKey!=null) && publicKey.Length>0;
            var hasSeed=(seed!=null) && seed.Length>0;

            if(!hasPublic && !hasSeed)
                ok=false;
            if(hasPublic)
                ok=ok && (publicKey.Length==32 || publicKey.Length==57);
            if(hasSeed) {
                ok=ok && (seed.Length==32 || seed.Length==57);
                if(hasPublic)
                    ok=ok && seed.Length == publicKey.Length;
            }

            // The pair check runs only when both arrays are present and valid. The key is derived
            // afresh from the seed by Y or h, chosen by length, and IPX.vy decides the result, so
            // a lone key of valid length passes even with checkPair set.
            if(ok && checkPair && hasPublic && hasSeed) {
                byte[] derived;
                if(publicKey.Length==32) {
                    derived=new byte[32];
                    Y(seed,derived);
                    ok=IPX.vy(publicKey,derived);
                } else if(publicKey.Length==57) {
                    derived=new byte[57];
                    h(seed,derived);
                    ok=IPX.vy(publicKey,derived);
                } else
                    ok=false;
            }
            return ok;
        }

        /// <summary>Public key of a 32-byte (Ed25519) or 57-byte (Ed448) seed</summary>
        public static byte[] c(byte[] seed)
        {
            // Any length other than 32 takes the Ed448 branch, where h throws
            // CryptographicException unless the seed is 57 bytes; a 40-byte seed throws, and a
            // null seed throws NullReferenceException right here.
            var ok=seed.Length==32;
            byte[] publicKey;
            if(ok) {
                publicKey=new byte[32];
                Y(seed,publicKey);
            } else {
                publicKey=new byte[57];
                h(seed,publicKey);
            }
            return publicKey;
        }
    }
}
